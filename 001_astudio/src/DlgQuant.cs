/*
 * A modal dialog that collects settings for aligning note timing, in one of three modes shown as
 * tabs: automatic snap-to-grid quantizing, manual tap-along tempo capture, and stretching or
 * compressing the selection's duration. ShowDlg loads the caller's ref values and remembered
 * static settings into the controls, then shows the form. CmdOk_Click turns the active tab's
 * controls back into the m_ fields. ShowDlg copies those fields out only if the dialog was not
 * cancelled. DoLayout resizes the tab control and the whole window after each tab or Advanced
 * change. The two stretch text handlers keep duration and fraction in step, using m_fIgnoreEvents
 * to stop them from triggering each other.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using asUiCtrls;
using AsBase;

namespace astudio
{
	public class DlgQuant : Form 
	{
        private IContainer components = null;

		private TabControl ts;
        private TabPage tsAuto;
        private Slider SliderStrength;
        private Slider SliderSensitivity;
        private Slider SliderRndDragOrPush;
        private CheckBox AllowQuintupletsCheck;
        private TextBox TextTmp;
        private Button CmdAdvanced;
        private Button CmdDefault;
        private CheckBox QuantDurCheck;
        private CheckBox AllowDottedCheck;
        private CheckBox AllowTripletsCheck;
        private ComboBox ComboResolutionStart;
        private ComboBox ComboResolutionDur;
        private Label LabelAdv_2;
        private Label LabelAdv_1;
        private Label LabelAdv_0;
        private Label LabelForceNotesToBegin;
        private TabPage tsManual;
        private TextBox TextPromptManual;
        private TextBox TextPromptStretch;
        private Button CmdCancel;
        private Button CmdOk;
        private int m_nlenStart;
        private int m_nlenDurRes;
        private int m_flags;
        private int m_iPercentStrength;
        private int m_iPercentSensitivity;
        private int m_iRndDragOrPush;
        private double m_scaleStretchCompress;
        private int m_flagsTempoMod;
        /// <summary>
        /// Defaults for the three advanced sliders; CmdDefault_Click and the non-advanced branch of
        /// CmdOk_Click use the same 100, 0, 0 values as literals.
        /// </summary>
        static public int DEFAULT_QUANT_STRENGTH = 100;
        static public int DEFAULT_QUANT_SENSITIVITY = 0;
        static public int DEFAULT_QUANT_DragOrPush = 0;
        private bool m_fCancel;
        /// <summary>
        /// These statics outlive a single dialog, so the last accepted advanced slider values and
        /// the last tab are restored the next time the dialog opens in this process.
        /// </summary>
        static private int s_iPercentStrength = DEFAULT_QUANT_STRENGTH;
        static private int s_iPercentSensitivity = DEFAULT_QUANT_SENSITIVITY;
        static private int s_iRndDragOrPush = DEFAULT_QUANT_DragOrPush;
        /// <summary>
        /// Tab indexes in the order the pages are added to ts; in stretch-only mode the other two
        /// pages are removed, so the stretch page then sits at index 0.
        /// </summary>
        static private int TAB_Automatic = 0;
        static private int TAB_Manual = 1;
        static private int TAB_StretchCompress = 2;
        static private int s_iTabPrev = 0;
        private bool m_fIgnoreEvents;
        private bool m_fAdvanced;
        private bool m_fStretchCompressOnly;
        private int m_ticksDurSelOrig;
        private int m_ticksDurSelCur;
        private Label LabelSelectUndo;
        private ToolTip ToolTip1;
        private TabPage tsStretch;
        private TextBox textDurSel;
        private Label labelDurTicks;
        private Label labelFractionSlash;
        private TextBox textScaleDenom;
        private TextBox textScaleNum;

        /// <summary>
        /// Bits of the flags value passed in and out of ShowDlg; 0x80 and 0x100 are read as local
        /// constants in ShowDlg.
        /// </summary>
        private const int QF_ALLOW_DOTTED = 0x01;
        private const int QF_ALLOW_TRIPLETS = 0x02;
        private const int QF_ALLOW_QUINTUPLETS = 0x04;
        private const int QF_UI_PROMPT = 0x10;
        private const int QF_QUANTIZE_DURATION = 0x20;
        private const int QF_STRETCH_COMPRESS_ONLY = 0x200;

        public DlgQuant()
        {
            // If InitializeComponent or AfterConstructed throws, the form is disposed so the
            // controls already created are released before the exception leaves the constructor.
            bool success = false;
            try
            {
                InitializeComponent();
                AfterConstructed();
                success = true;
            }
            finally
            {
                if (success == false)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns ToolTip1, and always runs the base Form
        /// disposal even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ts = new System.Windows.Forms.TabControl();
            this.tsAuto = new System.Windows.Forms.TabPage();
            this.LabelForceNotesToBegin = new System.Windows.Forms.Label();
            this.ComboResolutionStart = new System.Windows.Forms.ComboBox();
            this.ComboResolutionDur = new System.Windows.Forms.ComboBox();
            this.AllowDottedCheck = new System.Windows.Forms.CheckBox();
            this.AllowTripletsCheck = new System.Windows.Forms.CheckBox();
            this.AllowQuintupletsCheck = new System.Windows.Forms.CheckBox();
            this.QuantDurCheck = new System.Windows.Forms.CheckBox();
            this.CmdAdvanced = new System.Windows.Forms.Button();
            this.CmdDefault = new System.Windows.Forms.Button();
            this.LabelAdv_0 = new System.Windows.Forms.Label();
            this.LabelAdv_1 = new System.Windows.Forms.Label();
            this.LabelAdv_2 = new System.Windows.Forms.Label();
            this.SliderStrength = new asUiCtrls.Slider();
            this.SliderSensitivity = new asUiCtrls.Slider();
            this.SliderRndDragOrPush = new asUiCtrls.Slider();
            this.TextTmp = new System.Windows.Forms.TextBox();
            this.tsManual = new System.Windows.Forms.TabPage();
            this.TextPromptManual = new System.Windows.Forms.TextBox();
            this.TextPromptStretch = new System.Windows.Forms.TextBox();
            this.tsStretch = new System.Windows.Forms.TabPage();
            this.labelFractionSlash = new System.Windows.Forms.Label();
            this.textScaleDenom = new System.Windows.Forms.TextBox();
            this.textScaleNum = new System.Windows.Forms.TextBox();
            this.textDurSel = new System.Windows.Forms.TextBox();
            this.labelDurTicks = new System.Windows.Forms.Label();
            this.CmdCancel = new System.Windows.Forms.Button();
            this.CmdOk = new System.Windows.Forms.Button();
            this.LabelSelectUndo = new System.Windows.Forms.Label();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ts.SuspendLayout();
            this.tsAuto.SuspendLayout();
            this.tsManual.SuspendLayout();
            this.tsStretch.SuspendLayout();
            this.SuspendLayout();
            // 
            // ts
            // 
            this.ts.Controls.Add(this.tsAuto);
            this.ts.Controls.Add(this.tsManual);
            this.ts.Controls.Add(this.tsStretch);
            this.ts.Location = new System.Drawing.Point(0, 0);
            this.ts.Name = "ts";
            this.ts.SelectedIndex = 0;
            this.ts.Size = new System.Drawing.Size(454, 284);
            this.ts.TabIndex = 1;
            this.ts.SelectedIndexChanged += new System.EventHandler(this.ts_SelectedIndexChanged);
            // 
            // tsAuto
            // 
            this.tsAuto.Controls.Add(this.LabelForceNotesToBegin);
            this.tsAuto.Controls.Add(this.ComboResolutionStart);
            this.tsAuto.Controls.Add(this.ComboResolutionDur);
            this.tsAuto.Controls.Add(this.AllowDottedCheck);
            this.tsAuto.Controls.Add(this.AllowTripletsCheck);
            this.tsAuto.Controls.Add(this.AllowQuintupletsCheck);
            this.tsAuto.Controls.Add(this.QuantDurCheck);
            this.tsAuto.Controls.Add(this.CmdAdvanced);
            this.tsAuto.Controls.Add(this.CmdDefault);
            this.tsAuto.Controls.Add(this.LabelAdv_0);
            this.tsAuto.Controls.Add(this.LabelAdv_1);
            this.tsAuto.Controls.Add(this.LabelAdv_2);
            this.tsAuto.Controls.Add(this.SliderStrength);
            this.tsAuto.Controls.Add(this.SliderSensitivity);
            this.tsAuto.Controls.Add(this.SliderRndDragOrPush);
            this.tsAuto.Controls.Add(this.TextTmp);
            this.tsAuto.Location = new System.Drawing.Point(4, 22);
            this.tsAuto.Name = "tsAuto";
            this.tsAuto.Size = new System.Drawing.Size(446, 258);
            this.tsAuto.TabIndex = 0;
            this.tsAuto.Text = "Automatic \"Snap to Grid\"";
            // 
            // LabelForceNotesToBegin
            // 
            this.LabelForceNotesToBegin.Location = new System.Drawing.Point(8, 13);
            this.LabelForceNotesToBegin.Name = "LabelForceNotesToBegin";
            this.LabelForceNotesToBegin.Size = new System.Drawing.Size(145, 17);
            this.LabelForceNotesToBegin.TabIndex = 15;
            this.LabelForceNotesToBegin.Text = "Force notes to begin on:";
            // 
            // ComboResolutionStart
            // 
            this.ComboResolutionStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboResolutionStart.Location = new System.Drawing.Point(162, 13);
            this.ComboResolutionStart.Name = "ComboResolutionStart";
            this.ComboResolutionStart.Size = new System.Drawing.Size(284, 21);
            this.ComboResolutionStart.TabIndex = 0;
            // 
            // ComboResolutionDur
            // 
            this.ComboResolutionDur.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboResolutionDur.Location = new System.Drawing.Point(162, 45);
            this.ComboResolutionDur.Name = "ComboResolutionDur";
            this.ComboResolutionDur.Size = new System.Drawing.Size(284, 21);
            this.ComboResolutionDur.TabIndex = 2;
            // 
            // AllowDottedCheck
            // 
            this.AllowDottedCheck.Location = new System.Drawing.Point(16, 61);
            this.AllowDottedCheck.Name = "AllowDottedCheck";
            this.AllowDottedCheck.Size = new System.Drawing.Size(171, 17);
            this.AllowDottedCheck.TabIndex = 3;
            this.AllowDottedCheck.Text = "Allow Dotted Notes";
            this.ToolTip1.SetToolTip(this.AllowDottedCheck, "If not checked, no dotted notes will occur");
            // 
            // AllowTripletsCheck
            // 
            this.AllowTripletsCheck.Location = new System.Drawing.Point(16, 77);
            this.AllowTripletsCheck.Name = "AllowTripletsCheck";
            this.AllowTripletsCheck.Size = new System.Drawing.Size(171, 17);
            this.AllowTripletsCheck.TabIndex = 4;
            this.AllowTripletsCheck.Text = "Allow Triplets";
            this.ToolTip1.SetToolTip(this.AllowTripletsCheck, "If not checked, no triplet notes will occur");
            // 
            // AllowQuintupletsCheck
            // 
            this.AllowQuintupletsCheck.Location = new System.Drawing.Point(16, 93);
            this.AllowQuintupletsCheck.Name = "AllowQuintupletsCheck";
            this.AllowQuintupletsCheck.Size = new System.Drawing.Size(171, 17);
            this.AllowQuintupletsCheck.TabIndex = 5;
            this.AllowQuintupletsCheck.Text = "Allow Quintuplets";
            this.ToolTip1.SetToolTip(this.AllowQuintupletsCheck, "If not checked, no quintuplet notes will occur");
            // 
            // QuantDurCheck
            // 
            this.QuantDurCheck.Location = new System.Drawing.Point(16, 45);
            this.QuantDurCheck.Name = "QuantDurCheck";
            this.QuantDurCheck.Size = new System.Drawing.Size(219, 17);
            this.QuantDurCheck.TabIndex = 1;
            this.QuantDurCheck.Text = "Quantize note durations";
            this.ToolTip1.SetToolTip(this.QuantDurCheck, "If not checked, note durations will not be changed");
            this.QuantDurCheck.Click += new System.EventHandler(this.QuantDurCheck_Click);
            // 
            // CmdAdvanced
            // 
            this.CmdAdvanced.Location = new System.Drawing.Point(348, 118);
            this.CmdAdvanced.Name = "CmdAdvanced";
            this.CmdAdvanced.Size = new System.Drawing.Size(98, 25);
            this.CmdAdvanced.TabIndex = 10;
            this.CmdAdvanced.Text = "Advanced >";
            this.CmdAdvanced.Click += new System.EventHandler(this.CmdAdvanced_Click);
            // 
            // CmdDefault
            // 
            this.CmdDefault.Location = new System.Drawing.Point(348, 153);
            this.CmdDefault.Name = "CmdDefault";
            this.CmdDefault.Size = new System.Drawing.Size(98, 25);
            this.CmdDefault.TabIndex = 10;
            this.CmdDefault.Text = "Default";
            this.ToolTip1.SetToolTip(this.CmdDefault, "Reset this window's settings to their default values");
            this.CmdDefault.Click += new System.EventHandler(this.CmdDefault_Click);
            // 
            // LabelAdv_0
            // 
            this.LabelAdv_0.Location = new System.Drawing.Point(25, 150);
            this.LabelAdv_0.Name = "LabelAdv_0";
            this.LabelAdv_0.Size = new System.Drawing.Size(105, 16);
            this.LabelAdv_0.TabIndex = 10;
            this.LabelAdv_0.Text = "Strength: ";
            this.LabelAdv_0.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // LabelAdv_1
            // 
            this.LabelAdv_1.Location = new System.Drawing.Point(25, 166);
            this.LabelAdv_1.Name = "LabelAdv_1";
            this.LabelAdv_1.Size = new System.Drawing.Size(105, 16);
            this.LabelAdv_1.TabIndex = 11;
            this.LabelAdv_1.Text = "Sensitivity: ";
            this.LabelAdv_1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // LabelAdv_2
            // 
            this.LabelAdv_2.Location = new System.Drawing.Point(25, 182);
            this.LabelAdv_2.Name = "LabelAdv_2";
            this.LabelAdv_2.Size = new System.Drawing.Size(105, 16);
            this.LabelAdv_2.TabIndex = 12;
            this.LabelAdv_2.Text = "Trail / Lead beat: ";
            this.LabelAdv_2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SliderStrength
            // 
            this.SliderStrength.AutoScale = false;
            this.SliderStrength.BorderColor = System.Drawing.Color.DarkGray;
            this.SliderStrength.Image = 0;
            this.SliderStrength.Location = new System.Drawing.Point(129, 150);
            this.SliderStrength.Maximum = 100;
            this.SliderStrength.Minimum = 0;
            this.SliderStrength.Name = "SliderStrength";
            this.SliderStrength.Sensitivity = 50;
            this.SliderStrength.Size = new System.Drawing.Size(202, 17);
            this.SliderStrength.Style = 0;
            this.SliderStrength.TabIndex = 7;
            this.ToolTip1.SetToolTip(this.SliderStrength, "% to move notes to their ideal.  Move left to retain human touch.  Move right for more precision.");
            this.SliderStrength.Value = 0;
            this.SliderStrength.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderAnv1_Scroll);
            this.SliderStrength.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderAnv1_MouseDown);
            this.SliderStrength.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderAnv1_MouseUp);
            this.SliderStrength.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SliderAnv1_KeyDown);
            // 
            // SliderSensitivity
            // 
            this.SliderSensitivity.AutoScale = false;
            this.SliderSensitivity.BorderColor = System.Drawing.Color.DarkGray;
            this.SliderSensitivity.Image = 0;
            this.SliderSensitivity.Location = new System.Drawing.Point(129, 166);
            this.SliderSensitivity.Maximum = 100;
            this.SliderSensitivity.Minimum = 0;
            this.SliderSensitivity.Name = "SliderSensitivity";
            this.SliderSensitivity.Sensitivity = 50;
            this.SliderSensitivity.Size = new System.Drawing.Size(202, 17);
            this.SliderSensitivity.Style = 0;
            this.SliderSensitivity.TabIndex = 8;
            this.ToolTip1.SetToolTip(this.SliderSensitivity, "Move left to affect all notes.  Move right to only alter notes that are far from their ideal.");
            this.SliderSensitivity.Value = 0;
            this.SliderSensitivity.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderAnv1_Scroll);
            this.SliderSensitivity.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderAnv1_MouseDown);
            this.SliderSensitivity.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderAnv1_MouseUp);
            this.SliderSensitivity.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SliderAnv1_KeyDown);
            // 
            // SliderRndDragOrPush
            // 
            this.SliderRndDragOrPush.AutoScale = false;
            this.SliderRndDragOrPush.BorderColor = System.Drawing.Color.DarkGray;
            this.SliderRndDragOrPush.Image = 0;
            this.SliderRndDragOrPush.Location = new System.Drawing.Point(129, 182);
            this.SliderRndDragOrPush.Maximum = 100;
            this.SliderRndDragOrPush.Minimum = 0;
            this.SliderRndDragOrPush.Name = "SliderRndDragOrPush";
            this.SliderRndDragOrPush.Sensitivity = 50;
            this.SliderRndDragOrPush.Size = new System.Drawing.Size(202, 17);
            this.SliderRndDragOrPush.Style = 0;
            this.SliderRndDragOrPush.TabIndex = 9;
            this.ToolTip1.SetToolTip(this.SliderRndDragOrPush, "Move left/right to cause notes to occur a random amount before/after their precise time.");
            this.SliderRndDragOrPush.Value = 0;
            this.SliderRndDragOrPush.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderAnv1_Scroll);
            this.SliderRndDragOrPush.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderAnv1_MouseDown);
            this.SliderRndDragOrPush.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderAnv1_MouseUp);
            this.SliderRndDragOrPush.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SliderAnv1_KeyDown);
            // 
            // TextTmp
            // 
            this.TextTmp.Location = new System.Drawing.Point(32, 118);
            this.TextTmp.Name = "TextTmp";
            this.TextTmp.Size = new System.Drawing.Size(33, 20);
            this.TextTmp.TabIndex = 6;
            this.TextTmp.Visible = false;
            // 
            // tsManual
            // 
            this.tsManual.Controls.Add(this.TextPromptManual);
            this.tsManual.Location = new System.Drawing.Point(4, 22);
            this.tsManual.Name = "tsManual";
            this.tsManual.Size = new System.Drawing.Size(446, 340);
            this.tsManual.TabIndex = 1;
            this.tsManual.Text = "Manual";
            // 
            // TextPromptManual
            // 
            this.TextPromptManual.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TextPromptManual.Location = new System.Drawing.Point(8, 13);
            this.TextPromptManual.Multiline = true;
            this.TextPromptManual.Name = "TextPromptManual";
            this.TextPromptManual.ReadOnly = true;
            this.TextPromptManual.Size = new System.Drawing.Size(438, 175);
            this.TextPromptManual.TabIndex = 20;
            // 
            // tsStretch
            // 
            this.tsStretch.Controls.Add(this.TextPromptStretch);
            this.tsStretch.Controls.Add(this.labelFractionSlash);
            this.tsStretch.Controls.Add(this.textScaleDenom);
            this.tsStretch.Controls.Add(this.textScaleNum);
            this.tsStretch.Controls.Add(this.textDurSel);
            this.tsStretch.Controls.Add(this.labelDurTicks);
            this.tsStretch.Location = new System.Drawing.Point(4, 22);
            this.tsStretch.Name = "tsStretch";
            this.tsStretch.Text = "Stretch / Compress Time";
            this.tsStretch.Size = new System.Drawing.Size(446, 258);
            this.tsStretch.TabIndex = 2;
            // 
            // TextPromptStretch
            // 
            this.TextPromptStretch.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TextPromptStretch.Location = new System.Drawing.Point(8, 13);
            this.TextPromptStretch.Multiline = true;
            this.TextPromptStretch.Name = "TextPromptStretch";
            this.TextPromptStretch.ReadOnly = true;
            this.TextPromptStretch.Size = new System.Drawing.Size(438, 50);
            this.TextPromptStretch.TabStop = false;
            // 
            // labelFractionSlash
            // 
            this.labelFractionSlash.AutoSize = true;
            this.labelFractionSlash.Location = new System.Drawing.Point(378, 18);
            this.labelFractionSlash.Name = "labelFractionSlash";
            this.labelFractionSlash.Size = new System.Drawing.Size(12, 13);
            this.labelFractionSlash.TabIndex = 4;
            this.labelFractionSlash.Text = "/";
            // 
            // textScaleDenom
            // 
            this.textScaleDenom.Location = new System.Drawing.Point(395, 15);
            this.textScaleDenom.Name = "textScaleDenom";
            this.textScaleDenom.Size = new System.Drawing.Size(40, 20);
            this.textScaleDenom.TabIndex = 3;
            this.textScaleDenom.TextChanged += new System.EventHandler(this.textScale_TextChanged);
            // 
            // textScaleNum
            // 
            this.textScaleNum.Location = new System.Drawing.Point(335, 15);
            this.textScaleNum.Name = "textScaleNum";
            this.textScaleNum.Size = new System.Drawing.Size(40, 20);
            this.textScaleNum.TabIndex = 2;
            this.textScaleNum.TextChanged += new System.EventHandler(this.textScale_TextChanged);
            // 
            // textDurSel
            // 
            this.textDurSel.Location = new System.Drawing.Point(182, 15);
            this.textDurSel.Name = "textDurSel";
            this.textDurSel.Size = new System.Drawing.Size(103, 20);
            this.textDurSel.TabIndex = 1;
            this.textDurSel.TextChanged += new System.EventHandler(this.textDurSel_TextChanged);
            // 
            // labelDurTicks
            // 
            this.labelDurTicks.AutoSize = true;
            this.labelDurTicks.Location = new System.Drawing.Point(11, 19);
            this.labelDurTicks.Name = "labelDurTicks";
            this.labelDurTicks.Size = new System.Drawing.Size(155, 13);
            this.labelDurTicks.TabIndex = 0;
            this.labelDurTicks.Text = "Duration (measures:beats:ticks)";
            // 
            // CmdCancel
            // 
            this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CmdCancel.Location = new System.Drawing.Point(385, 316);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.Size = new System.Drawing.Size(67, 25);
            this.CmdCancel.TabIndex = 1;
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            // 
            // CmdOk
            // 
            this.CmdOk.Location = new System.Drawing.Point(312, 316);
            this.CmdOk.Name = "CmdOk";
            this.CmdOk.Size = new System.Drawing.Size(67, 25);
            this.CmdOk.TabIndex = 0;
            this.CmdOk.Text = "OK";
            this.CmdOk.Click += new System.EventHandler(this.CmdOk_Click);
            // 
            // LabelSelectUndo
            // 
            this.LabelSelectUndo.Location = new System.Drawing.Point(8, 291);
            this.LabelSelectUndo.Name = "LabelSelectUndo";
            this.LabelSelectUndo.Size = new System.Drawing.Size(260, 41);
            this.LabelSelectUndo.TabIndex = 32;
            this.LabelSelectUndo.Text = "Note:  If you are unhappy with the results, select Undo from the Edit menu";
            // 
            // DlgQuant
            // 
            this.AcceptButton = this.CmdOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CmdCancel;
            this.ControlBox = false;
            this.Controls.Add(this.ts);
            this.Controls.Add(this.CmdOk);
            this.Controls.Add(this.CmdCancel);
            this.Controls.Add(this.LabelSelectUndo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgQuant";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Align Notes / Quantize Track";
            this.ClientSize = new System.Drawing.Size(458, 345);
            this.ts.ResumeLayout(false);
            this.tsAuto.ResumeLayout(false);
            this.tsAuto.PerformLayout();
            this.tsManual.ResumeLayout(false);
            this.tsManual.PerformLayout();
            this.tsStretch.ResumeLayout(false);
            this.tsStretch.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		/// <summary>
		/// Returns true when OK closed the dialog, and only then writes the edited values back to
		/// the ref parameters; on cancel they keep the caller's values, except flagsTempoMod, which
		/// is reset to 0 up front either way. The slider positions come from the static fields, not
		/// from the incoming percent parameters.
		/// </summary>
		public bool ShowDlg(ref int nlenStart, ref int nlenDurRes, ref int flags
            , ref int iPercentStrength, ref int iPercentSensitivity, ref int iRndDragOrPush
            , ref int flagsTempoMod, int ticksDurSel, ref double scaleStretchCompress)
		{
            m_fIgnoreEvents = false;
            // Must be set before textDurSel.Text is assigned below, because that assignment raises
            // textDurSel_TextChanged, which divides by this value to fill the fraction fields (the
            // original duration gives 1/1).
            m_ticksDurSelOrig = ticksDurSel;

            int BIT_ALL_NOTES = (int)0x80;
            int BIT_ALL_TRACKS = (int)0x100; // IN PROMPT.CPP: bIsAllNotes, bIsAllTracks,

            flagsTempoMod = 0;
			
			{
			    string strSel;
				// These two bits only choose the wording of the stretch prompt, for example "all
				// notes in all tracks of this song." when both are set.
				if ((flags & BIT_ALL_NOTES) != 0)
					strSel = "all";
				else
                    strSel = "the selected";

				string strDescribeNotes;
				if ((flags & BIT_ALL_TRACKS) == 0)
					strDescribeNotes = strSel + " notes in this track.";
				else
					strDescribeNotes = strSel + " notes in all tracks of this song.";

				TextPromptStretch.Text = "Stretch or Compress the time for " + strDescribeNotes + "\r\n"
					+ "You can change the duration field, or the fraction fields and then press OK.";
			}

			// fill popup lists with note sizes: 1, 2, 4, etc.
			FillResList( ComboResolutionStart );
			// Each combo item carries a QCODE value as item data, and SetListIndexOfItemData
			// selects the item whose data matches the incoming note length.
			FillResList( ComboResolutionDur );

			UiCtrl.SetListIndexOfItemData( ComboResolutionStart, nlenStart );
			UiCtrl.SetListIndexOfItemData( ComboResolutionDur, nlenDurRes );
			UiCtrl.SetCheckBox( AllowDottedCheck, (flags & QF_ALLOW_DOTTED) != 0  );
			UiCtrl.SetCheckBox( AllowTripletsCheck, (flags & QF_ALLOW_TRIPLETS) != 0  );
			UiCtrl.SetCheckBox( AllowQuintupletsCheck, (flags & QF_ALLOW_QUINTUPLETS) != 0  );
			UiCtrl.SetCheckBox( QuantDurCheck, (flags & QF_QUANTIZE_DURATION) != 0  );
			ComboResolutionDur.Visible = (flags & QF_QUANTIZE_DURATION) != 0;
			
			m_fAdvanced = RegUtilAs.TestRegBit(RegInfo.bQuant_fAdvanced);

			bool fOnlyStretchCompress = (flags & QF_STRETCH_COMPRESS_ONLY) != 0;
			m_fStretchCompressOnly = fOnlyStretchCompress;
			// Only the stretch page remains, so ts.SelectedIndex becomes 0, the same as
			// TAB_Automatic; that is why CmdOk_Click and DoLayout test m_fStretchCompressOnly
			// before the tab index.
			if (fOnlyStretchCompress)
			{
				Text = " ";  // IN OTHER CASE, TEXT IS SET IN AfterConstructed
				ts.Controls.Remove(tsAuto);
				ts.Controls.Remove(tsManual);
			}
			else
			{
				// Selecting a different tab raises ts_SelectedIndexChanged; DoLayout is still
				// called next because restoring the same index raises no event.
				ts.SelectedIndex = s_iTabPrev;
			}

			DoLayout();
			
			SliderStrength.Value = s_iPercentStrength;
			SliderSensitivity.Value = s_iPercentSensitivity;

			// The range is widened to -50..50 before the value is set, since the designer range of
			// 0..100 would not hold a negative remembered value.
			SliderRndDragOrPush.Minimum = -50;
			SliderRndDragOrPush.Maximum = 50;
			SliderRndDragOrPush.Value = s_iRndDragOrPush;

            textDurSel.Text = SeqMgr.FormatTimeOfTicks(ticksDurSel, true, 0);

            // store incoming param values in fields that will later be used by CmdOk_Click computation

            m_flags = flags;
            m_flagsTempoMod = flagsTempoMod;

            m_iPercentStrength = iPercentStrength;
            m_iPercentSensitivity = iPercentSensitivity;
            m_iRndDragOrPush = iRndDragOrPush;

            m_nlenStart = nlenStart;
            m_nlenDurRes = nlenDurRes;



			// ShowDialog blocks until Close is called; the Cancel button, which Escape also
			// triggers through CancelButton, sets m_fCancel first.
			MDI.CenterWindowInMDI(this);

			m_fCancel = false;
			ShowDialog();

			if (!m_fCancel)
			{
				nlenStart = m_nlenStart;
				nlenDurRes = m_nlenDurRes;
				flags = m_flags;
				iPercentStrength = m_iPercentStrength;
				iPercentSensitivity = m_iPercentSensitivity;
				iRndDragOrPush = m_iRndDragOrPush;
                flagsTempoMod = m_flagsTempoMod;
                scaleStretchCompress = m_scaleStretchCompress;
			}

			return !m_fCancel;
        }


        private void AfterConstructed()
        {
            // Runs once from the constructor, before ShowDlg fills in any text.
            LocalizeGen.LocalizeForm(this);

            PageMgr.DefaultCtlProperties(SliderStrength, 0);
            PageMgr.DefaultCtlProperties(SliderSensitivity, 0);
            PageMgr.DefaultCtlProperties(SliderRndDragOrPush, 0);
        }

		private void FillResList(ComboBox cb)
		{
			// Cleared first because ShowDlg calls this for both combos on every show, and repeated
			// calls must not add duplicate entries.
			cb.Items.Clear();
			UiCtrl.CtrlAddItem(cb, "Quarter (1/4) Note", (int)(QCODE.QN_QUARTER));
			UiCtrl.CtrlAddItem(cb, "Eighth (1/8th) Note", (int)(QCODE.QN_EIGHTH));
			UiCtrl.CtrlAddItem(cb, "Sixteenth (1/16) Note", (int)(QCODE.QN_SIXTEENTH));
			UiCtrl.CtrlAddItem(cb, "Thirty-second (1/32) Note", (int)(QCODE.QN_32ND));
			UiCtrl.CtrlAddItem(cb, "Sixth-fourth (1/64) Note", (int)(QCODE.QN_64TH));
		}

		private void CmdCancel_Click(object sender, EventArgs e)
		{
			m_fCancel = true;
			this.Close();
		}

		private void CmdAdvanced_Click(object sender, EventArgs e)
        {
            bool fAdvanced = !m_fAdvanced;
            m_fAdvanced = fAdvanced;

            RegUtilAs.SetRegBitTo(RegInfo.bQuant_fAdvanced, fAdvanced);
			
			DoLayout();
		}

		/// <summary>
		/// Resets the controls only; the static slider values change only when OK is pressed on the
		/// Automatic tab with Advanced on.
		/// </summary>
		private void CmdDefault_Click(object sender, EventArgs e)
		{
			UiCtrl.SetListIndexOfItemData(ComboResolutionStart, (int)QCODE.QN_SIXTEENTH);
			UiCtrl.SetListIndexOfItemData(ComboResolutionDur, (int)QCODE.QN_SIXTEENTH);
			UiCtrl.SetCheckBox(AllowDottedCheck, true);
			UiCtrl.SetCheckBox(AllowTripletsCheck, false);
			UiCtrl.SetCheckBox(AllowQuintupletsCheck, false);
			UiCtrl.SetCheckBox(QuantDurCheck, false);

			SliderStrength.Value = 100;
			SliderSensitivity.Value = 0;
			SliderRndDragOrPush.Value = 0;

		}

		private void CmdOk_Click(object sender, EventArgs e)
		{
			// A duration that cannot be parsed gives a negative tick count; focus goes back to the
			// field and the dialog stays open for correction.
			if (m_fStretchCompressOnly || ts.SelectedIndex == TAB_StretchCompress)
            {
                int ticksDurNew = SeqMgr.ParseTime1(textDurSel.Text, 0, true, true, 0);
                m_ticksDurSelCur = ticksDurNew;
                if (ticksDurNew < 0)
                {
                    UiCtrl.SetCtrlFocus(textDurSel);
                    return; // note, unlike these methods described below, we only call return, not Close()
                }
            }

            // Stays 1.0 for the Automatic and Manual tabs, so only the stretch path reports a real
            // scale.
            m_scaleStretchCompress = 1.0;
			if (!m_fStretchCompressOnly && ts.SelectedIndex != TAB_StretchCompress)
            {
                if (ts.SelectedIndex == TAB_Automatic)
                {
                    m_nlenStart = UiCtrl.ItemDataOfSelectedIndex(ComboResolutionStart);
                    m_nlenDurRes = UiCtrl.ItemDataOfSelectedIndex(ComboResolutionDur);
                    // Keeps only 0x40, 0x80 and 0x100 and clears the allow, prompt, duration and
                    // stretch-only bits before rebuilding them from the checkboxes. For example,
                    // 0x1A5 becomes 0x180, then QF_UI_PROMPT is added.
                    m_flags &= 0x1C0;		// remove any existing allow bits
                    m_flags |= QF_UI_PROMPT;
                    if (UiCtrl.TestCheckBox(AllowDottedCheck))
                        m_flags |= QF_ALLOW_DOTTED;
                    if (UiCtrl.TestCheckBox(AllowTripletsCheck))
                        m_flags |= QF_ALLOW_TRIPLETS;
                    if (UiCtrl.TestCheckBox(AllowQuintupletsCheck))
                        m_flags |= QF_ALLOW_QUINTUPLETS;
                    if (UiCtrl.TestCheckBox(QuantDurCheck))
                        m_flags |= QF_QUANTIZE_DURATION;

                    // With Advanced hidden, the fixed values 100, 0 and 0 are sent no matter where
                    // the sliders sit, and the remembered values are left untouched.
                    if (m_fAdvanced)
                    {
                        s_iPercentStrength = SliderStrength.Value;
                        s_iPercentSensitivity = SliderSensitivity.Value;
                        s_iRndDragOrPush = SliderRndDragOrPush.Value;

                        m_iPercentStrength = s_iPercentStrength;
                        m_iPercentSensitivity = s_iPercentSensitivity;
                        m_iRndDragOrPush = s_iRndDragOrPush;
                    }
                    else
                    {
                        m_iPercentStrength = 100;
                        m_iPercentSensitivity = 0;
                        m_iRndDragOrPush = 0;
                    }
                }
                else
                {
                    // The Manual tab changes no other outputs; flags, lengths and percents go back
                    // as they came in.
                    m_flagsTempoMod = 2;
                }

            }
            else
            {
                // The ratio of new to original ticks; for example, 2880 over an original 1920
                // gives 1.5. m_ticksDurSelCur was just refreshed above from the text field.
                m_scaleStretchCompress = (double)m_ticksDurSelCur/(double)m_ticksDurSelOrig;
            }

            this.Close();
		}

		/// <summary>
		/// Works out the lowest control that must show on the current page (yLayoutBottom). It then
		/// stacks the tab control, the undo note and the OK and Cancel buttons below it, and sizes
		/// the client area to fit.
		/// </summary>
		private void DoLayout()
		{
            int yLayoutBottom = 0;
            var idsAdvancedCaption = LS.lsAdvanced_YesLayout;	// "Advanced >"

            if (!m_fStretchCompressOnly && ts.SelectedIndex != TAB_StretchCompress)
            {
                if (ts.SelectedIndex == TAB_Automatic)
                {
                    // Without Advanced, the tab control ends just below the Advanced button, so
                    // the slider rows and the Default button, placed lower on the page, are cut
                    // off rather than hidden.
                    yLayoutBottom = CmdAdvanced.Bottom;
                    if (m_fAdvanced)
                    {
                        yLayoutBottom = LabelAdv_2.Bottom;  // last control in tab
                        idsAdvancedCaption = LS.lsLess_YesLayout; // "Less >"
                    }
                }
                else if (ts.SelectedIndex == TAB_Manual)
                {
                    string strMidiKey = "";
                    string strMidiAccurate = "";
                    string strSlowTempo = "";

                    // The MIDI keyboard hint is added only when at least one MIDI input device is
                    // present.
                    if (SynthMgr.MidiInDeviceCount() > 0)
                    {
                        strMidiKey = "a key on an external MIDI keyboard or\r\n";
                        strMidiAccurate = "Pressing a key on a MIDI keyboard results in more accurate timing than pressing the Ctrl key.\r\n";
                    }

                    // Larger microseconds per quarter note means a slower tempo; the hint is added
                    // when the current value is at least the value for 60 beats per minute.
                    if (SeqMgr.TempoUsecPerQnote() >= SeqMgr.ConvertTempoBpqToUsecPerQNote(60))
                        strSlowTempo = "This is easier if you first set the song's tempo to 60 Beats per Minute or lower.\r\n";

                    TextPromptManual.Text = "Use this to change the timing of notes so they look better on the staff.\r\n"
                        + "When you press OK, the song will play, and while the song plays, press\r\n"
                        + strMidiKey
                        + "the CTRL key at the start of each quarter-note beat, NOT including the first beat.\r\n"
                        + strMidiAccurate
                        + strSlowTempo
                        + "\r\nAfter this completes, try selecting this menu again, but next time\r\n"
                        + "use the Automatic tab to clean up any timing mistakes you make in this process.\r\n\r\n"
                        + "If you would rather keep the notes as they are, but sync them to some audio source\r\n"
                        + "try selecting the menu Edit / Tempo Map...\r\n\r\n"
                        + "Press OK when you are ready to start playing and tapping quarter-note beats.";

                    yLayoutBottom = TextPromptManual.Bottom + 5;
                }
            }
            else
            {
                // The stretch fields are placed on one row just under the prompt text, whose
                // height is set by the designer.
                int yTop = TextPromptStretch.Bottom + 5;
                labelDurTicks.Top = yTop;
                textDurSel.Top = yTop;

                textScaleNum.Top = yTop;
                labelFractionSlash.Top = yTop;
                textScaleDenom.Top = yTop;

                yLayoutBottom = textDurSel.Bottom;
            }

            Localize1.SetCtrlCaptionIds(CmdAdvanced, idsAdvancedCaption);

            UiCtrl.SetCtrlHeight(ts, MDI.ScaleY(32) + yLayoutBottom);


            // set height of entire win
			yLayoutBottom = MDI.ScaleY(35) + yLayoutBottom;  // leaves a bottom margin
			
			LabelSelectUndo.Top = yLayoutBottom;

			// OK and Cancel are bottom-aligned with the undo note, and the window height leaves a
			// scaled 5-pixel margin below them.
			int top = LabelSelectUndo.Bottom - CmdOk.Height;
			CmdOk.Top = top;
			CmdCancel.Top = top;

			int cyDlg = CmdCancel.Bottom + MDI.ScaleY(5);
			this.ClientSize = new System.Drawing.Size(MDI.ScaleX(458), cyDlg);
		}

		private void SliderHide()
		{
			TextTmp.Visible = false;
		}

		private void SliderAnv1_MouseDown(object sender, MouseEventArgs e)
		{
			// Shows the hidden TextTmp box as a value readout while the slider is dragged; Scroll
			// keeps its text current, and MouseUp or any key hides it again.
			PageMgr.ShowSliderWithText((Slider)sender, TextTmp);
		}

		private void SliderAnv1_Scroll(object sender, ScrollEventArgs e)
		{
			Slider sl = (Slider)sender;
            TextTmp.Text = System.Convert.ToString(sl.Value);
		}

		private void SliderAnv1_MouseUp(object sender, MouseEventArgs e)
		{
			SliderHide();
		}

		private void SliderAnv1_KeyDown(object sender, KeyEventArgs e)
		{
			SliderHide();
		}

		private void ts_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Remembered in a static so the next dialog opens on the same tab.
            s_iTabPrev = ts.SelectedIndex;
			DoLayout();
		}

		private void QuantDurCheck_Click(object sender, System.EventArgs e)
		{
			// The duration resolution combo is shown only while duration quantizing is checked, as
			// ShowDlg also sets it initially.
			ComboResolutionDur.Visible = UiCtrl.TestCheckBox(QuantDurCheck);
		}


		private void textDurSel_TextChanged(object sender, EventArgs e)
        {
            // note; this event handler is called when value is changed by either textDurSel_TextChanged
            // textScale_TextChanged methods.  when textScale_TextChanged set see m_fIgnoreEvents to suppress
            // textDurSel_TextChanged from handling an event caused by textScale_TextChanged
			if (m_fIgnoreEvents)
				return;

            int ticksDurNew = SeqMgr.ParseTime1(textDurSel.Text, 0, false, true, 0);
            // Only a positive duration updates the fraction; otherwise the fraction fields keep
            // their last text while m_ticksDurSelCur still takes the parsed value.
            m_ticksDurSelCur = ticksDurNew;
            if (ticksDurNew > 0)
            {
                int iScaleNum = ticksDurNew;
                int iScaleDenom = m_ticksDurSelOrig;

                ReduceFraction(ref iScaleNum, ref iScaleDenom);
                // Assigning Text raises textScale_TextChanged at once; the flag makes that handler
                // return so it does not recompute the duration from the fraction.
                m_fIgnoreEvents = true;
                textScaleNum.Text = System.Convert.ToString(iScaleNum);
                textScaleDenom.Text = System.Convert.ToString(iScaleDenom);
                m_fIgnoreEvents = false;
            }
        }

        /// <summary>
        /// Reduces by trial division, trying each factor from 2 through 28 as often as both parts
        /// divide by it. For example, 960/1920 halves down to 15/30, then 3 gives 5/10 and 5 gives
        /// 1/2. A common factor of 29 or more is left in place, and a zero or negative part stops
        /// the reduction. Equal parts, including two zeros, give 1/1.
        /// </summary>
        private void ReduceFraction(ref int iNum, ref int iDenom)
        {
            if (iNum == iDenom)
            {
                iDenom = 1;
                iNum = 1;
                return;
            }


            int iFactor = 2;
            do
            {
                int iTestNum = iNum;
                if (iTestNum <= 0 || iDenom <= 0)
                    break;

                if ((iTestNum % iFactor) == 0)
                {
                    do
                    {
                        int iTestDenom = iDenom;
                        if ((iTestDenom % iFactor) != 0)
                            break;

                        // for sure, both iDenom and iNum divide evenly by factor; now test if numerator can be reduced

                        iTestNum = iNum;
                        iTestDenom = iDenom;
                        if (iTestNum <= 0 || iTestDenom <= 0)
                            return;

                        iNum = iTestNum / iFactor;
                        iDenom = iDenom / iFactor;
                        
                    } while ((iNum % iFactor) == 0);
                }

                iFactor += 1;
            } while (iFactor < 29);
        }

        private void textScale_TextChanged(object sender, EventArgs e)
        {
            if (m_fIgnoreEvents)
                return;

            // Both fields are parsed with bounds of 1 and 30000, and the duration is recomputed
            // only when both results are positive.
            int iScaleNum = (int)UiPrompt.NumberOfString(textScaleNum.Text, 1.0, 30000.0, false);
            int iScaleDenom = (int)UiPrompt.NumberOfString(textScaleDenom.Text, 1.0, 30000.0, false);
            if (iScaleNum > 0 && iScaleDenom > 0)
            {
                ReduceFraction(ref iScaleNum, ref iScaleDenom);

                m_fIgnoreEvents = true;
                // The scaled duration is truncated to whole ticks; for example, an original 1920
                // with 3/2 gives 2880, and with 1/7 gives 274.
                int ticksDurNew = (int)((double)m_ticksDurSelOrig * (double)iScaleNum / (double)iScaleDenom);
                m_ticksDurSelCur = ticksDurNew;
                textDurSel.Text = SeqMgr.FormatTimeOfTicks(ticksDurNew, true, 0);
                m_fIgnoreEvents = false;
            }

        }
    }
}
