namespace astudio
{
    partial class DlgKbdFretProps
    {
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.TabControl SSTab1;
        private System.Windows.Forms.TabPage SSTab11;
        private System.Windows.Forms.TabPage SSTab12;
        private System.Windows.Forms.ComboBox VCombo_0;
        private System.Windows.Forms.ComboBox VCombo_1;
        private System.Windows.Forms.ComboBox ComboHeight;
        private System.Windows.Forms.CheckBox CheckShowNotesWhilePlaying_0;
        private System.Windows.Forms.CheckBox CheckShowNotesWhilePlaying_1;
        private System.Windows.Forms.Button CmdExternalLightedMidiKybd;
        private System.Windows.Forms.ComboBox QCombo_0;
        private System.Windows.Forms.ComboBox QCombo_1;
        private System.Windows.Forms.CheckBox ShowKeyNamesCheck;
        private System.Windows.Forms.Label LabelHeight;
        private System.Windows.Forms.Label Label5;
        private System.Windows.Forms.Label Label4;
        private System.Windows.Forms.Label Label1;
        private System.Windows.Forms.Label Label2;
        private astudio.UiFrame1 Frame1;
        private System.Windows.Forms.ComboBox ComboString_0;
        private System.Windows.Forms.ComboBox ComboString_1;
        private System.Windows.Forms.ComboBox ComboString_2;
        private System.Windows.Forms.ComboBox ComboString_3;
        private System.Windows.Forms.ComboBox ComboString_4;
        private System.Windows.Forms.ComboBox ComboString_5;
        private astudio.UiFrame1 Frame2;
        private System.Windows.Forms.CheckBox CheckShowCapo;
        private System.Windows.Forms.ComboBox CapoList;
        private astudio.UiFrame1 Frame3;
        private System.Windows.Forms.RadioButton GuitarStyle_0;
        private System.Windows.Forms.RadioButton GuitarStyle_1;
        private System.Windows.Forms.RadioButton GuitarStyle_2;
        private System.Windows.Forms.RadioButton GuitarStyle_3;
        private System.Windows.Forms.CheckBox CheckShowNeckOnRight;
        private System.Windows.Forms.Button CmdTune;
        private System.Windows.Forms.Button CmdChangeInstrument;
        private System.Windows.Forms.RadioButton[] m_rgGuitarStyle;
        private System.Windows.Forms.ComboBox[] m_rgComboString;
        private GuitarTuning m_gtr;
        private bool m_fIgnoreEvents;
        private int m_iStringTuneCur;
        private bool m_fTurnMidiOutOff;
        private bool m_fSaveFretProps;
        private bool m_fKybdHeightChanged;
        private int m_iNotePrev;
        private int m_iProgramCur;
        private int m_iStyle;
        private int m_iNoteQ;
        private int m_iNoteZ;
        private int m_iNoteLow;
        private int m_iNoteHigh;
        private int m_iHeightOnEntry;
        private int m_iPort;
        private int m_iChan;
        private System.Windows.Forms.ToolTip ToolTip1;
        private System.ComponentModel.IContainer components;

