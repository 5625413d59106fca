/*
 * Dialog that applies one audio operation to a wave view's current selection, or to the whole
 * track when nothing is selected: zero-average, normalize, four cutoff filters, a volume change or
 * a pitch change. The chosen kind decides which of three frames is shown; Apply validates the
 * visible inputs and hands them to the view's filter, volume or pitch call. Settings live in
 * static fields, so they carry over to the next instance of the dialog, and OnFormClosing writes
 * the slider and list values back into them. SetViewWave must be called with a view before Apply
 * does anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using asUiCtrls;

namespace astudio
{
	/// <summary>
	/// Summary description for DlgFilter.
	/// </summary>
	public class DlgFilter : System.Windows.Forms.Form
	{
		private asUiCtrls.Slider QualitySlider;
		private asUiCtrls.Slider SliderVolume;
		private asUiCtrls.Slider SliderPitch;
		private System.Windows.Forms.Button CmdHelp;
		private System.Windows.Forms.ListBox KindCombo;
		private System.Windows.Forms.Button CmdClose;
		private UiFrame1 FrameVolume;
		private UiFrame1 FrameFilter;
		private UiFrame1 FrameFastBest;
		private System.Windows.Forms.Button CmdApply;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.TextBox TextCutoffLow;
		private System.Windows.Forms.TextBox TextCutoffHigh;
		private System.Windows.Forms.TextBox TextDb;
		private System.Windows.Forms.Label LabelLow;
		private System.Windows.Forms.Label LabelHigh;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label LabelVolume;
		private System.Windows.Forms.Label Label5;
		private UiFrame1 FramePitch;
		private System.Windows.Forms.CheckBox HalfStepCheck;
		private System.Windows.Forms.Label PitchLabel;
		private System.Windows.Forms.Label LabelUnits;
		private System.Windows.Forms.Label LabelFilterKind;
		private System.Windows.Forms.ToolTip ToolTip1;

		/* -------------------------------------------- */
		/* Constants and Static Scalar Data             */
		/* -------------------------------------------- */

		public static int FILTERKIND_Zero = 0;
		/// <summary>
		/// Kind codes double as the item data of the list entries added in AfterConstructed; code 2
		/// is not used.
		/// </summary>
		public static int FILTERKIND_Normalize = 1;
		public static int FILTERKIND_LowPass = 3;
		public static int FILTERKIND_HighPass = 4;
		public static int FILTERKIND_BandPass = 5;
		public static int FILTERKIND_BandStop = 6;
		public static int FILTERKIND_VolChange = 7;
		public static int FILTERKIND_PitchChange = 8;

		/// <summary>
		/// Stays 0 until SetViewWave sets it to half the sample rate, so the cutoff limits in
		/// CmdApply_Click depend on that call.
		/// </summary>
		private static double m_hzNyquist = 0.0;
		private static double m_hzCutoffLow = 10.0;
		private static double m_hzCutoffHigh = 20000.0;
		private static double  m_dB = 20.0;
		private static int    m_iFilterKind;
		private static int    m_iQualityFilter = 50;
		/// <summary>
		/// 60 is the midpoint of the 0..120 volume slider, which means no change.
		/// </summary>
		private static int    m_iVolPrev = 60;
		private ViewWav       m_pview;
		private System.ComponentModel.IContainer components;

		private static string SZ_PitDeg = "PitDeg";
		/// <summary>
		/// Sizes m_rgEntry with one spare slot; the larger table built by InitTable adds exactly 47
		/// entries, the half-step table 11.
		/// </summary>
		private static int C_ENTRIES = 47;
		private int[] m_rgEntry;
		/// <summary>
		/// Count of valid entries in m_rgEntry; the pitch slider runs from 0 to twice this count,
		/// with this count as its centre.
		/// </summary>
		private int   m_cEntries;

		public DlgFilter()		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			AfterConstructed();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void DisposeComponents()
		{
			if (components != null)		{
				components.Dispose();
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.CmdHelp = new System.Windows.Forms.Button();
			this.KindCombo = new System.Windows.Forms.ListBox();
			this.CmdClose = new System.Windows.Forms.Button();
			this.CmdApply = new System.Windows.Forms.Button();
			this.FrameFilter = new UiFrame1();
			this.FrameFastBest = new UiFrame1();
			this.QualitySlider = new asUiCtrls.Slider();
			this.Label1 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.TextCutoffLow = new System.Windows.Forms.TextBox();
			this.TextCutoffHigh = new System.Windows.Forms.TextBox();
			this.TextDb = new System.Windows.Forms.TextBox();
			this.LabelLow = new System.Windows.Forms.Label();
			this.LabelHigh = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.FrameVolume = new UiFrame1();
			this.SliderVolume = new asUiCtrls.Slider();
			this.LabelVolume = new System.Windows.Forms.Label();
			this.Label5 = new System.Windows.Forms.Label();
			this.FramePitch = new UiFrame1();
			this.HalfStepCheck = new System.Windows.Forms.CheckBox();
			this.SliderPitch = new asUiCtrls.Slider();
			this.PitchLabel = new System.Windows.Forms.Label();
			this.LabelUnits = new System.Windows.Forms.Label();
			this.LabelFilterKind = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.FrameFilter.SuspendLayout();
			this.FrameFastBest.SuspendLayout();
			this.FrameVolume.SuspendLayout();
			this.FramePitch.SuspendLayout();
			this.SuspendLayout();
			// 
			// CmdHelp
			// 
			this.CmdHelp.Location = new System.Drawing.Point(170, 178);
			this.CmdHelp.Name = "CmdHelp";
			this.CmdHelp.Size = new System.Drawing.Size(101, 25);
			this.CmdHelp.TabIndex = 2;
			this.CmdHelp.Text = "Help";
			this.CmdHelp.Click += new System.EventHandler(this.CmdHelp_Click);
			// 
			// KindCombo
			// 
			this.KindCombo.Location = new System.Drawing.Point(8, 24);
			this.KindCombo.Name = "KindCombo";
			this.KindCombo.Size = new System.Drawing.Size(101, 134);
			this.KindCombo.TabIndex = 0;
			this.KindCombo.SelectedIndexChanged += new System.EventHandler(this.KindCombo_SelectedIndexChanged);
			// 
			// CmdClose
			// 
			this.CmdClose.Location = new System.Drawing.Point(275, 178);
			this.CmdClose.Name = "CmdClose";
			this.CmdClose.Size = new System.Drawing.Size(101, 25);
			this.CmdClose.TabIndex = 3;
			this.CmdClose.Text = "Close";
			this.CmdClose.Click += new System.EventHandler(this.CmdClose_Click);
			// 
			// CmdApply
			// 
			this.CmdApply.Location = new System.Drawing.Point(65, 178);
			this.CmdApply.Name = "CmdApply";
			this.CmdApply.Size = new System.Drawing.Size(101, 25);
			this.CmdApply.TabIndex = 1;
			this.CmdApply.Text = "Apply";
			this.CmdApply.Click += new System.EventHandler(this.CmdApply_Click);
			// 
			// FrameFilter
			// 
			this.FrameFilter.Controls.Add(this.FrameFastBest);
			this.FrameFilter.Controls.Add(this.TextCutoffLow);
			this.FrameFilter.Controls.Add(this.TextCutoffHigh);
			this.FrameFilter.Controls.Add(this.TextDb);
			this.FrameFilter.Controls.Add(this.LabelLow);
			this.FrameFilter.Controls.Add(this.LabelHigh);
			this.FrameFilter.Controls.Add(this.Label3);
			this.FrameFilter.Location = new System.Drawing.Point(129, 16);
			this.FrameFilter.Name = "FrameFilter";
			this.FrameFilter.Size = new System.Drawing.Size(244, 147);
			this.FrameFilter.TabIndex = 10;
			this.FrameFilter.TabStop = false;
			// 
			// FrameFastBest
			// 
			this.FrameFastBest.Controls.Add(this.QualitySlider);
			this.FrameFastBest.Controls.Add(this.Label1);
			this.FrameFastBest.Controls.Add(this.Label2);
			this.FrameFastBest.Location = new System.Drawing.Point(8, 89);
			this.FrameFastBest.Name = "FrameFastBest";
			this.FrameFastBest.Size = new System.Drawing.Size(216, 41);
			this.FrameFastBest.TabIndex = 11;
			this.FrameFastBest.TabStop = false;
			// 
			// QualitySlider
			// 
			this.QualitySlider.AutoScale = false;
			this.QualitySlider.BorderColor = System.Drawing.Color.DarkGray;
			this.QualitySlider.Image = -1;
			this.QualitySlider.Location = new System.Drawing.Point(49, 16);
			this.QualitySlider.Maximum = 100;
			this.QualitySlider.Minimum = 0;
			this.QualitySlider.Name = "QualitySlider";
			this.QualitySlider.Sensitivity = 50;
			this.QualitySlider.Size = new System.Drawing.Size(106, 17);
			this.QualitySlider.Style = 0;
			this.QualitySlider.TabIndex = 0;
			this.QualitySlider.Value = 0;
			// 
			// Label1
			// 
			this.Label1.Location = new System.Drawing.Point(16, 16);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(33, 17);
			this.Label1.TabIndex = 14;
			this.Label1.Text = "Fast";
			// 
			// Label2
			// 
			this.Label2.Location = new System.Drawing.Point(170, 16);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(33, 17);
			this.Label2.TabIndex = 13;
			this.Label2.Text = "Best";
			// 
			// TextCutoffLow
			// 
			this.TextCutoffLow.Location = new System.Drawing.Point(170, 16);
			this.TextCutoffLow.Name = "TextCutoffLow";
			this.TextCutoffLow.Size = new System.Drawing.Size(54, 20);
			this.TextCutoffLow.TabIndex = 0;
			// 
			// TextCutoffHigh
			// 
			this.TextCutoffHigh.Location = new System.Drawing.Point(170, 40);
			this.TextCutoffHigh.Name = "TextCutoffHigh";
			this.TextCutoffHigh.Size = new System.Drawing.Size(54, 20);
			this.TextCutoffHigh.TabIndex = 1;
			// 
			// TextDb
			// 
			this.TextDb.Location = new System.Drawing.Point(170, 65);
			this.TextDb.Name = "TextDb";
			this.TextDb.Size = new System.Drawing.Size(54, 20);
			this.TextDb.TabIndex = 2;
			this.ToolTip1.SetToolTip(this.TextDb, "0 has no effect, 10 is a very strong filter");
			// 
			// LabelLow
			// 
			this.LabelLow.Location = new System.Drawing.Point(8, 16);
			this.LabelLow.Name = "LabelLow";
			this.LabelLow.Size = new System.Drawing.Size(163, 17);
			this.LabelLow.TabIndex = 20;
			this.LabelLow.Text = "Lowest frequency to allow (Hz):";
			// 
			// LabelHigh
			// 
			this.LabelHigh.Location = new System.Drawing.Point(8, 40);
			this.LabelHigh.Name = "LabelHigh";
			this.LabelHigh.Size = new System.Drawing.Size(163, 17);
			this.LabelHigh.TabIndex = 19;
			this.LabelHigh.Text = "Highest frequency to allow (Hz):";
			// 
			// Label3
			// 
			this.Label3.Location = new System.Drawing.Point(8, 65);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(163, 17);
			this.Label3.TabIndex = 18;
			this.Label3.Text = "Attenuation (decibels):";
			// 
			// FrameVolume
			// 
			this.FrameVolume.Controls.Add(this.SliderVolume);
			this.FrameVolume.Controls.Add(this.LabelVolume);
			this.FrameVolume.Controls.Add(this.Label5);
			this.FrameVolume.Location = new System.Drawing.Point(129, 0);
			this.FrameVolume.Name = "FrameVolume";
			this.FrameVolume.Size = new System.Drawing.Size(244, 98);
			this.FrameVolume.TabIndex = 21;
			this.FrameVolume.TabStop = false;
			// 
			// SliderVolume
			// 
			this.SliderVolume.AutoScale = false;
			this.SliderVolume.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderVolume.Image = -1;
			this.SliderVolume.Location = new System.Drawing.Point(16, 40);
			this.SliderVolume.Maximum = 120;
			this.SliderVolume.Minimum = 0;
			this.SliderVolume.Name = "SliderVolume";
			this.SliderVolume.Sensitivity = 50;
			this.SliderVolume.Size = new System.Drawing.Size(217, 17);
			this.SliderVolume.Style = 0;
			this.SliderVolume.TabIndex = 22;
			this.SliderVolume.Value = 0;
			this.SliderVolume.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderVolume_Scroll);
			// 
			// LabelVolume
			// 
			this.LabelVolume.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.LabelVolume.Location = new System.Drawing.Point(16, 57);
			this.LabelVolume.Name = "LabelVolume";
			this.LabelVolume.Size = new System.Drawing.Size(217, 25);
			this.LabelVolume.TabIndex = 23;
			this.LabelVolume.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Label5
			// 
			this.Label5.Location = new System.Drawing.Point(8, 16);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(179, 17);
			this.Label5.TabIndex = 24;
			this.Label5.Text = "Amount to change volume:";
			// 
			// FramePitch
			// 
			this.FramePitch.Controls.Add(this.HalfStepCheck);
			this.FramePitch.Controls.Add(this.SliderPitch);
			this.FramePitch.Controls.Add(this.PitchLabel);
			this.FramePitch.Controls.Add(this.LabelUnits);
			this.FramePitch.Location = new System.Drawing.Point(121, 8);
			this.FramePitch.Name = "FramePitch";
			this.FramePitch.Size = new System.Drawing.Size(252, 114);
			this.FramePitch.TabIndex = 5;
			this.FramePitch.TabStop = false;
			// 
			// HalfStepCheck
			// 
			this.HalfStepCheck.Location = new System.Drawing.Point(8, 8);
			this.HalfStepCheck.Name = "HalfStepCheck";
			this.HalfStepCheck.Size = new System.Drawing.Size(139, 17);
			this.HalfStepCheck.TabIndex = 7;
			this.HalfStepCheck.Text = "Show units in half-steps";
			this.HalfStepCheck.Click += new System.EventHandler(this.HalfStepCheck_Click);
			// 
			// SliderPitch
			// 
			this.SliderPitch.AutoScale = false;
			this.SliderPitch.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderPitch.Image = -1;
			this.SliderPitch.Location = new System.Drawing.Point(8, 57);
			this.SliderPitch.Maximum = 100;
			this.SliderPitch.Minimum = 0;
			this.SliderPitch.Name = "SliderPitch";
			this.SliderPitch.Sensitivity = 50;
			this.SliderPitch.Size = new System.Drawing.Size(232, 17);
			this.SliderPitch.Style = 0;
			this.SliderPitch.TabIndex = 6;
			this.SliderPitch.Value = 0;
			this.SliderPitch.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderPitch_Scroll);
			// 
			// PitchLabel
			// 
			this.PitchLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.PitchLabel.Location = new System.Drawing.Point(178, 73);
			this.PitchLabel.Name = "PitchLabel";
			this.PitchLabel.Size = new System.Drawing.Size(58, 25);
			this.PitchLabel.TabIndex = 8;
			this.PitchLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// LabelUnits
			// 
			this.LabelUnits.Location = new System.Drawing.Point(8, 32);
			this.LabelUnits.Name = "LabelUnits";
			this.LabelUnits.Size = new System.Drawing.Size(228, 17);
			this.LabelUnits.TabIndex = 9;
			// 
			// LabelFilterKind
			// 
			this.LabelFilterKind.Location = new System.Drawing.Point(8, 8);
			this.LabelFilterKind.Name = "LabelFilterKind";
			this.LabelFilterKind.Size = new System.Drawing.Size(114, 25);
			this.LabelFilterKind.TabIndex = 3;
			this.LabelFilterKind.Text = "Kind of filter:";
			// 
			// DlgFilter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(381, 210);
			this.ControlBox = true;
			this.Controls.Add(this.CmdHelp);
			this.Controls.Add(this.KindCombo);
			this.Controls.Add(this.CmdClose);
			this.Controls.Add(this.CmdApply);
			this.Controls.Add(this.FrameFilter);
			this.Controls.Add(this.FrameVolume);
			this.Controls.Add(this.FramePitch);
			this.Controls.Add(this.LabelFilterKind);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgFilter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Audio Filter";
			this.TopMost = true;
			this.FrameFilter.ResumeLayout(false);
			this.FrameFilter.PerformLayout();
			this.FrameFastBest.ResumeLayout(false);
			this.FrameVolume.ResumeLayout(false);
			this.FramePitch.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion		

		/* -------------------------------------------- */
		/* Overrides                                    */
		/* -------------------------------------------- */

		protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
		{
			// Persist the settings in statics so the next dialog instance restores them in
			// AfterConstructed.
			m_iQualityFilter = QualitySlider.Value;
			m_iFilterKind = UiCtrl.ItemDataOfSelectedIndex(KindCombo);
			m_iVolPrev = SliderVolume.Value;

			if (TrkWave.Active() != null)
				TrkWave.Active().DlgFilterClosed();
		}

		public void SetViewWave(ViewWav pview)
		{
			string sz;
			bool f;

		    m_pview = pview;
			// A null view leaves Apply disabled, so the handler can't run without a target.
			f = (pview != null) ? true : false;
			CmdApply.Enabled = f;

		    if (m_pview != null)
			{
				// A selection end of -1 means no selection, and the title then says the whole
				// track is affected.
				if (m_pview.GetSampleSelEnd() == -1)
					/*	No selection */
					sz = "Audio Filter - Entire Track";
				else
					sz = "Audio Filter - Selected Samples";

				/*	Update dialog text, according to whether or not there are
					any selected samples. */
				Text = sz;
				m_hzNyquist = Wvm.SamplesPerSec() / 2;

				// Clamp saved cutoffs to the new Nyquist limit; at 8000 samples per second the
				// limit is 4000, so the default high cutoff of 20000 becomes 4000.
				if (m_hzCutoffLow > m_hzNyquist)
					m_hzCutoffLow = m_hzNyquist;
				if (m_hzCutoffHigh > m_hzNyquist)
					m_hzCutoffHigh = m_hzNyquist;

				TextCutoffLow.Text = System.Convert.ToString(m_hzCutoffLow);
				TextCutoffHigh.Text = System.Convert.ToString(m_hzCutoffHigh);
			}
		}

		private void AfterConstructed()
		{
			// Allocated before the tables are built; AddEntry writes into it without bounds
			// checks.
			m_rgEntry = new int[C_ENTRIES + 1];
			PageMgr.DefaultCtlProperties(QualitySlider, 0);
			PageMgr.DefaultCtlProperties(SliderVolume, 0);
			PageMgr.DefaultCtlProperties(SliderPitch, 0);
			HalfStepCheck.Checked = true;
			KindCombo.Items.Clear();
			UiCtrl.CtrlAddItem(KindCombo, "Zero-average", 0);
			UiCtrl.CtrlAddItem(KindCombo, "Normalize", 1);
			UiCtrl.CtrlAddItem(KindCombo, "Low-pass", 3);
			UiCtrl.CtrlAddItem(KindCombo, "High-pass", 4);
			UiCtrl.CtrlAddItem(KindCombo, "Band-pass", 5);
			UiCtrl.CtrlAddItem(KindCombo, "Band-Stop", 6);
			UiCtrl.CtrlAddItem(KindCombo, "Change Volume", 7);
			UiCtrl.CtrlAddItem(KindCombo, "Change Pitch", 8);
			TextDb.Text = System.Convert.ToString(m_dB);
			TextCutoffLow.SelectionLength = 100;
			TextCutoffHigh.SelectionLength = 100;
			TextDb.SelectionLength = 100;
			UiCtrl.SetCtrlValue(QualitySlider, m_iQualityFilter);
			UiCtrl.SetCtrlValue(SliderVolume, m_iVolPrev);
			// Selecting the saved kind raises SelectedIndexChanged, which shows the matching
			// frame.
			UiCtrl.SetListIndexOfItemData(KindCombo, m_iFilterKind);
			CmdHelp.Visible = true;
		}

		private void CmdApply_Click(object sender, System.EventArgs e)
		{
			int iSampleStart = 0;
			int iSampleEnd = 0;
			int iFilterKind;

			if (m_pview == null)
				return;

			iFilterKind = UiCtrl.ItemDataOfSelectedIndex(KindCombo);

			if (iFilterKind == FILTERKIND_PitchChange)
				ApplyPitchChange();
			else if (iFilterKind == FILTERKIND_VolChange)
				ApplyVolumeChange();
			else
			{
				// The low cutoff is read only for high-pass, band-pass and band-stop; the check
				// below treats any parsed value under 10 as rejected input.
				if (!(iFilterKind == FILTERKIND_LowPass || iFilterKind == FILTERKIND_Zero ||
					iFilterKind == FILTERKIND_Normalize))
				{
					m_hzCutoffLow = UiPrompt.NumberOfString(TextCutoffLow.Text, 10.0, m_hzNyquist);
					if (m_hzCutoffLow < 10.0)
					{
						ErrMgr.MsgWarning1(426, System.Convert.ToString(m_hzNyquist));
						UiCtrl.SetCtrlFocus(TextCutoffLow);
						return;
					}
				}
				// The high cutoff is read only for low-pass, band-pass and band-stop.
				if (!(iFilterKind == FILTERKIND_HighPass || iFilterKind == FILTERKIND_Zero ||
					iFilterKind == FILTERKIND_Normalize))
				{
					m_hzCutoffHigh = UiPrompt.NumberOfString(TextCutoffHigh.Text, 10.0, m_hzNyquist);
					if (m_hzCutoffHigh < 10.0)
					{
						ErrMgr.MsgWarning1(426, System.Convert.ToString(m_hzNyquist));
						UiCtrl.SetCtrlFocus(TextCutoffHigh);
						return;
					}
				}
				if (!(iFilterKind == FILTERKIND_Zero || 
					iFilterKind == FILTERKIND_Normalize))
				{
					// Attenuation is limited to 0..40 dB; a negative result is taken as rejected
					// input.
					m_dB = UiPrompt.NumberOfString(TextDb.Text, 0.0, 40.0);
					if (m_dB < 0.0)
					{
						ErrMgr.MsgWarning(427);
						UiCtrl.SetCtrlFocus(TextDb);
						return;
					}
				}

				// Both band kinds need low strictly below high; for example, 300 and 300 are
				// refused.
				if (iFilterKind == FILTERKIND_BandPass)
				{
					if (m_hzCutoffLow >= m_hzCutoffHigh)
					{
						ErrMgr.MsgWarning(434);	/* lpass must be less than hpass */
						return;
					}
				}
				else if (iFilterKind == FILTERKIND_BandStop)
				{
					if (m_hzCutoffLow >= m_hzCutoffHigh)
					{
						ErrMgr.MsgWarning(322);
						return;
					}

				}

				// Zero-average and normalize reach this call with no inputs read, passing whatever
				// cutoff and dB values are still stored.
				m_pview.SelectionCur(ref iSampleStart, ref iSampleEnd);
				m_pview.FilterCallback(iSampleStart, iSampleEnd, iFilterKind, 
					m_hzCutoffLow, m_hzCutoffHigh,m_dB, QualitySlider.Value);
			}
		}

		private void CmdClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void KindCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int iFilterKind;
			bool fLowPass, fHighPass;

			// Hide all frames first so exactly one, or none for zero-average and normalize, ends
			// up visible.
			FrameFilter.Visible = false;
			FramePitch.Visible = false;
			FrameVolume.Visible = false;

			iFilterKind = UiCtrl.ItemDataOfSelectedIndex(KindCombo);
			if (iFilterKind==FILTERKIND_LowPass || iFilterKind==FILTERKIND_HighPass ||
				iFilterKind==FILTERKIND_BandPass || iFilterKind==FILTERKIND_BandStop)
			{
				FrameFilter.Visible = true;
				// Shows the low-cutoff field for every kind coded at or above high-pass, which in
				// this branch is high-pass, band-pass and band-stop.
				fLowPass = (iFilterKind >= FILTERKIND_HighPass);
				TextCutoffLow.Visible = fLowPass;
				LabelLow.Visible = fLowPass;
				fHighPass = (iFilterKind==FILTERKIND_LowPass || iFilterKind==FILTERKIND_BandPass ||
					iFilterKind==FILTERKIND_BandStop);
				TextCutoffHigh.Visible = fHighPass;
				LabelHigh.Visible = fHighPass;

				fLowPass = !(iFilterKind==FILTERKIND_Zero || iFilterKind==FILTERKIND_Normalize);
				FrameFastBest.Visible = fLowPass;
				TextDb.Visible = fLowPass;
				Label3.Visible = fLowPass;
				
				if (iFilterKind==FILTERKIND_BandStop)
				{
					Localize1.SetCtrlCaptionIds(LabelLow, 481);
					Localize1.SetCtrlCaptionIds(LabelHigh, 482);
				}
				else
				{
					Localize1.SetCtrlCaptionIds(LabelLow, 483);
					Localize1.SetCtrlCaptionIds(LabelHigh, 484);
				}
			}
			else if (iFilterKind == FILTERKIND_VolChange)
			{
				UpdateLabelVolume();
				FrameVolume.Visible = true;
			}
			else if (iFilterKind == FILTERKIND_PitchChange)
			{
				// Order matters: the checkbox state decides which table HalfStepCheck_Click
				// builds, and the slider maximum must be set from that table before the saved
				// position is restored, defaulting to the centre.
				UiCtrl.SetCheckBox(HalfStepCheck, !RegUtilAs.TestRegBit(162));
				HalfStepCheck_Click(null, null);
				UiCtrl.SetCtrlValue(SliderPitch, RegUtilAs.GetRegSettingLong(SZ_PitDeg, m_cEntries));
				SliderPitchChange();
				FramePitch.Visible = true;
			}
		}

		private void CmdHelp_Click(object sender, System.EventArgs e)
		{
			PageMgr.ShowHtmlHelpInNewWindow("filter");
		}

		private void ApplyPitchChange()
		{
			int iNumerator, iDegnominator;
			int iSelStart = 0;
			int iSelEnd = 0;

			GetFraction(out iNumerator, out iDegnominator);
			// A 1/1 ratio means the slider is centred, so nothing is saved or applied.
			if (iNumerator != 1 || iDegnominator != 1)
			{
				RegUtilAs.SetRegBitTo(162, !UiCtrl.TestCheckBox(HalfStepCheck));
				RegUtilAs.SetRegSettingLong(SZ_PitDeg, SliderPitch.Value);
				m_pview.SelectionCur(ref iSelStart, ref iSelEnd);
				// Long selections above 5000000 samples ask for confirmation unless one side of
				// the ratio is 1.
				if (iNumerator == 1 || iDegnominator == 1 || iSelEnd <= 5000000 ||
                    !ErrMgr.CancelIfTooLong())
				{
					m_pview.DoChangePitch(iNumerator, iDegnominator, 0);
				}
			}
		}

		/// <summary>
		/// Turns the pitch slider position into a ratio. Each table entry packs two values: the
		/// bits above the low six, and the low six bits, each stored as one less than its value.
		/// Below the centre the slider value indexes the table directly and the low bits give the
		/// numerator; above the centre the index is mirrored from the top (2*count - value) and the
		/// fields swap, so mirror positions give reciprocal ratios. At the centre both parts come
		/// out 0, and after the final +1 the result is 1/1.
		/// </summary>
		private void GetFraction(out int iNumerator, out int iDegnominator)
		{
			int iEntry;
			int iFirst, iO;
			int iProduct;

			iEntry = (m_cEntries << 1)-SliderPitch.Value;
			if (iEntry == m_cEntries)
			{
				iNumerator = 0;
				iDegnominator = 0;
			}
			else if (iEntry > m_cEntries)
			{
				iProduct = m_rgEntry[(m_cEntries<<1)-iEntry];
				iNumerator = iProduct;
			    iO = iProduct >> 6;
				iDegnominator = iO;
				iNumerator = iNumerator - (iO * 64);
			}
			else
			{
				iProduct = m_rgEntry[iEntry];
				iDegnominator = iProduct;
				iFirst = iProduct >> 6;
				iNumerator = iFirst;
				iDegnominator = iDegnominator - (iFirst * 64);
			}
			iNumerator = iNumerator +1;
			iDegnominator = iDegnominator + 1;
		}

		/// <summary>
		/// Rebuilding the table changes the slider range, so the slider is recentred and the label
		/// refreshed.
		/// </summary>
		private void HalfStepCheck_Click(object sender, System.EventArgs e)
		{
			InitTable(UiCtrl.TestCheckBox(HalfStepCheck));
			UiCtrl.SetCtrlValue(SliderPitch, m_cEntries);
			SliderPitchChange();
		}

		private void InitTable(bool fInHalfSteps)
		{
			// Resetting the count makes each rebuild overwrite the table from index 0.
			m_cEntries = 0;
			if (fInHalfSteps)
			{
				Localize1.SetCtrlCaptionIds(LabelUnits, 485);
				AddEntry(791);
				AddEntry(395);
				AddEntry(263);
				AddEntry(66);
				AddEntry(1047);
				AddEntry(131);
				AddEntry(1436);
				AddEntry(261);
				AddEntry(391);
				AddEntry(651);
				AddEntry(1431);
			}
			else
			{
				Localize1.SetCtrlCaptionIds(LabelUnits, 486);
				AddEntry(7);
				AddEntry(6);
				AddEntry(5);
				AddEntry(4);
				AddEntry(3);
				AddEntry(70);
				AddEntry(2);
				AddEntry(135);
				AddEntry(68);
				AddEntry(134);
				AddEntry(1);
				AddEntry(462);
				AddEntry(396);
				AddEntry(330);
				AddEntry(264);
				AddEntry(198);
				AddEntry(395);
				AddEntry(132);
				AddEntry(526);
				AddEntry(460);
				AddEntry(263);
				AddEntry(394);
				AddEntry(525);
				AddEntry(66);
				AddEntry(524);
				AddEntry(393);
				AddEntry(262);
				AddEntry(458);
				AddEntry(654);
				AddEntry(131);
				AddEntry(588);
				AddEntry(392);
				AddEntry(653);
				AddEntry(196);
				AddEntry(522);
				AddEntry(261);
				AddEntry(652);
				AddEntry(326);
				AddEntry(782);
				AddEntry(391);
				AddEntry(456);
				AddEntry(521);
				AddEntry(586);
				AddEntry(651);
				AddEntry(716);
				AddEntry(781);
				AddEntry(846);
			}

			SliderPitch.Minimum = 0;
			// Slider spans both mirrored halves with the centre at m_cEntries; for the 11-entry
			// half-step table that is 0..22 with centre 11.
			SliderPitch.Maximum = m_cEntries<<1;
			UiCtrl.SetCtrlValue(SliderPitch, m_cEntries);
		}
	
		private void AddEntry(int iProduct)
		{
			m_rgEntry[m_cEntries] = iProduct;
			m_cEntries = m_cEntries + 1;
		}
	
		private void SliderPitchChange()
		{
			int iNumerator, iDegnominator;

			GetFraction(out iNumerator, out iDegnominator);

			if (UiCtrl.TestCheckBox(HalfStepCheck))
			{
				// In half-step mode the label is the offset from the centre of the 11-entry table;
				// slider 14 reads 3.
				UiCtrl.SetCtrlCaption(PitchLabel, System.Convert.ToString(SliderPitch.Value-11));
			}
			else
			{
				// Otherwise the label is minus the base-2 logarithm of the ratio, negated because
				// the numerator-over-denominator sense is inverted relative to the displayed
				// direction.
				UiCtrl.SetCtrlCaption(PitchLabel, System.Convert.ToString(
									-(Math.Log((double) iNumerator / iDegnominator)/Math.Log(2))));
			}
		}

		private void SliderPitch_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			SliderPitchChange();
		}

		/// <summary>
		/// Maps the 0..120 slider to a ratio around the centre 60: slider 80 gives offset 20 and
		/// 40/20, doubling the level; slider 40 gives offset -20 and the inverted 20/40.
		/// </summary>
		private void ApplyVolumeChange()
		{
			int iNumerator, iDenominator;
			int iPct;

			iPct = SliderVolume.Value - 60;

			iNumerator = Math.Abs(iPct) + 20;
			iDenominator = 20;
			if (iPct < 0)
			{
				iDenominator = iNumerator;
				iNumerator = 20;
			}
			m_pview.DoChangeVolume(iNumerator, iDenominator);
		}

		private void SliderVolume_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			UpdateLabelVolume();
		}

		/// <summary>
		/// Caption shows the slider offset times 5 as a percent; slider 80 reads "100% louder",
		/// slider 60 reads "no change".
		/// </summary>
		private void UpdateLabelVolume()
		{
			string s;
			int iPct;

			iPct = SliderVolume.Value - 60;
			if (iPct == 0)
				s = "no change";
			else
			{
				s = "louder";
				if (iPct < 0)
				{
					s = "quieter";
					iPct = -iPct;
				}
				s = Convert.ToString(iPct * 5) + "% " + s;
			}
			UiCtrl.SetCtrlCaption(LabelVolume, s);
		}

		protected override void Dispose(bool b)
		{
			// Managed components are released only when disposing explicitly; the base class is
			// disposed in every case, even if releasing components throws.
			if (b)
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
	}
}
