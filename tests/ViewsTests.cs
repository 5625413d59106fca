using System;
using System.Drawing;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// The editor views through the program's own code: images, time signatures, the tablature view.
[Collection("Program")]
public class ViewsTests
{
	// A new song of one track holding two notes.
	static int TwoNoteTrack()
	{
		MidiSequence seq;
		g.HSnd.CreateSequence(out seq);
		SeqMgr.SetSequenceCur(seq);
		Quantize.Init();
		int iTrack;
		g.Tracks.AddAt(-1, out iTrack);
		iTrack = g.Tracks.Count();
		int tq = SeqMgr.TicksPerQNote();
		TrkUtil.InsertMidiEvent(iTrack, 0, 0x9000, 0, 60, 100);
		TrkUtil.InsertMidiEvent(iTrack, tq, 0x8000, 0, 60, 0);
		TrkUtil.InsertMidiEvent(iTrack, tq, 0x9000, 0, 64, 100);
		TrkUtil.InsertMidiEvent(iTrack, 2 * tq, 0x8000, 0, 64, 0);
		return iTrack;
	}

	// The glyphs follow the bitmaps in one table: adding them must leave each bitmap's size alone.
	[Fact]
	public void GlyphsDoNotOverwriteBitmapSizes()
	{
		TwoNoteTrack();
		Assert.Equal(60, ImgUtil.ImageWidth(15));		// Fret
		Assert.Equal(102, ImgUtil.ImageHeight(21));		// FretR
		Assert.Equal(11, ImgUtil.ImageWidth(76));		// x
		Assert.Equal(12, ImgUtil.ImageWidth(IMGF.WholeNote));
		Assert.Equal(22, ImgUtil.ImageWidth(IMGF.Treble));
		using (var bmp = new Bitmap(64, 64))
		using (var gr = Graphics.FromImage(bmp))
			Assert.Null(ImgUtil.ImageDrawRestore(gr, IMGF.Treble, 10, 10, 1f, null));
	}

	// The staff and tablature views read ticks per measure, then the start and number of the
	// measure that holds the tick.
	[Fact]
	public void TimeSigGivesMeasureHoldingTicks()
	{
		int iTrack = TwoNoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		TrkUtil.SetTrackTimeSig1(g.Tracks[iTrack], 0, 3, 4);
		int num = 0, denom = 0, tpm = 0, ticksMeasure = 0, iMeasure = 0;
		bool f = false;
		TrkUtil.TrackTimeSig1(g.Tracks[iTrack], 7 * tq, ref num, ref denom, ref tpm, ref ticksMeasure, ref iMeasure, ref f);
		Assert.Equal(3, num);
		Assert.Equal(4, denom);
		Assert.Equal(3 * tq, tpm);
		Assert.Equal(6 * tq, ticksMeasure);
		Assert.Equal(2, iMeasure);
	}

	// The tablature view drawn on a two-note track places both notes, the second to the right.
	[Fact]
	public void TabViewPlacesBothNotes()
	{
		int iTrack = TwoNoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		TrkTab form = TrkTab.CreateEditForm();
		form.Width = 900;
		form.Height = 400;
		form.SetTrackShow(iTrack, false);
		ViewTab view = form.ViewMain();
		int ticksEnd = 0, ticksLast = 0;
		using (var bmp = new Bitmap(900, 200))
		using (var gr = Graphics.FromImage(bmp))
			view.Draw1(gr, new Rectangle(0, 0, 900, 200), 0, int.MaxValue, 0, ref ticksEnd, ref ticksLast);
		float xv1 = view.XvOfTicks(0), xv2 = view.XvOfTicks(tq);
		Assert.True(xv1 >= 0);
		Assert.True(xv2 > xv1);
		Assert.True(ticksEnd >= tq);
		form.Dispose();
	}
}
