/*
 * A modal dialog that shows the song's current position in one of three formats
 * (measure/beat/tick, hour/minute/second/frame, or audio sample), lets the user edit it, and
 * returns the results through ref parameters. ShowDlg copies the caller's values into fields,
 * checks the matching radio button and calls FormatOption_Click, then shows the form and copies
 * the fields back after it closes. Each format switch first parses the text boxes into m_pos, then
 * converts m_pos from the old units to the new ones and refills the boxes. The Start/End button
 * opens a nested dialog that edits the start and end fields and may change the global time units.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AsBase;

namespace astudio
{
	public class DlgTime : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button CmdClose;
        private UiFrame1 Frame2;
		private System.Windows.Forms.CheckBox CheckShowBigPos;
		private System.Windows.Forms.Button CmdChangeFps;
		private System.Windows.Forms.TextBox TimeText_3;
		private System.Windows.Forms.TextBox TimeText_0;
		private System.Windows.Forms.TextBox TimeText_2;
		private System.Windows.Forms.TextBox TimeText_1;
		private System.Windows.Forms.Label TimeLabel_3;
		private System.Windows.Forms.Label TimeLabel_2;
		private System.Windows.Forms.Label TimeLabel_1;
		private System.Windows.Forms.Label TimeLabel_0;
        private UiFrame1 Frame1;
		private System.Windows.Forms.RadioButton OptionMidi;
		private System.Windows.Forms.RadioButton OptionSamples;
		private System.Windows.Forms.RadioButton OptionHms;
		private System.Windows.Forms.Button CmdSetStartStopTimes;
		private System.Windows.Forms.ToolTip ToolTip1;
	

		private System.ComponentModel.Container components;


		/// <summary>
		/// The array order sets each button's index, which is also its Tag and the value ShowDlg
		/// uses to index it. Each index must therefore equal that button's time-unit constant.
		/// </summary>
		private RadioButton[] m_rgFormatOption;
		private TextBox[] m_rgTimeText;
		private Label[] m_rgTimeLabel;

		/// <summary>
		/// Set while ShowDlg sets the check box in code, so that any Click raised then does not
		/// write the registry bit back.
		/// </summary>
		private bool m_fIgnoreEvents;
		/// <summary>
		/// -1 means no format is shown yet. While it is -1, FormatOption_Click neither parses the
		/// boxes nor converts m_pos.
		/// </summary>
		private int m_iTimeUnits;
		private bool m_fStartEndChanged;
		private double m_msecStart,m_msecEnd;
		private int	m_flagsStartEndRecPlayLoop;
		private int m_pos;
		/// <summary>
		/// Set by every edit. Cleared after the boxes are refilled and when an edited box loses
		/// focus.
		/// </summary>
		private bool m_fTimeTextChanged;
		private int m_msecDurActiveTrack;

		/// <summary>
		/// Registry bit index. The check box shows its inverse, so a set bit means the large
		/// indicator is hidden.
		/// </summary>
		private const int kRegBitBigTimeDisp = 78;

		/// <summary>
		/// If building the form throws, the partly built form is disposed before the exception
		/// propagates.
		/// </summary>
		public DlgTime()
		{
			bool fSucceeded = false;
			try
			{
				InitializeComponent();
				AfterConstructed();

				fSucceeded = true;
			}
			finally
			{
				if (!fSucceeded)
					base.Dispose(true);
			}
		}


		private void ReleaseComponents()
		{
			if (components  != null)
				components.Dispose();
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support -- do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.CmdClose = new System.Windows.Forms.Button();
			this.Frame2 = new astudio.UiFrame1();
			this.CheckShowBigPos = new System.Windows.Forms.CheckBox();
			this.CmdChangeFps = new System.Windows.Forms.Button();
			this.TimeText_3 = new System.Windows.Forms.TextBox();
			this.TimeText_0 = new System.Windows.Forms.TextBox();
			this.TimeText_2 = new System.Windows.Forms.TextBox();
			this.TimeText_1 = new System.Windows.Forms.TextBox();
			this.TimeLabel_3 = new System.Windows.Forms.Label();
			this.TimeLabel_2 = new System.Windows.Forms.Label();
			this.TimeLabel_1 = new System.Windows.Forms.Label();
			this.TimeLabel_0 = new System.Windows.Forms.Label();
			this.Frame1 = new astudio.UiFrame1();
			this.OptionSamples = new System.Windows.Forms.RadioButton();
			this.OptionHms = new System.Windows.Forms.RadioButton();
			this.OptionMidi = new System.Windows.Forms.RadioButton();
			this.CmdSetStartStopTimes = new System.Windows.Forms.Button();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// CmdClose
			// 
			this.CmdClose.Location = new System.Drawing.Point(291, 179);
			this.CmdClose.Name = "Close";
			this.CmdClose.Size = new System.Drawing.Size(90, 25);
			this.CmdClose.TabIndex = 12;
			this.CmdClose.Text = "Close";
			this.CmdClose.Click += new System.EventHandler(this.CmdClose_Click);
			// 
			// Frame2
			// 
			this.Frame2.Controls.Add(this.CheckShowBigPos);
			this.Frame2.Controls.Add(this.CmdChangeFps);
			this.Frame2.Controls.Add(this.TimeText_3);
			this.Frame2.Controls.Add(this.TimeText_0);
			this.Frame2.Controls.Add(this.TimeText_2);
			this.Frame2.Controls.Add(this.TimeText_1);
			this.Frame2.Controls.Add(this.TimeLabel_3);
			this.Frame2.Controls.Add(this.TimeLabel_2);
			this.Frame2.Controls.Add(this.TimeLabel_1);
			this.Frame2.Controls.Add(this.TimeLabel_0);
			this.Frame2.Location = new System.Drawing.Point(8, 8);
			this.Frame2.Name = "Frame2";
			this.Frame2.Size = new System.Drawing.Size(373, 107);
			this.Frame2.TabIndex = 8;
			this.Frame2.Text = "Song\'s current position:";
			// 
			// CheckShowBigPos
			// 
			this.CheckShowBigPos.Location = new System.Drawing.Point(16, 78);
			this.CheckShowBigPos.Name = "CheckShowBigPos";
			this.CheckShowBigPos.Size = new System.Drawing.Size(276, 17);
			this.CheckShowBigPos.TabIndex = 16;
			this.CheckShowBigPos.Text = "Show large position indicator in upper-right corner";
			this.CheckShowBigPos.Click += new System.EventHandler(this.CheckShowBigPos_Click);
			// 
			// CmdChangeFps
			// 
			this.CmdChangeFps.AutoSize = true;
			this.CmdChangeFps.Location = new System.Drawing.Point(16, 53);
			this.CmdChangeFps.Name = "CmdChangeFps";
			this.CmdChangeFps.TabIndex = 15;
			this.CmdChangeFps.Text = "Change frames per second";
			this.CmdChangeFps.Click += new System.EventHandler(this.CmdChangeFps_Click);
			// 
			// TimeText_3
			// 
			this.TimeText_3.Location = new System.Drawing.Point(267, 20);
			this.TimeText_3.Name = "TimeText_3";
			this.TimeText_3.Size = new System.Drawing.Size(34, 22);
			this.TimeText_3.TabIndex = 14;
			// 
			// TimeText_0
			// 
			this.TimeText_0.Location = new System.Drawing.Point(49, 20);
			this.TimeText_0.Name = "TimeText_0";
			this.TimeText_0.Size = new System.Drawing.Size(34, 22);
			this.TimeText_0.TabIndex = 0;
			// 
			// TimeText_2
			// 
			this.TimeText_2.Location = new System.Drawing.Point(194, 20);
			this.TimeText_2.Name = "TimeText_2";
			this.TimeText_2.Size = new System.Drawing.Size(34, 22);
			this.TimeText_2.TabIndex = 2;
			// 
			// TimeText_1
			// 
			this.TimeText_1.Location = new System.Drawing.Point(121, 20);
			this.TimeText_1.Name = "TimeText_1";
			this.TimeText_1.Size = new System.Drawing.Size(34, 22);
			this.TimeText_1.TabIndex = 1;
			// 
			// TimeLabel_3
			// 
			this.TimeLabel_3.Location = new System.Drawing.Point(243, 24);
			this.TimeLabel_3.Name = "TimeLabel_3";
			this.TimeLabel_3.TabIndex = 13;
			// 
			// TimeLabel_2
			// 
			this.TimeLabel_2.Location = new System.Drawing.Point(170, 24);
			this.TimeLabel_2.Name = "TimeLabel_2";
			this.TimeLabel_2.TabIndex = 11;
			// 
			// TimeLabel_1
			// 
			this.TimeLabel_1.Location = new System.Drawing.Point(97, 24);
			this.TimeLabel_1.Name = "TimeLabel_1";
			this.TimeLabel_1.TabIndex = 10;
			// 
			// TimeLabel_0
			// 
			this.TimeLabel_0.Location = new System.Drawing.Point(16, 24);
			this.TimeLabel_0.Name = "TimeLabel_0";
			this.TimeLabel_0.TabIndex = 9;
			// 
			// Frame1
			// 
			this.Frame1.Controls.Add(this.OptionSamples);
			this.Frame1.Controls.Add(this.OptionHms);
			this.Frame1.Controls.Add(this.OptionMidi);
			this.Frame1.Location = new System.Drawing.Point(8, 123);
			this.Frame1.Name = "Frame1";
			this.Frame1.Size = new System.Drawing.Size(236, 82);
			this.Frame1.TabIndex = 7;
			this.Frame1.Text = "Show times as";
			// 
			// OptionSamples
			// 
			this.OptionSamples.Location = new System.Drawing.Point(8, 50);
			this.OptionSamples.Name = "OptionSamples";
			this.OptionSamples.Size = new System.Drawing.Size(211, 17);
			this.OptionSamples.TabIndex = 5;
			this.OptionSamples.Text = "Audio Samples";
			// 
			// OptionHms
			// 
			this.OptionHms.Location = new System.Drawing.Point(8, 33);
			this.OptionHms.Name = "OptionHms";
			this.OptionHms.Size = new System.Drawing.Size(169, 17);
			this.OptionHms.TabIndex = 4;
			this.OptionHms.Text = "Hour:Min:Sec:SMPTE-frames";
			// 
			// OptionMidi
			// 
			this.OptionMidi.Location = new System.Drawing.Point(8, 16);
			this.OptionMidi.Name = "OptionMidi";
			this.OptionMidi.Size = new System.Drawing.Size(215, 17);
			this.OptionMidi.TabIndex = 3;
			this.OptionMidi.Text = "Measure:Beat:MIDI-ticks";
			// 
			// CmdSetStartStopTimes
			// 
			this.CmdSetStartStopTimes.Location = new System.Drawing.Point(251, 130);
			this.CmdSetStartStopTimes.Name = "CmdSetStartStopTimes";
			this.CmdSetStartStopTimes.Size = new System.Drawing.Size(130, 25);
			this.CmdSetStartStopTimes.TabIndex = 6;
			this.CmdSetStartStopTimes.Text = "Start / End positions...";
			this.ToolTip1.SetToolTip(this.CmdSetStartStopTimes, "Set Start & End song positions for Record \"punch ins\" and Playback.  ");
			this.CmdSetStartStopTimes.Click += new System.EventHandler(this.CmdSetStartStopTimes_Click);
			// 
			// DlgTime
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CmdClose;
			this.ClientSize = new System.Drawing.Size(386, 210);
			this.Controls.Add(this.CmdClose);
			this.Controls.Add(this.Frame2);
			this.Controls.Add(this.Frame1);
			this.Controls.Add(this.CmdSetStartStopTimes);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DlgTime";
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Time/Position Format";
			this.Frame2.ResumeLayout(false);
			this.Frame1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


		/// <summary>
		/// posCur must already be in iTimeUnits units, and iTimeUnits must be a valid index (0 to
		/// 2) into m_rgFormatOption.
		/// </summary>
		public void ShowDlg(ref int iTimeUnits,ref int posCur,ref bool fStartEndChanged,
			ref double msecStart,ref double msecEnd,ref int flagsStartEndRecPlayLoop,
			int msecDurActiveTrack)
		{
			// With -1, the first FormatOption_Click shows posCur as given instead of parsing the
			// still-empty boxes.
			m_iTimeUnits = -1;
			m_pos = posCur;
			m_fStartEndChanged = false;
			m_msecStart = msecStart;
			m_msecEnd = msecEnd;
			m_fStartEndChanged = fStartEndChanged;
			m_flagsStartEndRecPlayLoop = flagsStartEndRecPlayLoop;
			m_msecDurActiveTrack = msecDurActiveTrack;

			m_rgFormatOption[iTimeUnits].Checked = true;
			FormatOption_Click(iTimeUnits);
			CmdChangeFps.Visible = (byte)((iTimeUnits == (int)SeqMgr.Time_HMS) ? 1 : 0) != 0;

			m_fIgnoreEvents = true;		// re-entrancy guard.
			AsBase.UiCtrl.SetCheckBox(CheckShowBigPos,
				!RegUtilAs.TestRegBit(kRegBitBigTimeDisp));
			m_fIgnoreEvents = false;		// re-entrancy guard.

			// Blocks until CmdClose_Click calls Close, so the copy-back below sees the final field
			// values.
			ShowDialog();

			iTimeUnits = m_iTimeUnits;
			posCur = m_pos;
			fStartEndChanged = m_fStartEndChanged;
			msecStart = m_msecStart;
			msecEnd = m_msecEnd;
			flagsStartEndRecPlayLoop = m_flagsStartEndRecPlayLoop;
		}


		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);

			// This method should be called by the constructor.
			//
			m_rgFormatOption = new RadioButton[]{
												OptionMidi,
												OptionSamples,
												OptionHms
											};
			m_rgTimeText = new TextBox[]{
												TimeText_0,
												TimeText_1,
												TimeText_2,
												TimeText_3
											};
			m_rgTimeLabel = new Label[]{
												TimeLabel_0,
												TimeLabel_1,
												TimeLabel_2,
												TimeLabel_3
											};

			// The time boxes and labels have one entry per field, but there are only three format
			// buttons. The check below guards that array.
			for (int iField=0; iField<(int)Smf.kcField; iField++)
			{
				// Each handler uses the Tag to find its own box in the array.
				m_rgTimeText[iField].Tag = iField;
				m_rgTimeText[iField].Text = "";
				// Multiline lets Enter put "\r" into Text. TimeText_TextChanged treats that as a
				// move to the next field.
				m_rgTimeText[iField].Multiline = true;
				m_rgTimeText[iField].TextChanged += new EventHandler(this.TimeText_TextChanged);
				m_rgTimeText[iField].Leave += new EventHandler(this.TimeText_LostFocus);

				m_rgTimeLabel[iField].AutoSize = true;
				m_rgTimeLabel[iField].Text = " ";

				if (iField < m_rgFormatOption.Length)
				{
					m_rgFormatOption[iField].Tag = iField;
					m_rgFormatOption[iField].Click += new EventHandler(this.FormatOption_Click);
				}
			}
		}


		private void CheckShowBigPos_Click(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				// Stores the opposite of the check state, matching how ShowDlg reads the bit.
				RegUtilAs.SetRegBitTo(kRegBitBigTimeDisp
					,(byte)((!UiCtrl.TestCheckBox(CheckShowBigPos)) ? 1 : 0) != 0);
				Core.UpdateToolbar();
			}
		}


		private void CmdClose_Click(System.Object sender, System.EventArgs e)
		{
			// On bad input the dialog stays open. Setting the units to -1 makes FormatOption_Click
			// redisplay m_pos in the current units without parsing or converting again, which
			// replaces the bad text.
			if (!ParseTimeText())
			{
				int iTimeUnitsT = m_iTimeUnits;
				m_iTimeUnits = -1;
				FormatOption_Click(iTimeUnitsT);
				return;
			}
			Close();
		}

		[return:MarshalAs(UnmanagedType.U1)]
		private bool ParseTimeText()
		{
			// Reads the boxes from left to right and stops at the first empty one. Example: MIDI
			// boxes "5","2","0" with the fourth empty stop at iField=3, so cField=2. If the first
			// box is empty, cField is -1. On either failure m_pos is left unchanged.
			int iField,posT;
			int[] rgTimeFields=new int[(int)Smf.kcField];

			for (iField=0;iField<(int)Smf.kcField;iField++)
			{
				if (String.IsNullOrEmpty(m_rgTimeText[iField].Text))
					break;

				if (!Int32.TryParse(m_rgTimeText[iField].Text, out rgTimeFields[iField]))
				{
					ErrMgr.MsgWarning0("Invalid time");
					return false;
				}
			}
			int cField=iField-1;

			posT = SeqMgr.ParseTimeArray(rgTimeFields,ref cField,m_iTimeUnits,false);
			
			if (posT == -1)
			{
				ErrMgr.MsgWarning0("Invalid time");
				return false;
			}

			m_pos = posT;
			return true;
		}


		private void FormatOption_Click(int Index)
		{
			LogUtil1.LogControlClick(m_rgFormatOption[Index]);

			// Carries edits made before the switch into m_pos. The result is ignored, so a parse
			// failure keeps the previous m_pos.
			if (m_iTimeUnits != -1)
				ParseTimeText();


			// set the buttons:
			CmdChangeFps.Visible = (byte)((Index == (int)SeqMgr.Time_HMS) ? 1 : 0) != 0;


			// display the appropriate fields:
			m_rgTimeText[0].Width = 33;
	
			if (Index == (int)SeqMgr.Time_MIDI)
			{
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_0,"Measure");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_1,"Beats");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_2,"Ticks");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_3,"");
	
				// Converts from the previous units. Any value that matches no case, including -1,
				// leaves m_pos as it is.
				switch(m_iTimeUnits)
				{
					case (int)SeqMgr.Time_Msec:
						m_pos = SeqMgr.TicksOfMsec((int)m_pos);             break;
					case (int)SeqMgr.Time_Samples:
						m_pos = SeqMgr.TicksOfSamplesMap((int)m_pos);       break;
				}
			}
			else if (Index == (int)SeqMgr.Time_HMS)
			{
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_0,"Hours");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_1,"Minutes");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_2,"Seconds");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_3,"Frames");
	
				switch(m_iTimeUnits)
				{
					case (int)SeqMgr.Time_Ticks:
						m_pos = SeqMgr.MsecOfTicksInt((int)m_pos);              break;
					case (int)SeqMgr.Time_Samples:
						m_pos = (int)SeqMgr.MsecOfSamples((int)m_pos);          break;
				}
			}
			else if (Index == (int)SeqMgr.Time_Samples)
			{
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_0,"Sample");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_1,"");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_2,"");
				AsBase.UiCtrl.SetCtrlCaption((Control)TimeLabel_3,"");

				TimeText_0.Width = 100;

				switch(m_iTimeUnits)
				{
					case (int)SeqMgr.Time_Ticks:
						m_pos = SeqMgr.SamplesOfTicksMap((int)m_pos);           break;
					case (int)SeqMgr.Time_Msec:
						m_pos = (int)SeqMgr.SamplesOfMsec((int)m_pos);          break;
				}
			}
			else
			{
				// Index is none of the three formats.
				ErrMgr.DebugAssertFalseUlc(1377);
			}


			m_iTimeUnits = Index;
			int[] rgTimeFields=new int[(int)Smf.kcField];
			SeqMgr.FormatTimeArray(null,Index,m_pos,rgTimeFields);

			for (int iField=0;iField<(int) Smf.kcField;iField++)
			{
				// A field is shown only if its label got a caption above. In Samples format this
				// leaves just box 0.
				bool fFieldUsed = (byte)((!String.IsNullOrEmpty(m_rgTimeLabel[iField].Text)) ? 1 : 0) != 0;

				m_rgTimeLabel[iField].Visible = fFieldUsed;
				m_rgTimeText[iField].Visible = fFieldUsed;

				if (fFieldUsed)
				{
					// Lays out the fields as a chain: each label sits 3 pixels right of the
					// previous box, and each box sits 3 pixels right of its label.
					if (iField > 0)
						m_rgTimeLabel[iField].Left = m_rgTimeText[iField-1].Right + 3;

					m_rgTimeText[iField].Left = m_rgTimeLabel[iField].Right + 3;

					// Measure and beat are shown 1-based, so a formatted 0 appears as "1".
					if ((m_iTimeUnits == (int)SeqMgr.Time_MIDI)&&(iField < 2))
						m_rgTimeText[iField].Text = System.Convert.ToString(rgTimeFields[iField]+1);
					else
						m_rgTimeText[iField].Text = System.Convert.ToString(rgTimeFields[iField]);
				}
				else
				{
					m_rgTimeText[iField].Text = "";
				}
			}

			// The Text assignments above raised TextChanged. This clears that flag so they don't
			// count as user edits.
			m_fTimeTextChanged = false;
		}

		private void FormatOption_Click(object sender, System.EventArgs e)
		{
			RadioButton rb=(RadioButton)sender;
			FormatOption_Click((int)rb.Tag);
		}


		private void CmdSetStartStopTimes_Click(System.Object sender, System.EventArgs e)
		{
			// Passes this dialog's units to the global setting before the nested dialog opens.
			SeqMgr.SetTimeUnits(m_iTimeUnits);
			DlgStartEndTime dlg = new DlgStartEndTime();
			MDI.SetTopLeftWithinMDI(dlg,CmdSetStartStopTimes);

			// Replaced by the nested dialog's return value on each use, so a later false hides an
			// earlier true.
			m_fStartEndChanged = dlg.ShowDlg(ref m_msecStart,ref m_msecEnd,
				ref m_flagsStartEndRecPlayLoop,m_msecDurActiveTrack);

			// The start and end dialog may change the global time units. Checking the matching
			// radio button and running its Click handler keeps this dialog in step.
			if (m_iTimeUnits != SeqMgr.TimeUnits())
			{
				m_rgFormatOption[SeqMgr.TimeUnits()].Checked = true;
				FormatOption_Click(SeqMgr.TimeUnits());
			}
		}


		/// <summary>
		/// When Enter inserts "\r", the text is cut at that point ("0" if nothing is left) and
		/// focus moves to the next box. Focus wraps to box 0 past the last box, or if the next box
		/// is hidden. Example: in Samples format, Enter in box 0 finds box 1 hidden and stays on
		/// box 0.
		/// </summary>
		private void TimeText_TextChanged(System.Object sender, System.EventArgs e)
		{
			int i,Index;
			
			Index = (int)((TextBox)sender).Tag;
		
			string temp = m_rgTimeText[Index].Text;
		
			i = temp.IndexOf("\r");

			if (i >= 0)
			{
				temp = AsBase.StrUtl.Left(temp,i);
				if (String.IsNullOrEmpty(temp))
					temp = "0";

				m_rgTimeText[Index].Text = temp;

				i = Index+1;
				if (i > (int)Smf.kcField-1)
					i = 0;

				if (!m_rgTimeText[i].Visible)
					i = 0;

				AsBase.UiCtrl.SetCtrlFocus(m_rgTimeText[i]);
			}

			m_fTimeTextChanged = true;
		}

		/// <summary>
		/// In MIDI format, editing the measure resets beats to "1" and ticks to "0". Editing beats
		/// resets only ticks.
		/// </summary>
		private void TimeText_LostFocus(System.Object sender, System.EventArgs e)
		{
			int Index = (int)((TextBox)sender).Tag;

			if (m_fTimeTextChanged)
			{
				// Reset the fields after the edited one.
				
				if (m_iTimeUnits == (int)SeqMgr.Time_MIDI)
				{
					if (Index <= 0)
						m_rgTimeText[1].Text = "1";
				
					if (Index <= 1)
						m_rgTimeText[2].Text = "0";
				}

				m_fTimeTextChanged = false;
			}
		}


		/// <summary>
		/// Opens the fps prompt at the button's screen position and then applies the value in iFps.
		/// The shown fields are not refreshed here.
		/// </summary>
		private void CmdChangeFps_Click(System.Object sender, System.EventArgs e)
		{
			DlgPromptFps dlg=new DlgPromptFps();
			System.Drawing.Point pt = MDI.ScreenPointOfCtrl(CmdChangeFps);
			MDI.SetTopLeft(dlg,pt);
			int iFps = SeqMgr.FpsDisplay();

			dlg.ShowDlg(ref iFps);
			SeqMgr.SetTimeFps(iFps);
			return;
		}


		/// <summary>
		/// When disposing, releases the components container (which holds the tooltip) first. The
		/// finally ensures the base form is disposed even if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	} // class DlgTime
} // namespace astudio
