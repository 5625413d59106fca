/*
 * Dialog for viewing, editing and automatically measuring the latency of each synthesizer and of
 * the current Audio Out device. The device list shows the stored values, and clicking a row
 * prompts for a new number. StartTest picks the audio and MIDI tests from registry bits and calls
 * AnalyzeStart. TimerHook then polls until playback and recording finish and calls AnalyzeFinish.
 * AnalyzeCleanup restores the saved settings and hands the report array to TestEnded, which
 * formats the results and keeps the measured values until "Use these values" applies them. The
 * static m_flagsAnalyze tracks the test phase and is shared by the instance and static methods.
 */
using System;
using System.Runtime.InteropServices;


using System.Windows.Forms;
using System.Drawing;

using AsBase;
using AsNative;

using IAddins;
using addUtil;


namespace astudio {
public partial class Latency : IAsEditForm
{
	private UiFrame1 FrameReport;
	private System.Windows.Forms.Button CmdUseTheseValues;
	private System.Windows.Forms.Button CmdCloseReport;
	private System.Windows.Forms.TextBox TextResults;
	private System.Windows.Forms.Button CmdAnalyze;
	private System.Windows.Forms.ListBox DevList;
	private UiFrame1 FramePrompt;
	private System.Windows.Forms.Button CmdStopTest;
	private System.Windows.Forms.CheckBox CheckTestMidi;
	private System.Windows.Forms.Label LabelMidiProg;
	private System.Windows.Forms.Label LabelMidiNote;
	private System.Windows.Forms.ComboBox ComboMidiProg;
	private System.Windows.Forms.ComboBox ComboMidiNote;
	private System.Windows.Forms.CheckBox CheckTestAudio;
	private System.Windows.Forms.Button CmdStart;
	private System.Windows.Forms.Label LabelStatus;
	private System.Windows.Forms.Label Label3;
	private System.Windows.Forms.Label Label1;
	private System.Windows.Forms.Button CmdTryAgain;
	private System.ComponentModel.Container components;

public static int MAX_REC_LATENCY = 5000;
	static string SZ_LatVol = "LatVol";
	static int SEC_DUR_LATENCY_TEST = 4;
	static int cBytesPerSample = 2;

/// <summary>
/// Static test state persists across dialog instances; ShowHide resets m_flagsAnalyze and
/// m_secDurAnalyze each time the dialog is shown.
/// </summary>
static int m_secDurAnalyze;
static int m_iVolSrcLatency;
static int m_samplesPerSecondSave;
static short m_bitsPerSampleSave;
static short m_iProg;
static short m_iNote;
static short m_cChanAudio;
/// <summary>
/// Measured latencies from the last report: one entry per synth in synth order, then the Audio Out
/// latency at index SynthCount. Negative entries mean nothing was measured.
/// </summary>
int[] m_rgMsecLatency;
/// <summary>
/// Latencies saved before a test, in the same layout as m_rgMsecLatency, so AnalyzeCleanup can put
/// them back.
/// </summary>
static int[] m_rgLatencySaveDuringTest = null;
bool m_fCancelled;
bool m_fAudioTestSucceeded;
bool m_fMidiTestSucceeded;
bool m_fErrReported;

static bool m_fAlreadyWarnedSndCardInternalRouting;

//==========================================================================
// FLAGS & INDICES

	static int m_flagsAnalyze;
	/// <summary>
	/// Bit flags combined in m_flagsAnalyze; Audio and Midi pick the tests, and the others mark the
	/// phases that cleanup must undo.
	/// </summary>
	static int LATFLAG_Audio = 0x1;
	static int LATFLAG_Midi = 0x2;
	static int LATFLAG_UpdatesFrozen = 0x4;  // we need to unfreeze updates after
	static int LATFLAG_Recording = 0x8;
	static int LATFLAG_Analyzing = 0x10;
	static int LATFLAG_Repeat = 0x20;

