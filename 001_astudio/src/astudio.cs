/*
 * Holds plain data records for control properties, automation bindings, key-to-sound mapping,
 * pause state, images, effect parameter events, history, links and tool layouts, plus a modal
 * dialog that picks the part of an audio file to import. ShowDlg puts the file's length in the
 * header and runs the dialog modally. OK_Click turns both text boxes into milliseconds and closes
 * only when both are valid. The caller's values are overwritten only when the dialog was not
 * cancelled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IAddins;
using addUtil;
using Microsoft.VisualC;
using Microsoft.Win32;

namespace astudio
{
	using Ptool = IAddins.IPtool;

	internal struct CTRL_PROPS
	{
		public int iTrackSave;
		public int iKind;
		public int iEffp;
		public int iParam;
		public int iMidiAutomation;
		public bool fLineMode;
	}

	/// <summary>
	/// The indices here are shorts, unlike the int fields of CTRL_PROPS, so values copied in must
	/// fit in -32768..32767.
	/// </summary>
	internal struct AutomationHandler
	{
		public IAutomationHandler Handler;
		public short iTrackOrLoop;
		public short iTrackSave;
		public short iKindTrack;
		public short iChan;
		public short iEffp;
		public short iParam;
		public short iMidiAutomation;
		public bool f1stRefToInstance;
	}

	public interface IAutomationHandler
	{
		void OnMidiRemoteAutomation(int iParam, int iVal);
		void UpdateSlidersBasedOnSongPosition();
		void StartPlaying();
		void DonePlaying();
	}

	internal struct CtrlParmEntry
	{
		public int iEffp;
		public int iParam;
	}

	public struct K2SndType
	{
		public short keyCode;
		public short iShiftCtrlAlt;
		public short iInst;
	}

	public struct DynPauseState
	{
		public short flagsPlaying;
		public int ticksPos;
		public int ticksPosClk;
		public int maskClockSet;
	}

	public struct ImageType
	{
		public short width;
		public short height;
		public short xOffset;
		public short yOffset;
		public string strNameRsrc;
		public Image pImage;
		public short xOffsetFont;
		public short yOffsetFont;
	}

	public struct ImageFontType
	{
		public Image pImage;
		public float scale;
		public int cImagesInFont;
		public int msecLastRef;
	}

	/// <summary>
	/// The sbyte fields hold only -128..127, which limits the effect and parameter indices stored
	/// per event.
	/// </summary>
	internal struct FxParm
	{
		public int ticks;
		public sbyte flags;
		public sbyte iEffp;
		public sbyte iParam;
		public int paramVal;
		public bool fHasBeenReset;
	}

	public class DlgImportRange : Form
	{
		private UiFrame1 Frame1;
		private TextBox TextDuration;
		private TextBox TextStart;
		private Label Label2;
		private Label Label1;
		private Button Cancel;
		private Button OK;
		private Label LabelHead;
		private ToolTip ToolTip1;
		private Container components;
		private bool m_fCancel;
		/// <summary>
		/// A value of -1 marks a start time that is out of range, so it takes the same path as a
		/// failed parse.
		/// </summary>
		private int m_msecsStart;
		private int m_msecsDur;
		private int m_msecsFileDur;

		public DlgImportRange()
		{
			// If InitializeComponent or AfterConstructed throws, flag stays false and the finally
			// block disposes the half-built form before the exception moves on.
			bool flag = false;
			try
			{
				this.InitializeComponent();
				this.AfterConstructed();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.Frame1 = new UiFrame1();
			this.TextDuration = new TextBox();
			this.TextStart = new TextBox();
			this.Label2 = new Label();
			this.Label1 = new Label();
			this.Cancel = new Button();
			this.OK = new Button();
			this.LabelHead = new Label();
			this.ToolTip1 = new ToolTip(this.components);
			base.SuspendLayout();
			this.Frame1.Controls.Add(this.TextDuration);
			this.Frame1.Controls.Add(this.TextStart);
			this.Frame1.Controls.Add(this.Label2);
			this.Frame1.Controls.Add(this.Label1);
			this.Frame1.Location = new Point(8, 49);
			this.Frame1.Name = "Frame1";
			this.Frame1.Size = new Size(317, 90);
			this.Frame1.TabIndex = 4;
			this.Frame1.Text = "Indicate selection to be copied from the imported file: ";
			this.TextDuration.Location = new Point(146, 57);
			this.TextDuration.Name = "TextDuration";
			this.TextDuration.Size = new Size(163, 19);
			this.TextDuration.TabIndex = 1;
			this.TextDuration.Text = "";
			this.ToolTip1.SetToolTip(this.TextDuration, "E.g. type 3:0 if you want to import 3 minutes from the .WAV file");
			this.TextStart.Location = new Point(146, 24);
			this.TextStart.Name = "TextStart";
			this.TextStart.Size = new Size(163, 19);
			this.TextStart.TabIndex = 0;
			this.TextStart.Text = "";
			this.ToolTip1.SetToolTip(this.TextStart, "E.g. type 10.25 to skip the first 10.25 seconds of the imported .WAV");
			this.Label2.Location = new Point(8, 49);
			this.Label2.Name = "Label2";
			this.Label2.Size = new Size(130, 25);
			this.Label2.TabIndex = 6;
			this.Label2.Text = "Duration to copy (hours:minutes:seconds:)";
			this.Label1.Location = new Point(8, 16);
			this.Label1.Name = "Label1";
			this.Label1.Size = new Size(138, 25);
			this.Label1.TabIndex = 5;
			this.Label1.Text = "Starting offset (hours:minutes:seconds):";
			this.Cancel.Text = "Cancel";
			this.Cancel.Location = new Point(251, 146);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new Size(74, 25);
			this.Cancel.TabIndex = 3;
			this.Cancel.Click += new EventHandler(this.Cancel_Click);
			this.OK.Text = "OK";
			this.OK.Location = new Point(170, 146);
			this.OK.Name = "OK";
			this.OK.Size = new Size(74, 25);
			this.OK.TabIndex = 2;
			this.OK.Click += new EventHandler(this.OK_Click);
			this.LabelHead.Location = new Point(8, 8);
			this.LabelHead.Name = "LabelHead";
			this.LabelHead.Size = new Size(316, 33);
			this.LabelHead.TabIndex = 7;
			this.LabelHead.Text = "";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.Frame1);
			base.Controls.Add(this.Cancel);
			base.Controls.Add(this.OK);
			base.Controls.Add(this.LabelHead);
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			base.Name = "DlgImportRange";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = false;
			this.StartPosition = FormStartPosition.Manual;
			base.Text = "Import audio to active track";
			base.ClientSize = new Size(330, 178);
			this.Frame1.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}

		public bool ShowDlg(int msecsFileDur, ref int msecsStart, ref int msecsDur)
		{
			// Reset on every call, so a reused dialog does not keep a cancel from an earlier
			// showing.
			this.m_fCancel = false;
			AsBase.UiCtrl.SetCtrlCaption(this.LabelHead, RsrcUtl.StringRsrc1(507, SeqMgr.FormatTimeOfMsec2(msecsFileDur, false, 3)));
			this.m_msecsFileDur = msecsFileDur;
			MDI.CenterWindowInMDI(this);
			base.ShowDialog();
			if (!this.m_fCancel)
			{
				msecsStart = this.m_msecsStart;
				msecsDur = this.m_msecsDur;
			}
			// Returns true only when OK passed validation, and msecsStart and msecsDur have then
			// been updated.
			return !this.m_fCancel;
		}

		private void OK_Click(object sender, EventArgs e)
		{
			int msec = SeqMgr.ParseTime1(this.TextStart.Text, 2, true, false, 3);
			this.m_msecsStart = msec;
			// For example, with a 60000 ms file and a start of 70000, a warning is shown and the
			// start becomes -1.
			if (msec > this.m_msecsFileDur)
			{
				ErrMgr.MsgWarning0("Error: Start time cannot be larger than file's duration");
				this.m_msecsStart = -1;
			}
			if (this.m_msecsStart < 0)
			{
				this.TextStart.SelectionStart = 0;
				AsBase.UiCtrl.SetCtrlFocus(this.TextStart);
				// Selecting the text lets the user retype it, and the dialog stays open.
				this.TextStart.SelectionLength = 100;
			}
			else
			{
				int dur = SeqMgr.ParseTime1(this.TextDuration.Text, 2, true, false, 3);
				this.m_msecsDur = dur;
				// Only a negative result is rejected here; the duration is not compared with what
				// remains of the file.
				if (dur < 0)
				{
					AsBase.UiCtrl.SetCtrlFocus(this.TextDuration);
					this.TextDuration.SelectionStart = 0;
					this.TextDuration.SelectionLength = 100;
				}
				else
				{
					// Closing with m_fCancel still false makes ShowDlg copy both values back.
					base.Close();
				}
			}
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			this.m_fCancel = true;
			base.Close();
		}

		protected override void Dispose(bool b)
		{
			if (b)
			{
				try
				{
					// Disposes the container that owns the tooltip, and the finally block still
					// runs the base disposal if this throws.
					this.DisposeComponents();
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
	}

	public struct HISTORY
	{
		public short iPage;
		public string url;
	}

	public struct Link
	{
		public short iWidSrc;
		public short iWidDst;
		public sbyte iConnSrc;
		public sbyte iConnDst;
	}

	public struct PageInfo
	{
		public string caption;
		public byte flags;
	}

	public struct PtoolEntry
	{
		public Ptool instTool;
		public short x;
		public short y;
		public sbyte flags;
		public sbyte iXTool;
		public sbyte iClass;
		public sbyte iLinkFirst;
		public sbyte cLinks;
	}

	public struct PtoolSet
	{
		public PtoolEntry[] rgWid;
		public short cWids;
		public short xOrigin;
		public short yOrigin;
	}

	public struct XToolEntry
	{
		public short iAddin;
		public short iDesign1st;
		public ITools instAddin;
	}
}
