using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// The Performer page's default program (keyboard tool into a sound module): run from MIDI input,
// saved as a .prg and opened again.
[Collection("Program")]
public class PerformerTests : IDisposable
{
	const BindingFlags BF = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic;
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "astudio_perf_" + Guid.NewGuid().ToString("N"));
	readonly EventHandler m_idle;

	public PerformerTests()
	{
		Directory.CreateDirectory(m_dir);
		// a message box would stop the test: it is answered and the test fails on what it checks
		m_idle = (s, e) => { foreach (DlgMsg dlg in Application.OpenForms.OfType<DlgMsg>().Where(f => f.Visible).ToList()) dlg.Close(); };
		Application.Idle += m_idle;
		SeqMgr.SetSeqModifiedTo(false);		// no save prompt on the way to the Performer
		PageMgr.ShowPageIfNotActive(g.PAGE_SOUND_BOARD);
	}

	public void Dispose()
	{
		typeof(Performer).GetField("m_fModified", BF).SetValue(null, false);		// "No" to saving the program
		PageMgr.ShowMixer();
		Assert.False(Performer.IsActive());
		Application.Idle -= m_idle;
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", null);
		// the folder stays: the Performer's recent programs name the saved one, which it opens when shown again
	}

	static Form Page() { return PageMgr.FormOf(PageMgr.iPerform); }
	internal static void RunClick() { typeof(Performer).GetMethod("CmdRun_Click", BF).Invoke(Page(), new object[] { null, EventArgs.Empty }); }
	internal static object Call(string name, params object[] args) { return typeof(Performer).GetMethod(name, BF).Invoke(Page(), args); }
	static void Mouse(string name, int x, int y) { Call(name, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }

	[Fact]
	public void RunSendsMidiInputThroughTheKeyboardToolToTheSoundModule()
	{
		Assert.Equal(0, SeqMgr.g_fHideTrack1);		// the tools' tracks count from 1
		string strLog = Path.Combine(m_dir, "out.log");
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", strLog);
		RunClick();
		Assert.True((bool)typeof(Performer).GetField("m_fRunning", BF).GetValue(null));
		Performer.HandleMidiEvent(0, EV.NOTE_ON, 60, 100);
		for (int i = 0; i < 20 && !(File.Exists(strLog) && File.ReadAllText(strLog).Contains("903C64")); i++)
			System.Threading.Thread.Sleep(100);
		RunClick();
		Assert.Contains("903C64", File.ReadAllText(strLog));
	}

	[Fact]
	public void SavedProgramOpensAgainAfterFileNew()
	{
		string strPath = Path.Combine(m_dir, "two.prg");
		Assert.True(Performer.SaveProg(strPath));
		string strSong = SeqMgr.SongFilename();
		SeqMgr.SetSongFilename("Untitled1");		// the song put aside is untitled, as after the start
		((Performer)Page()).DoFilePerfMenu(MNI.FilePerformNewSource);
		SeqMgr.SetSongFilename(strSong);
		Assert.True(File.Exists(strPath));
		Performer.DoOpenProg(strPath);
		Assert.Equal("two", Performer.ProgFilename());
		var ws = (PtoolSet)typeof(Performer).GetField("m_wsRun", BF).GetValue(null);
		Assert.Equal(new[] { "PtoolKybd", "PtoolSndMod" }, ws.rgWid.Take(ws.cWids).Where(w => w.instTool != null).Select(w => w.instTool.GetType().Name));
	}

	[Fact]
	public void RunButtonReadsStopWhileRunningAndRunWhenStopped()
	{
		Control cmdRun = Page().Controls.Find("CmdRun", true)[0];
		RunClick();
		Assert.Equal("Stop", cmdRun.Text);
		RunClick();
		Assert.Equal("Run", cmdRun.Text);
	}

	[Fact]
	public void DragFromTheKeyboardsOutPlugLinksIntoTheShiftTool()
	{
		((Performer)Page()).DoFilePerfMenu(MNI.FilePerformNewSource);		// keyboard tool at 30,30
		int iShift = (int)Call("AddRunPtool", 2, 200, 100);
		var ws = (PtoolSet)typeof(Performer).GetField("m_wsRun", BF).GetValue(null);
		Mouse("OnMouseDown", ws.xOrigin + 30 + 25, ws.yOrigin + 30 + 5);		// the keyboard's out plug
		Mouse("OnMouseUp", ws.xOrigin + 200 + 16, ws.yOrigin + 100 + 16);		// the Shift tool's body
		Assert.NotEqual(-1, (int)Call("FindLink", iShift, TFLAGS.T_NEW_TOOL));
	}

	[Fact]
	public void SavedProgramKeepsTheLinksSourcePlug()
	{
		((Performer)Page()).DoFilePerfMenu(MNI.FilePerformNewSource);		// the keyboard's out plug linked to the sound module
		string strPath = Path.Combine(m_dir, "plug.prg");
		Assert.True(Performer.SaveProg(strPath));
		Performer.DoOpenProg(strPath);
		Assert.NotEqual(-1, (int)Call("FindLink", 0, TFLAGS.T_NO_CHG));
	}

	[Fact]
	public void ShiftToolsPropertiesSetTheChannelAndVolumePicked()
	{
		int iShift = (int)Call("AddRunPtool", 2, 200, 100);
		typeof(Performer).GetField("m_iWidPopup", BF).SetValue(null, iShift);
		bool fPressed = false;
		EventHandler idle = (s, e) => {
			Form f = Application.OpenForms.OfType<DlgPtoolProp>().FirstOrDefault(x => x.Visible);
			if (f == null)
				return;
			if (!fPressed)
			{
				((ComboBox)f.Controls.Find("Combo_0", true)[0]).SelectedIndex = 3;		// channel 3, after "(no channel)"
				((asUiCtrls.Slider)f.Controls.Find("Slider", true)[0]).Value = 120;
			}
			((Button)f.Controls.Find(fPressed ? "Cancel" : "OK", true)[0]).PerformClick();		// Cancel if OK was refused
			fPressed = true;
		};
		Application.Idle += idle;
		Call("DispatchPToolContextMenu", 0);		// the tool's context menu: Properties
		Application.Idle -= idle;
		object tool = ((PtoolSet)typeof(Performer).GetField("m_wsRun", BF).GetValue(null)).rgWid[iShift].instTool;
		Assert.Equal(2, (int)typeof(PtoolShift).GetField("m_iChan", BF).GetValue(tool));
		Assert.Equal(128 + 120, (int)typeof(PtoolShift).GetField("m_iVol", BF).GetValue(tool));		// 120 around 64 (the slider runs to 127), Constant left off
		Assert.True(g.MDI.Enabled && Page().Enabled);		// the windows the dialog disabled are enabled again
	}

	// The Sound Module's Properties, Audio Samples tab: the sample's Play reads "Play" again once the sample has ended.
	[Fact]
	public void SoundModulesSamplePlayReadsPlayAgainWhenTheSampleEnds()
	{
		SeqMgr.SetSongFilePath(Path.Combine(m_dir, "s.mid"));		// the sample's wave file goes beside the song
		int iSample = SampleMgr.ImportWavPath(AudioTests.WriteWavAt(Path.Combine(m_dir, "s.wav"), new short[4410]));
		var ws = (PtoolSet)typeof(Performer).GetField("m_wsRun", BF).GetValue(null);
		typeof(Performer).GetField("m_iWidPopup", BF).SetValue(null, Array.FindIndex(ws.rgWid, w => w.instTool is PtoolSndMod));
		string strCaption = null;
		EventHandler idle = (s, e) => {
			Form f = Application.OpenForms.OfType<DlgSndModProps>().FirstOrDefault(x => x.Visible);
			if (f == null || (strCaption != null && RecPlay.IsPlaying()))
				return;
			Button play = (Button)f.Controls.Find("CmdPlayItNow", true)[0];
			if (strCaption == null)
			{
				((TabControl)f.Controls.Find("ts", true)[0]).SelectedIndex = 1;
				((ComboBox)f.Controls.Find("ComboSamples", true)[0]).SelectedIndex = iSample + 1;		// after "(none)"
				play.PerformClick();
				strCaption = play.Text;
				return;
			}
			strCaption = play.Text;
			((Button)f.Controls.Find("Cancel", true)[0]).PerformClick();
		};
		Application.Idle += idle;
		try { Call("DispatchPToolContextMenu", 0); }		// the tool's context menu: Properties
		finally { Application.Idle -= idle; SampleMgr.UnloadSamples(); }
		Assert.Equal("Play", strCaption);
	}

	// A note-on with velocity 0 (a note-off) through a Shift tool with a fixed volume stays a note-off.
	[Fact]
	public void ShiftToolKeepsTheZeroVelocityOfANoteOff()
	{
		((Performer)Page()).DoFilePerfMenu(MNI.FilePerformNewSource);		// keyboard linked to the sound module
		int iShift = (int)Call("AddRunPtool", 2, 200, 100);
		var ws = (PtoolSet)typeof(Performer).GetField("m_wsRun", BF).GetValue(null);
		object tool = ws.rgWid[iShift].instTool;
		typeof(PtoolShift).GetField("m_iVol", BF).SetValue(tool, 100);		// fixed velocity 100
		typeof(PtoolShift).GetField("m_iTranspose", BF).SetValue(tool, 12);	// its notes told apart by the octave
		Array rgLink = (Array)typeof(Performer).GetField("m_rgLink", BF).GetValue(null);
		object link = rgLink.GetValue(0);		// keyboard to sound module: its plugs are used for the new links
		int iSnd = (short)link.GetType().GetField("iWidDst").GetValue(link);
		int iSrc = -(sbyte)link.GetType().GetField("iConnSrc").GetValue(link), iDst = (sbyte)link.GetType().GetField("iConnDst").GetValue(link);
		Call("AddLink", 0, iShift, iSrc, iDst);
		Call("AddLink", iShift, iSnd, iSrc, iDst);
		string strLog = Path.Combine(m_dir, "off.log");
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", strLog);
		RunClick();
		Performer.HandleMidiEvent(0, EV.NOTE_ON, 60, 100);
		Performer.HandleMidiEvent(0, EV.NOTE_ON, 60, 0);
		for (int i = 0; i < 20 && !(File.Exists(strLog) && File.ReadAllText(strLog).Contains("903C00")); i++)
			System.Threading.Thread.Sleep(100);
		RunClick();
		string strOut = File.ReadAllText(strLog);
		Assert.Contains("904864", strOut);
		Assert.Contains("904800", strOut);
	}
}
