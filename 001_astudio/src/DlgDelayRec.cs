/*
 * Shows a modal prompt for a delay before recording starts and an optional recording duration,
 * then runs the countdown itself. ShowDlg fills the text boxes from the caller's duration and
 * keeps that value in m_msecDur. OK_Click parses both boxes and, when limiting is on, checks the
 * new duration against that stored value. If the checks pass, it replaces m_msecDur and loops
 * until the delay has elapsed. Cancel or the don't-show button sets m_fCancel, which ends the
 * countdown and makes ShowDlg return false with the caller's value unchanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AsBase;

namespace astudio
{
	public class DlgDelayRec : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button DontShowAgain;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.TextBox TextDuration;
		private System.Windows.Forms.TextBox TextDelay;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.ToolTip ToolTip1;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Set by Cancel_Click and DontShowAgain_Click. ShowDlg reads it after ShowDialog returns,
		/// and the countdown loop in OK_Click polls it on every pass.
		/// </summary>
		private bool m_fCancel = false;
		/// <summary>
		/// While the dialog is open this holds the caller's duration: -1 means no duration is asked
		/// for, and when m_fLimitDuration is set it is the maximum allowed. OK_Click replaces it
		/// with the parsed duration once validation passes.
		/// </summary>
		int m_msecDur;
		bool m_fLimitDuration;

		public DlgDelayRec()
		{
			bool fConstructed = false;

			fConstructed = false;
			try
			{
				// This call is required by the Windows Form Designer.
				InitializeComponent();

				AfterConstructed();
				fConstructed = true;

			}
			finally
			{
				// If InitializeComponent or AfterConstructed throws, the half-built form is
				// disposed before the exception leaves the constructor.
				if (!fConstructed) base.Dispose(true);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void DisposeComponents()
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}

		protected override void Dispose(bool disposing)
		{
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.DontShowAgain = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.OK = new System.Windows.Forms.Button();
			this.TextDuration = new System.Windows.Forms.TextBox();
			this.TextDelay = new System.Windows.Forms.TextBox();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// DontShowAgain
			// 
			this.DontShowAgain.Name = "DontShowAgain";
			this.DontShowAgain.TabIndex = 4;
			this.DontShowAgain.Location = new System.Drawing.Point(186, 146);
			this.DontShowAgain.Size = new System.Drawing.Size(244, 25);
			this.DontShowAgain.Text = "Don't show this when REC button is pressed";
			this.DontShowAgain.Click += new System.EventHandler(this.DontShowAgain_Click);
			// 
			// Cancel
			// 
			this.Cancel.Name = "Cancel";
			this.Cancel.TabIndex = 3;
			this.Cancel.Location = new System.Drawing.Point(89, 146);
			this.Cancel.Size = new System.Drawing.Size(90, 25);
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// OK
			// 
			this.OK.Name = "OK";
			this.OK.TabIndex = 2;
			this.OK.Location = new System.Drawing.Point(8, 146);
			this.OK.Size = new System.Drawing.Size(74, 25);
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// TextDuration
			// 
			this.TextDuration.Name = "TextDuration";
			this.TextDuration.TabIndex = 1;
			this.TextDuration.Location = new System.Drawing.Point(186, 105);
			this.TextDuration.Size = new System.Drawing.Size(244, 25);
			this.TextDuration.Text = "";
			// 
			// TextDelay
			// 
			this.TextDelay.Name = "TextDelay";
			this.TextDelay.TabIndex = 0;
			this.ToolTip1.SetToolTip(TextDelay, "E.g. 1:30 to start recording in 1 and 1/2 minutes.");
			this.TextDelay.Location = new System.Drawing.Point(186, 65);
			this.TextDelay.Size = new System.Drawing.Size(244, 25);
			this.TextDelay.Text = "";
			// 
			// Label3
			// 
			this.Label3.Name = "Label3";
			this.Label3.TabIndex = 7;
			this.Label3.Location = new System.Drawing.Point(8, 8);
			this.Label3.Size = new System.Drawing.Size(430, 49);
			this.Label3.Text = "Because Delayed Recording was set in View / Options, you can control when recording is to begin, e.g. for unattended recording of a radio program.";
			// 
			// Label2
			// 
			this.Label2.Name = "Label2";
			this.Label2.TabIndex = 6;
			this.Label2.Location = new System.Drawing.Point(8, 97);
			this.Label2.Size = new System.Drawing.Size(155, 41);
			this.Label2.Text = "Duration of recording (Hours:Minutes:Seconds)          or leave blank:";
			// 
			// Label1
			// 
			this.Label1.Name = "Label1";
			this.Label1.TabIndex = 5;
			this.Label1.Location = new System.Drawing.Point(8, 65);
			this.Label1.Size = new System.Drawing.Size(155, 33);
			this.Label1.Text = "Time until recording begins (Hours:Minutes:Seconds):";
			// 
			// DlgDelayRec
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.DontShowAgain,
																		  this.Cancel,
																		  this.OK,
																		  this.TextDuration,
																		  this.TextDelay,
																		  this.Label3,
																		  this.Label2,
																		  this.Label1});
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			this.Name = "DlgDelayRec";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Delayed recording";
			this.ClientSize = new System.Drawing.Size(441, 179);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}

		public bool ShowDlg(ref int msecDur, bool fLimitDuration)
		{
			int msecDurT = msecDur;

			TextDelay.Text = "0:0:0";
			// A negative duration hides the duration box and its label, while zero shows the box
			// empty.
			if (msecDurT < 0)
			{
				TextDuration.Visible = false;
				Label2.Visible = false;
			}
			else if (0 == msecDurT)
				TextDuration.Text = "";
			else
				TextDuration.Text = SeqMgr.FormatTimeOfMsec2(msecDurT, false, 3);
			TextDelay.SelectionLength = TextDelay.Text.Length;
			TextDuration.SelectionLength = TextDuration.Text.Length;
			m_msecDur = msecDur;
			m_fLimitDuration = fLimitDuration;

			m_fCancel = false;
			MDI.SetTopLeftWithinMDI(this, g.Core.TapeBtn_Rew);
			ShowDialog();
			// The ref argument changes only when OK_Click reaches its countdown and the dialog
			// closes without m_fCancel being set.
			if (!m_fCancel)
				msecDur = m_msecDur;
			return !m_fCancel;
		}

		private void Cancel_Click(object sender, System.EventArgs e)
		{
			m_fCancel = true;
			Close();
		}

		private void DontShowAgain_Click(object sender, System.EventArgs e)
		{
			// Clears the stored option bit so this prompt is not offered again, then closes as a
			// cancel so no recording starts.
			RegUtilAs.ClearRegBit(74);
			m_fCancel = true;
			Close();
		}

		private void OK_Click(object sender, System.EventArgs e)
		{
			int msecDel;
			int msecDur;

			msecDel = SeqMgr.ParseTime1(TextDelay.Text, 2, true, false, 3);
			if (msecDel < 0)
			{
				UiCtrl.SetCtrlFocus(TextDelay);
				return;
			}
			// The duration box was hidden for this value, so a zero duration is reported.
			if (-1 == m_msecDur)
				msecDur = 0;
			else
			{
				string str;

				str = TextDuration.Text;
				if (string.IsNullOrEmpty(str))
					msecDur = 0;
				else
				{
					msecDur = SeqMgr.ParseTime1(str, 2, true, false, 3);
					if (msecDur >= 0)
					{
						if (m_fLimitDuration)
						{
							string strMore;
							string cx;
							int msecCx;
							msecCx = m_msecDur;
							// For example, with a stored limit of 60000 ms, a parsed 120000 ms is
							// rejected with a warning and focus returns to the box.
							if (msecDur > msecCx)
							{
								cx = null;
								strMore = "Duration cannot exceed "+SeqMgr.FormatTimeOfMsec2(msecCx, false, 3);
								if (null == AddinMgr.g_handlerMAudio1)
								{
									cx = "1:00";
									strMore += "\r\nThis can be increased to an hour or more with the optional Multi-Audio 1/8 accessory.\r\n"+PageMgr.SelectCatalogFromView();
								}
								else
									strMore += "\r\nThis appears to be limited by either your system's free disk space or Windows Virtual Memory settings.";
								ErrMgr.MsgWarning0(strMore);
								if (!string.IsNullOrEmpty(cx))
									TextDuration.Text = cx;
								UiCtrl.SetCtrlFocus(TextDuration);
								return;
							}
						}
					}
					else
					{
						UiCtrl.SetCtrlFocus(TextDuration);
						return;
					}
				}
			}

			// Save.
			m_msecDur = msecDur;
				
			// Countdown.
			int timBase = Environment.TickCount;
			// Hides OK and DontShowAgain, locks both boxes and moves Cancel into DontShowAgain's
			// place, so cancelling is the only action left during the countdown.
			OK.Visible = false;
			DontShowAgain.Visible = false;
			TextDelay.ReadOnly = true;
			TextDuration.ReadOnly = true;
			Cancel.Left = DontShowAgain.Left;
			if (!m_fCancel)
			{
				// Busy-waits and rewrites the remaining time on every pass. MyDoEvents runs each
				// time so a Cancel click can set m_fCancel and break the loop.
				while (!SynthMgr.MsecElapsed(timBase, msecDel))
				{
					TextDelay.Text = SeqMgr.FormatTimeOfMsec2(msecDel - RecPlay.MsecDifference(System.Environment.TickCount, timBase), false, 3);
					PageMgr.MyDoEvents();
					if (m_fCancel)
						break;
				}
			}
			// Reached after the delay has elapsed or after a cancel, and ShowDlg then decides the
			// result from m_fCancel.
			Close();
		}
	}
}
