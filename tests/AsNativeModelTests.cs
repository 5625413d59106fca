using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AsNative;
using astudio;
using Xunit;

// The song model as the program joins it: g.Seq / g.Tracks, SeqMgr's time conversions.
public class AsNativeModelTests
{
	static string TmpPath(string ext)
	{
		return Path.Combine(Path.GetTempPath(), "asmodel_" + Guid.NewGuid().ToString("N") + ext);
	}

	// Two tracks at 480 ticks per quarter: a tempo track (500000 usec, 250000 from tick 960,
	// 4/4) and a note track using running status, text/lyric/marker, FF 7F and sysex.
	static byte[] TwoTrackSmf()
	{
		byte[] trk1 = {
			0x00, 0xFF, 0x03, 0x05, (byte)'T', (byte)'e', (byte)'m', (byte)'p', (byte)'o',
			0x00, 0xFF, 0x51, 0x03, 0x07, 0xA1, 0x20,
			0x00, 0xFF, 0x58, 0x04, 0x04, 0x02, 0x18, 0x08,
			0x87, 0x40, 0xFF, 0x51, 0x03, 0x03, 0xD0, 0x90,			// delta 960
			0x00, 0xFF, 0x2F, 0x00 };
		byte[] trk2 = {
			0x00, 0xFF, 0x01, 0x02, (byte)'h', (byte)'i',
			0x00, 0x91, 0x3C, 0x64,
			0x00, 0xFF, 0x05, 0x03, (byte)'l', (byte)'a', (byte)'h',
			0x83, 0x60, 0x3C, 0x00,							// running status: note off at 480
			0x00, 0x40, 0x50,								// running status: note on 0x40 at 480
			0x00, 0xFF, 0x06, 0x01, (byte)'M',
			0x00, 0xFF, 0x7F, 0x04, 0x05, 0x0F, 0x16, 0x01,
			0x00, 0xF0, 0x03, 0x7E, 0x7F, 0xF7,
			0x60, 0x81, 0x40, 0x00,							// note off at 576
			0x00, 0xFF, 0x2F, 0x00 };
		List<byte> rgb = new List<byte> { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 1, 0, 2, 0x01, 0xE0 };
		foreach (byte[] t in new[] { trk1, trk2 })
		{
			rgb.AddRange(new byte[] { 0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, (byte)t.Length });
			rgb.AddRange(t);
		}
		return rgb.ToArray();
	}

	static MidiSequence LoadSeq(byte[] rgb, out int hr)
	{
		MidiSequence seq = new MidiSequence();
		seq.Path = TmpPath(".mid");
		File.WriteAllBytes(seq.Path, rgb);
		hr = seq.Load();
		File.Delete(seq.Path);
		return seq;
	}

	// every event of every track as text
	static List<string> Dump(MidiSequence seq)
	{
		List<string> rg = new List<string>();
		int hr;
		for (int i = 1; i <= seq.Tracks.Count(); i++)
		{
			MidiEvent ev;
			Assert.Equal(0, seq.Tracks[i].FirstEvent(out ev));
			for (; ev.GetKind(out hr) != 0xFFFF; ev.AdvanceToNextEvent())
				rg.Add(i + ":" + ev.GetTicks(out hr) + ":" + ev.GetKind(out hr).ToString("X") + ":" + ev.GetChan(out hr)
					+ ":" + ev.GetP1(out hr) + ":" + ev.GetP2(out hr) + ":" + ev.GetStringParam(out hr));
		}
		return rg;
	}

	[Fact]
	public void LoadsTwoTrackSmfWithEventsTempoAndTimes()
	{
		int hr;
		MidiSequence seq = LoadSeq(TwoTrackSmf(), out hr);
		Assert.Equal(0, hr);
		g.Seq = seq;
		Assert.Equal(2, g.Seq.Tracks.Count());
		Assert.Equal(480, g.Seq.TimeDivision);

		MidiEvent ev;
		ITrack trk = g.Seq.Tracks[2];
		trk.FirstEvent(out ev);
		Assert.Equal("hi", ev.GetStringParam(out hr));
		Assert.Equal(0, ev.AdvanceToNextEvent());
		Assert.Equal(0x9000, ev.GetKind(out hr));
		Assert.Equal(1, ev.GetChan(out hr));
		Assert.Equal(60, ev.GetP1(out hr));
		Assert.Equal(480, ev.GetDuration(out hr));		// from its note off (running status)
		Assert.Equal(0, ev.AdvanceToNext(0xFF7F));
		Assert.Equal(0x16, ev.SeqSpecificKind());
		Assert.Equal(0, ev.AdvanceToNextEvent());
		Assert.Equal(0xF000, ev.GetKind(out hr));
		Assert.Equal(1, ev.AdvanceToNext(0xFF7F));		// S_FALSE at the end
		Assert.Equal(0xFFFF, ev.GetKind(out hr));

		int tempo = 0, ticksTempo = 0;
		Assert.Equal(0, g.Seq.FindTempoAt(1000, ref tempo, ref ticksTempo));
		Assert.Equal(250000, tempo);
		Assert.Equal(960, ticksTempo);
		// 960 ticks at 500000 usec are 1000 ms, then 480 ticks at 250000 usec are 250 ms
		Assert.Equal(1250.0, SeqMgr.MsecOfTicks(1440), 3);
		Assert.Equal(1440, SeqMgr.TicksOfMsec(1250));
	}

