using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AsBase;
using astudio;
using AsNative;
using Xunit;

// Audio tracks through the program's own code: import a .wav, export it back, mix, search, edit, play.
[Collection("Program")]
public class AudioTests : IDisposable
{
	const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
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

	// Edit > Search Audio For: 0 previous distortion, 1 next distortion, 2 previous silence, 3 next silence.
	[Fact]
	public void SearchFindsSilenceAndDistortionBothWays()
	{
		short[] rgs = Tone(30000, 20, 9000);
		Array.Clear(rgs, 12000, 8000);		// 181 ms of silence
		rgs[25000] = short.MaxValue;
		int iTrack = AudioTrackOf(rgs, "quiet.wav");
		g.Core.SetTrackActive(iTrack);
		int[] rgiFound = new int[4];
		Action<int> search = iItem => { Wvm.MenuAudioSearch(iItem); rgiFound[iItem] = PosMgr.GetPosSample(); };
		Assert.Equal("", WithDialogs(() => {
			PosMgr.SetPosTicks(0);
			search(3);
			search(1);
			PosMgr.SetPosSample(29000, false);
			search(0);
			search(2);
		}));
		Assert.Equal(new[] { 25000, 25000, 12000, 12000 }, rgiFound);
	}

	// Runs a, closing each message it shows (their texts are returned) and handing any other dialog to fill.
	internal static string WithDialogs(Action a, Action<Form> fill = null)
	{
		string str = "";
		EventHandler idle = (s, e) => {
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
				if (f is DlgMsg) {
					str += f.Controls.Find("TextMsg", true)[0].Text;
					f.Close();
				}
				else if (fill != null)
					fill(f);
				else
					f.Close();
		};
		Application.Idle += idle;
		try { a(); }
		finally { Application.Idle -= idle; }
		return str;
	}

