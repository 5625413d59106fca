using System;
using System.IO;
using System.Reflection;
using AsNative;
using astudio;
using Xunit;

// Track and event operations of TrkUtil over a song made in memory (runs once the AsNative model is in).
public class TrkUtilTests
{
	static ITrack NewSong(int cTracks)
	{
		int hr;
		g.Seq = new MidiSequence();
		if (g.Seq.Tracks == null)
			g.Seq.Tracks = new Tracks();
		g.Seq.TimeDivision = 480;
		for (int i = 0; i < cTracks; i++)
			g.Seq.Tracks.AddAt(-1, out hr);
		g.Tracks = g.Seq.Tracks;
		return g.Tracks[1];
	}

	static int[] Times(ITrack trk, int kind)
	{
		int hr;
		var rg = new System.Collections.Generic.List<int>();
		for (MidiEvent ev = TrkUtil.TrackFirstEventOf1(trk, kind); ev != null; ev = TrkUtil.EvAdvanceToNext(ref ev, kind) ? ev : null)
			rg.Add(ev.GetTicks(out hr));
		return rg.ToArray();
	}

	[Fact]
	public void InsertKeepsTimeOrder()
	{
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 64, 960, 240, 100, 0);
		TrkUtil.NoteInsert(1, 60, 0, 480, 100, 0);
		TrkUtil.InsertMetaEvent1(trk, 480, 0xFF01, "cue");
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
		Assert.Equal(1, TrkUtil.TrackCount(2));
	}

	[Fact]
	public void InsertAndDeleteTimeMoveLaterEvents()
	{
		ITrack trk = NewSong(1);
		TrkUtil.NoteInsert(1, 60, 0, 100, 100, 0);
		TrkUtil.NoteInsert(1, 62, 960, 100, 100, 0);
		MethodInfo mi = typeof(TrkUtil).GetMethod("InsDelTime", BindingFlags.NonPublic | BindingFlags.Static);
		mi.Invoke(null, new object[] { 5, 480, 480 });
		Assert.Equal(new[] { 0, 1440 }, Times(trk, 0x9000));
		mi.Invoke(null, new object[] { 4, 480, 480 });
		Assert.Equal(new[] { 0, 960 }, Times(trk, 0x9000));
	}

	[Fact]
	public void ExportsFormat0AndKaraoke()
	{
		NewSong(2);
		TrkUtil.NoteInsert(1, 60, 480, 100, 100, 0);
		TrkUtil.NoteInsert(2, 64, 0, 100, 100, 1);
		TrkUtil.InsertMetaEvent(2, 0, 0xFF05, "la");
		string path = Path.Combine(Path.GetTempPath(), "trkutil0.mid");
		typeof(TrkUtil).GetMethod("ExportFormat0", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { path });
		MidiSequence seq = new MidiSequence { Path = path };
		Assert.Equal(0, seq.Load());
		Assert.Equal(1, seq.Tracks.Count());
		Assert.Equal(new[] { 0, 480 }, Times(seq.Tracks[1], 0x9000));

		string pathKar = Path.Combine(Path.GetTempPath(), "trkutil.kar");
		typeof(TrkUtil).GetMethod("ExportKar", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { pathKar });
		seq = new MidiSequence { Path = pathKar };
		Assert.Equal(0, seq.Load());
		MidiEvent ev = TrkUtil.TrackFirstEventOf1(seq.Tracks[seq.Tracks.Count()], 0xFF01);
		Assert.True(TrkUtil.EvAdvanceToNext(ref ev, 0xFF01));
		Assert.Equal("la", TrkUtil.EvStringParm(ev));
	}
}
