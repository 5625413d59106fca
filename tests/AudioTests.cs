using System;
using System.IO;
using AsBase;
using astudio;
using AsNative;
using Xunit;

// Audio tracks through the program's own code: import a .wav, export it back, mix, search.
[Collection("Program")]
public class AudioTests : IDisposable
{
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "astudio_audio_" + Guid.NewGuid().ToString("N"));

	// A new song in a folder of its own.
	public AudioTests()
	{
		Directory.CreateDirectory(m_dir);
		MidiSequence seq;
		g.HSnd.CreateSequence(out seq);
		SeqMgr.SetSequenceCur(seq);
		seq.SetSongFlags(3);		// as SeqMgr.NewSong: constant tempo
		SeqMgr.UpdateSongFlags(false);
		g.Core.SetTrackActive(-1);
		if (SeqMgr.g_fHideTrack1 != 0)
			SeqMgr.InsertTrack1(0, 1, -1);	// the hidden first track of a format 1 song
		SeqMgr.SetSongDir(m_dir + Path.DirectorySeparatorChar);
	}

	public void Dispose()
	{
		try { Directory.Delete(m_dir, true); } catch (IOException) { }
	}

	string WriteWav(string name, short[] rgs)
	{
		return WriteWavAt(Path.Combine(m_dir, name), rgs);
	}

	// a 44.1 kHz mono 16-bit .wav of the samples
	internal static string WriteWavAt(string path, short[] rgs)
	{
		using (var bw = new BinaryWriter(File.Create(path))) {
			bw.Write(0x46464952); bw.Write(36 + rgs.Length * 2); bw.Write(0x45564157);
			bw.Write(0x20746d66); bw.Write(16); bw.Write((short)1); bw.Write((short)1);
			bw.Write(44100); bw.Write(88200); bw.Write((short)2); bw.Write((short)16);
			bw.Write(0x61746164); bw.Write(rgs.Length * 2);
			foreach (short s in rgs) bw.Write(s);
		}
		return path;
	}

	static short[] ReadWav(string path)
	{
		byte[] rgb = File.ReadAllBytes(path);
		int i = 12;
		while (BitConverter.ToInt32(rgb, i) != 0x61746164)
			i += 8 + BitConverter.ToInt32(rgb, i + 4);
		short[] rgs = new short[BitConverter.ToInt32(rgb, i + 4) / 2];
		Buffer.BlockCopy(rgb, i + 8, rgs, 0, rgs.Length * 2);
		return rgs;
	}

	static short[] Tone(int c, int period, short amp)
	{
		short[] rgs = new short[c];
		for (int i = 0; i < c; i++)
			rgs[i] = (short)((i % period < period / 2) ? amp : -amp);
		return rgs;
	}

	int AudioTrackOf(short[] rgs, string name)
	{
		Assert.True(SeqMgr.InsertTrack(TrackKind.Audio));
		int iTrack = Core.TrackActive();
		bool fChanged = false;
		Assert.True(WaveConv.WaveImportNewPathToTrack(iTrack, WriteWav(name, rgs), true, false, ref fChanged));
		return iTrack;
	}

	[Fact]
	public void ImportedWavExportsBackEqual()
	{
		short[] rgs = Tone(5000, 40, 12000);
		rgs[7] = short.MinValue; rgs[8] = short.MaxValue;
		int iTrack = AudioTrackOf(rgs, "in.wav");
		string pathOut = Path.Combine(m_dir, "out.wav");
		Assert.True(WaveConv.ExportWaveInFormat(Wvm.GetWaveOfTrack(iTrack), pathOut, null, false));
		Assert.Equal(rgs, ReadWav(pathOut));
	}

	[Fact]
	public void MixOfTwoAudioTracksIsTheirSum()
	{
		short[] rgsA = Tone(3000, 50, 5000), rgsB = Tone(2000, 30, 7000);
		AudioTrackOf(rgsA, "a.wav");
		AudioTrackOf(rgsB, "b.wav");
		string pathMix = Path.Combine(m_dir, "mix.wav");
		Assert.True(WaveConv.ExportAudioMix(pathMix, WaveConv.EncodePcmWfxFormat(1, 16, 44100), 0));
		short[] rgsMix = ReadWav(pathMix);
		Assert.Equal(rgsA.Length, rgsMix.Length);
		for (int i = 0; i < rgsMix.Length; i++)
			Assert.Equal(rgsA[i] + (i < rgsB.Length ? rgsB[i] : 0), rgsMix[i]);
	}

	// What StartPlaying3 does: the audio tracks' mix goes to the audio output from the song position.
	[Fact]
	public void PlayingSendsTheAudioTrackToTheAudioOut()
	{
		short[] rgs = Tone(4410, 50, 6000);
		AudioTrackOf(rgs, "play.wav");
		string pathOut = Path.Combine(m_dir, "heard.wav");
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", pathOut);
		try {
			PosMgr.SetPosTicks(0);
			Wvm.CaptureStartPlayingTime();
			Assert.Equal(0, WOut.SetPause(false));
			for (int i = 0; i < 300 && WOut.IsPlaying(); i++)
				System.Threading.Thread.Sleep(10);
		}
		finally {
			Wvm.WaveCloseOut();
			Environment.SetEnvironmentVariable("AUDIOOUT_WAV", null);
		}
		short[] rgsHeard = ReadWav(pathOut);
		int cChannels = Wvm.WaveOutChannels();		// the mix of the mono track, mono or stereo
		Assert.Equal(cChannels * rgs.Length, rgsHeard.Length);
		for (int i = 0; i < rgs.Length; i++)
			Assert.Equal(rgs[i], rgsHeard[cChannels * i + cChannels - 1]);
	}

	[Fact]
	public void SilenceSearchFindsTheSilentStretch()
	{
		short[] rgs = Tone(30000, 20, 9000);
		Array.Clear(rgs, 12000, 8000);		// 181 ms of silence
		int iTrack = AudioTrackOf(rgs, "quiet.wav");
		g.Core.SetTrackActive(iTrack);
		PosMgr.SetPosTicks(0);
		Wvm.MenuAudioSearch(1);
		Assert.Equal(12000, PosMgr.GetPosSample());
	}

	[Fact]
	public void RecordingGoesIntoTheArmedTrack()
	{
		short[] rgs = Tone(4000, 60, 8000);
		Assert.True(SeqMgr.InsertTrack(TrackKind.Audio));
		int iTrack = Core.TrackActive();
		Environment.SetEnvironmentVariable("AUDIOIN_WAV", WriteWav("in.wav", rgs));
		try {
			int cActive = 0, cBits = 0;
			int iWaveRec = Wvm.AllocWaveIndexForRecording(0, 16, ref cActive, ref cBits);
			Assert.True(Wvm.StartRecordingWave(iWaveRec, iTrack, -1, false));
			System.Threading.Thread.Sleep(400);
			Wvm.StopRecording(false);
		}
		finally {
			Environment.SetEnvironmentVariable("AUDIOIN_WAV", null);
		}
		string pathOut = Path.Combine(m_dir, "rec.wav");
		Assert.True(WaveConv.ExportWaveInFormat(Wvm.GetWaveOfTrack(iTrack), pathOut, null, false));
		short[] rgsRec = ReadWav(pathOut);
		Assert.True(rgsRec.Length > rgs.Length);
		Assert.Equal(rgs, new ArraySegment<short>(rgsRec, 0, rgs.Length));
	}
}