	// indices into the latency report
	static int LATRPT_Min = 0;
	/// <summary>
	/// Early (short) and late (long) sync signal counts. TestEnded reports the W2 pair as 1.0
	/// second signals and the W0 pair as 0.01 second signals.
	/// </summary>
	static int LATRPT_cShortW0 = 1;
	static int LATRPT_cLongW0 = 2;
	static int LATRPT_cShortW1 = 3;
	static int LATRPT_cLongW1 = 4;
	static int LATRPT_cShortW2 = 5;
	static int LATRPT_cLongW2 = 6;
	/// <summary>
	/// Entries used to compute the playback versus record speed ratio in TestEnded.
	/// </summary>
	static int LATRPT_CCSamplesWidthHsec = 7;
	static int LATRPT_SumSamplesWidthSecond = 8;
	static int LATRPT_CCSamplesWidthSecond = 9;
	static int LATRPT_SamplesPerSecond = 10;
	static int LATRPT_AudOutLatency = 11;
	// index of first synth latency:
	static int LATRPT_FirstSynthLatency = 12;
//==========================================================================
// METHODS

public Latency()
{
// fOk stays false if InitializeComponent or AfterConstructed throws, so the finally block disposes
// the half-built form before the exception propagates.
bool fOk = false;
	try
	{
		InitializeComponent();  // CConDlg
		AfterConstructed();
		fOk = true;
	}
	finally
	{
		if (!fOk)
		{
			base.Dispose(true);  // delete this on ctor failure
		}
	}
}



/// <summary>
/// The null-conditional call makes this a no-op when no components container was created.
/// </summary>
void DisposeComponents()  // destructor
//************************************************************
{
	components?.Dispose();
}


/// <summary>
/// Managed components are released only on an explicit Dispose. The finally block ensures the base
/// form is disposed even if DisposeComponents throws.
/// </summary>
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
	{
		base.Dispose(false);
	}
}


private void InitializeComponent()
{
			this.FrameReport = new UiFrame1();
			this.CmdTryAgain = new System.Windows.Forms.Button();
			this.CmdUseTheseValues = new System.Windows.Forms.Button();
			this.CmdCloseReport = new System.Windows.Forms.Button();
			this.TextResults = new System.Windows.Forms.TextBox();
			this.CmdAnalyze = new System.Windows.Forms.Button();
			this.DevList = new System.Windows.Forms.ListBox();
			this.FramePrompt = new UiFrame1();
			this.CmdStopTest = new System.Windows.Forms.Button();
			this.CheckTestMidi = new System.Windows.Forms.CheckBox();
			this.CheckTestAudio = new System.Windows.Forms.CheckBox();
			this.LabelMidiProg = new System.Windows.Forms.Label();
			this.LabelMidiNote = new System.Windows.Forms.Label();
			this.ComboMidiProg = new System.Windows.Forms.ComboBox();
			this.ComboMidiNote = new System.Windows.Forms.ComboBox();
			this.CmdStart = new System.Windows.Forms.Button();
			this.LabelStatus = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.FrameReport.SuspendLayout();
			this.FramePrompt.SuspendLayout();
			this.SuspendLayout();
			//
			// FrameReport
			//
			this.FrameReport.Controls.Add(this.CmdTryAgain);
			this.FrameReport.Controls.Add(this.CmdUseTheseValues);
			this.FrameReport.Controls.Add(this.CmdCloseReport);
			this.FrameReport.Controls.Add(this.TextResults);
			this.FrameReport.Location = new System.Drawing.Point(8, 380);
			this.FrameReport.Name = "FrameReport";
			this.FrameReport.Size = new System.Drawing.Size(573, 200);
			this.FrameReport.TabIndex = 3;
			this.FrameReport.TabStop = false;
			this.FrameReport.Text = "Results";
			this.FrameReport.Visible = false;
			//
			// CmdTryAgain
			//
			this.CmdTryAgain.Location = new System.Drawing.Point(153, 165);
			this.CmdTryAgain.Name = "CmdTryAgain";
			this.CmdTryAgain.Size = new System.Drawing.Size(139, 25);
			this.CmdTryAgain.TabIndex = 8;
			this.CmdTryAgain.Text = "Try again";
			this.CmdTryAgain.UseVisualStyleBackColor = true;
			this.CmdTryAgain.Click += new System.EventHandler(this.CmdTryAgain_Click);
			//
			// CmdUseTheseValues
			//
			this.CmdUseTheseValues.Location = new System.Drawing.Point(8, 165);
			this.CmdUseTheseValues.Name = "CmdUseTheseValues";
			this.CmdUseTheseValues.Size = new System.Drawing.Size(139, 25);
			this.CmdUseTheseValues.TabIndex = 7;
			this.CmdUseTheseValues.Text = "Use these values";
			this.CmdUseTheseValues.UseVisualStyleBackColor = true;
			this.CmdUseTheseValues.Click += new System.EventHandler(this.CmdUseTheseValues_Click);
			//
			// CmdCloseReport
			//
			this.CmdCloseReport.Location = new System.Drawing.Point(421, 165);
			this.CmdCloseReport.Name = "CmdCloseReport";
			this.CmdCloseReport.Size = new System.Drawing.Size(147, 25);
			this.CmdCloseReport.TabIndex = 6;
			this.CmdCloseReport.Text = "Close Results Window";
			this.CmdCloseReport.UseVisualStyleBackColor = true;
			this.CmdCloseReport.Click += new System.EventHandler(this.CmdCloseReport_Click);
			//
			// TextResults
			//
			this.TextResults.Location = new System.Drawing.Point(8, 16);
			this.TextResults.Multiline = true;
			this.TextResults.Name = "TextResults";
			this.TextResults.ReadOnly = true;
			this.TextResults.Size = new System.Drawing.Size(560, 140);
			this.TextResults.TabIndex = 4;
			//
			// CmdAnalyze
			//
			this.CmdAnalyze.Location = new System.Drawing.Point(475, 235);
			this.CmdAnalyze.Name = "CmdAnalyze";
			this.CmdAnalyze.Size = new System.Drawing.Size(106, 25);
			this.CmdAnalyze.TabIndex = 1;
			this.CmdAnalyze.Text = "Analyze";
			this.CmdAnalyze.UseVisualStyleBackColor = true;
			this.CmdAnalyze.Click += new System.EventHandler(this.CmdAnalyze_Click);
			//
			// DevList
			//
			this.DevList.Location = new System.Drawing.Point(8, 73);
			this.DevList.Name = "DevList";
			this.DevList.Size = new System.Drawing.Size(573, 147);
			this.DevList.TabIndex = 0;
			this.DevList.SelectedIndexChanged += new System.EventHandler(this.DevList_SelectedIndexChanged);
			//
			// FramePrompt
			//
			this.FramePrompt.Controls.Add(this.CmdStopTest);
			this.FramePrompt.Controls.Add(this.CheckTestMidi);
			this.FramePrompt.Controls.Add(this.CheckTestAudio);
			this.FramePrompt.Controls.Add(this.LabelMidiProg);
			this.FramePrompt.Controls.Add(this.LabelMidiNote);
			this.FramePrompt.Controls.Add(this.ComboMidiProg);
			this.FramePrompt.Controls.Add(this.ComboMidiNote);
			this.FramePrompt.Controls.Add(this.CmdStart);
			this.FramePrompt.Controls.Add(this.LabelStatus);
			this.FramePrompt.Location = new System.Drawing.Point(8, 235);
			this.FramePrompt.Name = "FramePrompt";
			this.FramePrompt.Size = new System.Drawing.Size(573, 179);
			this.FramePrompt.TabIndex = 5;
			this.FramePrompt.TabStop = false;
			this.FramePrompt.Visible = false;
			//
			// CmdStopTest
			//
			this.CmdStopTest.Location = new System.Drawing.Point(8, 105);
			this.CmdStopTest.Name = "CmdStopTest";
			this.CmdStopTest.Size = new System.Drawing.Size(106, 25);
			this.CmdStopTest.TabIndex = 13;
			this.CmdStopTest.Text = "Cancel";
			this.CmdStopTest.UseVisualStyleBackColor = true;
			this.CmdStopTest.Visible = false;
			this.CmdStopTest.Click += new System.EventHandler(this.CmdStopTest_Click);
			//
			// CheckTestMidi
			//
			this.CheckTestMidi.Checked = true;
			this.CheckTestMidi.CheckState = System.Windows.Forms.CheckState.Checked;
			this.CheckTestMidi.Location = new System.Drawing.Point(16, 57);
			this.CheckTestMidi.Name = "CheckTestMidi";
			this.CheckTestMidi.Size = new System.Drawing.Size(147, 17);
			this.CheckTestMidi.TabIndex = 12;
			this.CheckTestMidi.Text = "Test all MIDI Out ports";
			this.CheckTestMidi.Click += new System.EventHandler(this.CheckTestMidi_Click);
			//
			// CheckTestAudio
			//
			this.CheckTestAudio.Checked = true;
			this.CheckTestAudio.CheckState = System.Windows.Forms.CheckState.Checked;
			this.CheckTestAudio.Location = new System.Drawing.Point(16, 40);
			this.CheckTestAudio.Name = "CheckTestAudio";
			this.CheckTestAudio.Size = new System.Drawing.Size(503, 17);
			this.CheckTestAudio.TabIndex = 11;
			this.CheckTestAudio.Text = "Test Audio Out ports";
			this.CheckTestAudio.Click += new System.EventHandler(this.CheckTestAudio_Click);
			//
			// LabelMidiProg
			//
			this.LabelMidiProg.Location = new System.Drawing.Point(180, 62);
			this.LabelMidiProg.Name = "LabelMidiProg";
			this.LabelMidiProg.Size = new System.Drawing.Size(80, 17);
			this.LabelMidiProg.TabIndex = 14;
			this.LabelMidiProg.Text = "MIDI Program:";
			this.LabelMidiProg.Visible = false;
			//
			// LabelMidiNote
			//
			this.LabelMidiNote.Location = new System.Drawing.Point(365, 62);
			this.LabelMidiNote.Name = "LabelMidiNote";
			this.LabelMidiNote.Size = new System.Drawing.Size(40, 17);
			this.LabelMidiNote.TabIndex = 14;
			this.LabelMidiNote.Text = "Note:";
			this.LabelMidiNote.Visible = false;
			//
			// ComboMidiProg
			//
			this.ComboMidiProg.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMidiProg.Location = new System.Drawing.Point(260, 57);
			this.ComboMidiProg.Name = "ComboMidiProg";
			this.ComboMidiProg.Size = new System.Drawing.Size(100, 21);
			this.ComboMidiProg.TabIndex = 27;
			this.ComboMidiProg.SelectedIndexChanged += new System.EventHandler(this.ComboMidiProg_SelectedIndexChanged);
			//
			// ComboMidiNote
			//
			this.ComboMidiNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMidiNote.Location = new System.Drawing.Point(410, 57);
			this.ComboMidiNote.Name = "ComboMidiNote";
			this.ComboMidiNote.Size = new System.Drawing.Size(150, 21);
			this.ComboMidiNote.TabIndex = 27;
			this.ComboMidiNote.SelectedIndexChanged += new System.EventHandler(this.ComboMidiNote_SelectedIndexChanged);
			//
			// CmdStart
			//
			this.CmdStart.Location = new System.Drawing.Point(8, 81);
			this.CmdStart.Name = "CmdStart";
			this.CmdStart.Size = new System.Drawing.Size(106, 25);
			this.CmdStart.TabIndex = 10;
			this.CmdStart.Text = "Start";
			this.CmdStart.UseVisualStyleBackColor = true;
			this.CmdStart.Click += new System.EventHandler(this.CmdStart_Click);
			//
			// LabelStatus
			//
			this.LabelStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelStatus.Location = new System.Drawing.Point(129, 81);
			this.LabelStatus.Name = "LabelStatus";
			this.LabelStatus.Size = new System.Drawing.Size(438, 50);
			this.LabelStatus.TabIndex = 14;
			this.LabelStatus.Visible = false;
			//
			// Label3
			//
			this.Label3.Location = new System.Drawing.Point(8, 8);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(446, 41);
			this.Label3.TabIndex = 15;
			this.Label3.Text = "Latency is the time it takes for a device to produce sound after it is asked to.  Having the right value for each Audio and MIDI device allows them to record and play back in sync.";
			//
			// Label1
			//
			this.Label1.Location = new System.Drawing.Point(8, 51);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(486, 17);
			this.Label1.TabIndex = 2;
			this.Label1.Text = "Click a device's name to set its latency in milliseconds, or press Analyze to comp" +
    "ute it automatically.";
			//
			// Latency
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(588, 290);
			this.ControlBox = false;
			this.Controls.Add(this.FrameReport);
			this.Controls.Add(this.CmdAnalyze);
			this.Controls.Add(this.DevList);
			this.Controls.Add(this.FramePrompt);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.Label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Latency";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.FrameReport.ResumeLayout(false);
			this.FrameReport.PerformLayout();
			this.FramePrompt.ResumeLayout(false);
			this.FramePrompt.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
}



//************************************************************
public /* virtual */ /* BOOL */ override bool ShowHide(/* DWORD */ int flags)
{
	// Flags are tested independently, so one call may combine several actions; hide, uninit and
	// close each abort any running analysis first.
	if ((flags & 2) != 0)  // show
	{
		m_flagsAnalyze = 0;
		m_secDurAnalyze = 4;
		// Reads the stored test volume, falling back to 64 when no setting exists.
		m_iVolSrcLatency = RegUtilAs.GetRegSettingLong(SZ_LatVol, 64);

		// Places the report frame 8 pixels below the prompt frame's top, so the two frames share
		// the same area and are shown one at a time.
		FrameReport.Top = FramePrompt.Top + 8;

		string szruIn;
		string szruOut;
		string szruTest;
	    int iwd;
		
		iwd = Wvm.WaveDevIdIn();
		// On Vista or later with neither ASIO nor the Core player active, the recording device is
		// swapped for the wave-in device of the mixer line.
		if (FileVer.IsWinVistaOrLater() && Wvm.g_PlayAsio == null && Wvm.g_PlayCore == null)
		{	// Vista and no ASIO, use WaveIn device for Mixer Line recording
			iwd = MxlineUtil.WaveInDevIdInOfMixer();
		}
	      szruIn = Wvm.WaveNameIn(iwd);
		szruOut = Wvm.WaveNameOutCur();
		// Builds a label such as: Test Audio "Out" --> "In" at 44100 Hz. The --> "In" part is left
		// out when the Core player is active.
		szruTest = "Test Audio " + '"' + szruOut;
		if (Wvm.g_PlayCore == null)
		{
			szruTest += "\" --> \"" + szruIn;
		}
		szruTest += "\"" + " at " + Convert.ToString(Wvm.SamplesPerSec()) + " Hz";
		CheckTestAudio.Text = szruTest;

		// A set registry bit means the test is turned off, so each checkbox shows the inverse of
		// its bit.
		UiCtrl.SetCheckBox(CheckTestMidi, RegUtilAs.TestRegBit(140) ? false : true);
		UiCtrl.SetCheckBox(CheckTestAudio, RegUtilAs.TestRegBit(141) ? false : true);

		// Defaults to program 0 and note 60 until the user picks from the combos.
		m_iProg = (short)0;
		m_iNote = (short)60;  // C4

		FillDevList();
		ShowStatusInit();

		Core.SetTimerHook(1024);
		Show();
	}
	if ((flags & 16) != 0)  // hide
	{
		AnalyzeAbort();
	}
	if ((flags & 32) != 0)  // uninit
	{
		AnalyzeAbort();
		DXUtil.FlushVstis();
		SynthMgr.SetMidiStatusAtMost(midiStatus.MS_off);  // reset all synths on Configure Latency exit
	}
	if ((flags & 64) != 0)  // close
	{
		AnalyzeAbort();
		Core.ClearTimerHook(1024);
		Hide();
		Close();
		// Clears every phase flag after closing, so the next show starts from idle.
		m_flagsAnalyze = 0;  // reset Analyze flags to start condition
	}
	return true;
}


//************************************************************
public /* virtual */ override void Resized()
{
	// Both frames sit at x = 8, so subtracting 16 leaves an 8-pixel margin on each side.
	FramePrompt.Width = UiCtrl.ClientWidth(this) - 16;
	FrameReport.Width = FramePrompt.Width;
}


//************************************************************
public static bool IsAnalyzeActive()
{
	// The Analyzing flag is set while a test run is active and is cleared in AnalyzeCleanup, which
	// also thaws Rtas.
	return (m_flagsAnalyze & LATFLAG_Analyzing) != 0;
}


//************************************************************
public void TimerHook(/* void */)
{
	// Polled from the timer hook set in ShowHide. While recording, the test finishes only once
	// both playback/recording and the sound card mix have stopped.
	if ((m_flagsAnalyze & LATFLAG_Recording) != 0)
	{
		if (!RecPlay.IsPlayingOrRecording()  &&
		    !WaveConv.IsRecSndCardMixActive())
		{	// sound finished playing and recording
			// analyze the recorded sound and report the latency
			AnalyzeFinish();
		}
	}
	// While the Repeat flag is set, StartTest is called again on each tick.
	if ((m_flagsAnalyze & LATFLAG_Repeat) != 0)
	{	// run the test over again
		StartTest();
	}
}


/// <summary>
/// Setting m_fErrReported keeps TestEnded from replacing this message with its generic failure
/// text.
/// </summary>
public void ShowError(string strMsg)
{
	ShowStatus(strMsg);
	m_fErrReported = true;
}



/// <summary>
/// Applies the application's background colour and localizes the form's text after its controls
/// exist.
/// </summary>
void AfterConstructed()
//************************************************************
{
	{
	Color colorbk;
		colorbk = g.Core.BackColor;
		this.BackColor = colorbk;  // window
	}

	LocalizeGen.LocalizeForm(this);
}


void ShowStatusInit()
{
	ShowStatus("Press Start to begin the test.\r\nNOTE: it will generate a buzzing sound.");

}

void ShowStatus(string strMsg)
{

bool fVisible;
	// An empty or null message hides the status label instead of showing an empty box.
	fVisible = !string.IsNullOrEmpty(strMsg);
	LabelStatus.Text = strMsg;

	LabelStatus.Visible = fVisible;
	if (fVisible)
	{
		// Refresh repaints at once, so the message appears before any long blocking work that
		// follows.
		LabelStatus.Refresh();  // show the message
	}
}


bool WasCancelPressed()
//************************************************************
{
	return m_fCancelled;
}


/// <summary>
/// Reached through AnalyzeCleanup. A null report, a cancelled run or fShowReport false returns to
/// the prompt with a status message. Otherwise the report text is built and the measured values are
/// stored in m_rgMsecLatency.
/// </summary>
void TestEnded(double[] rgdLatRpt, bool /* BOOL */ fShowReport)  // called from astudio::AnalyzeCleanup()
{
	CmdStopTest.Visible = false;

	if (fShowReport  &&  !m_fCancelled  &&  rgdLatRpt != null)
	{
		FrameReport.Visible = true;

string szrBalloon; // [AS_MAX_DISPLAY_STRING];
double u;
int iSynth;
	    szrBalloon = "";

		// Synth latencies start at LATRPT_FirstSynthLatency, one per synth. A negative value means
		// no sound was detected, and that is reported only for synths whose port lacks flag 1024.
		if ((m_flagsAnalyze & LATFLAG_Midi) != 0)
		{
			iSynth = 0;
			if (0 < SynthMgr.SynthCount()) do
			{
				u = rgdLatRpt[LATRPT_FirstSynthLatency + iSynth];
				if (u < 0)
				{
					if (!SynthMgr.GetPortFlag(SynthMgr.PortOfSynth(iSynth), 1024))
					{
						szrBalloon += "No sound detected from synthesizer \"" + SynthMgr.GetSynthName(iSynth) + "\"\r\n";
					}
				}
				else
				{
					szrBalloon += "Synthesizer \"" + SynthMgr.GetSynthName(iSynth) + "\" latency = " + Convert.ToInt16(rgdLatRpt[LATRPT_FirstSynthLatency + iSynth]) + " msec\r\n";
					// One successful synth is enough to mark the MIDI test as succeeded.
					m_fMidiTestSucceeded = true;
				}
			} while (++iSynth < SynthMgr.SynthCount());
		}

		if ((m_flagsAnalyze & LATFLAG_Audio) != 0)
		{
		double latSampleRate;
		latSampleRate = rgdLatRpt[LATRPT_CCSamplesWidthSecond];
		// The audio result is valid only when the report's CCSamplesWidthSecond count is at least
		// 1 and the Audio Out latency is not -1.
		if (latSampleRate >= 1.0  &&  rgdLatRpt[LATRPT_AudOutLatency] != -1)
		{
			m_fAudioTestSucceeded = true;
			// Convert.ToInt16 rounds to the nearest whole millisecond; any value above 100 msec
			// gets the Try Again hint.
			int latStartMsec = Convert.ToInt16(rgdLatRpt[LATRPT_AudOutLatency]);
			szrBalloon += "Audio Out latency = " + Convert.ToString(latStartMsec) + " msec";
			if (latStartMsec > 100)
			{
				szrBalloon += "    (This is too high.  Try pressing the Try Again button.)";
			}
			szrBalloon += "\r\n";

			{
			// Ratio of measured to nominal rate. Example: SamplesPerSecond 44100,
			// CCSamplesWidthSecond 2 and SumSamplesWidthSecond 88200 give 88200 / 44100 / 2 = 1.0.
			double latSamplesPerSec = (1.0 / rgdLatRpt[LATRPT_SamplesPerSecond] / latSampleRate) * (double)rgdLatRpt[LATRPT_SumSamplesWidthSecond];
			// Scales the ratio to a percentage truncated to two decimals: 1.0 gives 10000 * 0.01 =
			// 100.0, and 0.99349 gives 9934 * 0.01 = 99.34.
			double playbackDrift = ((int)(latSamplesPerSec * 10000)) * 0.01;	// if 99.349%, should return 99.34
			// Any nonzero early or late count for the 0.01 s or 1.0 s sync signals triggers the
			// timing warning and the count lines below.
			bool fSyncMsUnixLatenessTest = (rgdLatRpt[LATRPT_cShortW2] > 0 || rgdLatRpt[LATRPT_cLongW2] > 0 || rgdLatRpt[LATRPT_cShortW0] > 0 || rgdLatRpt[LATRPT_cLongW0] > 0) ? true : false;	// if we're showing Unix lateness numbers

				// compare the playback rate with the record rate
				if (playbackDrift != 100.0  ||  fSyncMsUnixLatenessTest)
				{
					szrBalloon += "\r\nWarning: Audio Out device's lack of timing precision may result in audio tracks getting out of sync."
									+ "\r\nIf you want to do multi-track audio recording, consider ASIO drivers.\r\n";
				}
				szrBalloon += "Audio Out playback speed is ";
				if (playbackDrift == 100.0)
				{
					szrBalloon += "identical to its record speed. (no drift detected)\r\n";
				}
				else
				{
					if (playbackDrift > 100.0)
					{
						szrBalloon += "faster";
					}
					else
					{
						szrBalloon += "slower";
					}
					szrBalloon += " than its record speed. ( " + Convert.ToString(playbackDrift) + "% )\r\n";
				}
										
				if (fSyncMsUnixLatenessTest)
				{
					szrBalloon += "1.0 second sync signals:  "
								+ Convert.ToString(rgdLatRpt[LATRPT_cShortW2]) + " early and " + Convert.ToString(rgdLatRpt[LATRPT_cLongW2]) + " late\r\n";

					szrBalloon += "0.01 second sync signals:  "
								+ Convert.ToString(rgdLatRpt[LATRPT_cShortW0]) + " early and " + Convert.ToString(rgdLatRpt[LATRPT_cLongW0]) + " late\r\n";
				}
			} // end local scope
		}
		else
		{
			szrBalloon += "Could not detect a valid test signal from Audio Out port";
		}
		szrBalloon += "\r\n";
		}  // end Audio test

		// Select(0,0) puts the caret at the start, so the report is not shown fully selected.
		TextResults.Text = szrBalloon;
		TextResults.Select(0,0);

		// Resizes, or creates when null, to hold one slot per synth plus a last slot for Audio
		// Out.
		Array.Resize(ref m_rgMsecLatency, SynthMgr.SynthCount() + 1);  // +1 for audio Audio Out
		iSynth = 0;
		if (0 < SynthMgr.SynthCount()) do
		{
			m_rgMsecLatency[iSynth] = (int)rgdLatRpt[LATRPT_FirstSynthLatency + iSynth];
		} while (++iSynth < SynthMgr.SynthCount());
		// A -1 Audio Out result is stored as is; CmdUseTheseValues applies it only when the audio
		// test succeeded.
		int iWaveOut = (int)rgdLatRpt[LATRPT_AudOutLatency];
		m_rgMsecLatency[SynthMgr.SynthCount()] = iWaveOut;  // negative latencies passthrough

	  	EnableButtons();

	}
	else
	{
		if (m_fCancelled)
		{
			ShowStatus("The test was cancelled.");
		}
		else
		{
			if(!m_fErrReported)
				ShowStatus("The latency test could not be completed.");
		}
		FramePrompt.Visible = true;
		EnableButtons();
	}

}


//************************************************************
void CmdAnalyze_Click(object sender, EventArgs e)
{
	// Switches from the device list view to the test view: shows the prompt frame, grows the
	// window to 13 pixels below the report frame's bottom and hides the Analyze button.
	LogUtil1.LogControlClick(CmdAnalyze);
	FramePrompt.Visible = true;
	UiCtrl.SetCtrlHeight(this, FrameReport.Height + FrameReport.Top + 13);
	CmdAnalyze.Visible = false;
	EnableButtons();
	MDI.LayoutForms();
}


//************************************************************
void CmdCloseReport_Click(object sender, EventArgs e)
{
	LogUtil1.LogControlClick(CmdCloseReport);
	// Returns from the report to the prompt, hiding Cancel and restoring the start message.
	CmdStopTest.Visible = false;
	FrameReport.Visible = false;
	FramePrompt.Visible = true;
	ShowStatusInit();

	EnableButtons();
}

//************************************************************
void CmdTryAgain_Click(object sender, EventArgs e)
{
	LogUtil1.LogControlClick(CmdTryAgain);
	StartTest();
}


//************************************************************
void CmdStart_Click(object sender, EventArgs e)
{
	LogUtil1.LogControlClick(CmdStart);
	StartTest();
}


//************************************************************
void CmdStopTest_Click(object sender, EventArgs e)
{
	LogUtil1.LogControlClick(CmdStopTest);
	// m_fCancelled makes TestEnded show "cancelled" instead of the report. RecPlay.StopButton ends
	// the playback and recording that TimerHook is waiting on.
	m_fCancelled = true;
	RecPlay.StopButton();  // stop the test
	CmdStopTest.Visible = false;
	EnableButtons();
}


//************************************************************
void ComboMidiProg_SelectedIndexChanged(object sender, EventArgs e)
{
	// The program combo holds 0 to 127 in order, so the selected index equals the MIDI program
	// number.
	m_iProg = (short)ComboMidiProg.SelectedIndex;
}


//************************************************************
void ComboMidiNote_SelectedIndexChanged(object sender, EventArgs e)
{
    // Note items carry their MIDI note number as item data, so the selected index cannot be used
    // directly.
    m_iNote = (short)UiCtrl.ItemDataOfSelectedIndex(ComboMidiNote);  // midi note #
}

//************************************************************
void FillDevList()
{
	// Each row's item data tells DevList_SelectedIndexChanged what was clicked: a synth index, -2
	// for Audio Out, or -1 for headers, blank lines and read-only rows.
	DevList.Items.Clear();

	Localize1.CtrlAddItemIds(DevList, 352, -1);
	// synth names
	int iItem = 0;
	if (0 < SynthMgr.SynthCount())
	{
		do
		{
			int msecLatency = SynthMgr.SynthOfIndex(iItem).MsecLatency;
			string szr; // [AS_MAX_DISPLAY_STRING];

			szr = "  " + NameOfDev(iItem) + "  =  " + msecLatency;
			UiCtrl.CtrlAddItem(DevList, szr, iItem);
		} while (++iItem < SynthMgr.SynthCount());
	}

	// A blank row separates the synth block from the Audio Out block.
	UiCtrl.CtrlAddItem(DevList, "", -1);  // blank line

	// Audio Out name
	Localize1.CtrlAddItemIds(DevList, 353, -1);

	{
	string szr; // [AS_MAX_DISPLAY_STRING];
	szr = "  " + NameOfDev(-1) + "  =  " + RegGetWaveOutLatency();
	UiCtrl.CtrlAddItem(DevList, szr, -2);  // designates Audio Out
	}


	// just one line for all ASIO latency
	if (AsioUtl.DriverAsio() >= 0)
	{
	int msecLatencyOut = 0;
	int msecLatencyIn = 0;
		// The ASIO rows are added only when the driver reports a positive latency. They use item
		// data -1, so clicking them opens no prompt.
		DevGetAudioLatency(ref msecLatencyIn, ref msecLatencyOut);
		if (msecLatencyIn > 0 || msecLatencyOut > 0)
		{
			UiCtrl.CtrlAddItem(DevList, "", -1);  // blank line
			UiCtrl.CtrlAddItem(DevList, "ASIO Audio Latency (read-only - reported by ASIO Driver):", -1);
			UiCtrl.CtrlAddItem(DevList, "  Recording = " + msecLatencyIn, -1);
			UiCtrl.CtrlAddItem(DevList, "  Playback  = " + msecLatencyOut, -1);
		}
	}
}



//************************************************************
string NameOfDev(int iSynth)
{
string szrName;
	// Indices from 0 to SynthCount - 1 name a synth and -1 names Audio Out; any other value gives
	// an empty string.
	if (iSynth >= 0  &&  iSynth < SynthMgr.SynthCount())
	{
		szrName = SynthMgr.SynthOfIndex(iSynth).SynthName;
	}
	else
	{
		if (iSynth == -1)	// designates Audio Out
		{
			szrName = Wvm.WaveNameOutCur();
		}
		else
		{
			szrName = "";
		}
	}
	return szrName;
}


//************************************************************
void CheckTestAudio_Click(object sender, EventArgs e)
{
	LogUtil1.LogControlClick(CheckTestAudio);

	// Stores the checkbox state in registry bit 141 (set means unchecked), which StartTest reads
	// to choose the tests.
	PageMgr.SetRegBitByCheckbox(141, CheckTestAudio, false);
	EnableButtons();
}


//************************************************************
void CheckTestMidi_Click(object sender, EventArgs e)
{
	LogUtil1.LogControlClick(CheckTestMidi);

	PageMgr.SetRegBitByCheckbox(140, CheckTestMidi, false);
	EnableButtons();

}

//************************************************************
void CmdUseTheseValues_Click(object sender, EventArgs e)
{
	LogUtil1.LogControlClick(CmdUseTheseValues);

	// Applies the results only for tests that ran and succeeded. Negative synth entries are
	// skipped, so undetected synths keep their current values.
	if ((m_flagsAnalyze & LATFLAG_Midi) != 0  &&  m_fMidiTestSucceeded)
	{
	int iSynth = 0;
	if (0 < SynthMgr.SynthCount()) do
	{
	int msec;
		msec = m_rgMsecLatency[iSynth];
		if (msec >= 0)
		{  // don't override plugin supplied values
			SynthMgr.SynthOfIndex(iSynth).MsecLatency = msec;
		}
	} while (++iSynth < SynthMgr.SynthCount());
	}
	if ((m_flagsAnalyze & LATFLAG_Audio) != 0  &&  m_fAudioTestSucceeded)
	{
		// The Audio Out value sits in the slot after the last synth.
		RegSetWaveOutLatency(m_rgMsecLatency[SynthMgr.SynthCount()]);
	}

	FillDevList();  // redisplay latency numbers
}


//************************************************************
void DevList_SelectedIndexChanged(object sender, EventArgs e)
{
	Int32 iloc = DevList.SelectedIndex;
	if (iloc >= 0)
	{
		// Item data -1 marks headers and blank rows, which open no prompt; -2 is remapped to -1,
		// the Audio Out code used by NameOfDev.
		int iSynth = UiCtrl.ItemDataOfIndex(DevList, iloc);
		if (iSynth != -1)
		{
		int msec;

			if (iSynth == -2)
			{
				iSynth = -1; // negative iSynth designates Audio Out
			}
			// Accepts 0 to 1500 msec. A negative result leaves every setting unchanged, but the
			// list is still rebuilt.
			msec = (int)UiPrompt.PromptNumber("Enter latency in milliseconds for " + NameOfDev(iSynth), 0.0, 1500.0);
			if (msec >= 0)
			{
				if (iSynth >= 0)
				{
					// After storing a synth value, VST instruments get a tip when their value is
					// below the device's own Audio Out latency.
					SynthMgr.SynthOfIndex(iSynth).MsecLatency = msec;
					// For Vsti's, warn if Audio Out latency is larger
					if (DXUtil.SynthIsVsti(iSynth)  &&  msec < DevGetWaveOutLatency())
					{
						ErrMgr.MsgWarning0("Tip: The latency of VST-Instruments is typically less than Audio Out latency");
					}
				}
				else
				{
					RegSetWaveOutLatency(msec);
				}
			}
			FillDevList();
		}
	}
}


//************************************************************
void EnableButtons()
{
bool fCheckMidi;
	fCheckMidi = UiCtrl.TestCheckBox(CheckTestMidi);

	if (fCheckMidi)
	{
		// The combos are filled on the first call with MIDI checked; later calls keep the items
		// and the current selection.
		if (ComboMidiProg.Items.Count == 0)
		{
		int iprog;
			for (iprog = 0;iprog < 128;++iprog)
			{
				ComboMidiProg.Items.Add(iprog);
			}
			ComboMidiProg.SelectedIndex = 0;
		}
		if (ComboMidiNote.Items.Count == 0)
		{
			ChordUtil.FillNoteNames(ComboMidiNote);
			UiCtrl.SetListIndexOfItemData(ComboMidiNote, 60);  // C4
		}
	}

	LabelMidiProg.Visible = fCheckMidi;
	ComboMidiProg.Visible = fCheckMidi;
	LabelMidiNote.Visible = fCheckMidi;
	ComboMidiNote.Visible = fCheckMidi;

	// Start requires an idle analyzer and at least one test checked.
	CmdStart.Enabled = (!IsAnalyzeActive()) && (UiCtrl.TestCheckBox(CheckTestAudio) || fCheckMidi) ? true : false;

	// "Use these values" stays disabled until a test has succeeded.
	CmdUseTheseValues.Enabled = (m_fAudioTestSucceeded || m_fMidiTestSucceeded) ? true : false;
}



//************************************************************
void StartTest()
{
	CmdStart.Enabled = false;
	CmdStopTest.Visible = false;
	FrameReport.Visible = false;
	ShowStatus("");
	Refresh();

	// Clears only the Audio and Midi bits, so the phase bits and Repeat survive, then sets them
	// from the registry (clear bit means enabled).
	m_flagsAnalyze = (m_flagsAnalyze & ~(LATFLAG_Audio | LATFLAG_Midi));	// clear
	if (!RegUtilAs.TestRegBit(140))
	{
		m_flagsAnalyze |= LATFLAG_Midi;
	}
	if (!RegUtilAs.TestRegBit(141))
	{
		m_flagsAnalyze |= LATFLAG_Audio;
	}

	// Results from the previous run are reset before the new run, so buttons and error messages
	// reflect only this run.
	m_fCancelled = false;
	m_fAudioTestSucceeded = false;
	m_fMidiTestSucceeded = false;
	m_fErrReported = false;

	// Cancel appears only if AnalyzeStart reports success. On failure, Start is re-enabled through
	// EnableButtons.
	if (AnalyzeStart())
	{
		CmdStopTest.Visible = true;
		ShowStatus("Playing and recording test signal...");
	}
	EnableButtons();
}


//==========================================================================
// CLASS METHODS

//************************************************************
public static void DevGetAudioLatency(ref int msecLatencyIn, ref int msecLatencyOut)
{
	// Both outputs are zero unless the subsystem is ASIO with an active driver, or DirectX.
	msecLatencyIn = 0;
	msecLatencyOut = 0;

	if (AudSubsys.State() == 4)  // ASIO
	{
		if (AsioUtl.DriverAsio() != -1  &&  Wvm.g_PlayAsio != null)
		{
		int sampleLatencyIn = 0;
		int sampleLatencyOut = 0;

			Wvm.g_PlayAsio.GetLatencies(AsioUtl.DriverAsio(), ref sampleLatencyIn, ref sampleLatencyOut);

			// Converts driver sample counts to msec with integer division: 512 samples at 48000 Hz
			// give 512000 / 48000 = 10 (10.67 truncated).
			msecLatencyIn  = sampleLatencyIn  * 1000 / Wvm.SamplesPerSec();
			msecLatencyOut = sampleLatencyOut * 1000 / Wvm.SamplesPerSec();
		}
	}
	else
	{
		if (AudSubsys.State() == 3)  // DirectX
		{
		// DirectX gives one figure, which is returned as the output latency; the input stays 0.
		int msecLat = DXUtil.DxLatency();
			// doesn't have separate in/out numbers
			msecLatencyOut = msecLat;
		}
	}
}

//************************************************************
public static int DevGetWaveOutLatency()
{
int msecLatencyIn = 0;
int msecLatencyOut = 0;
	DevGetAudioLatency(ref msecLatencyIn, ref msecLatencyOut);
	return msecLatencyOut;
}


//************************************************************
public static int DevGetWaveInLatency()
{
int msecLatencyIn = 0;
int msecLatencyOut = 0;
	DevGetAudioLatency(ref msecLatencyIn, ref msecLatencyOut);
	return msecLatencyIn;
}


//************************************************************
public static void RegSetWaveOutLatency(int msec)
{
string szName;
	// Values are stored per device name, under a key prefix chosen by StrLatencyPrefix. ASIO,
	// DirectX and other modes therefore keep separate values for the same device.
	szName = Wvm.WaveNameOrKeyOut();
	if (!string.IsNullOrEmpty(szName))
	{
		RegUtilAs1.SetRegDevSetting(2 /* flags, input || output */, szName, StrLatencyPrefix(), System.Convert.ToString(msec));
	}
	// The wave mix is invalidated even when no name was found and nothing was written.
	Wvm.InvalidateWaveMix();
}


//************************************************************
public static int RegGetWaveOutLatency()
{
string sz;  // [AS_MAX_DISPLAY_STRING];
string szStoreAs;  // [AS_MAX_DISPLAY_STRING];
int iwdo;
	iwdo = Wvm.WaveDevIdOut();
	// Returns 0 when the output device index is out of range, the device has no name, or no value
	// is stored.
	if (iwdo >= 0  &&  iwdo < Wvm.WaveOutDeviceCount())
	{
		szStoreAs = Wvm.WaveNameOrKeyOut();
		if (!string.IsNullOrEmpty(szStoreAs))
		{
			sz = RegUtilAs1.GetRegDevSetting(2 /* flags */, szStoreAs, StrLatencyPrefix());
			if (!string.IsNullOrEmpty(sz))
			{
				return System.Convert.ToInt32(sz);
			}
		}
	}
	return 0;
}


/// <summary>
/// Returns the largest latency among synths driving enabled, non-audio tracks whose summary has bit
/// 16 set, and the stored Audio Out latency. The MIDI maximum is 0 when no track qualifies.
/// </summary>
public static void GetMsecMidiLatencyMax(/* AS_INOUT */ ref int msecLatencyMaxMidi, /* AS_INOUT */ ref int msecLatencyWaveOut)
{
int iSynth, msec;
	msecLatencyMaxMidi = 0;
	msecLatencyWaveOut = RegGetWaveOutLatency();
	// Track numbers run from 1 to Count inclusive.
	int iTrack = 1;
	if (1 <= g.Tracks.Count())
	{
		do
		{
			if (TrkUtil.TrackUiEnabled(iTrack)  &&
				TrkUtil.TrackKind(iTrack) != 2  // skip audio tracks for this
			)
			{
				iSynth = TrkUtil.TrackSynth(iTrack);
				if (iSynth != -1  &&  ((TrkUtil.TrkSummary(iTrack) & 16) != 0))
				{
					msec = SynthMgr.SynthOfIndex(iSynth).MsecLatency;
					LogUtil1.LogEntryCoded(143, 1, iSynth, msec);
					if (msec > msecLatencyMaxMidi)
					{
						msecLatencyMaxMidi = msec;
					}
				}
			}
		} while (++iTrack <= g.Tracks.Count());
	}
	LogUtil1.LogEntryCoded(143, 2,
				msecLatencyMaxMidi, msecLatencyWaveOut);
}


//************************************************************
static void AnalyzeAbort()
{
		// Cleans up only a run that is active and still has updates frozen. The null report makes
		// TestEnded take its cancelled/failed path.
		if (IsAnalyzeActive())
		{
			if ((m_flagsAnalyze & LATFLAG_UpdatesFrozen) != 0)
			{	// the test was aborted without restarting updates
				AnalyzeCleanup(null, false);
			}
		}
}


//************************************************************
static string StrLatencyPrefix()
{
	// ASIO and DirectX get their own prefixes, and every other subsystem state shares "lat".
	if (AudSubsys.State() == 4)  // ASIO
	{
		return "ASIOlat";
	}
	if (AudSubsys.State() == 3)  // DirectX
	{
		return "DXlat";
	}
	return "lat";
}


//************************************************************
static void AnalyzeCleanup(double[] rgdLatRpt, bool /* BOOL */ fShowReport)
{
	// Playback and recording are stopped before the recorded sequence is discarded. Clearing the
	// modified flag first keeps FileNew from treating the test recording as unsaved work.
	RecPlay.StopButton();	// stop playing & recording
	SeqMgr.SetSeqModifiedTo(false);
	SeqMgr.FileNew();		// delete the sequence that we just recorded
	if ((m_flagsAnalyze & LATFLAG_UpdatesFrozen) != 0)
	{		// restore all the settings we changed before the Latency test
		m_flagsAnalyze = m_flagsAnalyze & ~LATFLAG_UpdatesFrozen;
		Core.UpdatesThaw();		// start screen updates again
	}
	// Puts back the sample rate and bit depth held in the save fields.
	Wvm.ChangeSampleRate(m_samplesPerSecondSave);
	Wvm.SetWaveOutBitsPerSample(m_bitsPerSampleSave);

	if (m_rgLatencySaveDuringTest != null)
	{
		// Saved synth latencies are restored only if the MIDI test ran and the array has an entry
		// for every synth. Audio Out is restored only if the audio test ran and the array reaches
		// index SynthCount.
		if ((m_flagsAnalyze & LATFLAG_Midi) != 0  &&
			m_rgLatencySaveDuringTest.GetUpperBound(0) + 1 >= SynthMgr.SynthCount())
		{
		int iSynth = 0;
		if (0 < SynthMgr.SynthCount()) do
		{
			SynthMgr.SynthOfIndex(iSynth).MsecLatency = m_rgLatencySaveDuringTest[iSynth];
		} while (++iSynth < SynthMgr.SynthCount());
		}
		if ((m_flagsAnalyze & LATFLAG_Audio) != 0  &&
			m_rgLatencySaveDuringTest.GetUpperBound(0) >= SynthMgr.SynthCount())
		{
		int msec;
			msec = m_rgLatencySaveDuringTest[SynthMgr.SynthCount()];
			RegSetWaveOutLatency(msec);
		}
	}
	// Shrinks the save array to a single element instead of clearing it.
	Array.Resize(ref m_rgLatencySaveDuringTest, 1);

	// Clearing Analyzing here makes IsAnalyzeActive return false, so later AnalyzeAbort calls do
	// nothing.
	if ((m_flagsAnalyze & LATFLAG_Analyzing) != 0)
	{
		m_flagsAnalyze = m_flagsAnalyze & ~LATFLAG_Analyzing;
		Rtas.Thaw();
	}
	// In repeat mode there is no report, and TimerHook restarts the test. Otherwise the dialog
	// instance is fetched through PageMgr.FormOf(3) for TestEnded, and each synth patch library's
	// Modified flag is cleared.
	if ((m_flagsAnalyze & LATFLAG_Repeat) == 0)
	{	// it's not an endless loop
		// report latency test results in dialog
		((Latency)PageMgr.FormOf(3)).TestEnded(rgdLatRpt, fShowReport);
		{
		int iSynth = 0;
		if (0 < SynthMgr.SynthCount()) do
		{
			AsNative.PatchLib plib;
			plib = SynthMgr.SynthPatchLib(iSynth);
			if (plib != null)
			{
				plib.Modified = 0;
			}
		} while (++iSynth < SynthMgr.SynthCount());
		}
	}
}


//************************************************************
static void FillBufWithTestSignal(short[] rgiBuf)
{
// Fills rgiBuf with 100 segments of 10 ms each, alternating +8192 and -8192 to form a square wave.
// Segments 97 to 99 are silent, because cBuf is set to 0 and stays 0 when negated. rgiBuf must
// hold at least 100 * cToneSamples samples.
short iCycle;
int dwCycle;
int cBuf = 8192;
// Interleaved samples in 10 ms: 44100 Hz * 2 channels / 100 = 882.
int cToneSamples = (int)(Wvm.SamplesPerSec() * m_cChanAudio) / 100;	// 10 ms
int iBuf = 0;
	for (iCycle = 0;iCycle < 100;iCycle++)
	{
		if (iCycle >= 97)
		{
			cBuf = 0;
		}
		// create cToneSamples of cBuf's value:
		short w = (short)cBuf;
		for (dwCycle = cToneSamples;dwCycle > 0;--dwCycle)
		{
			rgiBuf[iBuf] = w;
			++iBuf;
		}
		// Flipping the sign every 10 ms gives a 20 ms period, which is 50 Hz.
		cBuf = -cBuf;  // Alternate vol
	}
}

} // end class


} // namespace