	[Fact]
	public void SavedSongReopensWithEveryEvent()
	{
		int hr;
		MidiSequence seq = LoadSeq(TwoTrackSmf(), out hr);
		int off;
		seq.Tracks[2].InsertEvent(0, 100, 0xB200, 7, 90, out off);	// an edit before saving
		List<string> rgBefore = Dump(seq);
		seq.Path = TmpPath(".mid");
		Assert.Equal(0, seq.Save());

		MidiSequence seq2 = new MidiSequence();
		seq2.Path = seq.Path;
		Assert.Equal(0, seq2.Load());
		File.Delete(seq.Path);
		Assert.Equal(rgBefore, Dump(seq2));
		Assert.Contains("2:100:B007:2:7:90:", rgBefore);
	}

	[Fact]
	public void MalformedFileIsRefused()
	{
		byte[] rgb = TwoTrackSmf();
		Array.Resize(ref rgb, rgb.Length - 20);	// second track cut short
		int hr;
		MidiSequence seq = LoadSeq(rgb, out hr);
		Assert.Equal(-2147217388, hr);	// CS_E_INVALID_FORMAT, which ErrMgr.MsgIfHresult reports
		Assert.Equal(0, seq.Tracks.Count());
	}

	[Fact]
	public void WaveRoundTrips()
	{
		Wave wave = new Wave();
		wave.SetFormat(2, 22050, 16, 0);
		wave.SetCbData(400);
		for (int ob = 0; ob < 400; ob += 2)
			wave.SetSample(ob, Math.Sin(ob) * 0.5);
		wave.Path = TmpPath(".wav");
		Assert.Equal(0, wave.Save());

		Wave wave2 = new Wave();
		wave2.Path = wave.Path;
		Assert.Equal(0, wave2.Load());
		File.Delete(wave.Path);
		Assert.Equal(2, wave2.Channels);
		Assert.Equal(22050, wave2.SamplesPerSecond);
		Assert.Equal(16, wave2.BitsPerSample);
		Assert.Equal(400, wave2.CbData);
		Assert.Equal(wave.Data, wave2.Data);
	}

	// Audio Lab, Copy, Paste into a stereo track: the Lab writes its mono tone into the scratch wave, and
	// the paste reuses that wave, unloaded, to make the clip stereo: it starts from the wave's beginning.
	[Fact]
	public void LabTonePastesIntoStereoWave()
	{
		Wave[] rgWaveSave = Wvm.g_rgWave;
		Wvm.g_rgWave = new[] { new Wave() };
		try
		{
			Wave waveLab = Wvm.g_rgWave[Wvm.g_iwaveTmp0];
			waveLab.Channels = 1;
			waveLab.SetPosition(0);
			IntPtr h = AsBase.InteropUtil.HandleOfRgs(new short[] { 8192, -8192 }, 2);
			int cb;
			Assert.Equal(0, waveLab.Write((int)h, 0, out cb));
			ClipUtl.WaveClipCopy(waveLab, 0, waveLab.CbData);
			Wvm.WaveUnload(waveLab);	// the Lab hidden

			Wave wave = new Wave();
			wave.SetCbData(40);
			Assert.True(ClipUtl.WaveClipPaste(wave, 8, 40, 0));
			Assert.Equal(new[] { 0.0, 0.0, 0.25, 0.25, -0.25, -0.25, 0.0 }, new[] { 0, 2, 8, 10, 12, 14, 16 }.Select(ob => wave.Sample(ob)));
		}
		finally
		{
			Wvm.g_rgWave = rgWaveSave;
		}
	}
}
