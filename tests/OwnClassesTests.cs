using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using AsBase;
using AsNative;
using astudio;

// The program's own classes as boot.cs joins them: main window, pages and the undo stack.
[Collection("Program")]
public class OwnClassesTests
{
	// View menu items (designer Tag) and the page each names.
	[Theory]
	[InlineData(3, 1)]		// Composer
	[InlineData(9, 13)]		// Event List
	[InlineData(11, 12)]	// Track Comments
	[InlineData(14, 5)]		// Latency
	[InlineData(15, 4)]		// Metronome + Tempo
	[InlineData(21, 3)]		// Performer
	[InlineData(22, 11)]	// Audio Lab
	[InlineData(27, 6)]		// Options
	public void ViewMenuItemShowsItsPage(int iTag, int iPage)
	{
		if (iPage == PageMgr.PAGE_Compose || iPage >= PageMgr.PAGE_Comments)
			SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
		SeqMgr.SetSeqModifiedTo(false);		// as after a save: no page asks to save the song
		MDI.DoMenu(g.MENU_VIEW, iTag);
		Assert.Equal(iPage, PageMgr.PageActive());
	}

	[Fact]
	public void SynthesizersItemShowsSynthsPage()
	{
		MDI.DispatchViewSynthesizers();
		Assert.Equal(PageMgr.PAGE_Synths, PageMgr.PageActive());
	}

	[Fact]
	public void UndoRemovesAndRedoRestoresInsertedNote()
	{
		SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
		int iTrack = g.Tracks.Count();
		ITrack trk = g.Tracks[iTrack];
		int cEvBefore = trk.EventCount;

		Undo.CaptureUndoTrack(iTrack, "Insert Note");
		TrkUtil.InsertMidiEvent(iTrack, 0, 0x9000, 0, 60, 100);
		int cEvAfter = trk.EventCount;
		Assert.True(cEvAfter > cEvBefore);

		Undo.UndoDispatch();
		Assert.Equal(cEvBefore, ((ITrack)g.Tracks[iTrack]).EventCount);
		Undo.RedoDispatch();
		Assert.Equal(cEvAfter, ((ITrack)g.Tracks[iTrack]).EventCount);
	}