	static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, BF).GetValue(o); }

	// Track > Create > Audio track by mixing MIDI tracks: the notes are recorded from the sound card's synth
	// input, which needs the sound card's mixer; there is none here, and it says so.
	[Fact]
	public void MidiMixAsksForTheSoundCardsSynthInput()
	{
		Assert.True(SeqMgr.InsertTrack(1));
		TrkUtil.InsertMidiEvent(g.Tracks.Count(), 0, 0x9000, 0, 60, 100);
		int cTracks = g.Tracks.Count();
		Assert.Equal(RsrcUtl.StringRsrc0(329), WithDialogs(() => WaveConv.MenuCreateAudioTrackFromMix(true, false)));
		Assert.Equal(cTracks, g.Tracks.Count());
	}

	// Paste Insert (flags 1) moves what follows the cursor on by the clip.
	[Fact]
	public void PasteInsertMakesRoomForTheClip()
	{
		short[] rgs = Tone(3000, 40, 8000);
		int iTrack = AudioTrackOf(rgs, "ins.wav");
		AsNative.Wave wave = Wvm.GetWaveOfTrack(iTrack);
		Wvm.WaveUnloadAndReset(Wvm.g_rgWave[Wvm.g_iwaveTmp0]);	// the paste's scratch wave, empty as the Audio Lab leaves it
		ClipUtl.WaveClipCopy(wave, 0, 200);
		Assert.Equal("", WithDialogs(() => Assert.True(ClipUtl.WaveClipPaste(wave, 2000, Wvm.CbMaxAudioTrack(wave), 1))));
		string pathOut = Path.Combine(m_dir, "out.wav");
		Assert.True(WaveConv.ExportWaveInFormat(wave, pathOut, null, false));
		Assert.Equal(rgs.Take(1000).Concat(rgs.Take(100)).Concat(rgs.Skip(1000)), ReadWav(pathOut));
	}

	// Mixer, the track's Notes column: Paste Over and Silence on a selection leave the wave's size as it is, and
	// their samples reach the track's .wav file (File > Save writes no wave).
	[Fact]
	public void NotesColumnPasteOverAndSilenceReachTheTracksFile()
	{
		SeqMgr.SetSongFilePath(Path.Combine(m_dir, "notes.mid"));	// a saved song: the paste asks for no name
		int iTrack = AudioTrackOf(Tone(4000, 40, 8000), "in.wav");
		AsNative.Wave wave = Wvm.GetWaveOfTrack(iTrack);
		ClipUtl.WaveClipCopy(wave, 0, 200);
		PageMgr.ShowPageForce(0);		// the Mixer
		Action<int, int> edit = (ticks, iItem) => {
			typeof(Core).GetMethod("TrkNotesSelSet", BF).Invoke(g.Core, new object[] { iTrack, ticks, ticks + 4 });
			Assert.Equal("", WithDialogs(() => g.Core.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[iItem])));
		};
		edit(20, 4);		// Paste Over
		edit(60, 10);		// Silence
		short[] rgsFile = ReadWav(Wvm.WavePathOfTrack(iTrack));	// as imported in the output's channels
		Assert.Equal(rgsFile.Take(100), rgsFile.Skip(SeqMgr.SamplesOfTicks(20) * wave.Channels).Take(100));
		Assert.All(rgsFile.Skip(SeqMgr.SamplesOfTicks(60) * wave.Channels).Take(100), s => Assert.Equal(0, s));
	}

	// File > Open of a .wav loads it through the paste's scratch wave; unloaded, the scratch wave keeps no
	// path, so a later paste may use it.
	[Fact]
	public void PasteWorksAfterAWavOpenedAsSong()
	{
		string path = WriteWav("song.wav", Tone(3000, 40, 8000));
		SeqMgr.SetSeqModifiedTo(false);
		Assert.Equal("", WithDialogs(() => Assert.True(SeqMgr.LoadSong1(path))));
		AsNative.Wave wave = Wvm.GetWaveOfTrack(SeqMgr.g_fHideTrack1 + 1);
		ClipUtl.WaveClipCopy(wave, 0, 200);
		Assert.Equal("", WithDialogs(() => Assert.True(ClipUtl.WaveClipPaste(wave, 2000, Wvm.CbMaxAudioTrack(wave), 0))));
	}

	// Audio editor, Filter: low-pass 500 Hz, 40 dB at the best quality, as DlgFilter hands it over (its low cutoff
	// unused): 100 Hz stays at its level, 1000 Hz (an octave above) is cut by 40 dB.
	[Fact]
	public void LowPassFilterKeepsItsBandAndCutsAnOctaveAbove()
	{
		short[] rgs = new short[8820];
		for (int i = 0; i < rgs.Length; i++)
			rgs[i] = (short)(8000 * Math.Sin(2 * Math.PI * 100 * i / 44100) + 8000 * Math.Sin(2 * Math.PI * 1000 * i / 44100));
		int iTrack = AudioTrackOf(rgs, "hi.wav");
		g.Core.SetTrackActive(iTrack);
		TrkWave trkwave = (TrkWave)PageMgr.FormOf(14);		// the Audio Editor, as its page shows it
		Assert.True(trkwave.ShowHide(2));
		try {
			ViewWav view = (ViewWav)Field<Array>(trkwave, "m_rgView").GetValue(Field<int>(trkwave, "m_iViewFocus"));
			view.FilterCallback(0, rgs.Length, DlgFilter.FILTERKIND_LowPass, 10, 500, 40, 100);
		}
		finally { trkwave.ShowHide(64); }
		string pathOut = Path.Combine(m_dir, "out.wav");
		Assert.True(WaveConv.ExportWaveInFormat(Wvm.GetWaveOfTrack(iTrack), pathOut, null, false));
		short[] rgsOut = ReadWav(pathOut);
		Assert.InRange(Enumerable.Range(1000, 6800).Max(i => Math.Abs(rgsOut[i] - 8000 * Math.Sin(2 * Math.PI * 100 * i / 44100))), 0, 8000 / 70);
	}

	// Audio editor, Filter, Change Pitch: the slider right of its middle (+6) raises the pitch, so the wave gets shorter.
	[Fact]
	public void ChangePitchUpShortensTheWave()
	{
		int iTrack = AudioTrackOf(Tone(12000, 40, 8000), "pitch.wav");
		g.Core.SetTrackActive(iTrack);
		TrkWave trkwave = (TrkWave)PageMgr.FormOf(14);
		Assert.True(trkwave.ShowHide(2));
		try {
			trkwave.FilterBtn.PerformClick();
			DlgFilter dlg = (DlgFilter)typeof(TrkWave).GetField("m_pdlgFilter", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			UiCtrl.SetListIndexOfItemData(Field<ListBox>(dlg, "KindCombo"), DlgFilter.FILTERKIND_PitchChange);
			UiCtrl.SetCtrlValue(Field<asUiCtrls.Slider>(dlg, "SliderPitch"), 17);
			Assert.Equal("", WithDialogs(() => Field<Button>(dlg, "CmdApply").PerformClick()));
			dlg.Close();
		}
		finally { trkwave.ShowHide(64); }
		Assert.Equal(9000, Wvm.CSamplesInWave(Wvm.GetWaveOfTrack(iTrack)));		// 3/4, from the half-step table
	}

	// Audio Samples, Save Set: a name typed without its extension is given .asl by the file dialog's filter.
	[Fact]
	public void SampleSetNameTypedAloneGetsAsl()
	{
		string path = null;
		Assert.Equal("", WithDialogs(() => Assert.True(PageMgr.PromptPathSample(ref path, 514)), f => {
			var rg = new System.Collections.Generic.List<Control>();
			Action<Control> all = null;
			all = c => { foreach (Control d in c.Controls) { rg.Add(d); all(d); } };
			all(f);
			rg.OfType<ComboBox>().ElementAt(1).Text = Path.Combine(m_dir, "set");
			rg.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
		}));
		Assert.Equal(Path.Combine(m_dir, "set.asl"), path);
	}

	// Audio Samples, Record and Stop: the current sample records from the audio in, into its file.
	[Fact]
	public void SampleRecordsFromTheAudioIn()
	{
		short[] rgsIn = Tone(44100, 60, 8000);
		Environment.SetEnvironmentVariable("AUDIOIN_WAV", WriteWav("in.wav", rgsIn));
		SeqMgr.SetSongFilePath(Path.Combine(m_dir, "rec.mid"));
		int iSample = SampleMgr.AddSample("rec");
		try {
			Assert.Equal("", WithDialogs(() => DlgSamples.ShowDlgSamples(iSample, false), f => {
				Field<Button>(f, "CmdRecordSample").PerformClick();
				System.Threading.Thread.Sleep(300);
				Field<Button>(f, "CmdRecordSample").PerformClick();
				Field<Button>(f, "CmdClose").PerformClick();
			}));
			short[] rgs = ReadWav(SampleMgr.Sample(iSample).GetPath());
			int cChannels = SampleMgr.Sample(iSample).Wave().Channels;
			Assert.InRange(rgs.Length / cChannels, 4410, 44100);
			Assert.Equal(rgsIn.Take(100), Enumerable.Range(0, 100).Select(i => rgs[i * cChannels]));
		}
		finally {
			Environment.SetEnvironmentVariable("AUDIOIN_WAV", null);
			SampleMgr.UnloadSamples();
		}
	}

	// Audio Samples, Delete: the sample shown goes from the list and the drop-down, and the other is shown.
	[Fact]
	public void SampleDeleteShowsTheOtherSample()
	{
		SeqMgr.SetSongFilePath(Path.Combine(m_dir, "del.mid"));
		SampleMgr.AddSample("Tone");
		int iSample = SampleMgr.AddSample("Two");
		string str = "";
		try {
			Assert.Equal("", WithDialogs(() => DlgSamples.ShowDlgSamples(iSample, false), f => {
				Field<Button>(f, "CmdDeleteSample").PerformClick();
				str = SampleMgr.SampleCount() + " " + Field<ComboBox>(f, "CbCurrent").Items.Count + " " + Field<AsSample>(f, "m_sampleCur").Name();
				Field<Button>(f, "CmdClose").PerformClick();
			}));
			Assert.Equal("1 1 Tone", str);
		}
		finally { SampleMgr.UnloadSamples(); }
	}

	// Audio Out: another rate and OK opens the device in use (selected in the list) at that rate.
	[Fact]
	public void AudioOutDialogChangesTheRate()
	{
		int iRate = Wvm.SamplesPerSec();
		try {
			Assert.Equal("", WithDialogs(() => typeof(Core).GetMethod("CmdAudioOut_Click", BF).Invoke(g.Core, new object[] { null, EventArgs.Empty }), f => {
				UiCtrl.SetListIndexOfItemData(Field<ComboBox>(f, "ComboSampleRate"), 22050);
				Field<Button>(f, "CmdOK").PerformClick();
			}));
			Assert.Equal(22050, Wvm.SamplesPerSec());
			Assert.Equal(0, Wvm.WaveDevIdOut());
		}
		finally { Wvm.ChangeSampleRate(iRate); }
	}

	// The toolbar's fx tool opens the master mix's effects, where the built-in reverb and EQ are added.
	[Fact]
	public void BuiltInEffectsJoinTheMasterMix()
	{
		try {
			Assert.Equal("", WithDialogs(() => DXUtil.ShowDlgDXFilter(Core.TOOLBAR_DX_FILTERS_ACTION_SHOW_DLG), f => {
				f.Refresh();				// its list is filled when first painted
				ListBox list = Field<ListBox>(f, "ListRegList");
				for (int i = 0; i < Math.Min(2, list.Items.Count); i++) {
					list.SelectedIndex = i;
					Field<Button>(f, "CmdAdd").PerformClick();
				}
				f.Close();
			}));
			Assert.Equal(2, DXUtil.EffCount());
			Assert.Equal(new[] { 0, 1 }, new[] { DXUtil.EffOfIefft(0).INative, DXUtil.EffOfIefft(1).INative });
			Assert.Equal(new[] { 1, 1 }, new[] { DXUtil.EffOfIefft(0).iTrack, DXUtil.EffOfIefft(1).iTrack });
		}
		finally { DXUtil.EffUnload(); }
	}

	// Audio editor, wave menu "Set punch-in limits" on a selection with Recorded ticked: Rec from the start, then
	// Stop, replace only that part of the track.
	[Fact]
	public void PunchInLimitsKeepTheRecordingToTheSelection()
	{
		short[] rgs = Tone(44100, 40, 8000), rgsIn = Tone(44100, 100, 3000);
		int iTrack = AudioTrackOf(rgs, "punch.wav");
		g.Core.SetTrackActive(iTrack);
		Environment.SetEnvironmentVariable("AUDIOIN_WAV", WriteWav("in.wav", rgsIn));
		TrkWave trkwave = (TrkWave)PageMgr.FormOf(14);
		Assert.True(trkwave.ShowHide(2));
		try {
			ViewWav view = (ViewWav)Field<Array>(trkwave, "m_rgView").GetValue(Field<int>(trkwave, "m_iViewFocus"));
			typeof(ViewWav).GetField("m_iSampleSelStart", BF).SetValue(view, 4410);
			typeof(ViewWav).GetField("m_iSampleSelEnd", BF).SetValue(view, 8820);
			Assert.Equal("", WithDialogs(() => trkwave.WaveContextMenuHandler(6), f => {
				Field<CheckBox>(f, "CheckLimitsRecord").Checked = true;
				Field<Button>(f, "CmdOK").PerformClick();
			}));
			PosMgr.SetPosTicks(0);
			g.Core.TapeBtnClick(Core.TAPEBTN_RECORD);
			System.Threading.Thread.Sleep(500);
			g.Core.TapeBtnClick(Core.TAPEBTN_STOP);
		}
		finally {
			trkwave.ShowHide(64);
			Environment.SetEnvironmentVariable("AUDIOIN_WAV", null);
		}
		int iStart = SeqMgr.SamplesOfMsec(RecPlay.MsecStartRecPlay()), iEnd = SeqMgr.SamplesOfMsec(RecPlay.MsecEndRecPlay());
		RecPlay.StartEndReset();
		string pathOut = Path.Combine(m_dir, "out.wav");
		Assert.True(WaveConv.ExportWaveInFormat(Wvm.GetWaveOfTrack(iTrack), pathOut, null, false));
		short[] rgsOut = ReadWav(pathOut);
		Assert.Equal(rgs.Take(iStart).Concat(rgsIn.Skip(iStart).Take(iEnd - iStart)).Concat(rgs.Skip(iEnd)), rgsOut);
	}

	// Metronome page, Advanced >>, Audio tab, on while stopped: its idle mix clicks on each beat after the position at
	// the song's tempo (120 bpm: 500, 1000 ms), and no more once "Silent when not playing or recording" is ticked
	[Fact]
	public void AudioMetronomeClicksWhileStoppedUntilSilent()
	{
		Assert.True(SeqMgr.InsertTrack(1));		// a MIDI track, active: the page's tempo box shows the song's tempo
		PosMgr.SetPosTicks(0);
		string pathOut = Path.Combine(m_dir, "idle.wav");
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", pathOut);
		TabControl tabs = PlaybackTests.StartMetronomeOnAudioTab();
		Environment.SetEnvironmentVariable("AUDIOOUT_WAV", null);
		Form met = Application.OpenForms.Cast<Form>().First(f => f is Met);
		Action<string> click = name => typeof(Control).GetMethod("OnClick", BF).Invoke(met.Controls.Find(name, true)[0], new object[] { EventArgs.Empty });
		System.Threading.Thread.Sleep(1250);
		click("CheckSilentWhenNoPlayRec");
		System.Threading.Thread.Sleep(1250);
		tabs.SelectedIndex = 0;		// back to the MIDI tab while on: the idle audio mix closes
		Met.Stop();
		click("CheckSilentWhenNoPlayRec");
		short[] rgs = ReadWav(pathOut);
		int cChannels = Wvm.WaveOutChannels(), rate = Wvm.SamplesPerSec(), iLoud = -rate;
		var rgmsec = new System.Collections.Generic.List<int>();
		for (int i = 0; i < rgs.Length / cChannels; i++)
			if (Math.Abs(rgs[i * cChannels]) > 3000) {
				if (i - iLoud > rate / 10)
					rgmsec.Add(i * 1000 / rate);
				iLoud = i;
			}
		Assert.Equal(2, rgmsec.Count);
		Assert.All(Enumerable.Range(0, 2), k => Assert.InRange(rgmsec[k] - 500 * (k + 1), -20, 30));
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

	// File > Import Audio: a .wav with a chunk of its own (here a 6-byte "junk") before its data is read like any other.
	[Fact]
	public void WavWithAnExtraChunkImports()
	{
		short[] rgs = Tone(3000, 40, 9000);
		string path = WriteWav("plain.wav", rgs);
		byte[] rgb = File.ReadAllBytes(path);
		var ms = new MemoryStream();
		using (var bw = new BinaryWriter(ms)) {
			bw.Write(rgb, 0, 4); bw.Write(BitConverter.ToInt32(rgb, 4) + 14); bw.Write(rgb, 8, 28);
			bw.Write(0x6b6e756a); bw.Write(6); bw.Write(new byte[6]);
			bw.Write(rgb, 36, rgb.Length - 36);
		}
		File.WriteAllBytes(path, ms.ToArray());
		Assert.True(SeqMgr.InsertTrack(TrackKind.Audio));
		int iTrack = Core.TrackActive();
		bool fChanged = false, fImported = false;
		Assert.Equal("", WithDialogs(() => fImported = WaveConv.WaveImportNewPathToTrack(iTrack, path, true, false, ref fChanged)));
		Assert.True(fImported);
		string pathOut = Path.Combine(m_dir, "out.wav");
		Assert.True(WaveConv.ExportWaveInFormat(Wvm.GetWaveOfTrack(iTrack), pathOut, null, false));
		Assert.Equal(rgs, ReadWav(pathOut));
	}

	// Audio editor shown while a MIDI track is the active one: no view has the focus; its Play button does nothing, and
	// Record starts and stops as usual.
	[Fact]
	public void AudioEditorWithAMidiTrackActivePlaysNothingAndRecords()
	{
		AudioTrackOf(Tone(4410, 50, 6000), "a.wav");
		TrkWave trkwave = (TrkWave)PageMgr.FormOf(14);
		trkwave.ShowHide(ShowHideFlags.hide);		// another page was shown
		Assert.True(SeqMgr.InsertTrack(1));
		g.Core.SetTrackActive(g.Tracks.Count());
		trkwave.ShowHide(2);
		try {
			Assert.Equal(-1, Field<int>(trkwave, "m_iViewFocus"));
			Field<Button>(trkwave, "PlayBtn").PerformClick();
			Assert.False(Field<bool>(trkwave, "m_fPlaying"));
			PosMgr.SetPosTicks(0);
			g.Core.TapeBtnClick(Core.TAPEBTN_RECORD);
			Assert.True(RecPlay.IsRecording());
			g.Core.TapeBtnClick(Core.TAPEBTN_STOP);
		}
		finally { trkwave.ShowHide(64); }
		Assert.False(RecPlay.IsRecording());
	}
}
