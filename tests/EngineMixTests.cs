using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// The engine's wave mixer played through the audio player to the audio out stand-in (AUDIOOUT_WAV), and the
// recorder taking the audio in stand-in's samples (AUDIOIN_WAV).
[Collection("AsNativeEngine")]
public class EngineMixTests : IAsNativeEventHandler, IDisposable
{
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "enginemix" + Guid.NewGuid().ToString("N"));
	readonly ManualResetEvent m_evDone = new ManualResetEvent(false);

	public EngineMixTests() { Directory.CreateDirectory(m_dir); }
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", null);
		Environment.SetEnvironmentVariable("AUDIOIN_WAV", null);
		Directory.Delete(m_dir, true);
	}

	// cFrames frames of 16-bit audio whose sample i of channel ch is f(i, ch)
	static Wave MakeWave(short cChannels, int cFrames, Func<int, int, int> f)
	{
		Wave wave = new Wave();
		wave.SetFormat(cChannels, 8000, 16, 0);
		wave.CbData = cFrames * cChannels * 2;
		for (int i = 0; i < cFrames; i++)
			for (int ch = 0; ch < cChannels; ch++)
				BitConverter.GetBytes((short)f(i, ch)).CopyTo(wave.Data, (i * cChannels + ch) * 2);
		return wave;
	}

	static short At(byte[] rgb, int i) { return BitConverter.ToInt16(rgb, i * 2); }

	[Fact]
	public void MixOfTwoWavesPlaysTheirSum()
	{
		string strOut = Path.Combine(m_dir, "out.wav");
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", strOut);
		HostSound hsnd = new HostSoundClass();
		hsnd.SetEventHandler(this);
		Mix mix;
		IPlayWave play;
		int hEvent, iSrc;
		hsnd.CreateMix(out mix);
		Assert.Equal(0, hsnd.CreatePlayWaveOut(out play));
		// as Rtas opens it: empty, format, sources at full volume, then the player plays it
		mix.Close();
		Assert.Equal(0, mix.SetFormat(2, 8000, 16, 0));
		Assert.Equal(0, mix.AddWave2(MakeWave(2, 800, (i, ch) => ch == 0 ? i : -i), 127 * 63, 0, out hEvent, out iSrc, 0));
		// a mono wave feeds both channels; its event starts it at sample 300
		Assert.Equal(0, mix.AddWave2(MakeWave(1, 400, (i, ch) => 1000), 127 * 63, 0, out hEvent, out iSrc, 0));
		Assert.Equal(0, mix.AddEvent(hEvent, 300));
		Assert.Equal(0, play.SetSrcWave(mix));
		Assert.Equal(0, play.Send(0, 1000));
		Assert.Equal(0, play.SetPause(0));
		Assert.True(m_evDone.WaitOne(20000));
		play.Close();
		hsnd.SetEventHandler(null);

		Wave waveOut = new Wave { Path = strOut };
		Assert.Equal(0, waveOut.Load());
		Assert.Equal(2, waveOut.Channels);
		Assert.Equal(4000, waveOut.CbData);
		for (int i = 0; i < 1000; i++)
		{
			int v1 = i < 800 ? i : 0, v2 = i >= 300 && i < 700 ? 1000 : 0;
			Assert.Equal(v1 + v2, At(waveOut.Data, i * 2));
			Assert.Equal(-v1 + v2, At(waveOut.Data, i * 2 + 1));
		}
	}

	// The Audio Lab's tone: written in memory 500 samples at a time from the position, played from memory (no file).
	[Fact]
	public void WaveWrittenInPiecesPlaysFromMemory()
	{
		string strOut = Path.Combine(m_dir, "out.wav");
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", strOut);
		Wave wave = MakeWave(1, 1000, (i, ch) => 0);
		Assert.Equal(0, wave.SetPosition(0));
		for (int iPiece = 0; iPiece < 2; iPiece++)
		{
			short[] rgs = new short[500];
			for (int i = 0; i < 500; i++)
				rgs[i] = (short)(iPiece * 500 + i + 1);
			IntPtr h = AsBase.InteropUtil.HandleOfRgs(rgs, rgs.Length);
			int cbWrote;
			Assert.Equal(0, wave.Write((int)h, 0, out cbWrote));
			AsBase.InteropUtil.FreeHandleOfRgb(h);
		}
		HostSound hsnd = new HostSoundClass();
		hsnd.SetEventHandler(this);
		IPlayWave play;
		Assert.Equal(0, hsnd.CreatePlayWaveOut(out play));
		Assert.Equal(0, play.SetSrcWave(wave));
		Assert.Equal(0, play.Send(0, -1));
		Assert.Equal(0, play.SetPause(0));
		Assert.True(m_evDone.WaitOne(20000));
		play.Close();
		hsnd.SetEventHandler(null);

		Wave waveOut = new Wave { Path = strOut };
		Assert.Equal(0, waveOut.Load());
		Assert.Equal(2000, waveOut.CbData);
		for (int i = 0; i < 1000; i++)
			Assert.Equal(i + 1, At(waveOut.Data, i));
	}

	[Fact]
	public void RecordingTakesTheAudioInSamples()
	{
		string strIn = Path.Combine(m_dir, "in.wav");
		Wave waveIn = MakeWave(1, 800, (i, ch) => i * 37 - 15000);
		waveIn.Path = strIn;
		Assert.Equal(0, waveIn.Save());
		Environment.SetEnvironmentVariable("AUDIOIN_WAV", strIn);
		HostSound hsnd = new HostSoundClass();
		Wave waveRec = new Wave();
		waveRec.SetFormat(1, 8000, 16, 0);
		Assert.NotEqual(0, hsnd.WaveInStart(waveRec));	// no input device chosen
		waveRec.SetDevIdIn(0);
		Assert.Equal(0, hsnd.WaveInStart(waveRec));
		for (int i = 0; i < 1000 && waveRec.CbData < 2000; i++)
			Thread.Sleep(20);
		Assert.Equal(0, hsnd.WaveInStop(waveRec));
		Assert.True(waveRec.CbData >= 2000);
		for (int i = 0; i < 800; i++)
			Assert.Equal(At(waveIn.Data, i), At(waveRec.Data, i));
		for (int i = 800; i < 1000; i++)
			Assert.Equal(0, At(waveRec.Data, i));	// then silence
	}

	void IAsNativeEventHandler.Handle_DonePlayingWave() { m_evDone.Set(); }
	void IAsNativeEventHandler.Handle_MidiEvent(int idevidIn, int msecSinceRecStarted, int dwEvent) { }
	void IAsNativeEventHandler.Handle_DonePlayingMidi() { }
	void IAsNativeEventHandler.Handle_MetronomeClick() { }
	void IAsNativeEventHandler.Handle_Timer() { }
	void IAsNativeEventHandler.Handle_MidiLongEvent() { }
	void IAsNativeEventHandler.Handle_Progress(short percent) { }
	void IAsNativeEventHandler.Handle_MidiSlaveSmptePos(int msecPos) { }
	void IAsNativeEventHandler.Handle_PlayerPianoEvent() { }
	void IAsNativeEventHandler.Handle_EventFlags() { }
	void IAsNativeEventHandler.Handle_EffectAutomation(int tagEffect, int index, float value) { }
}