	static T Field<T>(object o, string strName)
	{
		return (T)o.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	// Opens the Latency page and starts its analysis with MIDI Out alone (bits 140 and 141 are the
	// page's skip-MIDI and skip-audio choices); the warning about wiring the sound card's output to
	// its input counts as seen, and a new song's folder, where the recording is kept, exists.
	static Latency LatencyStartMidiOnly()
	{
		typeof(Latency).GetField("m_fAlreadyWarnedSndCardInternalRouting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		RegUtilAs.ClearRegBit(140);
		RegUtilAs.SetRegBit(141);
		Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
		LoopMgr.LoopsRenderToTracks(true);	// as a save: a grid edit of an earlier test leaves the song unmodified
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_VIEW, 14);
		Latency lat = (Latency)PageMgr.FormOf(Core.PAGE_LANDMARK);
		typeof(Latency).GetMethod("CmdStart_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lat, new object[] { null, EventArgs.Empty });
		return lat;
	}

	// Latency page, MIDI Out alone: each synth plays a note while what the sound card hears is
	// recorded. The stand-in input hears a tone 30 ms after the first synth's note.
	[Fact]
	public void LatencyAnalysisMeasuresSynthThroughStandInPorts()
	{
		string strDir = Path.Combine(Path.GetTempPath(), "astudio_lat_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strDir);
		string strWav = Path.Combine(strDir, "in.wav");
		short[] rgs = new short[44100];
		for (int i = 0; i < 8820; i++)
			rgs[1323 + i] = (short)(10000 * Math.Sin(i * 2 * Math.PI * 440 / 44100));
		AudioTests.WriteWavAt(strWav, rgs);
		bool fSkipMidi = RegUtilAs.TestRegBit(140), fSkipAudio = RegUtilAs.TestRegBit(141);
		Environment.SetEnvironmentVariable("AUDIOIN_WAV", strWav);
		try {
			Latency lat = LatencyStartMidiOnly();
			Assert.True(Latency.IsAnalyzeActive());
			for (int i = 0; i < 2000 && Latency.IsAnalyzeActive(); i++) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			Assert.StartsWith("Synthesizer \"" + SynthMgr.GetSynthName(0) + "\" latency = 30 msec", Field<TextBox>(lat, "TextResults").Text);
		}
		finally {
			RegUtilAs.SetRegBitTo(140, fSkipMidi);
			RegUtilAs.SetRegBitTo(141, fSkipAudio);
			Environment.SetEnvironmentVariable("AUDIOIN_WAV", null);
			try { Directory.Delete(strDir, true); } catch (IOException) { }
		}
	}

	// Latency page: Cancel while the test plays and records ends the sound card's recording, and
	// the page says so.
	[Fact]
	public void LatencyCancelWhilePlayingEndsTheTest()
	{
		bool fSkipMidi = RegUtilAs.TestRegBit(140), fSkipAudio = RegUtilAs.TestRegBit(141);
		try {
			Latency lat = LatencyStartMidiOnly();
			Assert.True(WaveConv.IsRecSndCardMixActive());
			typeof(Latency).GetMethod("CmdStopTest_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lat, new object[] { null, EventArgs.Empty });
			for (int i = 0; i < 200 && Latency.IsAnalyzeActive(); i++)
				Application.DoEvents();
			Assert.False(WaveConv.IsRecSndCardMixActive());
			Assert.Equal("The test was cancelled.", Field<Control>(lat, "LabelStatus").Text);
		}
		finally {
			RegUtilAs.SetRegBitTo(140, fSkipMidi);
			RegUtilAs.SetRegBitTo(141, fSkipAudio);
		}
	}

	// Rhythm grid, Add Sounds: the drum checked in the dialog becomes a row of the grid.
	[Fact]
	public void AddSoundsMakesCheckedDrumARowOfTheGrid()
	{
		MidiSequence seq;
		g.HSnd.CreateSequence(out seq);
		SeqMgr.SetSequenceCur(seq);
		g.Core.SetTrackActive(-1);
		if (SeqMgr.g_fHideTrack1 != 0)
			SeqMgr.InsertTrack1(0, 1, -1);
		Assert.True(SeqMgr.InsertTrack(1));
		int iTrack = g.Tracks.Count();
		TrkUtil.SetTrackSynth(iTrack, 0);
		g.Core.SetTrackActive(iTrack);
		SeqMgr.SetSeqModifiedTo(false);
		PageMgr.ShowPageIfNotActive(Core.PAGE_TRACK);
		TrkRoll roll = TrkRoll.Active();
		Assert.False(roll.IsInstVisibleInActiveView(42));		// Closed Hi-Hat
		EventHandler idle = null;
		idle = (s, e) => {
			DlgAddSound dlg = Application.OpenForms.OfType<DlgAddSound>().FirstOrDefault();
			if (dlg == null)
				return;
			Application.Idle -= idle;
			CheckedListBox lb = Field<CheckedListBox>(dlg, "ProgList");
			for (int i = 0; i < lb.Items.Count; i++)
				if (UiCtrl.ItemDataOfIndex(lb, i) == 42)
					UiCtrl.SetItemSelected(lb, i, true);
			dlg.CloseDialog();
		};
		Application.Idle += idle;
		roll.ShowAddSoundsDialog();
		Application.Idle -= idle;
		Assert.True(roll.IsInstVisibleInActiveView(42));
	}
	// File > New: the hidden first track and one MIDI track that the mixer shows.
	[Fact]
	public void NewSongHoldsHiddenTrackAndOneMidiTrack()
	{
		SeqMgr.SetSeqModifiedTo(false);
		Assert.True(SeqMgr.FileNew());
		Assert.Equal(SeqMgr.g_fHideTrack1 + 1, g.Tracks.Count());
		Assert.True(TrkUtil.IsTrackMidi(g.Tracks.Count()));
	}

	// A .wav named on the command line (Core.LoadSettings: SeqMgr.LoadSong) opens as an audio track.
	[Fact]
	public void LoadSongOpensWaveAsAudioTrack()
	{
		string strDir = Path.Combine(Path.GetTempPath(), "astudio_wav_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strDir);
		string strCwd = Environment.CurrentDirectory;
		AudioTests.WriteWavAt(Path.Combine(strDir, "tone.wav"), new short[44100]);	// a second of silence
		Environment.CurrentDirectory = strDir;
		try
		{
			SeqMgr.SetSeqModifiedTo(false);
			g.Seq.Path = "tone.wav";
			Assert.Equal(0, SeqMgr.LoadSong());
			Assert.Equal(2, TrkUtil.TrackKind(SeqMgr.g_fHideTrack1 + 1));
		}
		finally
		{
			SeqMgr.SetSeqModifiedTo(false);
			SeqMgr.FileNew();
			Environment.CurrentDirectory = strCwd;
		}
	}

	// Ring tone (SP-MIDI) properties, Apply: the MIP sysex (7F 7F 0B 01, then channel and note count pairs) on track 1
	// is found, read back and replaced by the next Apply.
	[Fact]
	public void SpMidiMipIsReadBackAndReplaced()
	{
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		int[] rgPri = Enumerable.Repeat(-1, 16).ToArray(), rgNotes = Enumerable.Repeat(-1, 16).ToArray();
		rgPri[0] = 0;
		rgNotes[0] = 4;
		SPMidi.SPMidiSetMip(rgPri, rgNotes);
		rgNotes[0] = 6;
		SPMidi.SPMidiSetMip(rgPri, rgNotes);
		int[] rgPriRead = new int[16], rgNotesRead = new int[16];
		Assert.True(SPMidi.SPMidiGetMip(rgPriRead, rgNotesRead));
		Assert.Equal(new[] { 0, 6, -1, -1 }, new[] { rgPriRead[0], rgNotesRead[0], rgPriRead[1], rgNotesRead[1] });
		MidiEvent ev = SPMidi.FindSpMidiMipEvent();
		Assert.StartsWith("\x7F\x7F\x0B\x01", TrkUtil.EvStringParm(ev));
		TrkUtil.EventDelete(ev);
		Assert.Null(SPMidi.FindSpMidiMipEvent());
		SeqMgr.SetSeqModifiedTo(false);
	}

	// Keyboard drum palette, New drum: closing its properties window with the close box adds no drum.
	[Fact]
	public void DrumPropertiesClosedByCloseBoxAddsNoDrum()
	{
		SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
		int iTrack = g.Tracks.Count();
		PercMap percMap = new PercMap();
		percMap.LoadFromTrack(iTrack);
		int cDrums = percMap.DrumCount();
		TrackJobTests.Answer<DlgPercProps>(dlg => dlg.Close());
		Assert.False(new DlgPercProps().ShowDlg(-1, percMap, iTrack));
		Assert.Equal(cDrums, percMap.DrumCount());
	}
}