        public DlgKbdFretProps()
        {
            bool success = false;
            try
            {
                this.InitializeComponent();
                this.AfterConstructed();
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
        
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.OK = new System.Windows.Forms.Button();
            this.SSTab1 = new System.Windows.Forms.TabControl();
            this.SSTab11 = new System.Windows.Forms.TabPage();
            this.VCombo_0 = new System.Windows.Forms.ComboBox();
            this.VCombo_1 = new System.Windows.Forms.ComboBox();
            this.ComboHeight = new System.Windows.Forms.ComboBox();
            this.CheckShowNotesWhilePlaying_0 = new System.Windows.Forms.CheckBox();
            this.CmdExternalLightedMidiKybd = new System.Windows.Forms.Button();
            this.QCombo_0 = new System.Windows.Forms.ComboBox();
            this.QCombo_1 = new System.Windows.Forms.ComboBox();
            this.ShowKeyNamesCheck = new System.Windows.Forms.CheckBox();
            this.LabelHeight = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.SSTab12 = new System.Windows.Forms.TabPage();
            this.Frame1 = new astudio.UiFrame1();
            this.ComboString_0 = new System.Windows.Forms.ComboBox();
            this.ComboString_1 = new System.Windows.Forms.ComboBox();
            this.ComboString_2 = new System.Windows.Forms.ComboBox();
            this.ComboString_3 = new System.Windows.Forms.ComboBox();
            this.ComboString_4 = new System.Windows.Forms.ComboBox();
            this.ComboString_5 = new System.Windows.Forms.ComboBox();
            this.Frame2 = new astudio.UiFrame1();
            this.CheckShowCapo = new System.Windows.Forms.CheckBox();
            this.CapoList = new System.Windows.Forms.ComboBox();
            this.Frame3 = new astudio.UiFrame1();
            this.GuitarStyle_0 = new System.Windows.Forms.RadioButton();
            this.GuitarStyle_1 = new System.Windows.Forms.RadioButton();
            this.GuitarStyle_2 = new System.Windows.Forms.RadioButton();
            this.GuitarStyle_3 = new System.Windows.Forms.RadioButton();
            this.CheckShowNotesWhilePlaying_1 = new System.Windows.Forms.CheckBox();
            this.CheckShowNeckOnRight = new System.Windows.Forms.CheckBox();
            this.CmdTune = new System.Windows.Forms.Button();
            this.CmdChangeInstrument = new System.Windows.Forms.Button();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SSTab1.SuspendLayout();
            this.SSTab11.SuspendLayout();
            this.SSTab12.SuspendLayout();
            this.Frame1.SuspendLayout();
            this.Frame2.SuspendLayout();
            this.Frame3.SuspendLayout();
            this.SuspendLayout();
            
            this.OK.Location = new System.Drawing.Point(230, 283);
            this.OK.Size = new System.Drawing.Size(82, 25);
            this.OK.TabIndex = 1;
            this.OK.Text = "OK";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            
            this.SSTab1.Controls.Add(this.SSTab11);
            this.SSTab1.Controls.Add(this.SSTab12);
            this.SSTab1.Location = new System.Drawing.Point(12, 1);
            this.SSTab1.SelectedIndex = 0;
            this.SSTab1.Size = new System.Drawing.Size(300, 276);
            this.SSTab1.TabIndex = 0;
            this.SSTab1.SelectedIndexChanged += new System.EventHandler(this.SSTab1_SelectedIndexChanged);
            
            this.SSTab11.Controls.Add(this.VCombo_0);
            this.SSTab11.Controls.Add(this.VCombo_1);
            this.SSTab11.Controls.Add(this.ComboHeight);
            this.SSTab11.Controls.Add(this.CheckShowNotesWhilePlaying_0);
            this.SSTab11.Controls.Add(this.CmdExternalLightedMidiKybd);
            this.SSTab11.Controls.Add(this.QCombo_0);
            this.SSTab11.Controls.Add(this.QCombo_1);
            this.SSTab11.Controls.Add(this.ShowKeyNamesCheck);
            this.SSTab11.Controls.Add(this.LabelHeight);
            this.SSTab11.Controls.Add(this.Label5);
            this.SSTab11.Controls.Add(this.Label4);
            this.SSTab11.Controls.Add(this.Label1);
            this.SSTab11.Controls.Add(this.Label2);
            this.SSTab11.Location = new System.Drawing.Point(4, 22);
            this.SSTab11.Size = new System.Drawing.Size(292, 250);
            this.SSTab11.TabIndex = 0;
            this.SSTab11.Text = "Piano Keyboard";
            
            
            
            this.VCombo_0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.VCombo_0.Location = new System.Drawing.Point(170, 61);
            this.VCombo_0.Size = new System.Drawing.Size(122, 21);
            this.VCombo_0.TabIndex = 5;
            
            this.VCombo_1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.VCombo_1.Location = new System.Drawing.Point(170, 37);
            this.VCombo_1.Size = new System.Drawing.Size(122, 21);
            this.VCombo_1.TabIndex = 3;
            
            this.ComboHeight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboHeight.Location = new System.Drawing.Point(170, 13);
            this.ComboHeight.Size = new System.Drawing.Size(122, 21);
            this.ComboHeight.TabIndex = 1;
            this.ComboHeight.SelectedIndexChanged += new System.EventHandler(this.ComboHeight_SelectedIndexChanged);
            
            this.CheckShowNotesWhilePlaying_0.Location = new System.Drawing.Point(8, 166);
            this.CheckShowNotesWhilePlaying_0.Size = new System.Drawing.Size(276, 17);
            this.CheckShowNotesWhilePlaying_0.TabIndex = 11;
            this.CheckShowNotesWhilePlaying_0.Text = "Show notes on piano keys while song is playing";
            this.CheckShowNotesWhilePlaying_0.Click += new System.EventHandler(this.CheckShowNotesWhilePlaying_Click);
            
            this.CmdExternalLightedMidiKybd.Location = new System.Drawing.Point(8, 191);
            this.CmdExternalLightedMidiKybd.Size = new System.Drawing.Size(195, 25);
            this.CmdExternalLightedMidiKybd.TabIndex = 12;
            this.CmdExternalLightedMidiKybd.Text = "Lighted external MIDI Keyboard...";
            this.ToolTip1.SetToolTip(this.CmdExternalLightedMidiKybd, "If you have a Casio LK-90 with a lighted keyboard");
            this.CmdExternalLightedMidiKybd.Click += new System.EventHandler(this.CmdExternalLightedMidiKybd_Click);
            
            this.QCombo_0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.QCombo_0.Location = new System.Drawing.Point(170, 85);
            this.QCombo_0.Size = new System.Drawing.Size(122, 21);
            this.QCombo_0.TabIndex = 7;
            
            this.QCombo_1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.QCombo_1.Location = new System.Drawing.Point(170, 110);
            this.QCombo_1.Size = new System.Drawing.Size(122, 21);
            this.QCombo_1.TabIndex = 9;
            
            this.ShowKeyNamesCheck.Location = new System.Drawing.Point(8, 142);
            this.ShowKeyNamesCheck.Size = new System.Drawing.Size(219, 17);
            this.ShowKeyNamesCheck.TabIndex = 10;
            this.ShowKeyNamesCheck.Text = "Display note names on piano keys";
            this.ShowKeyNamesCheck.Click += new System.EventHandler(this.ShowKeyNamesCheck_Click);
            
            this.LabelHeight.AutoSize = true;
            this.LabelHeight.Location = new System.Drawing.Point(82, 19);
            this.LabelHeight.Size = new System.Drawing.Size(87, 13);
            this.LabelHeight.TabIndex = 0;
            this.LabelHeight.Text = "Keyboard height:";
            this.ToolTip1.SetToolTip(this.LabelHeight, "This makes the keyboard easier to see, or lets Multi-View accessory show more sta" +
                    "ffs on the screen");
            
            this.Label5.Location = new System.Drawing.Point(0, 45);
            this.Label5.Size = new System.Drawing.Size(163, 15);
            this.Label5.TabIndex = 2;
            this.Label5.Text = "Virtual keyboard\'s highest note:";
            
            this.Label4.Location = new System.Drawing.Point(0, 69);
            this.Label4.Size = new System.Drawing.Size(163, 15);
            this.Label4.TabIndex = 4;
            this.Label4.Text = "Virtual keyboard\'s lowest note:";
            
            this.Label1.Location = new System.Drawing.Point(19, 88);
            this.Label1.Size = new System.Drawing.Size(147, 15);
            this.Label1.TabIndex = 6;
            this.Label1.Text = "Note for  \'Q\'  on PC Keyboard:";
            
            this.Label2.Location = new System.Drawing.Point(19, 113);
            this.Label2.Size = new System.Drawing.Size(147, 15);
            this.Label2.TabIndex = 8;
            this.Label2.Text = "Note for  \'Z\'  on PC Keyboard:";
            
            this.SSTab12.Controls.Add(this.Frame1);
            this.SSTab12.Controls.Add(this.Frame2);
            this.SSTab12.Controls.Add(this.Frame3);
            this.SSTab12.Controls.Add(this.CheckShowNotesWhilePlaying_1);
            this.SSTab12.Controls.Add(this.CheckShowNeckOnRight);
            this.SSTab12.Controls.Add(this.CmdTune);
            this.SSTab12.Controls.Add(this.CmdChangeInstrument);
            this.SSTab12.Location = new System.Drawing.Point(4, 22);
            this.SSTab12.Size = new System.Drawing.Size(292, 250);
            this.SSTab12.TabIndex = 1;
            this.SSTab12.Text = "Guitar Frets";
            
            this.Frame1.Controls.Add(this.ComboString_0);
            this.Frame1.Controls.Add(this.ComboString_1);
            this.Frame1.Controls.Add(this.ComboString_2);
            this.Frame1.Controls.Add(this.ComboString_3);
            this.Frame1.Controls.Add(this.ComboString_4);
            this.Frame1.Controls.Add(this.ComboString_5);
            this.Frame1.Location = new System.Drawing.Point(170, 4);
            this.Frame1.Size = new System.Drawing.Size(122, 171);
            this.Frame1.TabIndex = 0;
            this.Frame1.TabStop = false;
            this.Frame1.Text = "String tunings";
            
            this.ComboString_0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboString_0.Location = new System.Drawing.Point(8, 138);
            this.ComboString_0.Size = new System.Drawing.Size(108, 21);
            this.ComboString_0.TabIndex = 5;
            this.ComboString_0.SelectedIndexChanged += new System.EventHandler(this.ComboString_SelectedIndexChanged);
            
            this.ComboString_1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboString_1.Location = new System.Drawing.Point(8, 113);
            this.ComboString_1.Size = new System.Drawing.Size(108, 21);
            this.ComboString_1.TabIndex = 4;
            this.ComboString_1.SelectedIndexChanged += new System.EventHandler(this.ComboString_SelectedIndexChanged);
            
            this.ComboString_2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboString_2.Location = new System.Drawing.Point(8, 89);
            this.ComboString_2.Size = new System.Drawing.Size(108, 21);
            this.ComboString_2.TabIndex = 3;
            this.ComboString_2.SelectedIndexChanged += new System.EventHandler(this.ComboString_SelectedIndexChanged);
            
            this.ComboString_3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboString_3.Location = new System.Drawing.Point(8, 65);
            this.ComboString_3.Size = new System.Drawing.Size(108, 21);
            this.ComboString_3.TabIndex = 2;
            this.ComboString_3.SelectedIndexChanged += new System.EventHandler(this.ComboString_SelectedIndexChanged);
            
            this.ComboString_4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboString_4.Location = new System.Drawing.Point(8, 40);
            this.ComboString_4.Size = new System.Drawing.Size(108, 21);
            this.ComboString_4.TabIndex = 1;
            this.ComboString_4.SelectedIndexChanged += new System.EventHandler(this.ComboString_SelectedIndexChanged);
            
            this.ComboString_5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboString_5.Location = new System.Drawing.Point(8, 16);
            this.ComboString_5.Size = new System.Drawing.Size(108, 21);
            this.ComboString_5.TabIndex = 0;
            this.ComboString_5.SelectedIndexChanged += new System.EventHandler(this.ComboString_SelectedIndexChanged);
            
            
            this.Frame2.Controls.Add(this.CheckShowCapo);
            this.Frame2.Controls.Add(this.CapoList);
            this.Frame2.Location = new System.Drawing.Point(8, 102);
            this.Frame2.Size = new System.Drawing.Size(155, 74);
            this.Frame2.TabIndex = 2;
            this.Frame2.TabStop = false;
            this.Frame2.Text = "Fret play position";
            
            this.CheckShowCapo.Location = new System.Drawing.Point(8, 49);
            this.CheckShowCapo.Size = new System.Drawing.Size(130, 17);
            this.CheckShowCapo.TabIndex = 1;
            this.CheckShowCapo.Text = "Show capo at this fret";
            this.CheckShowCapo.Click += new System.EventHandler(this.CheckShowCapo_Click);
            
            this.CapoList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CapoList.Location = new System.Drawing.Point(8, 20);
            this.CapoList.Size = new System.Drawing.Size(139, 21);
            this.CapoList.TabIndex = 0;
            this.CapoList.SelectedIndexChanged += new System.EventHandler(this.CapoList_SelectedIndexChanged);
            
            
            
            this.Frame3.Controls.Add(this.GuitarStyle_0);
            this.Frame3.Controls.Add(this.GuitarStyle_1);
            this.Frame3.Controls.Add(this.GuitarStyle_2);
            this.Frame3.Controls.Add(this.GuitarStyle_3);
            this.Frame3.Location = new System.Drawing.Point(8, 4);
            this.Frame3.Size = new System.Drawing.Size(155, 90);
            this.Frame3.TabIndex = 0;
            this.Frame3.TabStop = false;
            this.Frame3.Text = "Style";
            
            this.GuitarStyle_0.Location = new System.Drawing.Point(8, 16);
            this.GuitarStyle_0.Size = new System.Drawing.Size(135, 17);
            this.GuitarStyle_0.TabIndex = 0;
            this.GuitarStyle_0.Text = "6-string guitar";
            this.GuitarStyle_0.Click += new System.EventHandler(this.GuitarStyle_Click);
            
            this.GuitarStyle_1.Location = new System.Drawing.Point(8, 32);
            this.GuitarStyle_1.Size = new System.Drawing.Size(135, 17);
            this.GuitarStyle_1.TabIndex = 1;
            this.GuitarStyle_1.Text = "4-string bass guitar";
            this.GuitarStyle_1.Click += new System.EventHandler(this.GuitarStyle_Click);
            
            this.GuitarStyle_2.Location = new System.Drawing.Point(8, 49);
            this.GuitarStyle_2.Size = new System.Drawing.Size(135, 17);
            this.GuitarStyle_2.TabIndex = 2;
            this.GuitarStyle_2.Text = "5-string bass guitar";
            this.GuitarStyle_2.Click += new System.EventHandler(this.GuitarStyle_Click);
            
            this.GuitarStyle_3.Location = new System.Drawing.Point(8, 65);
            this.GuitarStyle_3.Size = new System.Drawing.Size(135, 17);
            this.GuitarStyle_3.TabIndex = 3;
            this.GuitarStyle_3.Text = "6-string bass guitar";
            this.GuitarStyle_3.Click += new System.EventHandler(this.GuitarStyle_Click);
            
            this.CheckShowNotesWhilePlaying_1.Location = new System.Drawing.Point(8, 182);
            this.CheckShowNotesWhilePlaying_1.Size = new System.Drawing.Size(276, 17);
            this.CheckShowNotesWhilePlaying_1.TabIndex = 3;
            this.CheckShowNotesWhilePlaying_1.Text = "Show notes on fret board while song is playing";
            this.CheckShowNotesWhilePlaying_1.Click += new System.EventHandler(this.CheckShowNotesWhilePlaying_Click);
            
            this.CheckShowNeckOnRight.Location = new System.Drawing.Point(8, 201);
            this.CheckShowNeckOnRight.Size = new System.Drawing.Size(276, 17);
            this.CheckShowNeckOnRight.TabIndex = 4;
            this.CheckShowNeckOnRight.Text = "Show guitar neck on right side of the screen";
            this.CheckShowNeckOnRight.Click += new System.EventHandler(this.CheckShowNeckOnRight_Click);
            
            this.CmdTune.Location = new System.Drawing.Point(8, 223);
            this.CmdTune.Size = new System.Drawing.Size(82, 25);
            this.CmdTune.TabIndex = 5;
            this.CmdTune.Text = "Guitar Tuner";
            this.ToolTip1.SetToolTip(this.CmdTune, "Press this to hear tones while you tune your guitar");
            this.CmdTune.Click += new System.EventHandler(this.CmdTune_Click);
            
            this.CmdChangeInstrument.Location = new System.Drawing.Point(97, 223);
            this.CmdChangeInstrument.Size = new System.Drawing.Size(114, 25);
            this.CmdChangeInstrument.TabIndex = 6;
            this.CmdChangeInstrument.Text = "Change Instrument";
            this.ToolTip1.SetToolTip(this.CmdChangeInstrument, "Press this to hear tones while you tune your guitar");
            this.CmdChangeInstrument.Visible = false;
            this.CmdChangeInstrument.Click += new System.EventHandler(this.CmdChangeInstrument_Click);
            
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.OK);
            this.Controls.Add(this.SSTab1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.Text = "Keyboard / Fretboard Properties";
            this.ClientSize = new System.Drawing.Size(323, 320);
            this.SSTab1.ResumeLayout(false);
            this.SSTab11.ResumeLayout(false);
            this.SSTab11.PerformLayout();
            this.SSTab12.ResumeLayout(false);
            this.Frame1.ResumeLayout(false);
            this.Frame2.ResumeLayout(false);
            this.Frame3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
