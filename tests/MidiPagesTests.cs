using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using astudio;
using Xunit;

// The mixer's faders and kind list, the previews, Test MIDI Connections and MIDI macros, with the MIDI out stand-in's log.
// Prompts (DlgMsg) are answered from a timer: closed, or Yes while m_fYes is set; m_rgPrompt holds each one seen.
[Collection("Program")]
public class MidiPagesTests : IDisposable
{
	readonly string m_strLog = Path.Combine(Path.GetTempPath(), "astudio_midipages_" + Guid.NewGuid().ToString("N") + ".log");
	readonly List<Form> m_rgPrompt = new List<Form>();
	readonly Timer m_timer = new Timer { Interval = 100 };
	bool m_fYes;
	Action m_actPrompt;		// run once, posted, when the first prompt is seen

	public MidiPagesTests()
	{
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", m_strLog);
		m_timer.Tick += (s, e) => {
			foreach (DlgMsg dlg in Application.OpenForms.OfType<DlgMsg>().Where(f => f.Visible).ToList())
				if (!m_rgPrompt.Contains(dlg)) {
					m_rgPrompt.Add(dlg);
					if (m_actPrompt != null && m_rgPrompt.Count == 1)
						g.Core.BeginInvoke(m_actPrompt);
				} else if (m_fYes)
					((Button)Field(dlg, "CmdYes")).PerformClick();
				else
					dlg.Close();
		};
		m_timer.Start();
		LoopMgr.LoopsRenderToTracks(true);	// as a save: the grid's notes of an earlier test are in its track
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
	}

	public void Dispose()
	{
		m_timer.Dispose();
		if (RecPlay.IsPlayingOrRecording())
			RecPlay.StopButton();
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", null);
		File.Delete(m_strLog);
	}

