/*
 * A modal dialog for adding a synthesizer, either a VST-Instrument on the "Software Instrument"
 * tab or a patch-library synthesizer on a MIDI Out port on the "MIDI Synthesizer" tab. ShowDlg
 * sets up the port and class combos, resets the two result fields and shows the form. It then
 * hands m_iSynthNew and m_fEdit back to the caller through its ref parameters. The button handlers
 * add an instance through SynthMgr and close the dialog only when the add returns an index other
 * than -1. UpdateControls runs on each name edit and tab change, and refreshes the buttons, the
 * header text and the VST-Instrument list.
 */
namespace astudio
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>	
    /// Summary description for DlgAddSynth.	
    /// </summary>	
    public partial class DlgAddSynth : Form
    {
        /// <summary>
        /// Register bit tested through RegUtilAs. When it is set, the dialog is in simple mode: the
        /// port combo and its label are hidden, and IPortSelected ignores the combo.
        /// </summary>
        private const int BIT_SIMPLE_MODE = 88;

        private Label LabelHdr;
        private ToolTip toolTip1;
        private Button CmdCancel;
        private TabControl ts;
        private TabPage tsSoft;
        private TabPage tsMidi;
        private UiFrame1 FrameExtMidiSynth;
        private Button CmdCreateNew;
        private ComboBox ComboSynthClass;
        private Button CmdLoadExisting;
        private Button CmdImportInsFile;
        private ComboBox ComboMidiOutPort;
        private Label Label2;
        private TextBox TextSynthNameMidi;
        private Label LabelSynthName;
        private Button CmdBrowse;
        private Button CmdShowSupportedVSTis;
        private Button CmdRemoveRegEff;
        private Label LabelLoadingVsti;
        private TextBox TextSynthNameVstI;
        private Label label3;
        private Button CmdLoadVsti;
        private UiFrame1 FrameKnownVstIs;
        private ListBox RegList;
        /// <summary>	
        /// Required designer variable.	
        /// </summary>	
        private IContainer components;

        // -----------------------------------
        // Internal properties and methods	
        //
        private int m_iSynthNew;
        /// <summary>
        /// m_iSynthNew holds the index of the synth added during this showing, or -1 if none was
        /// added. m_fEdit becomes true only in CmdCreateNew_Click. ShowDlg copies both to the
        /// caller after the dialog closes.
        /// </summary>
        private bool m_fEdit;

        public DlgAddSynth()
        {
            // Complete stays false if InitializeComponent or localization throws, so the finally
            // block releases the base form before the exception propagates.
            bool Complete = false;
            
            try
            {
                //
                // Required for Windows Forms Class Composition Designer support
                //
                InitializeComponent();

                AfterConstructed();
                Complete = true;
            }
            finally
            {
                if (!Complete)
                    base.Dispose(true);
            }
        }

        /// <summary>	
        /// Clean up any resources being used.	
        /// </summary>	
        private void DisposeComponents()
        {
            if (components != null)
                components.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // On the disposing path, the designer container is released first, and the finally
            // block ensures base disposal even if that throws. The finalizer path only calls the
            // base.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        /// <summary>	
        /// Required method for Designer support - do not modify 	
        /// the contents of this method with the code editor.	
        /// </summary>	
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.CmdLoadVsti = new System.Windows.Forms.Button();
            this.CmdShowSupportedVSTis = new System.Windows.Forms.Button();
            this.CmdCreateNew = new System.Windows.Forms.Button();
            this.CmdLoadExisting = new System.Windows.Forms.Button();
            this.CmdImportInsFile = new System.Windows.Forms.Button();
            this.LabelHdr = new System.Windows.Forms.Label();
            this.ts = new System.Windows.Forms.TabControl();
            this.tsSoft = new System.Windows.Forms.TabPage();
            this.FrameKnownVstIs = new astudio.UiFrame1();
            this.RegList = new System.Windows.Forms.ListBox();
            this.CmdBrowse = new System.Windows.Forms.Button();
            this.CmdRemoveRegEff = new System.Windows.Forms.Button();
            this.TextSynthNameVstI = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.LabelLoadingVsti = new System.Windows.Forms.Label();
            this.tsMidi = new System.Windows.Forms.TabPage();
            this.TextSynthNameMidi = new System.Windows.Forms.TextBox();
            this.LabelSynthName = new System.Windows.Forms.Label();
            this.FrameExtMidiSynth = new astudio.UiFrame1();
            this.ComboSynthClass = new System.Windows.Forms.ComboBox();
            this.ComboMidiOutPort = new System.Windows.Forms.ComboBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.CmdCancel = new System.Windows.Forms.Button();
            this.ts.SuspendLayout();
            this.tsSoft.SuspendLayout();
            this.FrameKnownVstIs.SuspendLayout();
            this.tsMidi.SuspendLayout();
            this.FrameExtMidiSynth.SuspendLayout();
            this.SuspendLayout();
            // 
            // CmdLoadVsti
            // 
            this.CmdLoadVsti.Location = new System.Drawing.Point(9, 232);
            this.CmdLoadVsti.Name = "CmdLoadVsti";
            this.CmdLoadVsti.Size = new System.Drawing.Size(267, 25);
            this.CmdLoadVsti.TabIndex = 1;
            this.CmdLoadVsti.Text = "Load selected Virtual Instrument";
            this.toolTip1.SetToolTip(this.CmdLoadVsti, "Accesses the web for up to date list of VST-Instruments that have been tested with" +
                    " Anvil Studio");
            this.CmdLoadVsti.Click += new System.EventHandler( this.CmdLoadVsti_Click );
            // 
            // CmdShowSupportedVSTis
            // 
            this.CmdShowSupportedVSTis.Location = new System.Drawing.Point(134, 159);
            this.CmdShowSupportedVSTis.Name = "CmdShowSupportedVSTis";
            this.CmdShowSupportedVSTis.Size = new System.Drawing.Size(133, 25);
            this.CmdShowSupportedVSTis.TabIndex = 2;
            this.CmdShowSupportedVSTis.Text = "Recommended...";
            this.toolTip1.SetToolTip(this.CmdShowSupportedVSTis, "Accesses the web for up to date list of VST-Instruments that have been tested with" +
                    " Anvil Studio");
            this.CmdShowSupportedVSTis.Click += new System.EventHandler( this.CmdShowSupportedVSTis_Click );
            // 
            // CmdCreateNew
            // 
            this.CmdCreateNew.Location = new System.Drawing.Point(6, 19);
            this.CmdCreateNew.Name = "CmdCreateNew";
            this.CmdCreateNew.Size = new System.Drawing.Size(244, 25);
            this.CmdCreateNew.TabIndex = 1;
            this.CmdCreateNew.Text = "Create a new Patch Library of type:";
            this.toolTip1.SetToolTip(this.CmdCreateNew, "Lets you define all of a synthesizer\'s MIDI Banks, Programs, Controllers.");
            this.CmdCreateNew.Click += new System.EventHandler( this.CmdCreateNew_Click );
            // 
            // CmdLoadExisting
            // 
            this.CmdLoadExisting.Location = new System.Drawing.Point(6, 47);
            this.CmdLoadExisting.Name = "CmdLoadExisting";
            this.CmdLoadExisting.Size = new System.Drawing.Size(413, 25);
            this.CmdLoadExisting.TabIndex = 2;
            this.CmdLoadExisting.Text = "Load an existing Patch Library (.MLB)";
            this.toolTip1.SetToolTip(this.CmdLoadExisting, @"Load a patch library for a synthesizer, and add that synthesizer to the selected MIDI Out port.");
            this.CmdLoadExisting.Click += new System.EventHandler( this.CmdLoadExisting_Click );
            // 
            // CmdImportInsFile
            // 
            this.CmdImportInsFile.Location = new System.Drawing.Point(6, 75);
            this.CmdImportInsFile.Name = "CmdImportInsFile";
            this.CmdImportInsFile.Size = new System.Drawing.Size(413, 25);
            this.CmdImportInsFile.TabIndex = 3;
            this.CmdImportInsFile.Text = "Import an instrument definition file (.INS)";
            this.toolTip1.SetToolTip(this.CmdImportInsFile, "Imports an Instrument Definition file (.ins) that describes a synthesizer, and add" +
                    " that synthesizer to the selected MIDI Out port.");
            this.CmdImportInsFile.Click += new System.EventHandler( this.CmdImportInsFile_Click );
            // 
            // LabelHdr
            // 
            this.LabelHdr.Location = new System.Drawing.Point(8, 8);
            this.LabelHdr.Name = "LabelHdr";
            this.LabelHdr.Size = new System.Drawing.Size(430, 50);
            this.LabelHdr.TabIndex = 2;
            // 
            // ts
            // 
            this.ts.Controls.Add(this.tsSoft);
            this.ts.Controls.Add(this.tsMidi);
            this.ts.Location = new System.Drawing.Point(11, 61);
            this.ts.Name = "ts";
            this.ts.SelectedIndex = 0;
            this.ts.Size = new System.Drawing.Size(454, 292);
            this.ts.TabIndex = 0;
            this.ts.SelectedIndexChanged += new System.EventHandler( this.ts_SelectedIndexChanged );
            // 
            // tsSoft
            // 
            this.tsSoft.Controls.Add(this.CmdLoadVsti);
            this.tsSoft.Controls.Add(this.FrameKnownVstIs);
            this.tsSoft.Controls.Add(this.TextSynthNameVstI);
            this.tsSoft.Controls.Add(this.label3);
            this.tsSoft.Controls.Add(this.LabelLoadingVsti);
            this.tsSoft.Location = new System.Drawing.Point(4, 22);
            this.tsSoft.Name = "tsSoft";
            this.tsSoft.Padding = new System.Windows.Forms.Padding(3);
            this.tsSoft.Size = new System.Drawing.Size(446, 266);
            this.tsSoft.TabIndex = 0;
            this.tsSoft.Text = "Software Instrument";
            this.tsSoft.UseVisualStyleBackColor = true;
            this.tsSoft.VisibleChanged += new System.EventHandler( this.tsSoft_VisibleChanged );
            // 
            // FrameKnownVstIs
            // 
            this.FrameKnownVstIs.Controls.Add(this.RegList);
            this.FrameKnownVstIs.Controls.Add(this.CmdBrowse);
            this.FrameKnownVstIs.Controls.Add(this.CmdRemoveRegEff);
            this.FrameKnownVstIs.Controls.Add(this.CmdShowSupportedVSTis);
            this.FrameKnownVstIs.Location = new System.Drawing.Point(9, 35);
            this.FrameKnownVstIs.Name = "FrameKnownVstIs";
            this.FrameKnownVstIs.Size = new System.Drawing.Size(430, 191);
            this.FrameKnownVstIs.TabIndex = 37;
            this.FrameKnownVstIs.TabStop = false;
            this.FrameKnownVstIs.Text = "Select one from this list of known VST-Instruments:";
            // 
            // RegList
            // 
            this.RegList.Location = new System.Drawing.Point(6, 19);
            this.RegList.Name = "RegList";
            this.RegList.Size = new System.Drawing.Size(418, 134);
            this.RegList.TabIndex = 0;
            // 
            // CmdBrowse
            // 
            this.CmdBrowse.Location = new System.Drawing.Point(6, 159);
            this.CmdBrowse.Name = "CmdBrowse";
            this.CmdBrowse.Size = new System.Drawing.Size(122, 25);
            this.CmdBrowse.TabIndex = 1;
            this.CmdBrowse.Text = "Add VSTi to list ...";
            this.CmdBrowse.Click += new System.EventHandler( this.CmdBrowse_Click );
            // 
            // CmdRemoveRegEff
            // 
            this.CmdRemoveRegEff.Location = new System.Drawing.Point(273, 159);
            this.CmdRemoveRegEff.Name = "CmdRemoveRegEff";
            this.CmdRemoveRegEff.Size = new System.Drawing.Size(151, 25);
            this.CmdRemoveRegEff.TabIndex = 3;
            this.CmdRemoveRegEff.Text = "Remove selected VSTi";
            this.CmdRemoveRegEff.Click += new System.EventHandler( this.CmdRemoveRegEff_Click );
            // 
            // TextSynthNameVstI
            // 
            this.TextSynthNameVstI.Location = new System.Drawing.Point(256, 12);
            this.TextSynthNameVstI.Name = "TextSynthNameVstI";
            this.TextSynthNameVstI.Size = new System.Drawing.Size(184, 20);
            this.TextSynthNameVstI.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(244, 25);
            this.label3.TabIndex = 34;
            this.label3.Text = "Name that describes the synthesizer to be added:";
            // 
            // LabelLoadingVsti
            // 
            this.LabelLoadingVsti.ForeColor = System.Drawing.Color.Red;
            this.LabelLoadingVsti.Location = new System.Drawing.Point(286, 238);
            this.LabelLoadingVsti.Name = "LabelLoadingVsti";
            this.LabelLoadingVsti.Size = new System.Drawing.Size(137, 18);
            this.LabelLoadingVsti.TabIndex = 2;
            this.LabelLoadingVsti.Text = "Loading VST-Instrument...";
            this.LabelLoadingVsti.Visible = false;
            // 
            // tsMidi
            // 
            this.tsMidi.Controls.Add(this.TextSynthNameMidi);
            this.tsMidi.Controls.Add(this.LabelSynthName);
            this.tsMidi.Controls.Add(this.FrameExtMidiSynth);
            this.tsMidi.Controls.Add(this.ComboMidiOutPort);
            this.tsMidi.Controls.Add(this.Label2);
            this.tsMidi.Location = new System.Drawing.Point(4, 22);
            this.tsMidi.Name = "tsMidi";
            this.tsMidi.Padding = new System.Windows.Forms.Padding(3);
            this.tsMidi.Size = new System.Drawing.Size(446, 266);
            this.tsMidi.TabIndex = 1;
            this.tsMidi.Text = "MIDI Synthesizer";
            this.tsMidi.UseVisualStyleBackColor = true;
            this.tsMidi.VisibleChanged += new System.EventHandler( this.tsMidi_VisibleChanged );
            // 
            // TextSynthNameMidi
            // 
            this.TextSynthNameMidi.Location = new System.Drawing.Point(258, 12);
            this.TextSynthNameMidi.Name = "TextSynthNameMidi";
            this.TextSynthNameMidi.Size = new System.Drawing.Size(182, 20);
            this.TextSynthNameMidi.TabIndex = 0;
            this.TextSynthNameMidi.TextChanged += new System.EventHandler( this.TextSynthNameMidi_TextChanged );
            // 
            // LabelSynthName
            // 
            this.LabelSynthName.Location = new System.Drawing.Point(6, 12);
            this.LabelSynthName.Name = "LabelSynthName";
            this.LabelSynthName.Size = new System.Drawing.Size(247, 25);
            this.LabelSynthName.TabIndex = 2;
            this.LabelSynthName.Text = "Name that describes the synthesizer to be added:";
            // 
            // FrameExtMidiSynth
            // 
            this.FrameExtMidiSynth.Controls.Add(this.CmdCreateNew);
            this.FrameExtMidiSynth.Controls.Add(this.ComboSynthClass);
            this.FrameExtMidiSynth.Controls.Add(this.CmdLoadExisting);
            this.FrameExtMidiSynth.Controls.Add(this.CmdImportInsFile);
            this.FrameExtMidiSynth.Location = new System.Drawing.Point(9, 81);
            this.FrameExtMidiSynth.Name = "FrameExtMidiSynth";
            this.FrameExtMidiSynth.Size = new System.Drawing.Size(431, 112);
            this.FrameExtMidiSynth.TabIndex = 8;
            this.FrameExtMidiSynth.TabStop = false;
            this.FrameExtMidiSynth.Text = "What Patch Library do you want to use to describe this synthesizer?  ";
            // 
            // ComboSynthClass
            // 
            this.ComboSynthClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboSynthClass.Location = new System.Drawing.Point(249, 21);
            this.ComboSynthClass.Name = "ComboSynthClass";
            this.ComboSynthClass.Size = new System.Drawing.Size(171, 21);
            this.ComboSynthClass.TabIndex = 0;
            // 
            // ComboMidiOutPort
            // 
            this.ComboMidiOutPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboMidiOutPort.Location = new System.Drawing.Point(12, 54);
            this.ComboMidiOutPort.Name = "ComboMidiOutPort";
            this.ComboMidiOutPort.Size = new System.Drawing.Size(428, 21);
            this.ComboMidiOutPort.TabIndex = 1;
            this.ComboMidiOutPort.SelectedIndexChanged += new System.EventHandler( this.ComboMidiOutPort_SelectedIndexChanged );
            // 
            // Label2
            // 
            this.Label2.Location = new System.Drawing.Point(6, 37);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(236, 25);
            this.Label2.TabIndex = 3;
            this.Label2.Text = "MIDI Out Port the synthesizer is connected to:";
            // 
            // CmdCancel
            // 
            this.CmdCancel.Location = new System.Drawing.Point(12, 359);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.Size = new System.Drawing.Size(454, 25);
            this.CmdCancel.TabIndex = 1;
            this.CmdCancel.Text = "Cancel this operation - I don\'t want to add a synthesizer right now";
            this.CmdCancel.Click += new System.EventHandler( this.CmdCancel_Click );
            // 
            // DlgAddSynth
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 394);
            this.ControlBox = false;
            this.Controls.Add(this.LabelHdr);
            this.Controls.Add(this.ts);
            this.Controls.Add(this.CmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgAddSynth";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Add a MIDI or VSTi Synthesizer";
            this.ts.ResumeLayout(false);
            this.tsSoft.ResumeLayout(false);
            this.tsSoft.PerformLayout();
            this.FrameKnownVstIs.ResumeLayout(false);
            this.tsMidi.ResumeLayout(false);
            this.tsMidi.PerformLayout();
            this.FrameExtMidiSynth.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // -----------------------------
        // Public methods	
        //
        // On entry:	
        //	iPort = if non -1, combo should initially show this port
        // On exit:	
        //	if user created a new synth, iSynthNew is set to the index of the new synth	
        //	iSynthNew == -1 means no synth was added
        public void ShowDlg(int iPort, ref int iSynthNew, ref bool fEdit)
        {
            byte b = 1;

            // Advanced mode means the simple-mode bit is clear. The byte b is 1 in advanced mode
            // and 0 otherwise, so the combo and label are visible only in advanced mode.
            bool fAdvancedMode = !RegUtilAs.TestRegBit(BIT_SIMPLE_MODE);

            if (!fAdvancedMode)
                b = 0;
            ComboMidiOutPort.Visible = Convert.ToBoolean(b);
            b = 1;
            if (!fAdvancedMode)
                b = 0;
            Label2.Visible = Convert.ToBoolean(b);

            // If setting the port index at the next step changes the selection,
            // ComboMidiOutPort_SelectedIndexChanged refills the class combo for that port.
            SynthMgr.FillMidiPortOutList(ComboMidiOutPort, 0);
            FillSynthClassCombo();

            SynthMgr.SetMidiOutPortListIndex(ComboMidiOutPort, iPort);

            // The results are reset before showing, so closing through Cancel reports -1 and
            // false.
            m_iSynthNew = -1;
            m_fEdit = false;
            UpdateControls();

            // ShowDialog blocks until a handler calls Close. Only then are the results copied out.
            this.ShowDialog();
            fEdit = m_fEdit;
            iSynthNew = m_iSynthNew;
        }

        // PURPOSE: Loads the SynthList combo with all the synthes available synth classes.	
        private void FillSynthClassCombo()
        {
            // A SoundFont port offers one entry with item data 0. Any other port gets the list
            // from SynthMgr.FillSynthList.
            if (SynthMgr.PortIsSfont(IPortSelected()))
            {
                ComboSynthClass.Items.Clear();
                ComboSynthClass.Items.Add(new AsBase.CItemData("SoundFont Device", 0));
            }
            else
                SynthMgr.FillSynthList(ComboSynthClass, 50, -1);

            // Selects the first class, so the create button uses it unless the user picks another.
            ComboSynthClass.SelectedIndex = 0;
        }

        // PURPOSE: returns the port selected in the ComboMidiOutPort combo	
        private int IPortSelected()
        {
            // In simple mode the result is port 0 when at least one port exists, otherwise -1.
            if (RegUtilAs.TestRegBit( BIT_SIMPLE_MODE ))
            {
                // SIMPLE MODE
                if (SynthMgr.PortCount() >= 1)
                    return 0;
            }
            else
            {
                if (ComboMidiOutPort.SelectedIndex >= 0)
                {
                    // Returns the item data of the selected entry, which is the port number rather
                    // than the list position. With nothing selected the result is -1.
                    int iPort = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboMidiOutPort);
                    // Logging only records the port, its flags, its SoundFont status and its name;
                    // it doesn't change the returned port.
                    if (LogUtil.IsLoggingActive())
                    {
                        string szPortName = "";
                        if (ComboMidiOutPort.SelectedItem != null)
                            szPortName = ComboMidiOutPort.SelectedItem.ToString();

                        LogUtil1.LogEntryCoded( 0x008b, 7671,
                            iPort,
                            SynthMgr.GetPortFlags(iPort),
                            SynthMgr.PortIsSfont(iPort),
                            szPortName);
                    }

                    return iPort;
                }
            }


            return -1;
        }

        // -----------------------------
        // Internal methods	
        //
        private void AfterConstructed()
        {
            // Runs after InitializeComponent, once all controls exist.
            LocalizeGen.LocalizeForm(this);
        }


        // PURPOSE: updates all the buttons	
        private void UpdateControls()
        {
            // A name of only spaces counts as empty and disables the three patch-library buttons
            // and the class combo. Only the MIDI tab's name box is checked.
            bool fEnabled = !string.IsNullOrEmpty(TextSynthNameMidi.Text.Trim());

            CmdCreateNew.Enabled = fEnabled;
            CmdImportInsFile.Enabled = fEnabled;
            CmdLoadExisting.Enabled = fEnabled;
            ComboSynthClass.Enabled = fEnabled;

            string szBase;
            // Tab index 0 is the Software Instrument page. Because this method runs on tab change,
            // the header follows the visible tab.
            if (ts.SelectedIndex == 0)
                szBase = "VST-Instruments are software synthesizers that can be downloaded from the Internet.";
            else
                szBase = "A Patch Library tells Anvil Studio the names of a synthesizer's instrument sounds and how to access them.";


            LabelHdr.Text = szBase + "  Once added, it is reloaded every time Anvil Studio is launched.";
            // The VST-Instrument list is refilled on every call, including each keystroke in the
            // MIDI name box.
            FillRegList("");
        }


        private void CmdCancel_Click( object sender, System.EventArgs e )
        {
            LogUtil1.LogControlClick(CmdCancel);

            // Leaves m_iSynthNew at -1, so ShowDlg reports that no synth was added.
            Close();
        }

        private void CmdCreateNew_Click( object sender, System.EventArgs e )
        {
            LogUtil1.LogControlClick(CmdCreateNew);

            // The class comes from the combo's item data. The path is empty because a new library
            // has no file. Only this handler trims the name; the import and load handlers pass it
            // as typed.
            int iClass = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboSynthClass);
            string szPath = "";

            int iSynth = SynthMgr.SynthAddInstance(iClass, TextSynthNameMidi.Text.Trim(), IPortSelected(), szPath);
            m_iSynthNew = iSynth;
            // A result of -1 means the add failed; the dialog stays open, and m_iSynthNew is still
            // set to -1.
            if (-1 != iSynth)
            {
                // Edit mode is reported back only for classes that are not load-only.
                if (!SynthMgr.SynthClassIsLoadOnly(SynthMgr.SynthIClass(iSynth)))
                    m_fEdit = true;
                SynthMgr.SynthOfIndex(m_iSynthNew).Path = "";
                Close();
            }
        }

        private void CmdImportInsFile_Click( object sender, System.EventArgs e )
        {
            LogUtil1.LogControlClick(CmdImportInsFile);

            int iPort = IPortSelected();
            // A negative port means nothing is selected in advanced mode, or no port exists in
            // simple mode. The user gets a warning and nothing is added.
            if (iPort < 0)
                ErrMgr.MsgWarning0("You must first select the MIDI Out port that this synthesizer is attached to.");
            else
            {
                string szPath = null;
                if (PageMgr.PromptPathSynth(ref szPath, 258, ""))
                {
                    MDI.UpdateAllInvalidRegions();

                    // An imported .INS file is always added under the class found for
                    // STR_PROGID_PLIB, with the chosen file as its path.
                    int iClass = SynthMgr.IClassOfProgId(AsK.STR_PROGID_PLIB);
                    int iSynth = SynthMgr.SynthAddInstance(iClass, TextSynthNameMidi.Text, iPort, szPath);
                    m_iSynthNew = iSynth;
                    if (-1 != iSynth)
                        Close();
                }
            }
        }
        private void CmdLoadExisting_Click( object sender, System.EventArgs e )
        {
            // The header is read in chunks into one reused buffer: 12 bytes of signature, then 2,
            // 15 and 6 bytes that are read past, then a 40-byte accessory id. That is 75 bytes in
            // all, and 41 bytes of buffer fits the largest chunk.
            byte[] aBuf = new byte[41];
            string szAccessoryId = "";
            string szHdr = null;
            int iClassNew;
            int iPort;
            int iSynth;
            string szName;
            string szPath = null;

            LogUtil1.LogControlClick(CmdLoadExisting);

            iPort = IPortSelected();
            if (iPort < 0)
                ErrMgr.MsgWarning0("You must first select the MIDI Out port that this synthesizer is attached to.");
            else
            {
                if (PageMgr.PromptPathSynth(ref szPath, 257, ""))
                {
                    try
                    {
                        BinaryReader f9 = new BinaryReader(File.Open(szPath, FileMode.Open, FileAccess.Read));

                        f9.Read(aBuf, 0, 12);
                        szHdr = AsBase.StrUtl.StrOfRgb(aBuf, 12);
                        f9.Read(aBuf, 0, 2);
                        f9.Read(aBuf, 0, 15);
                        f9.Read(aBuf, 0, 6);
                        f9.Read(aBuf, 0, 40);
                        szAccessoryId = AsBase.StrUtl.StrOfRgb(aBuf, 40);
                        f9.Close();
                    }
                    catch (FileNotFoundException)
                    {
                        ErrMgr.MsgWarningFileNotFound(szPath);
                        return;
                    }
                    catch (System.Exception)
                    {
                    }
                    // The signature must equal "MIDILIB 1.04" exactly; anything else, including
                    // null, gets the invalid-library warning.
                    if (szHdr != "MIDILIB 1.04")
                        ErrMgr.MsgWarning0("File \""+szPath + "\" is not a valid patch library.");
                    else
                    {
                        // Padding is trimmed before the accessory id is looked up as a prog id. A
                        // result of -1 means no class matches, and the warning names the id and
                        // the typed synth name.
                        szAccessoryId = szAccessoryId.Trim();
                        iClassNew = SynthMgr.IClassOfProgId(szAccessoryId);
                        szName = TextSynthNameMidi.Text;
                        if (-1 == iClassNew)
                            ErrMgr.MsgWarning0("This patch library is for an unsupported synthesizer.\r\nYou must first install the Anvil Studio patch library accessory id: " + szAccessoryId
                                + " for synthesizer " + szName);
                        else
                        {
                            // The new instance keeps the chosen .MLB path.
                            iSynth = SynthMgr.SynthAddInstance(iClassNew, szName, iPort, szPath);
                            m_iSynthNew = iSynth;
                            if (-1 != iSynth)
                                Close();
                        }
                    }
                }
            }
        }

        private void CmdShowSupportedVSTis_Click( object sender, System.EventArgs e )
        {
            PageMgr.ShowSupportedVSTis();
        }

        private void TextSynthNameMidi_TextChanged( object sender, System.EventArgs e )
        {
            UpdateControls();
        }

        private void ComboMidiOutPort_SelectedIndexChanged( object sender, System.EventArgs e )
        {
            // The class list depends on the port, because SoundFont ports offer only a single
            // entry.
            FillSynthClassCombo();
        }

        private void ts_SelectedIndexChanged( object sender, System.EventArgs e )
        {
            UpdateControls();
        }

        private void tsMidi_VisibleChanged( object sender, System.EventArgs e )
        {
            // Puts the cursor in the name box of the MIDI page when its visibility changes.
            TextSynthNameMidi.Focus();
        }

        private void tsSoft_VisibleChanged( object sender, System.EventArgs e )
        {
            TextSynthNameVstI.Focus();
        }

        /// <summary>
        /// Lets the user pick a VST file, load it, and check that it is an instrument before
        /// listing it.
        /// </summary>
        private void CmdBrowse_Click( object sender, System.EventArgs e )
        {
            AsNative.IVstEffect pEff;
            string szName;
            string szPath = "";

            if (PageMgr.PromptPathVst(ref szPath, 257))
            {
                LabelLoadingVsti.Visible = true;
                // Update forces the label to paint now, because LoadVst blocks the message loop
                // until it returns.
                LabelLoadingVsti.Update();
                pEff = DXUtil.LoadVst(szPath, true);
                LabelLoadingVsti.Visible = false;
                // A null result means loading failed, and nothing further happens.
                if (null != pEff)
                {
                    szName = pEff.Name;
                    if (!DXUtil.IsVsti(pEff))
                        ErrMgr.MsgWarning0(szName + " is a VST, not a VST-Instrument.");
                    else
                        FillRegList(szName);
                    // The COM object is released whether or not it turned out to be an instrument.
                    PageMgr.ReleaseComObject(pEff);
                }
            }
        }


        private void RegList_DoubleClick( object sender, System.EventArgs e )
        {
            // Behaves as the Load button, passing null sender and arguments.
            CmdLoadVsti_Click(null, null);
        }


        private void RegList_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
        {
            // Delete removes the selected entry unless Shift is held.
            if (e.KeyCode == Keys.Delete  &&  !AsBase.UiCtrl.IsShiftKeyPressed())
                DelSelectedReglistEntry();
        }

        private void CmdRemoveRegEff_Click( object sender, System.EventArgs e )
        {
            DelSelectedReglistEntry();
        }

        private void DelSelectedReglistEntry()
        {
            Microsoft.Win32.RegistryKey pKey;
            int iIndex = RegList.SelectedIndex;

            if (iIndex >= 0  &&  iIndex <= RegList.Items.Count)
            {
                int iFlags = AsBase.UiCtrl.ItemDataOfIndex(RegList, iIndex);
                // Only entries whose item data is -1 or -2 are removed. The value -2 opens the
                // native key and -1 the other one; the entry's text is the subkey deleted.
                if (iFlags == -1  ||  iFlags == -2)
                {
                    string szKeyname = RegList.Items[iIndex].ToString();
                    bool fNative = (iFlags == -2);
                    pKey = DXUtil.VstOpenAvailKey(fNative);

                    if (null != pKey)
                    {
                        RegUtil.RegDeleteKeyTree(pKey, szKeyname);
                        pKey.Close();
                        PageMgr.Dispose(pKey);
                        FillRegList("");
                        // Restores the selection at the same position, clamped to the new last
                        // item. For example, deleting index 2 of 3 leaves 2 items and selects
                        // index 1. An empty list disables the remove button.
                        if (iIndex >= RegList.Items.Count)
                            iIndex = RegList.Items.Count - 1;
                        if (iIndex >= 0)
                            RegList.SelectedIndex = iIndex;
                        else
                            CmdRemoveRegEff.Enabled = false;
                    }
                }
            }
        }
    }
}
