/*
 * Builds songs, runs TrkUtil, SeqMgr and track-menu operations on them, and checks the resulting
 * events, names, channels and files. TrkUtilTests replaces the global song itself: NewSong points
 * both g.Seq and g.Tracks at one new sequence, so TrkUtil calls that take only a track index reach
 * the same tracks as those passed an ITrack. TrackJobTests and SongFileTests share the one program
 * started by the Program collection, so each starts from a fresh song or from File > New or File >
 * Open. Answer, or an Application.Idle handler, must be registered before the call that shows a
 * modal box, because that box's message loop is what raises Idle. SongFileTests writes MIDI bytes
 * into a folder of its own and deletes it in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// Track and event operations of TrkUtil over a song made in memory (runs once the AsNative model is in).
public class TrkUtilTests
{
	/// <summary>
	/// Tracks are numbered from 1, as the return of g.Tracks[1] and the track indexes passed to
	/// TrkUtil show. Each track is added at Count() + 1, so it goes after the last one.
	/// </summary>
	static ITrack NewSong(int cTracks)
	{
		int hr;
		g.Seq = new MidiSequence();
		if (g.Seq.Tracks == null)
			g.Seq.Tracks = new Tracks();
		g.Seq.TimeDivision = 480;
		for (int i = 0; i < cTracks; i++)
			g.Seq.Tracks.AddAt(g.Seq.Tracks.Count() + 1, out hr);
		// Without this line, TrkUtil calls that take a track number would still see the previous
		// song's tracks.
		g.Tracks = g.Seq.Tracks;
		return g.Tracks[1];
	}

	/// <summary>
	/// Gives the ticks of every event of one kind, in track order. Callers pass kinds such as
	/// 0x9000 for note starts, which the NoteDuration and EvMatchingNoteOff calls below are given.
	/// </summary>
	static int[] Times(ITrack trk, int kind)
	{
		int hr;
		var rg = new System.Collections.Generic.List<int>();
		// EvAdvanceToNext moves ev in place and returns false after the last match; the ternary
		// turns that false into null, which ends the loop.
		for (MidiEvent ev = TrkUtil.TrackFirstEventOf1(trk, kind); ev != null; ev = TrkUtil.EvAdvanceToNext(ref ev, kind) ? ev : null)
			rg.Add(ev.GetTicks(out hr));
		return rg.ToArray();
	}

	[Fact]
	public void InsertKeepsTimeOrder()
	{
		ITrack trk = NewSong(1);
		// The note at 960 goes in before the one at 0, so a track kept in append order would fail
		// the walk below.
		TrkUtil.NoteInsert(1, 64, 960, 240, 100, 0);
		TrkUtil.NoteInsert(1, 60, 0, 480, 100, 0);
		TrkUtil.InsertMetaEvent1(trk, 480, 0xFF01, "cue");
		// ticks starts at -1 so that an event at tick 0 passes the first comparison.
		int hr, ticks = -1;
		for (MidiEvent ev = TrkUtil.TrackFirstEvent1(trk); ev != null; ev = TrkUtil.EvAdvanceToNextEvent(ref ev) ? ev : null)
		{
			Assert.True(ev.GetTicks(out hr) >= ticks);
			ticks = ev.GetTicks(out hr);
		}
		Assert.Equal(new[] { 0, 960 }, Times(trk, 0x9000));
		Assert.Equal("cue", TrkUtil.EvStringParm(TrkUtil.TrackFirstEventOf1(trk, 0xFF01)));
	}

	[Fact]
	public void MatchingNoteOffIsFound()
	{
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 60, 0, 480, 100, 0);
		// Note 62 runs from 120 to 220, so its off comes before note 60's off at 480; the search
		// must therefore match by note number and not take the next off.
		TrkUtil.NoteInsert(1, 62, 120, 100, 100, 0);
		MidiEvent evOn = TrkUtil.TrackFirstEventOf1(trk, 0x9000);
		Assert.Equal(480, TrkUtil.NoteDuration(evOn));
		Assert.Equal(60, TrkUtil.NoteOfEvent(TrkUtil.EvMatchingNoteOff(evOn)));
	}

	[Fact]
	public void AttributesRoundTrip()
	{
		NewSong(1);
		TrkUtil.SetTrackAttr(1, TrkUtil.ATTR_TRACKNAME, "Piano");
		TrkUtil.SetTrackAttr(1, TrkUtil.ATTR_COMMENT, "one\r\ntwo");
		TrkUtil.SetTrackKind(1, 2);
		TrkUtil.SetTrackFlag(1, 8, true);
		Assert.Equal("Piano", TrkUtil.TrackName(1));
		Assert.Equal("one\r\ntwo", TrkUtil.GetTrackAttr(1, TrkUtil.ATTR_COMMENT));
		Assert.Equal(2, TrkUtil.TrackKind(1));
		Assert.True(TrkUtil.TrackFlag(1, 8));
		// Only track 1 was given kind 2, so the count of kind-2 tracks is 1.
		Assert.Equal(1, TrkUtil.TrackCount(2));
	}

	[Fact]
	public void InsertAndDeleteTimeMoveLaterEvents()
	{
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 60, 0, 100, 100, 0);
		TrkUtil.NoteInsert(1, 62, 960, 100, 100, 0);
		MethodInfo mi = typeof(TrkUtil).GetMethod("InsDelTime", BindingFlags.NonPublic | BindingFlags.Static);
		// The second argument is the start and the third the length, as the call (4, 0, 480)
		// further down shows. Inserting 480 ticks at 480 moves the note at 960 to 1440 and leaves
		// the note at 0 alone.
		mi.Invoke(null, new object[] { 5, 480, 480 });
		Assert.Equal(new[] { 0, 1440 }, Times(trk, 0x9000));
		mi.Invoke(null, new object[] { 4, 480, 480 });
		Assert.Equal(new[] { 0, 960 }, Times(trk, 0x9000));
	}

	[Fact]
	public void DeleteTimeKeepsTheTrackStartAndWholeNotes()
	{
		ITrack trk = NewSong(1);
		TrkUtil.SetTrackAttr(1, TrkUtil.ATTR_TRACKNAME, "Piano");
		TrkUtil.NoteInsert(1, 60, 0, 960, 100, 0);
		TrkUtil.NoteInsert(1, 62, 600, 600, 100, 0);
		TrkUtil.NoteInsert(1, 64, 1440, 100, 100, 0);
		MethodInfo mi = typeof(TrkUtil).GetMethod("InsDelTime", BindingFlags.NonPublic | BindingFlags.Static);
		// Deleting 480..960 drops note 62, because it starts inside the range; cuts note 60 from
		// 0..960 to 0..480, giving an off at 480; and moves note 64 from 1440 to 960, giving an
		// off at 1060.
		mi.Invoke(null, new object[] { 4, 480, 480 });
		Assert.Equal(new[] { 0, 960 }, Times(trk, 0x9000));
		Assert.Equal(480, TrkUtil.NoteDuration(TrkUtil.TrackFirstEventOf1(trk, 0x9000)));
		Assert.Equal(new[] { 480, 1060 }, Times(trk, 0x8000));
		// This deletes 0..480, which drops note 60 and moves note 64 from 960 to 480. The track
		// name event at tick 0 stays.
		mi.Invoke(null, new object[] { 4, 0, 480 });
		Assert.Equal("Piano", TrkUtil.TrackName(1));
		Assert.Equal(new[] { 480 }, Times(trk, 0x9000));
	}

	[Fact]
	public void ExportsFormat0AndKaraoke()
	{
		NewSong(2);
		TrkUtil.NoteInsert(1, 60, 480, 100, 100, 0);
		TrkUtil.NoteInsert(2, 64, 0, 100, 100, 0);
		TrkUtil.InsertMetaEvent(2, 0, 0xFF05, "la");
		string path = Path.Combine(Path.GetTempPath(), "trkutil0.mid");
		// ExportFormat0 is private and is reached by reflection. The notes of both tracks come
		// back in one track, sorted by time: 0 from track 2 and 480 from track 1.
		typeof(TrkUtil).GetMethod("ExportFormat0", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { path });
		MidiSequence seq = new MidiSequence { Path = path };
		// Load returns 0 when the file reads back.
		Assert.Equal(0, seq.Load());
		Assert.Equal(1, seq.Tracks.Count());
		Assert.Equal(new[] { 0, 480 }, Times(seq.Tracks[1], 0x9000));

		string pathKar = Path.Combine(Path.GetTempPath(), "trkutil.kar");
		typeof(TrkUtil).GetMethod("ExportKar", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { pathKar });
		seq = new MidiSequence { Path = pathKar };
		Assert.Equal(0, seq.Load());
		// Only the second 0xFF01 event of the last track is checked; it carries the lyric written
		// as 0xFF05 in track 2.
		MidiEvent ev = TrkUtil.TrackFirstEventOf1(seq.Tracks[seq.Tracks.Count()], 0xFF01);
		Assert.True(TrkUtil.EvAdvanceToNext(ref ev, 0xFF01));
		Assert.Equal("la", TrkUtil.EvStringParm(ev));
	}

	[Fact]
	public void MergeCopiesRangeToDestinationAndMoveTakesItAway()
	{
		NewSong(2);
		TrkUtil.NoteInsert(1, 60, 0, 100, 100, 0);
		TrkUtil.NoteInsert(1, 62, 480, 600, 100, 0);
		TrkUtil.NoteInsert(1, 90, 480, 100, 100, 0);
		int c = 0;
		// The range is 480..960 and its destination is 1920. Note 60 at 0 lies before the range,
		// and note 90 lies outside the bounds 0 and 80, so only note 62 moves, keeping its 600
		// ticks although it ends past 960. With 0x8000 added it also leaves the source.
		TrkUtil.MergeTrack1(g.Tracks[1], g.Tracks[2], 480, 960, 1920, 0, 80, 0, TrkUtil.MERGETRACK_DEFAULT_Paste | 0x8000, ref c);
		Assert.Equal(new[] { 1920 }, Times(g.Tracks[2], 0x9000));
		Assert.Equal(600, TrkUtil.NoteDuration(TrkUtil.TrackFirstEventOf1(g.Tracks[2], 0x9000)));
		Assert.Equal(new[] { 0, 480 }, Times(g.Tracks[1], 0x9000));
		// The third argument is a tick to search from: from tick 1, the first note left is 90, at
		// 480.
		Assert.Equal(90, TrkUtil.NoteOfEvent(TrkUtil.TrackFirstEventOf1(g.Tracks[1], 0x9000, 1)));
	}

	[Fact]
	public void DeleteSelectionWithTimeClosesTheGap()
	{
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 60, 0, 100, 100, 0);
		TrkUtil.NoteInsert(1, 62, 480, 100, 100, 0);
		TrkUtil.NoteInsert(1, 64, 960, 100, 100, 0);
		Sel sel = new Sel();
		sel.SetTicks(480, 960);
		// The selection 480..960 removes note 62, and the deleted time pulls note 64 from 960 back
		// to 480.
		TrkUtil.TrkDelSel1(trk, sel, true, null, null, 0, 127, true);
		Assert.Equal(new[] { 0, 480 }, Times(trk, 0x9000));
		Assert.Equal(64, TrkUtil.NoteOfEvent(TrkUtil.TrackFirstEventOf1(trk, 0x9000, 1)));
	}

	[Fact]
	public void MutedAndUnsoloedTracksDoNotPlay()
	{
		NewSong(3);
		TrkUtil.SetTrackFlag(1, 1, true);
		TrkUtil.SetTrackUiSolo(3, true);
		// Afterwards only the soloed track 3 keeps bit 1 of Flags. Track 2 is neither muted nor
		// soloed, yet it is cleared too, because another track is soloed.
		TrkUtil.UpdateMidiTrackEnabled();
		Assert.Equal(new[] { 0, 0, 1 }, new[] { g.Tracks[1].Flags & 1, g.Tracks[2].Flags & 1, g.Tracks[3].Flags & 1 });
	}

	[Fact]
	public void TrackIndexesFollowDeleteInsertAndMove()
	{
		int[] rg = { 2, 3, 5 };
		for (int i = 0; i < 3; i++)
			TrkUtil.TrackIndexUpdate(1, 3, -1, ref rg[i]);
		Assert.Equal(new[] { 2, -1, 4 }, rg);
		// This call maps 2 to 3, as an index at or after the insert point moves up.
		TrkUtil.TrackIndexUpdate(2, 2, -1, ref rg[0]);
		Assert.Equal(3, rg[0]);
		int a = 4, b = 3;
		// With (2, 4, 3), 4 becomes 3 and 3 becomes 4: the two indexes swap.
		TrkUtil.TrackIndexUpdate(2, 4, 3, ref a);
		TrkUtil.TrackIndexUpdate(2, 4, 3, ref b);
		Assert.Equal(new[] { 3, 4 }, new[] { a, b });
	}

	[Fact]
	public void VersesRoundTripThroughLyricEvents()
	{
		ITrack trk = NewSong(1);
		TrkUtil.InsertMetaEvent1(trk, 0, 0xFF05, "Twin");
		TrkUtil.InsertMetaEvent1(trk, 480, 0xFF05, "kle");
		bool fIncomplete = false, fExists = false;
		int cEv = 0;
		TrkUtil.SaveVerseToTrack(trk, 1, '=', "Up=a", ref fIncomplete);
		// The lyrics at 0 and 480 read back as verse 0 joined by the separator '='. Saving verse 1
		// must leave them as they were.
		Assert.Equal("Twin=kle", TrkUtil.LoadVerseFromTrack(trk, 0, '=', ref fExists, -1, ref cEv));
		Assert.Equal("Up=a", TrkUtil.LoadVerseFromTrack(trk, 1, '=', ref fExists, -1, ref cEv));
		Assert.False(fIncomplete);
	}

	[Fact]
	public void SwingConversionRoundTrips()
	{
		int q = SeqMgr.TicksPerQNote(), ticks = q / 2, dur = q / 2;
		// With q = 480, the start 240 and length 240 become 320 and 160, and converting back gives
		// 240 and 240 again.
		TrkUtil.ConvertTimeToSwing(ref ticks, ref dur, null);
		Assert.Equal(new[] { 2 * q / 3, q / 3 }, new[] { ticks, dur });
		TrkUtil.ConvertTimeFromSwing(ref ticks, ref dur);
		Assert.Equal(new[] { q / 2, q / 2 }, new[] { ticks, dur });
	}

	[Fact]
	public void TrackComboRowsCarryTheirTrackAfterANoTrackRow()
	{
		NewSong(3);
		// g_fHideTrack1 is set to 0 here and not restored.
		SeqMgr.g_fHideTrack1 = 0;
		var cb = new System.Windows.Forms.ComboBox();
		TrkUtil.FillTrackCombo1(cb, 519, 3);
		// Three tracks give four rows: a first row with no track, then one row per track, so track
		// 3 is row 3 and its item data is 3.
		Assert.Equal(4, cb.Items.Count);
		Assert.Equal(3, cb.SelectedIndex);
		Assert.Equal(3, UiCtrl.ItemDataOfSelectedIndex(cb));
		// Index -1, the no-track row, reports the enabled flag as cleared.
		Assert.False(TrkUtil.TrackFlag(-1, TrkUtil.TF_TRACK_UI_ENABLED));
	}

	[Fact]
	public void InsertTimeAtANoteLeavesTheEndOfTheNoteBefore()
	{
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 60, 0, 480, 100, 0);
		TrkUtil.NoteInsert(1, 62, 480, 480, 100, 0);
		// Inserting 240 at 480 moves note 62, which starts there, to 720. Note 60's off at 480
		// stays, so its length is still 480.
		TrkUtil.InsertTicksAtPos1(trk, 480, 240);
		Assert.Equal(new[] { 0, 720 }, Times(trk, 0x9000));
		Assert.Equal(480, TrkUtil.NoteDuration(TrkUtil.TrackFirstEventOf1(trk, 0x9000)));
	}

	[Fact]
	public void InvertMirrorsNotesAroundTheMidpoint()
	{
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 60, 0, 480, 100, 0);
		TrkUtil.NoteInsert(1, 67, 480, 480, 100, 0);
		// Mode 2 mirrors each note around 62: 2 * 62 - 60 = 64 and 2 * 62 - 67 = 57.
		TrkUtil.TransposeTrackTieBreakEvents(trk, 62, 0, 960, 0, 127, 2, false);
		Assert.Equal(64, TrkUtil.NoteOfEvent(TrkUtil.TrackFirstEventOf1(trk, 0x9000, 0)));
		Assert.Equal(57, TrkUtil.NoteOfEvent(TrkUtil.TrackFirstEventOf1(trk, 0x9000, 480)));
	}

	[Fact]
	public void TimeSignatureGoesBeforeTheNotesAtItsTime()
	{
		int hr;
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 60, 0, 480, 100, 0);
		// The time signature goes in after the note at the same tick, yet it must come out first.
		TrkUtil.InsertMetaEvent1(trk, 0, 0xFF58, "\x03\x02\x18\x08");
		MidiEvent ev = TrkUtil.TrackFirstEvent1(trk);
		Assert.Equal(0xFF58, ev.GetKind(out hr));
	}

	[Fact]
	public void MeasureStartHoldsTheTicksAndAMeasureNumberFindsItsTime()
	{
		ITrack trk = NewSong(1);
		int q = SeqMgr.TicksPerQNote();
		// Before 12q a measure is 4q long, so 6q lies in the measure that starts at 4q. From 12q
		// on, measures are 3q long, so 16q lies in the one that starts at 15q.
		TrkUtil.SetTrackTimeSig1(trk, 3 * 4 * q, 3, 4);
		Assert.Equal(4 * q, TrkUtil.TrackMeasureStart1(trk, 6 * q));
		Assert.Equal(12 * q + 3 * q, TrkUtil.TrackMeasureStart1(trk, 16 * q));
		// Counting the first measure as 0, measures 0 to 2 start at 0, 4q and 8q, measure 3 at
		// 12q, and measure 4 at 15q.
		Assert.Equal(12 * q + 3 * q, TrkUtil.TrackFindTimeAtMeasure1(trk, 4));
	}

	[Fact]
	public void VerseSyllablesGoOntoTheNotes()
	{
		ITrack trk = NewSong(1);
		for (int i = 0; i < 3; i++)
			TrkUtil.NoteInsert(1, 60 + 2 * i, 480 * i, 480, 100, 0);
		// fIncomplete starts true so that the assert shows the save clears it.
		bool fIncomplete = true, fExists = false;
		int cEv = 0;
		TrkUtil.SaveVerseToTrack(trk, 0, ' ', "do re", ref fIncomplete);
		Assert.False(fIncomplete);
		// Two syllables on three notes give lyric events only at the first two notes, 0 and 480.
		Assert.Equal(new[] { 0, 480 }, Times(trk, 0xFF05));
		TrkUtil.SaveVerseToTrack(trk, 0, ' ', "do _ mi", ref fIncomplete);
		// The '_' syllable reads back as it was written.
		Assert.Equal("do _ mi", TrkUtil.LoadVerseFromTrack(trk, 0, ' ', ref fExists, -1, ref cEv));
	}

	[Fact]
	public void EraseKeepsTheSettingsAtTheStartAndEraseAllTakesThem()
	{
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 60, 0, 480, 100, 0);
		TrkUtil.InsertMidiEvent1(trk, 0, 0xC000, 0, 24, 0);
		TrkUtil.SetTrackTimeSig1(trk, 0, 3, 4);
		// With 0 as the second argument, the note goes but the 0xC000 event and the time signature
		// at tick 0 stay. With -1, the 0xC000 event goes too.
		TrkUtil.EraseTrack(1, 0);
		Assert.Equal(new[] { 0, 0 }, new[] { Times(trk, 0xC000).Single(), Times(trk, 0xFF58).Single() });
		Assert.Empty(Times(trk, 0x9000));
		TrkUtil.EraseTrack(1, -1);
		Assert.Empty(Times(trk, 0xC000));
	}

	[Fact]
	public void DiatonicTransposeMovesByStepsOfTheKey()
	{
		ITrack trk = NewSong(1);
		TrkUtil.SetTrackKey1(trk, 0, 0);
		for (int i = 0; i < 3; i++)
			TrkUtil.NoteInsert(1, 36 + 2 * i, 480 * i, 480, 100, 0);
		// Two steps take 36, 38 and 40 to 40, 41 and 43, so the steps are four and three semitones
		// wide, not a fixed interval. The end of int.MaxValue covers the whole track.
		TrkUtil.TransposeTrackTieBreakEvents(trk, 2, 0, int.MaxValue, 0, 127, DlgTranspose.DLGTRANSPOSE_Diatonic, true);
		Assert.Equal(new[] { 40, 41, 43 }, new[] { 0, 480, 960 }.Select(t => TrkUtil.NoteOfEvent(TrkUtil.TrackFirstEventOf1(trk, 0x9000, t))));
		// The last note's off stays at 960 + 480 = 1440, so only the pitch changes.
		Assert.Equal(new[] { 1440 }, Times(trk, 0x8000).Skip(2));
	}
}

// Track menu jobs and editors over the program's song.
[Collection("Program")]
public class TrackJobTests
{
	/// <summary>
	/// Only non-public instance fields and methods are found with these flags, which is what Field
	/// and the handler calls below need.
	/// </summary>
	const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic;

	// a new song: the conductor track and tracks, the first holding a half note B2 at 0
	static int Song(int cTracks)
	{
		// Clearing the active track first means no index from the old song stays active in the new
		// one.
		g.Core.SetTrackActive(-1);
		MidiSequence seq;
		g.HSnd.CreateSequence(out seq);
		SeqMgr.SetSequenceCur(seq);
		int iTrack;
		// The loop runs cTracks + 1 times, because the conductor track is added too.
		for (int i = 0; i <= cTracks; i++)
			g.Tracks.AddAt(-1, out iTrack);
		TrkUtil.NoteInsert(2, 47, 0, 960, 100, 0);
		return 2;
	}

	// answers the next modal form of type T on the message loop
	internal static void Answer<T>(Action<T> fn) where T : Form
	{
		EventHandler idle = null;
		idle = (s, e) => {
			T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
			if (form == null)
				return;
			// The handler removes itself before fn runs, so a second Idle, or a form that fn
			// opens, is not answered again.
			Application.Idle -= idle;
			fn(form);
		};
		Application.Idle += idle;
	}

	static T Field<T>(object o, string strName) { return (T)o.GetType().GetField(strName, BF).GetValue(o); }

	[Fact]
	public void MergeTakesOnlyTheNotesOfTheLengthChosen()
	{
		int iTrack = Song(2);
		// Track 3 gets a 0xC000 event and two notes on channel 1: a 480-tick note at 480 and a
		// 240-tick note at 960.
		TrkUtil.InsertMidiEvent(3, 0, 0xC000, 1, 40, 0);
		TrkUtil.NoteInsertChan(g.Tracks[3], 72, 480, 480, 100, 1, 0);
		TrkUtil.NoteInsertChan(g.Tracks[3], 74, 960, 240, 100, 1, 0);
		g.Core.SetTrackActive(iTrack);
		Answer<DlgMrgTrk>(dlg => {
			UiCtrl.SetListIndexOfItemData(Field<ComboBox>(dlg, "ComboMrgTrack"), 3);
			UiCtrl.SetListIndexOfItemData(Field<ComboBox>(dlg, "ComboInclude"), DlgMrgTrk.gp.nlenQ);
			dlg.GetType().GetMethod("CmdOK_Click", BF).Invoke(dlg, new object[] { null, EventArgs.Empty });
		});
		TrkUtil.MergeIntoActiveTrack();
		// Song(2) made three tracks; after the merge there are two, so the merged track is
		// removed.
		Assert.Equal(2, g.Tracks.Count());
		Assert.Equal(new[] { 47, 72 }, new[] { 0, 480 }.Select(t => TrkUtil.NoteOfEvent(TrkUtil.TrackFirstEventOf(iTrack, 0x9000, t))));
		// Only the note of the length chosen joined. Nothing starts after 480, so the 240-tick
		// note was left out, and so was the 0xC000 event.
		Assert.Null(TrkUtil.TrackFirstEventOf(iTrack, 0x9000, 481));
		Assert.Null(TrkUtil.TrackFirstEventOf(iTrack, 0xC000));
	}

	[Fact]
	public void ChordBuilderInsertsTheChordShownAtThePosition()
	{
		int iTrack = Song(1), hr;
		var cb = new ChordBuilder();
		cb.SetTrackOrLoop(iTrack);
		PosMgr.SetPosTicks(240);
		// Searching from tick 1 skips the song's own note at 0, so only the inserted chord is
		// collected.
		cb.CmdInsert_Click(null, EventArgs.Empty);
		var rgOn = new System.Collections.Generic.List<int[]>();
		for (MidiEvent ev = TrkUtil.TrackFirstEventOf(iTrack, 0x9000, 1); ev != null; ev = TrkUtil.EvAdvanceToNext(ref ev, 0x9000) ? ev : null)
			rgOn.Add(new[] { TrkUtil.NoteOfEvent(ev), ev.GetTicks(out hr) });
		Assert.Equal(3, rgOn.Select(rg => rg[0]).Distinct().Count());
		Assert.All(rgOn, rg => Assert.Equal(240, rg[1]));
		Assert.Equal(960, TrkUtil.NoteDuration(TrkUtil.TrackFirstEventOf(iTrack, 0x9000)));
	}

	[Fact]
	public void RhythmGridMenuRenamesTheTrack()
	{
		Song(1);
		Assert.True(SeqMgr.InsertTrack(1));
		int iTrack = g.Tracks.Count();
		var roll = new TrkRoll();		// the grid of the track, as the sequencer tool's properties make it
		roll.AddView(LoopMgr.ILoopMain(iTrack));
		roll.SetActiveView(Field<ViewRoll[]>(roll, "m_rgView")[0]);
		// Registered before ContextMenuHandler(2), which opens the message box that asks for the
		// name.
		Answer<DlgMsg>(dlg => {
			Field<TextBox>(dlg, "TextMsg").Text = "Drums A";
			dlg.GetType().GetMethod("CmdOK_Click", BF).Invoke(dlg, new object[] { null, EventArgs.Empty });
		});
		roll.ContextMenuHandler(2);
		roll.Dispose();
		Assert.Equal("Drums A", TrkUtil.TrackName(iTrack));
	}

	// Ctrl+digit set to record a new rhythm track: the track gets its synth's drum channel, so recording starts
	[Fact]
	public void CtrlRecNewRhythmTrackGetsTheDrumChannel()
	{
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		SkMgr.SetCtrlRecAction(0, SkMgr.CTRLREC_ACTION_NewTrack | 1);
		EventHandler idle = (s, e) => { foreach (DlgMsg dlg in Application.OpenForms.OfType<DlgMsg>().ToList()) dlg.Close(); };
		Application.Idle += idle;		// a track with no device is refused with a prompt
		SkMgr.CtrlRecDispatch(0);
		Application.Idle -= idle;
		// Recording is read before StopButton ends it.
		bool fRec = RecPlay.IsRecording();
		RecPlay.StopButton();
		Assert.True(fRec);
		// After SeqMgr.FileNew, the new track is the last one.
		Assert.Equal(9, TrkUtil.TrackChan(g.Tracks.Count()));
	}

	[Fact]
	public void RemovingTheActiveLastTrackLeavesNoActiveTrack()
	{
		Song(2);
		g.Core.SetTrackActive(3);
		// Song(2) gives tracks 1 to 3, so 3 is both the active track and the last.
		TrkUtil.RemoveTrack(3);
		Assert.Equal(-1, Core.TrackActive());
	}

	// Track > Align notes: the starts move to the grid of the length picked, the durations stay unless asked
	[Fact]
	public void QuantizeMovesStartsToTheLengthPicked()
	{
		int iTrack = Song(1), hr, q = SeqMgr.TicksPerQNote();		// the quantize lengths follow the last new song's
		TrkUtil.NoteInsert(iTrack, 60, q * 5 / 8, 100, 100, 0);
		g.Core.SetTrackActive(iTrack);
		Answer<DlgQuant>(dlg => {
			Field<ComboBox>(dlg, "ComboResolutionStart").SelectedIndex = 0;		// Quarter (1/4) Note
			dlg.GetType().GetMethod("CmdOk_Click", BF).Invoke(dlg, new object[] { null, EventArgs.Empty });
		});
		TrkUtil.QuantizeMenu(false, false);
		MidiEvent ev = TrkUtil.TrackFirstEventOf(iTrack, 0x9000, 1);
		// With q = 480, the start 300 is 180 from 480 and 300 from 0, so it moves to 480. The
		// duration stays 100.
		Assert.Equal(new[] { q, 100 }, new[] { ev.GetTicks(out hr), TrkUtil.NoteDuration(ev) });
	}

	// the wave editor shown modally (Samples > Edit) borrows the Edit menu; after Close it is back once, second on the bar
	[Fact]
	public void WaveEditorGivesTheEditMenuBackOnce()
	{
		EventHandler idle = (s, e) => {
			foreach (TrkWave f in Application.OpenForms.OfType<TrkWave>().Where(f => f.Visible && f.Modal).ToList())
				((Button)f.Controls.Find("CloseBtn", true)[0]).PerformClick();
		};
		Application.Idle += idle;
		// ShowDlg returns only after the idle handler clicks CloseBtn.
		new TrkWave().ShowDlg(new Wave(), "tone");
		Application.Idle -= idle;
		Assert.Equal(new[] { "&File", "&Edit", "&Track" }, g.MDI.MainMenu.Items.Cast<ToolStripItem>().Take(3).Select(it => it.Text));
	}

	// File > Open and Play: its page has no caption, and the title still follows the page
	[Fact]
	public void OpenAndPlayPageUpdatesTheTitle()
	{
		string strDir = SeqMgr.SongDir();
		// The folder is restored right after the page is shown.
		SeqMgr.SetSongDir(Path.GetTempPath());		// the page lists the song folder's songs
		PageMgr.ShowPageForce(PageMgr.PAGE_OpenAndPlay);
		SeqMgr.SetSongDir(strDir);
		// Clearing the caption means the text read below can only come from UpdateCaption and
		// DoUpdates.
		g.MDI.Text = "";
		Core.UpdateCaption();
		g.Core.DoUpdates();
		// The caption is read before ShowMixer changes the page.
		string str = g.MDI.Text;
		PageMgr.ShowMixer();
		Assert.EndsWith("version " + MDI.AppVersion1(), str);
	}

	// Leaving the Comments box rewrites the tick-zero comments; a text event later in the track stays.
	[Fact]
	public void CommentsRewriteKeepsLaterTextEvents()
	{
		int iTrack = Song(1);
		TrkUtil.InsertMetaEvent(iTrack, 0, MidiEvent.MIDIT_TEXTEVENT, "old");
		TrkUtil.InsertMetaEvent(iTrack, 960, MidiEvent.MIDIT_TEXTEVENT, "verse 2");
		using (var comm = new TrkComm())
		{
			comm.SetTrackOrLoop(iTrack);
			Field<TextBox>(comm, "Comments").Text = "new";
			comm.GetType().GetMethod("Comments_LostFocus", BF).Invoke(comm, new object[] { null, EventArgs.Empty });
		}
		// From tick 1, the first text event is the one at 960, so the rewritten comments at tick 0
		// are not counted.
		MidiEvent ev = TrkUtil.TrackFirstEventOf(iTrack, MidiEvent.MIDIT_TEXTEVENT, 1);
		Assert.NotNull(ev);
		Assert.Equal("verse 2", TrkUtil.EvStringParm(ev));
	}
}

// Save, reopen and merge songs through SeqMgr as the File menu does.
[Collection("Program")]
public class SongFileTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder.
	/// </summary>
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "astudio_file_" + Guid.NewGuid().ToString("N"));

	public SongFileTests() { Directory.CreateDirectory(m_dir); }

	public void Dispose()
	{
		SeqMgr.SetSeqModifiedTo(false);
		// An IOException while deleting is ignored, so the test result stands.
		try { Directory.Delete(m_dir, true); } catch (IOException) { }
	}

	// format 1: a tempo track, "Piano" C-E on channel 1, "Bass" C on channel 2; 480 ticks a quarter
	string WriteSong(string name)
	{
		var rgb = new System.Collections.Generic.List<byte> { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 1, 0, 3, 1, 0xE0 };
		// The length is written as a single byte and counts the body plus the four end-of-track
		// bytes appended after it.
		Action<byte[]> track = rgbTrk => {
			rgb.AddRange(new byte[] { 0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, (byte)(rgbTrk.Length + 4) });
			rgb.AddRange(rgbTrk);
			rgb.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });
		};
		track(new byte[] { 0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20 });
		// 0x83 0x60 is the MIDI variable-length delta (3 << 7) + 0x60 = 480, one quarter; 0x87
		// 0x40 below is 7 * 128 + 64 = 960.
		track(new byte[] { 0, 0xFF, 3, 5, 0x50, 0x69, 0x61, 0x6E, 0x6F, 0, 0x90, 60, 100, 0x83, 0x60, 0x80, 60, 0, 0, 0x90, 64, 100, 0x83, 0x60, 0x80, 64, 0 });
		track(new byte[] { 0, 0xFF, 3, 4, 0x42, 0x61, 0x73, 0x73, 0, 0x91, 48, 90, 0x87, 0x40, 0x81, 48, 0 });
		string strPath = Path.Combine(m_dir, name);
		File.WriteAllBytes(strPath, rgb.ToArray());
		return strPath;
	}

	// File > Open of a format-0 song: its hidden first track gets a GM reset (F0 7E 7F 09 01 F7, one F0) only if the song had one
	[Fact]
	public void Format0SongGetsAGmResetOnlyIfItHadOne()
	{
		Func<bool, string[]> open = fGm => {
			var rgbTrk = new System.Collections.Generic.List<byte> { 0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20 };
			if (fGm)
				rgbTrk.AddRange(new byte[] { 0, 0xF0, 5, 0x7E, 0x7F, 0x09, 0x01, 0xF7 });
			rgbTrk.AddRange(new byte[] { 0, 0x90, 60, 100, 0, 0x91, 48, 100, 0x83, 0x60, 0x80, 60, 0, 0, 0x81, 48, 0, 0, 0xFF, 0x2F, 0 });
			string strPath = Path.Combine(m_dir, fGm ? "gm0.mid" : "plain0.mid");
			// The header's format bytes are 0 and 0, with one track, and the track length takes
			// one byte.
			File.WriteAllBytes(strPath, new byte[] { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 0, 0, 1, 1, 0xE0, 0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, (byte)rgbTrk.Count }.Concat(rgbTrk).ToArray());
			SeqMgr.FileOpenSong(strPath);
			var rgs = new System.Collections.Generic.List<string>();
			// Each 0xF000 event of the hidden first track is collected as its parameter bytes in
			// hex.
			for (MidiEvent ev = TrkUtil.TrackFirstEventOf1(g.Tracks[1], 0xF000); ev != null; ev = TrkUtil.EvAdvanceToNext(ref ev, 0xF000) ? ev : null)
				rgs.Add(string.Concat(TrkUtil.RgbParmOfEvent(ev).Select(b => b.ToString("X2"))));
			return rgs.ToArray();
		};
		Assert.Equal(new[] { "7E7F0901F7" }, open(true).Distinct());
		Assert.Empty(open(false));
	}

	[Fact]
	public unsafe void SavedSongReopensEqualAndMergeAddsTheOtherSongsTracks()
	{
		int flags = 0;
		RegUtilAs.SetRegBit(6);		// the one-time note after a first save was seen
		string a = WriteSong("a.mid"), b = Path.Combine(m_dir, "b.mid"), c = Path.Combine(m_dir, "c.mid");
		// the first save writes the song flags found in the file as loaded, which had fewer time signatures
		SeqMgr.FileOpenSong(a);
		// flags is passed by address, which is why the test is unsafe.
		Assert.True(SeqMgr.FileSaveSong(b, &flags));
		SeqMgr.FileOpenSong(b);
		Assert.True(SeqMgr.FileSaveSong(c, &flags));
		SeqMgr.FileOpenSong(c);
		Assert.True(SeqMgr.FileSaveSong(b, &flags));
		Assert.False(SeqMgr.IsSeqModified());		// Exit after a save asks nothing
		// Saving b to c and c back to b must give the same bytes.
		Assert.Equal(File.ReadAllBytes(c), File.ReadAllBytes(b));

		SeqMgr.FileMergeSong(a);
		// The three tracks of the open song plus the two tracks of a give five tracks.
		Assert.Equal(5, g.Tracks.Count());
		Assert.Equal(new[] { "Piano", "Bass", "Piano", "Bass" }, new[] { 2, 3, 4, 5 }.Select(i => TrkUtil.TrackName(i)));
		// TrackChan counts from 0, so the file's channels 1 and 2 read as 0 and 1.
		Assert.Equal(new[] { 0, 1 }, new[] { 4, 5 }.Select(i => (int)TrkUtil.TrackChan(i)));
		// From tick 1 on track 4, the first note start is 64 at 480.
		Assert.Equal(64, TrkUtil.NoteOfEvent(TrkUtil.TrackFirstEventOf1(g.Tracks[4], 0x9000, 1)));
	}
}