	static object Call(object obj, string strMethod, params object[] rgArgs) =>
		obj.GetType().GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, rgArgs);
	static object Field(object obj, string strField) =>
		obj.GetType().GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(obj);
	string Log() => File.Exists(m_strLog) ? File.ReadAllText(m_strLog) : "";

	// Presses and releases the mouse at x in the mixer's first track row, moving it by dx in between.
	static void MixerPress(int x, int dx)
	{
		int y = (int)Call(g.Core, "YofTrack", Core.m_iTrackTopMixr) + 3;
		Call(g.Core, "MixrPict_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		if (dx != 0)
			Call(g.Core, "MixrPict_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, x + dx, y, 0));
		Call(g.Core, "MixrPict_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, x + dx, y, 0));
	}

	// A track's volume fader dragged in the mixer keeps the volume it was dragged to.
	[Fact]
	public void MixerFaderDragSetsTrackVolume()
	{
		using (Bitmap bmp = new Bitmap(1280, 300))
		using (Graphics gr = Graphics.FromImage(bmp))
			Call(g.Core, "MixrPictDraw", gr, new Rectangle(0, 0, 1280, 300));
		int iVol = TrkUtil.TrackVol(Core.m_iTrackTopMixr);
		MixerPress(Core.m_rgMixrRowAttr[1].xLeftVolDialPrevPaint + 2, -30);
		Assert.InRange(TrkUtil.TrackVol(Core.m_iTrackTopMixr), 0, iVol - 10);
	}

	// "Audio 24 bit" picked in the kind list asks for the accessory once, though the list closes under the prompt.
	[Fact]
	public void MixerKindAudio24BitPromptsOnce()
	{
		var cb = (ComboBox)Field(g.Core, "ComboListBox");
		MixerPress(Core.m_rgColMixr[2].left + 5, 0);			// the kind cell drops its list down
		m_actPrompt = () => Call(g.Core, "ComboListBox_DropDownClosed", cb, EventArgs.Empty);
		cb.SelectedIndex = 3;
		Assert.Single(m_rgPrompt);
		Assert.NotEqual(24, TrkUtil.TrackAudioBitsPerSample(Core.m_iTrackTopMixr));
	}

	// The instrument preview plays its note, not only the program change.
	[Fact]
	public void InstrumentPreviewPlaysNote()
	{
		int iTrack = Core.m_iTrackTopMixr;
		SynthMgr.PlayNote(60, TrkUtil.TrackChan(iTrack), iTrack, 64, 250);
		Assert.Contains("903C40", Log());
		Assert.Contains("803C00", Log());
	}

	// Test MIDI Connections sends its notes and a typed system exclusive to the MIDI out port.
	[Fact]
	public void TestMidiConnectionsSendsNotesAndSysex()
	{
		PageMgr.ShowPageForce(PageMgr.PAGE_TestMidiConnections);
		TestMidiConnections page = TestMidiConnections.Active();
		((TextBox)Field(page, "OutSysEx")).Text = "F0 7E 7F 09 01 F7";
		Call(page, "CmdSend_Click", null, EventArgs.Empty);
		Call(page, "CmdStart_Click", null, EventArgs.Empty);		// notes every fifth tick
		for (int i = 0; i < 5; i++)
			Call(page, "Timer1_Tick", null, EventArgs.Empty);
		Call(page, "CmdStart_Click", null, EventArgs.Empty);
		MDI.DoMenu(g.MENU_VIEW, 0);
		Assert.Empty(m_rgPrompt);
		Assert.Contains("F07E7F0901F7", Log());
		Assert.Contains("903C40", Log());
	}

	// Track > Create > Audio Track turns the external port's local control on (no synth to echo the keyboard to);
	// the MIDI track picked again in the track list turns it off (controller 122, channel 1).
	[Fact]
	public void PickingMidiTrackAfterAudioTrackTurnsLocalControlOff()
	{
		int iTrack = Core.TrackActive();
		File.Delete(m_strLog);
		MDI.DoMenu((int)AsBase.MenuBarId.ICreateTrack, 4);		// Audio Track
		g.Core.ComboTrack.SelectedIndex = AsBase.UiCtrl.IndexOfItemData(g.Core.ComboTrack, iTrack);
		Assert.Matches("B07A7F[\\s\\S]* B07A00", Log());
	}

	// A note or controller learned for a MIDI macro fires its action: action 1 is Record.
	[Fact]
	public void MidiMacroLearnedEventsFireTheirAction()
	{
		m_fYes = true;
		foreach (int[] ev in new[] { new[] { 0x9000, 48, 64 }, new[] { 0xB010, 16, 127 } })
		{
			Assert.True(SynthMgr.MidiMacroSetEvent(1, ev[0], ev[1]));
			Assert.True(SynthMgr.MidiMacroFilter(ev[0], ev[1], ev[2]));
			Assert.True(RecPlay.IsRecording());
			RecPlay.StopButton();
		}
		SynthMgr.MidiMacroSetEvent(1, -1, -1);
	}

	// Rec into the new, empty song with the metronome on (MIDI tab): the song's MIDI ends at once, the beats click on until Stop
	[Fact]
	public void RecordingPastTheSongsEndKeepsClicking()
	{
		PageMgr.ShowPageForce(4);			// View > Metronome + Tempo Settings, the MIDI tab
		((TabControl)Application.OpenForms.OfType<Met>().First().Controls.Find("tabCtrl", true)[0]).SelectedIndex = 0;
		Met.Start();
		g.Core.TapeBtnClick(Core.TAPEBTN_RECORD);
		Assert.True(RecPlay.IsRecordingMidi());
		for (var sw = System.Diagnostics.Stopwatch.StartNew(); sw.ElapsedMilliseconds < 1700; System.Threading.Thread.Sleep(10))
			Application.DoEvents();
		Met.Stop();
		g.Core.TapeBtnClick(Core.TAPEBTN_STOP);
		Assert.InRange(Log().Split('\n').Count(str => str.EndsWith(" 993E60")), 2, 3);	// beats at 500, 1000, 1500 ms
	}

	// Track > Create > Rhythm Track (Grid/Loop editor) makes a track that plays: its synth's drum channel, not "(none)".
	[Fact]
	public void GridRhythmTrackGetsItsSynthsDrums()
	{
		MDI.DoMenu((int)AsBase.MenuBarId.ICreateTrack, 2);	// Rhythm Track (Grid/Loop editor)
		int iTrack = g.Tracks.Count();
		Assert.Equal(1, TrkUtil.TrackKind(iTrack));
		Assert.NotEqual(-1, TrkUtil.TrackSynth(iTrack));
		Assert.Equal(SynthMgr.SynthDrumChan(TrkUtil.TrackSynth(iTrack)), TrkUtil.TrackChan(iTrack));
	}

	// A key assigned to a sound of the grid plays that sound, though the keyboard's drum keys have no row for it.
	[Fact]
	public void GridKeyAssignedToSoundPlaysIt()
	{
		MDI.DoMenu((int)AsBase.MenuBarId.ICreateTrack, 2);	// Rhythm Track (Grid/Loop editor)
		MDI.DoMenu(g.MENU_VIEW, 3);			// Composer: the grid, its snare row
		LoopMgr.KeyToSndAddMapping((int)Keys.Q, 0, 38);
		try {
			Assert.True(TrkRoll.Active().KeyEvent((int)Keys.Q, 0));
		} finally {
			LoopMgr.KeyToSndAddMapping((int)Keys.Q, 0, -1);
		}
		Assert.Contains("992640", Log());
	}

	// The Performer's palette holds its six design tools once, though the page's layout shows it twice.
	[Fact]
	public void PerformerPaletteHoldsSixTools()
	{
		PageMgr.ShowPageIfNotActive(g.PAGE_SOUND_BOARD);		// View > Performer
		var ws = (PtoolSet)Field(PageMgr.FormOf(PageMgr.iPerform), "m_wsDesign");
		typeof(Performer).GetField("m_fModified", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		PageMgr.ShowMixer();
		Assert.Equal(6, ws.cWids);
	}

	// View > Ring tone (SP-MIDI): Analyze, then Apply with the GM sysex box as the dialog shows it, keeps the song's GM sysex.
	[Fact]
	public void SpMidiApplyKeepsTheSongsGmSysex()
	{
		SPMidi.InsertGmOrDlsSysex(false);
		TrackJobTests.Answer<DlgSpMid>(dlg => {
			((Button)Field(dlg, "CmdAnalyze")).PerformClick();
			((Button)Field(dlg, "CmdApply")).PerformClick();
		});
		MDI.DoMenu(g.MENU_VIEW, g.VIEW_SpLog);
		Assert.NotNull(SPMidi.FindGmOrDlsSysex());
		SeqMgr.SetSeqModifiedTo(false);
	}
}