// The Performer's sound module: Run sends its instrument and its notes, and puts its audio samples into the engine mix.
[Collection("Program")]
public class SoundModuleRunTests : IDisposable
{
	const BindingFlags BF = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic;
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "sndmod" + Guid.NewGuid().ToString("N"));
	readonly string m_strLog;
	readonly object m_sndMod;
	static readonly string[] s_rgField = { "m_iSynth", "m_iBankProg", "m_iPort1st", "m_iPortLast", "m_rgSampRef" };
	readonly object[] m_rgoSaved;

	public SoundModuleRunTests()
	{
		Directory.CreateDirectory(m_dir);
		SeqMgr.SetSongDir(m_dir + Path.DirectorySeparatorChar);
		SeqMgr.SetSeqModifiedTo(false);
		PageMgr.ShowPageIfNotActive(g.PAGE_SOUND_BOARD);
		m_sndMod = ((PtoolSet)typeof(Performer).GetField("m_wsRun", BF).GetValue(null)).rgWid[1].instTool;		// the default program's
		m_rgoSaved = s_rgField.Select(n => typeof(PtoolSndMod).GetField(n, BF).GetValue(m_sndMod)).ToArray();
		m_strLog = Path.Combine(m_dir, "out.log");
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", m_strLog);
	}

	public void Dispose()
	{
		for (int i = 0; i < s_rgField.Length; i++)
			typeof(PtoolSndMod).GetField(s_rgField[i], BF).SetValue(m_sndMod, m_rgoSaved[i]);
		typeof(Performer).GetField("m_fModified", BF).SetValue(null, false);
		PageMgr.ShowMixer();
		SampleMgr.UnloadSamples();
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", null);
	}

	[Fact]
	public void RunSendsTheInstrumentPickedInTheProperties()
	{
		typeof(PtoolSndMod).GetField("m_iBankProg", BF).SetValue(m_sndMod, (short)33);		// Electric Bass (finger), as DlgSelInstr hands it back
		PerformerTests.RunClick();
		PerformerTests.RunClick();
		Assert.Contains("C021", File.ReadAllText(m_strLog));
	}

	[Fact]
	public void AllMidiPortsPickedInThePropertiesGetTheNotes()
	{
		EventHandler idle = (s, e) => {
			foreach (DlgMsg dlg in Application.OpenForms.OfType<DlgMsg>().Where(x => x.Visible).ToList())
				dlg.Close();		// an error box is answered; the test fails on what it checks
			Form f = Application.OpenForms.OfType<DlgSndModProps>().FirstOrDefault(x => x.Visible);
			if (f == null)
				return;
			((RadioButton)f.Controls.Find("Options_AllSynths", true)[0]).Checked = true;
			((Button)f.Controls.Find("OK", true)[0]).PerformClick();
		};
		Application.Idle += idle;
		typeof(Performer).GetField("m_iWidPopup", BF).SetValue(null, 1);
		PerformerTests.Call("DispatchPToolContextMenu", 0);		// Properties
		try {
			PerformerTests.RunClick();
			Performer.HandleMidiEvent(0, EV.NOTE_ON, 60, 100);
			PerformerTests.RunClick();
		} finally {
			Application.Idle -= idle;
		}
		Assert.Contains("903C64", File.ReadAllText(m_strLog));
	}

	[Fact]
	public void RunWithANoteMappedToASampleStartsTheSampleMix()
	{
		Assert.Equal(0, SampleMgr.ImportWavPath(AudioTests.WriteWavAt(Path.Combine(m_dir, "s.wav"), new short[4410])));
		typeof(PtoolSndMod).GetField("m_rgSampRef", BF).SetValue(m_sndMod, new[] { 0 });		// C4 mapped to the sample, as the Audio Samples tab maps it
		PerformerTests.RunClick();
		Assert.True((bool)typeof(Performer).GetField("m_fRunning", BF).GetValue(null));
		Assert.NotNull(typeof(SampleMgr).GetField("m_rghMixWavDyn", BF).GetValue(null));
		PerformerTests.RunClick();
	}
}

