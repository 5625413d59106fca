using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// Play and Record through the program's tape buttons (Core.TapeBtnClick, RecPlay) and the engine's stand-in ports.
[Collection("Program")]
public class PlaybackTests : IDisposable
{
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "astudio_play_" + Guid.NewGuid().ToString("N"));

	// MIDIOUT_LOG/MIDIIN_FILE are read when the ports are opened.
	public PlaybackTests()
	{
		Directory.CreateDirectory(m_dir);
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", Path.Combine(m_dir, "out.log"));
		Environment.SetEnvironmentVariable("MIDIIN_FILE", Path.Combine(m_dir, "in.txt"));
	}

	public void Dispose()
	{
		if (RecPlay.IsPlayingOrRecording())
			RecPlay.StopButton();
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", null);
		Environment.SetEnvironmentVariable("MIDIIN_FILE", null);
		try { Directory.Delete(m_dir, true); } catch (IOException) { }
	}

	// Two tracks at 480 ticks a quarter, 120 bpm then 60 bpm from tick 960.
	string WriteSong()
	{
		List<byte> rgb = new List<byte> { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 1, 0, 3, 1, 0xE0 };
		Action<byte[]> track = rgbTrk => {
			rgb.AddRange(new byte[] { 0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, (byte)(rgbTrk.Length + 4) });
			rgb.AddRange(rgbTrk);
			rgb.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });
		};
		track(new byte[] { 0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20, 0x87, 0x40, 0xFF, 0x51, 3, 0x0F, 0x42, 0x40 });
		// note 60 at 0 for 480, note 62 at 960 for 480
		track(new byte[] { 0, 0x90, 60, 100, 0x83, 0x60, 0x80, 60, 0, 0x83, 0x60, 0x90, 62, 100, 0x83, 0x60, 0x80, 62, 0 });
		// channel 2: note 48 at 480 for 960
		track(new byte[] { 0x83, 0x60, 0x91, 48, 80, 0x87, 0x40, 0x81, 48, 0 });
		string strPath = Path.Combine(m_dir, "song.mid");
		File.WriteAllBytes(strPath, rgb.ToArray());
		return strPath;
	}

	static void WaitWhile(Func<bool> f)
	{
		for (int i = 0; i < 2000 && f(); i++) {
			Application.DoEvents();
			System.Threading.Thread.Sleep(10);
		}
	}

	static void WaitMsec(int msec)
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		WaitWhile(() => sw.ElapsedMilliseconds < msec);
	}

	List<string[]> LogLines()
	{
		string strLog = Path.Combine(m_dir, "out.log");
		return File.Exists(strLog) ? File.ReadAllLines(strLog).Select(s => s.Split(' ')).ToList() : new List<string[]>();
	}

	[Fact]
	public void PlaySendsTheSongsNotesAtTheTimesOfItsTempoMap()
	{
		SeqMgr.FileOpenSong(WriteSong());
		SynthMgr.SetMidiHandlerDefault();	// as after File > Open: the synth's port is started for MIDI in
		PosMgr.SetPosTicks(0);
		g.Core.TapeBtnClick(Core.TAPEBTN_PLAY);
		Assert.True(RecPlay.IsPlayingMidi());
		WaitWhile(() => RecPlay.IsPlaying());
		Assert.False(RecPlay.IsPlaying());
		Assert.Equal(1440, PosMgr.GetPosTicks());
		var rg = LogLines().Where(rgs => rgs[2].StartsWith("9") || rgs[2].StartsWith("8")).Take(6).ToList();
		Assert.Equal(new[] { "903C64", "803C00", "913050", "903E64", "803E00", "813000" }, rg.Select(rgs => rgs[2]));
		long msec0 = long.Parse(rg[0][0]);
		Assert.Equal(new long[] { 0, 500, 500, 1000, 2000, 2000 }, rg.Select(rgs => long.Parse(rgs[0]) - msec0));
	}

	// Edit > Set Record+Play Start+End Times (or the note menu's loop): playing starts at the start and loops at the end
	[Fact]
	public void PlayWithStartEndTimesPlaysTheRangeInALoop()
	{
		SeqMgr.FileOpenSong(WriteSong());
		RecPlay.StartEndSetLoopPlaybackTimes(500, 1000, true, true);
		RecPlay.StartEndTimesChanged();
		PosMgr.SetPosTicks(0);
		RecPlay.PlayButton();
		WaitMsec(1250);	// three loops; the log is read after, not while the port writes it
		RecPlay.StopButton();
		var rg = LogLines().Where(rgs => rgs[2].StartsWith("9")).ToList();
		Assert.Equal(new[] { "913050", "913050", "913050" }, rg.Select(rgs => rgs[2]));
		Assert.InRange(long.Parse(rg[2][0]) - long.Parse(rg[0][0]), 995, 1010);
	}

	// The mixer's track menu mutes track 2; track 3's volume and pan go before its notes
	[Fact]
	public void MutedTrackIsNotHeardAndTrackVolumeAndPanAreSent()
	{
		SeqMgr.FileOpenSong(WriteSong());
		Core.m_iTrackMenu = 2;
		g.Core.TrkListContextMenuHandler(0);
		TrkUtil.SetTrackVol(3, 90);
		PosMgr.SetPosTicks(0);
		g.Core.TapeBtnClick(Core.TAPEBTN_PLAY);
		WaitWhile(() => RecPlay.IsPlaying());
		Assert.DoesNotContain(LogLines(), rgs => rgs[2].StartsWith("90"));
		Assert.Equal(new[] { "B1075A", "B10A40", "913050", "813000" }, LogLines().Select(rgs => rgs[2]).Where(str => str.StartsWith("B107") || str.StartsWith("B10A") || str[0] == '9' || str[0] == '8'));
	}

	// As sync master (DlgSync) the external port gets the song position, Start, 24 clocks a quarter note, and Stop
	[Fact]
	public void SyncMasterSendsSongPositionStartBeatClockAndStop()
	{
		SeqMgr.FileOpenSong(WriteSong());
		int mode = SyncMode.Get();
		SyncMode.Set(0x22);
		SyncMode.UpdateIfChanged();
		PosMgr.SetPosTicks(0);
		g.Core.TapeBtnClick(Core.TAPEBTN_PLAY);
		WaitWhile(() => PosMgr.ClkPosTicks() < 480);
		g.Core.TapeBtnClick(Core.TAPEBTN_STOP);
		SyncMode.Set(mode);
		SyncMode.UpdateIfChanged();
		List<string> rg = LogLines().Select(rgs => rgs[2]).Where(str => str.StartsWith("F")).ToList();
		Assert.Equal(new[] { "F20000", "FA", "F8" }, rg.Take(3));
		Assert.Equal("FC", rg.Last());
		Assert.InRange(rg.Count(str => str == "F8"), 20, 40);
	}

	// DlgSync as a slave with "external device controls start/stop" on the MIDI in port: that port's Start starts the armed
	// Play, its Stop stops it
	[Fact]
	public void SyncSlaveStartsAndStopsOnTheChosenMidiInPortsStartAndStop()
	{
		Assert.True(SynthMgr.MidiInEnabled());	// the default MIDI in port, as the start enables it: DlgSync takes slave mode
		SeqMgr.FileOpenSong(WriteSong());
		int mode = SyncMode.Get();
		SyncMode.Set(0x81);
		SyncMode.UpdateIfChanged();
		SynthMgr.SetMidiInSyncMaster(0);	// as DlgSync's OK with the port chosen
		PosMgr.SetPosTicks(0);
		g.Core.TapeBtnClick(Core.TAPEBTN_PLAY);
		Func<int, int> ticksAfter = msec => { WaitMsec(msec); return PosMgr.ClkPosTicks(); };
		g.Core.Handle_MidiEvent(0, 0, 0xFA);	// as the engine hands on what the port delivers
		int ticksStarted = ticksAfter(300);
		g.Core.Handle_MidiEvent(0, 0, 0xFC);
		int ticksStopped = ticksAfter(100);
		int ticksLater = ticksAfter(300);
		SynthMgr.SetMidiInSyncMaster(-1);
		SyncMode.Set(mode);
		SyncMode.UpdateIfChanged();
		Assert.InRange(ticksStarted, 200, 400);	// 300 ms at 120 bpm, 480 a quarter
		Assert.Equal(ticksStopped, ticksLater);
	}

	// The Metronome page's Advanced button reads "<< Less" while it shows the advanced tabs, "Advanced >>" after hiding them
	[Fact]
	public void MetronomeAdvancedButtonTellsWhatItDoes()
	{
		PageMgr.ShowPageForce(4);
		Form met = Application.OpenForms.Cast<Form>().First(f => f is Met);
		Control tabs = met.Controls.Find("tabCtrl", true)[0];
		Button adv = (Button)met.Controls.Find("CmdAdvanced", true)[0];
		for (int i = 0; i < 2; i++) {
			adv.PerformClick();
			Assert.Equal(tabs.Visible ? "<< Less" : "Advanced >>", adv.Text);
		}
	}

	// The Metronome page's Audio tab: Play clicks into the audio out, the accent (an octave above) then a beat on each beat by the tempo map
	[Fact]
	public void AudioMetronomeClicksOnEachBeatIntoTheAudioOut()
	{
		SeqMgr.FileOpenSong(WriteSong());
		TabControl tabs = StartMetronomeOnAudioTab();
		string strWav = Path.Combine(m_dir, "out.wav");
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", strWav);
		PosMgr.SetPosTicks(0);
		g.Core.TapeBtnClick(Core.TAPEBTN_PLAY);
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", null);	// the metronome's idle mix, opened again at the end
		WaitWhile(() => RecPlay.IsPlaying());
		tabs.SelectedIndex = 0;		// back to the MIDI tab while on: the metronome's idle audio mix closes
		Met.Stop();
		Wave wave = new Wave { Path = strWav };
		Assert.Equal(0, wave.Load());
		// each click as { its start in ms, its zero crossings in 10 ms }
		List<int[]> rg = new List<int[]>();
		int cb = wave.BytesPerFrame, cFrames = wave.CbData / cb, rate = wave.SamplesPerSecond, iLoud = -rate;
		for (int i = 0; i < cFrames; i++)
			if (Math.Abs(wave.Sample(i * cb)) > 0.1) {
				if (i - iLoud > rate / 10)
					rg.Add(new[] { i * 1000 / rate, Enumerable.Range(i, rate / 100).Count(j => j + 1 < cFrames && wave.Sample(j * cb) * wave.Sample(j * cb + cb) < 0) });
				iLoud = i;
			}
		Assert.Equal(new[] { true, false, false }, rg.Take(3).Select(rgi => rgi[1] > 26));
		Assert.All(Enumerable.Range(0, 3), k => Assert.InRange(rg[k][0] - 500 * k, -20, 30));
	}

	// Metronome page, Advanced >>, the Audio tab, metronome on: its idle audio mix holds the audio out
	internal static TabControl StartMetronomeOnAudioTab()
	{
		PageMgr.ShowPageForce(4);
		Form met = Application.OpenForms.Cast<Form>().First(f => f is Met);
		TabControl tabs = (TabControl)met.Controls.Find("tabCtrl", true)[0];
		if (!tabs.Visible)
			((Button)met.Controls.Find("CmdAdvanced", true)[0]).PerformClick();
		tabs.SelectedIndex = 1;
		Met.Start();
		return tabs;
	}

	// Metronome page, On while stopped: the metronome's MIDI out clicks on each beat at the song's tempo, none with
	// "Silent when not playing or recording" ticked
	[Fact]
	public void MetronomeOnWhileStoppedClicksOnEachBeat()
	{
		SeqMgr.FileOpenSong(WriteSong());
		SynthMgr.SetMidiHandlerDefault();	// as after File > Open: the synth's port is started
		PosMgr.SetPosTicks(0);
		PageMgr.ShowPageForce(4);
		Form met = Application.OpenForms.Cast<Form>().First(f => f is Met);
		Action<string> click = str => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(met.Controls.Find(str, true)[0], new object[] { EventArgs.Empty });
		Func<List<string[]>> clicksAfterWait = () => {
			WaitMsec(1200);
			return LogLines().Where(rgs => rgs[2].StartsWith("99")).ToList();
		};
		click("CheckOn");
		List<string[]> rg = clicksAfterWait();
		click("CheckSilentWhenNoPlayRec");
		int cSilent = clicksAfterWait().Count - rg.Count;
		click("CheckSilentWhenNoPlayRec");
		click("CheckOn");
		// beats at 500 and 1000 ms (120 bpm), the next at 2000 (60 bpm from 1000)
		Assert.Equal(new[] { "993E60", "993E60" }, rg.Select(rgs => rgs[2]));
		Assert.Equal(500, long.Parse(rg[1][0]) - long.Parse(rg[0][0]));
		Assert.Equal(0, cSilent);
	}

	// Play with the metronome clicking while stopped: a stopped click not yet told when Play starts is no lead-in click
	// (counted, it would start the song a beat early or never); the song starts after the 2-beat lead-in
	[Fact]
	public void PlayAfterClicksWhileStoppedWaitsForTheWholeLeadIn()
	{
		SeqMgr.FileOpenSong(WriteSong());
		SynthMgr.SetMidiHandlerDefault();
		PosMgr.SetPosTicks(0);
		Met.Start();
		System.Threading.Thread.Sleep(600);		// the click at 500 ms waits to be told
		Timer timer = new Timer { Interval = 2500 };
		timer.Tick += (o, e) => { timer.Stop(); g.Core.TapeBtnClick(Core.TAPEBTN_STOP); };
		timer.Start();
		g.Core.TapeBtnClick(Core.TAPEBTN_PLAY);
		timer.Stop();
		WaitWhile(() => RecPlay.IsPlaying());
		Met.Stop();
		List<string[]> rg = LogLines();
		Func<string, long> msecOf = str => long.Parse(rg.First(rgs => rgs[2] == str)[0]);
		Assert.InRange(msecOf("903C64") - msecOf("992A60"), 990, 1020);
	}

	// Audio tab, metronome off: its idle audio out closes (it stayed open, reopened later without the click waves, so on again was silent)
	[Fact]
	public void AudioMetronomeOffGivesBackTheAudioOut()
	{
		TabControl tabs = StartMetronomeOnAudioTab();
		Met.Stop();
		bool fOpen = Rtas.IsOpenToWaveOut();
		tabs.SelectedIndex = 0;
		Assert.False(fOpen);
	}

	// View > Audio Lab with the audio metronome on: the lab opens (it recursed until the stack overflowed) and its Play plays its wave
	[Fact]
	public void AudioLabPlaysBesideTheAudioMetronome()
	{
		StartMetronomeOnAudioTab();
		Assert.True(Rtas.IsOpenToWaveOut());
		g.MDI.ViewMenu_AudioLab.PerformClick();
		Form lab = Application.OpenForms.Cast<Form>().First(f => f is WaveLab);
		string strWav = Path.Combine(m_dir, "lab.wav");
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", strWav);
		((Button)lab.Controls.Find("CmdPlay", true)[0]).PerformClick();
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", null);
		WaitWhile(() => WOut.IsOpen());	// the lab's wave has ended
		lab.Close();
		PageMgr.ShowPageForce(4);	// the lab took the page's place: back to the MIDI tab on the page again
		((TabControl)Application.OpenForms.OfType<Met>().First().Controls.Find("tabCtrl", true)[0]).SelectedIndex = 0;
		Met.Stop();
		Wave wave = new Wave { Path = strWav };
		Assert.Equal(0, wave.Load());
		Assert.Equal(wave.SamplesPerSecond / 5, wave.CbData / wave.BytesPerFrame);	// 0.2 s, the lab's duration
	}

	// The track's note-ons as { ticks, note }
	static List<int[]> NotesOf(int iTrack)
	{
		List<int[]> rg = new List<int[]>();
		int hr;
		for (MidiEvent ev = TrkUtil.TrackFirstEvent1(g.Tracks[iTrack]); ev != null; ev = TrkUtil.EvAdvanceToNextEvent(ref ev) ? ev : null)
			if (TrkUtil.IsNoteOn(ev))
				rg.Add(new[] { ev.GetTicks(out hr), ev.GetP1(out hr) });
		return rg;
	}

	[Fact]
	public void RecordAddsTheNotesPlayedOnMidiInToTheActiveTrack()
	{
		File.WriteAllLines(Path.Combine(m_dir, "in.txt"), new[] { "100 903C64", "600 803C00", "700 904050", "900 804000" });
		SeqMgr.FileOpenSong(WriteSong());
		g.Core.SetTrackActive(SeqMgr.g_fHideTrack1 + 1);	// opening a song activates no track: the user picks the first
		int iTrack = Core.TrackActive();
		List<int[]> rgBefore = NotesOf(iTrack);
		PosMgr.SetPosTicks(0);
		g.Core.TapeBtnClick(Core.TAPEBTN_RECORD);
		Assert.True(RecPlay.IsRecordingMidi());
		WaitWhile(() => RecPlay.IsPlaying() || PosMgr.ClkPosTicks() < 1200);
		g.Core.TapeBtnClick(Core.TAPEBTN_STOP);
		Assert.False(RecPlay.IsRecording());
		List<int[]> rgNew = NotesOf(iTrack).Where(rgi => !rgBefore.Any(rgj => rgj[0] == rgi[0] && rgj[1] == rgi[1])).ToList();
		// 480 ticks a quarter at 120 bpm: 100 ms after the start is tick 96, 700 ms tick 672
		Assert.Equal(new[] { 60, 64 }, rgNew.Select(rgi => rgi[1]));
		Assert.InRange(rgNew[0][0], 96, 101);
		Assert.InRange(rgNew[1][0], 672, 677);
		g.Core.TapeBtnClick(Core.TAPEBTN_PLAY);
		Assert.True(RecPlay.IsPlayingMidi());	// once stopped, the song plays again
	}

	// A playlist that names another playlist goes on with its own next line once the other ends.
	[Fact]
	public void NestedPlaylistReturnsToTheNextLineOfItsParent()
	{
		string strParent = Path.Combine(m_dir, "parent.ply");
		File.WriteAllText(strParent, "child.ply\r\nPAUSE\r\n");
		File.WriteAllText(Path.Combine(m_dir, "child.ply"), "PAUSE\r\n");
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.PlaylistOpen(strParent);		// into the child, paused at its PAUSE
		Assert.NotEqual("", SeqMgr.PlaylistStatus());
		SeqMgr.PlaylistStartNextSong();		// the child ends; the parent's PAUSE is next
		string strStatus = SeqMgr.PlaylistStatus();
		if (strStatus != "")
			SeqMgr.PlaylistEndAll();
		Assert.Equal("Playlist is paused until you press Play", strStatus);
	}
}