// The Metronome page's Audio tab while recording: the clicks go on into the audio out until Stop.
[Collection("Program")]
public class RecordAudioMetronomeTests : IDisposable
{
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "recmet" + Guid.NewGuid().ToString("N"));

	public RecordAudioMetronomeTests() { Directory.CreateDirectory(m_dir); }
	public void Dispose()
	{
		if (RecPlay.IsPlayingOrRecording())
			RecPlay.StopButton();
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", null);
		Directory.Delete(m_dir, true);
	}

	// Rec into a new, empty song (its MIDI track active) for 1.3 s: clicks at 0, 500 and 1000 ms
	[Fact]
	public void RecordingAnEmptySongClicksOnEachBeatUntilStop()
	{
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		TabControl tabs = PlaybackTests.StartMetronomeOnAudioTab();
		string strWav = Path.Combine(m_dir, "out.wav");
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", strWav);
		g.Core.TapeBtnClick(Core.TAPEBTN_RECORD);
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", null);	// the metronome's idle mix, opened again at Stop
		for (var sw = System.Diagnostics.Stopwatch.StartNew(); sw.ElapsedMilliseconds < 1300; Thread.Sleep(10))
			Application.DoEvents();		// the song's MIDI ends at once
		g.Core.TapeBtnClick(Core.TAPEBTN_STOP);
		tabs.SelectedIndex = 0;
		Met.Stop();
		Wave wave = new Wave { Path = strWav };
		Assert.Equal(0, wave.Load());
		int cb = wave.BytesPerFrame, rate = wave.SamplesPerSecond, iLoud = -rate;
		var rgms = new System.Collections.Generic.List<int>();
		for (int i = 0; i < wave.CbData / cb; i++)
			if (Math.Abs(wave.Sample(i * cb)) > 0.1) {
				if (i - iLoud > rate / 10)
					rgms.Add((i * 1000 / rate + 50) / 100 * 100);		// to the nearest 100 ms
				iLoud = i;
			}
		Assert.Equal(new[] { 0, 500, 1000 }, rgms.Take(3));
	}
}
