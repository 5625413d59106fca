/*
 * Manages a fixed table of wave slots and the .wav files behind audio tracks. g_rgWave holds
 * g_ubRgWave + 1 slots laid out by the g_iwave…0 constants: scratch, metronome, recording and
 * sample slots, then one mixin slot for each of the first g_cWaveMixin audio tracks. Tracks beyond
 * those load into a fresh Wave whenever they are asked for. Sample data moves as interleaved
 * doubles: ReadWave takes the samples out, ConvertSamples changes channels and rate, and
 * SetWaveSamples puts them back and saves. Changes to the output format or to track audio clear
 * m_fWaveMixValid, and CaptureStartPlayingTime then renders the enabled tracks into a temporary
 * mix file before playing it.
 */
using System;
using System.IO;
using AsBase;
using AsNative;

namespace astudio
{
	// The audio manager: the wave slots, the wave data of audio tracks (each audio track
	// keeps its samples in a .wav file, linked by the track's FILE_PATH attribute), the
	// output format, import/export helpers, mixing and the audio search.
	public partial class Wvm
	{
	#region Globals
		public static int g_iwaveTmp0 = 0;		// 2 scratch waves
		public static int g_iwaveMet0 = 2;		// 3 metronome waves
		public static int g_iwaveRec0 = 5;
		public static int g_cWaveRec = 4;
		public static int g_iwaveSample0 = 9;
		public static int g_cWaveSample = 16;
		/// <summary>
		/// The first mixin slot; with g_cWaveMixin of 2 the mixin slots are 25 and 26.
		/// </summary>
		static int m_iwaveMixin0 = 25;
		public static int g_cWaveMixin = 2;	// audio tracks mixed without the Multi-Audio accessory
		/// <summary>
		/// Inclusive upper bound, so the table has 27 slots, 0 through 26.
		/// </summary>
		public static int g_ubRgWave = 26;
		public static AsNative.Wave[] g_rgWave;

		public static string SZ_CAudBufsIn = "CAudBufsIn";
		public static string SZ_CAudBufsOut = "CAudBufsOut";
		public static string SZ_MfrPerF = "MfrPerF";
		public static string SZ_MfrTot = "MfrTot";
		public static string SZ_QltyDev = "QltyDev";

		const int SEC_MAX_FREE = 60;			// free version: 60 second audio tracks

		static int m_cSamplesPerSec = 44100;
		static int m_cChannelsOut = 2;
		static int m_cBitsPerSampleOut = 16;
		static int m_cBitsPerSampleNewTracks = 16;
		/// <summary>
		/// 0 means no override, so WaveOutBitsPerSample falls back to m_cBitsPerSampleOut.
		/// </summary>
		static int m_cBitsPerSampleMixOut = 0;
		/// <summary>
		/// Whether m_waveMix holds a render of the current tracks and format; any edit that changes
		/// the audio clears it.
		/// </summary>
		static bool m_fWaveMixValid = false;
		static bool m_fRenderingMix = false;
		static bool m_fOpenToWaveOut = false;
		static AsNative.Wave m_waveMix;
	#endregion

		public static void AudioInit()
			{
			// Every slot gets a Wave, so code indexing g_rgWave can rely on no null entries after
			// AudioInit.
			g_rgWave = new AsNative.Wave[g_ubRgWave + 1];
			for (int i = 0; i <= g_ubRgWave; i++)
				g_rgWave[i] = new AsNative.Wave();
			m_waveMix = new AsNative.Wave();
			m_fWaveMixValid = false;
			// The saved format is read before the output device starts, so the device starts in
			// that format.
			LoadRegWfxFormat();
			AudSubsys.Init();		// the audio output device
			}

		public static void AudioTerm()
			{
			WaveCloseOut();
			m_fWaveMixValid = false;
			}

		public static AsNative.ISrcWave Wave(int iWave)
			{
			return (AsNative.ISrcWave) (object) g_rgWave[iWave];
			}

		public static int SrcWaveOfIWave(int iWave)
			{
			// Valid slots map to themselves; anything outside 0..g_ubRgWave gives -1.
			return (iWave >= 0 && iWave <= g_ubRgWave) ? iWave : -1;
			}

		public static void AssertValidWaveUlc(int ulc, AsNative.Wave wave)
			{
			// A wave is valid only when its byte count holds whole frames. For example, 16-bit
			// stereo data must be a multiple of 4 bytes.
			if (wave == null || (wave.CbData % BytesPerSample(wave)) != 0)
				ErrMgr.DebugAssertFalseUlc(ulc);
			}

	/*---- Output format ----*/

		public static int SamplesPerSec()			{ return m_cSamplesPerSec; }
		public static short WaveOutChannels()		{ return (short) m_cChannelsOut; }
		public static short WaveOutBitsPerSample()	{ return (short) (m_cBitsPerSampleMixOut != 0 ? m_cBitsPerSampleMixOut : m_cBitsPerSampleOut); }
		/// <summary>
		/// For example, 16-bit stereo gives (16 &gt;&gt; 3) × 2 = 4 bytes per frame.
		/// </summary>
		public static int WaveOutBytesPerSample()	{ return (WaveOutBitsPerSample() >> 3) * m_cChannelsOut; }
		public static bool IsStereoMix()			{ return m_cChannelsOut == 2; }
		public static object BitsPerSampleNewTracks()	{ return m_cBitsPerSampleNewTracks; }
		public static void SetBitsPerSampleNewTracks(int cBits) { m_cBitsPerSampleNewTracks = cBits; }
		public static void SetMixOutBitsPerSampleDesired(int cBits) { m_cBitsPerSampleMixOut = cBits; InvalidateWaveMix(); }

		public static void SetWaveOutChannels(int cChannels)
			{
			// Any other channel count is ignored, but the mix is still invalidated.
			if (cChannels == 1 || cChannels == 2)
				m_cChannelsOut = cChannels;
			InvalidateWaveMix();
			}

		public static void SetWaveOutBitsPerSample(int cBits)
			{
			// 24-bit (and wider) audio needs the Multi-Audio accessory
			if (cBits > 16 && AddinMgr.RequiresMaudio24BitTracks())
				return;
			m_cBitsPerSampleOut = cBits;
			InvalidateWaveMix();
			}

		public static bool CanChangeSampleRate(int cSamplesPerSec)
			{
			// The current rate is always allowed; any other rate is left to SampleMgr.
			return cSamplesPerSec == m_cSamplesPerSec || SampleMgr.CanChangeSampleRate(cSamplesPerSec);
			}

		public static bool ChangeSampleRate(int cSamplesPerSec)
			{
			// Zero or negative rates are refused. A rate over 48 kHz needs the accessory, and an
			// unchanged rate does not invalidate the mix.
			if (cSamplesPerSec <= 0)
				return false;
			if (cSamplesPerSec > 48000 && AddinMgr.RequiresMaudio48SampleRate())
				return false;
			if (cSamplesPerSec != m_cSamplesPerSec) {
				m_cSamplesPerSec = cSamplesPerSec;
				InvalidateWaveMix();
				}
			return true;
			}

		public static string AudioQualityName(int cSamplesPerSec, int cBitsPerSample, int cChannels)
			{
			// For example, 44100, 16 and 2 give "44.1 kHz, 16 Bit, Stereo", and 48000 gives "48.0
			// kHz".
			return (cSamplesPerSec / 1000.0).ToString("0.0##") + " kHz, " + cBitsPerSample + " Bit, "
				+ ((cChannels == 2) ? "Stereo" : "Mono");
			}

	/*---- Wave objects ----*/

		public static int BytesPerSample(AsNative.Wave wave)
			{
			int cb = (wave.BitsPerSample >> 3) * wave.Channels;
			// Bytes per frame, floored at 1 so the callers that divide by it never divide by zero
			// when the format is unset.
			return (cb > 0) ? cb : 1;
			}

		public static int BitsPerSampleOfIWave(int iWave)	{ return g_rgWave[iWave].BitsPerSample; }
		public static int CSamplesInWave(AsNative.Wave wave)	{ return (wave == null) ? 0 : wave.CbData / BytesPerSample(wave); }

		public static double SecDurAudioTrack(AsNative.Wave wave)
			{
			return (wave.SamplesPerSecond > 0) ? CSamplesInWave(wave) / (double) wave.SamplesPerSecond : 0;
			}

		public static int SecsMaxAudioRecordTime(AsNative.Wave wave)
			{
			// The limit in seconds is 60 without the accessory handler and 3600 with it.
			return (AddinMgr.g_handlerMAudio1 == null) ? SEC_MAX_FREE : 3600;
			}

		public static long CbMaxAudioTrack(AsNative.Wave wave)
			{
			int cSamplesPerSec = (wave.SamplesPerSecond > 0) ? wave.SamplesPerSecond : m_cSamplesPerSec;
			// For example, the free limit at 44100 Hz, 16-bit stereo gives 60 × 44100 × 4 =
			// 10,584,000 bytes. A wave with no rate uses the song rate.
			return (long) SecsMaxAudioRecordTime(wave) * cSamplesPerSec * BytesPerSample(wave);
			}

		// Reads the wave's file into it.
		internal static bool LoadWavePath(AsNative.Wave wave, string fullpath)
			{
			// The path is kept even when loading fails, and the data is then emptied, so a failed
			// load leaves a named but empty wave.
			wave.Path = fullpath;
			if (!string.IsNullOrEmpty(fullpath) && File.Exists(fullpath) && wave.Load() == 0)
				return true;
			wave.CbData = 0;
			return false;
			}

		public static int LoadWaveFromDesc(AsNative.Wave wave, WaveDescRec desc, bool fReportErrors)
			{
			string fullpath = FullPathOfName(desc.filename);
			if (!LoadWavePath(wave, fullpath)) {
				if (fReportErrors)
					ErrMgr.MsgWarningFileNotFound(fullpath);
				// Returns 1 on failure and 0 on success; on success the wave's format and size are
				// copied into desc.
				return 1;
				}
			desc.bitsPerSample = wave.BitsPerSample;
			desc.channels = wave.Channels;
			desc.cbData = wave.CbData;
			return 0;
			}

		// Frees the wave's data, lets go of its file and moves its position back to the start.
		public static void WaveUnload(AsNative.Wave wave)
			{
			if (wave == null)
				return;
			wave.CbData = 0;
			wave.Path = null;
			wave.SetPosition(0);
			}

		public static void WaveUnloadAndReset(AsNative.Wave wave)
			{
			if (wave == null)
				return;
			WaveUnload(wave);
			// After unloading, the wave takes the current output format so new data written into
			// it matches the output.
			wave.Channels = (short) m_cChannelsOut;
			wave.BitsPerSample = (short) m_cBitsPerSampleOut;
			wave.SamplesPerSecond = m_cSamplesPerSec;
			}

		public static bool IsUntitledWav(AsNative.Wave wave)
			{
			// Untitled means no path, or a file name in the generated song-name-plus-number form.
			return string.IsNullOrEmpty(wave.Path) || IsGeneratedPath(System.IO.Path.GetFileName(wave.Path));
			}

		public static bool IsMixinWave(AsNative.Wave wave)
			{
			for (int i = 0; i < g_cWaveMixin; i++)
				if (g_rgWave[m_iwaveMixin0 + i] == wave)
					return true;
			return false;
			}

		public static int IWaveOfPath(string fullpath)
			{
			// Compares paths without regard to case and returns the first slot holding that file.
			for (int i = 0; g_rgWave != null && i <= g_ubRgWave; i++)
				if (g_rgWave[i] != null && string.Equals(g_rgWave[i].Path, fullpath, StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
			}

		public static void ReloadMixinWave(int iWave, short iTrack)
			{
			if (iWave >= 0)
				LoadWavePath(g_rgWave[iWave], WavePathOfTrack(iTrack));
			InvalidateWaveMix();
			}

		public static void InvalidateWaveMix()			{ m_fWaveMixValid = false; }
		public static bool IsWaveMixUpToDate()			{ return m_fWaveMixValid; }
		public static bool IsRenderingMixedAudio()		{ return m_fRenderingMix; }
		public static int CountOfWavesBeingRecorded()	{ return 0; }

		public static void InvalidateWaveView(AsNative.Wave wave)
			{
			TrkWave trkwave = TrkWave.Active();
			if (trkwave != null)
				trkwave.InvalidateWaveView(wave);
			}

	/*---- Audio tracks and their files ----*/

		public static string FolderForCreatedWavFiles()	{ return SeqMgr.SongDir(); }
		// The song's file name: an audio track's file is named after it with a number added.
		public static string WaveFilenameBase()		{ return Performer.IsActive() ? Performer.ProgFilename() : SeqMgr.SongFilename(); }

		static string FullPathOfName(string name)
			{
			// Empty names and rooted paths pass through unchanged; anything else is taken as
			// relative to the song folder.
			if (string.IsNullOrEmpty(name) || System.IO.Path.IsPathRooted(name))
				return name;
			return System.IO.Path.Combine(FolderForCreatedWavFiles(), name);
			}

		public static bool IsGeneratedPath(string name)
			{
			name = System.IO.Path.GetFileNameWithoutExtension(name);
			string strBase = WaveFilenameBase();
			int n;
			// For example, with base "song", "song3.wav" counts as generated, while "song.wav"
			// (nothing to parse) and "songs.wav" do not.
			return name.StartsWith(strBase, StringComparison.OrdinalIgnoreCase)
				&& int.TryParse(name.Substring(strBase.Length), out n);
			}

		public static string MakeUniqueFilename(string fullpath)
			{
			string dir = System.IO.Path.GetDirectoryName(fullpath);
			string name = System.IO.Path.GetFileNameWithoutExtension(fullpath);
			string ext = System.IO.Path.GetExtension(fullpath);
			// For example, if "a.wav" exists the result is "a2.wav", then "a3.wav" and so on until
			// a name is free.
			for (int i = 2; File.Exists(fullpath); i++)
				fullpath = System.IO.Path.Combine(dir, name + i + ext);
			return fullpath;
			}

		public static string MakeWaveFilename()
			{
			for (int i = 1; ; i++) {
				string name = WaveFilenameBase() + i + ".wav";
				// A name is skipped if its file exists or if a slot already holds that path, so
				// two unsaved waves never get the same name. Only the file name is returned.
				if (!File.Exists(FullPathOfName(name)) && IWaveOfPath(FullPathOfName(name)) < 0)
					return name;
				}
			}

		public static string MakeWaveFullPath()			{ return FullPathOfName(MakeWaveFilename()); }

		public static string WaveFilenameOfTrack(int iTrack)
			{
			return TrkUtil.GetTrackAttr(iTrack, TrackAttr.FILE_PATH);
			}

		public static string WavePathOfTrack(int iTrack)	{ return FullPathOfName(WaveFilenameOfTrack(iTrack)); }

		// The track keeps the file name relative to the song folder when the file is in it.
		public static void StoreLinkToWaveCtl(int iTrack, AsNative.Wave wave)
			{
			string name = wave.Path ?? "";
			string dir = FolderForCreatedWavFiles();
			// A mixin slot may carry unsaved edits from the audio editor, so it is written to its
			// file before the track is linked to that file.
			if (IsMixinWave(wave) && name != "")
				ErrMgr.MsgIfHresult(wave.Save());	// the audio editor's changes
			// A file directly in the song folder is stored by file name alone, so the link keeps
			// working when the song folder moves. Files elsewhere keep their full path.
			if (!string.IsNullOrEmpty(dir) && string.Equals(System.IO.Path.GetDirectoryName(name),
					System.IO.Path.GetFullPath(dir).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
				name = System.IO.Path.GetFileName(name);
			TrkUtil.SetTrackAttr(iTrack, TrackAttr.FILE_PATH, name);
			InvalidateWaveMix();
			}

		public static void DeleteWavePathOfTrack(int iTrack)
			{
			string fullpath = WavePathOfTrack(iTrack);
			// Only generated names are deleted, so a file the user imported under its own name is
			// never removed. The slot holding the file is unloaded first.
			if (!string.IsNullOrEmpty(fullpath) && IsGeneratedPath(fullpath)) {
				int iWave = IWaveOfPath(fullpath);
				if (iWave >= 0)
					WaveUnload(g_rgWave[iWave]);
				PageMgr.KillIfFileExists1(fullpath);
				}
			}

		public static bool RenameWavFile(int iTrack, string fullpathOld)
			{
			string fullpathNew = MakeWaveFullPath();
			try {
				// The file gets a new generated name; if the move throws, the track link is left
				// as it was.
				File.Move(fullpathOld, fullpathNew);
				}
			catch (Exception) {
				return false;
				}
			AsNative.Wave wave = new AsNative.Wave();
			if (!LoadWavePath(wave, fullpathNew))
				return false;
			StoreLinkToWaveCtl(iTrack, wave);
			return true;
			}

		// The first g_cWaveMixin audio tracks have a mixin wave slot each.
		public static int IWaveOfTrack(int iTrack)
			{
			int n = 0;
			// Counts the audio tracks before iTrack; tracks are numbered from 1. For example, with
			// track 1 MIDI and tracks 2 to 4 audio, track 2 gets slot 25, track 3 slot 26 and
			// track 4 -1. iTrack's own kind is not checked.
			for (int i = 1; i < iTrack; i++)
				if (TrkUtil.TrackKind(i) == TrackKind.Audio)
					n++;
			return (n < g_cWaveMixin) ? m_iwaveMixin0 + n : -1;
			}

		public static int TrackOfIWave(int iWave)
			{
			int n = iWave - m_iwaveMixin0;
			for (int i = 1; i <= g.Tracks.Count() && n >= 0; i++)
				if (TrkUtil.TrackKind(i) == TrackKind.Audio && n-- == 0)
					return i;
			return -1;
			}

		public static AsNative.Wave GetWaveOfTrack(int iTrack)
			{
			string fullpath = WavePathOfTrack(iTrack);
			if (string.IsNullOrEmpty(fullpath))
				return null;
			int iWave = IWaveOfTrack(iTrack);
			// A track with a slot reuses it and reloads only when the path differs or the data is
			// empty. Other tracks load from disk into a new Wave on every call.
			AsNative.Wave wave = (iWave >= 0) ? g_rgWave[iWave] : new AsNative.Wave();
			if ((wave.Path != fullpath || wave.CbData == 0) && !LoadWavePath(wave, fullpath))
				return null;
			return wave;
			}

		public static int SamplesDurationWaveTrack(int iTrack)
			{
			AsNative.Wave wave = GetWaveOfTrack(iTrack);
			// The track's end in samples: its start shift plus its length.
			return (wave == null) ? 0 : SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(iTrack)) + CSamplesInWave(wave);
			}

		public static int MsecDurationWaveTrack(int iTrack)
			{
			return (int) SeqMgr.MsecOfSamples(SamplesDurationWaveTrack(iTrack));
			}

		public static int SamplesDurationWave()
			{
			int cSamplesMax = 0;
			// Only enabled audio tracks count toward the song's audio length; MsecDurationWave1
			// can also include disabled ones.
			for (int i = 1; i <= g.Tracks.Count(); i++)
				if (TrkUtil.TrackKind(i) == TrackKind.Audio && TrkUtil.TrackUiEnabled(i))
					cSamplesMax = Math.Max(cSamplesMax, SamplesDurationWaveTrack(i));
			return cSamplesMax;
			}

		public static int MsecDurationWave1(bool fIncludeDisabledTracks)
			{
			int msMax = 0;
			for (int i = 1; i <= g.Tracks.Count(); i++)
				if (TrkUtil.TrackKind(i) == TrackKind.Audio && (fIncludeDisabledTracks || TrkUtil.TrackUiEnabled(i)))
					msMax = Math.Max(msMax, MsecDurationWaveTrack(i));
			return msMax;
			}

	/*---- Sample data: the wave's samples as doubles in [-1, 1), interleaved ----*/

		internal static double[] ReadWave(AsNative.Wave wave)
			{
			int cbSample = Math.Max(1, wave.BitsPerSample >> 3);
			// The sample count is rounded down to whole frames. For example, 10 bytes of 16-bit
			// stereo gives 10 / 2 / 2 × 2 = 4 samples, and the odd trailing sample is dropped.
			double[] rgd = new double[wave.CbData / cbSample / wave.Channels * wave.Channels];
			for (int i = 0; i < rgd.Length; i++)
				rgd[i] = wave.Sample(i * cbSample);
			return rgd;
			}

		static double[] ReadSamples(string fullpath, ref int cChannels, ref int cBits, ref int cRate)
			{
			AsNative.Wave wave = new AsNative.Wave();
			if (!LoadWavePath(wave, fullpath)) {
				ErrMgr.MsgWarning(517);
				return null;
				}
			cChannels = wave.Channels;
			cBits = wave.BitsPerSample;
			cRate = wave.SamplesPerSecond;
			return ReadWave(wave);
			}

		// Puts the samples into the wave and saves it to its file if it has one.
		static bool SetWaveSamples(AsNative.Wave wave, double[] rgd)
			{
			int cbSample = Math.Max(1, wave.BitsPerSample >> 3);
			wave.CbData = 0;
			wave.CbData = rgd.Length * cbSample;
			for (int i = 0; i < rgd.Length; i++)
				wave.SetSample(i * cbSample, rgd[i]);
			// A wave with no path is only filled in memory; one with a path is saved, and a failed
			// save is reported and returns false.
			int hr = string.IsNullOrEmpty(wave.Path) ? 0 : wave.Save();
			if (hr != 0) {
				ErrMgr.MsgIfHresult(hr);
				return false;
				}
			InvalidateWaveMix();
			return true;
			}

		static bool WriteSamples(string fullpath, double[] rgd, int cChannels, int cBits, int cRate)
			{
			AsNative.Wave wave = new AsNative.Wave();
			wave.Path = fullpath;
			wave.Channels = (short) cChannels;
			wave.BitsPerSample = (short) cBits;
			wave.SamplesPerSecond = cRate;
			return SetWaveSamples(wave, rgd);
			}

		// Converts frames to another channel count and sample rate (linear interpolation).
		static double[] ConvertSamples(double[] rgd, int cChanSrc, int cRateSrc, int cChanDst, int cRateDst)
			{
			int cFramesSrc = rgd.Length / cChanSrc;
			// Frames scale by the rate ratio. For example, 3 frames from 22050 to 44100 Hz gives 6
			// frames. Frame 3 reads position 1.5 and takes half of frames 1 and 2. Frame 5 reads
			// 2.5, where f1 is clamped to 2, so the last frame is held.
			int cFramesDst = (cRateSrc == cRateDst) ? cFramesSrc : (int) ((long) cFramesSrc * cRateDst / cRateSrc);
			double[] rgdDst = new double[cFramesDst * cChanDst];
			for (int f = 0; f < cFramesDst; f++) {
				double pos = (cRateSrc == cRateDst) ? f : (double) f * cRateSrc / cRateDst;
				int f0 = (int) pos;
				int f1 = Math.Min(f0 + 1, cFramesSrc - 1);
				double frac = pos - f0;
				for (int c = 0; c < cChanDst; c++) {
					double v = 0;
					for (int cs = 0; cs < cChanSrc; cs++) {
						// With equal channel counts each output channel takes only its own input
						// channel. Otherwise every input channel is summed: stereo to mono divides
						// by 2 to average, and mono to stereo copies the value unscaled.
						if (cChanDst == cChanSrc && cs != c)
							continue;
						v += rgd[f0 * cChanSrc + cs] * (1 - frac) + rgd[f1 * cChanSrc + cs] * frac;
						}
					rgdDst[f * cChanDst + c] = (cChanDst == cChanSrc) ? v : (cChanSrc > cChanDst ? v / cChanSrc : v);
					}
				}
			return rgdDst;
			}

		// Reads a .wav file in the given format (0 means keep the file's own).
		internal static double[] ReadSamplesAs(string fullpath, int cChannels, int cRate)
			{
			int cChanSrc = 0, cBitsSrc = 0, cRateSrc = 0;
			double[] rgd = ReadSamples(fullpath, ref cChanSrc, ref cBitsSrc, ref cRateSrc);
			if (rgd == null)
				return null;
			// A requested 0 keeps the file's own channels or rate.
			return ConvertSamples(rgd, cChanSrc, cRateSrc, (cChannels != 0) ? cChannels : cChanSrc,
				(cRate != 0) ? cRate : cRateSrc);
			}

		// Writes a wave's data to a .wav file in another format; used by export and conversion.
		internal static bool ConvertWave(AsNative.Wave wave, string fullpathDst, int cChannels, int cBits, int cRate)
			{
			return WriteSamples(fullpathDst, ConvertSamples(ReadWave(wave), wave.Channels, wave.SamplesPerSecond,
				cChannels, cRate), cChannels, cBits, cRate);
			}

		// Mixes the enabled audio tracks, each at its start shift, into one .wav file.
		internal static bool MixAudioTracks(string fullpathDst, int cChannels, int cBits, int cRate)
			{
			double[] rgdMix = new double[0];
			m_fRenderingMix = true;
			try {
				for (int i = 1; i <= g.Tracks.Count(); i++) {
					if (TrkUtil.TrackKind(i) != TrackKind.Audio || !TrkUtil.TrackUiEnabled(i))
						continue;
					AsNative.Wave wave = GetWaveOfTrack(i);
					if (wave == null)
						continue;
					double[] rgd = ConvertSamples(ReadWave(wave), wave.Channels, wave.SamplesPerSecond, cChannels, cRate);
					// The shift in frames times the channel count keeps the interleaving aligned.
					// For example, 500 ms at 44100 Hz stereo starts at index 22050 × 2 = 44100.
					int ibShift = (int) (cRate * 0.001 * TrkUtil.TrackMsecShift(i)) * cChannels;
					// The buffer grows to the end of the longest track. Overlapping tracks are
					// summed with no limiting.
					if (ibShift + rgd.Length > rgdMix.Length)
						Array.Resize(ref rgdMix, ibShift + rgd.Length);
					for (int k = 0; k < rgd.Length; k++)
						rgdMix[ibShift + k] += rgd[k];
					}
				// With no enabled audio, an empty file is written.
				return WriteSamples(fullpathDst, rgdMix, cChannels, cBits, cRate);
				}
			finally {
				// The rendering flag is cleared even when writing throws. AreViewersLockedOut
				// reads this flag while the mix is being rendered.
				m_fRenderingMix = false;
				}
			}

		static bool RewriteWave(AsNative.Wave wave, double[] rgd)	{ return SetWaveSamples(wave, rgd); }

		// Puts the data into a new generated .wav file in the song folder and loads it into wave.
		internal static bool NewWaveFile(AsNative.Wave wave, double[] rgd, int cChannels, int cBits, int cRate)
			{
			// Every call takes a fresh generated name, so the wave moves to a new file rather than
			// overwriting its old one.
			wave.Path = MakeWaveFullPath();
			wave.Channels = (short) cChannels;
			wave.BitsPerSample = (short) cBits;
			wave.SamplesPerSecond = cRate;
			return SetWaveSamples(wave, rgd);
			}

		internal static double[] ChannelOfSamples(double[] rgd, int cChannels, int iChannel)
			{
			double[] rgdChan = new double[rgd.Length / cChannels];
			for (int i = 0; i < rgdChan.Length; i++)
				rgdChan[i] = rgd[i * cChannels + iChannel];
			return rgdChan;
			}

		internal static bool InsertSamples(AsNative.Wave wave, int iSample, double[] rgdIns)
			{
			double[] rgd = ReadWave(wave) ?? new double[0];
			// iSample counts frames, so it is scaled by the channel count. A position past the end
			// appends: 4 stereo frames (8 values) with an insert at frame 10 gives i = 8.
			int i = Math.Min(iSample * wave.Channels, rgd.Length);
			double[] rgdNew = new double[rgd.Length + rgdIns.Length];
			Array.Copy(rgd, rgdNew, i);
			Array.Copy(rgdIns, 0, rgdNew, i, rgdIns.Length);
			Array.Copy(rgd, i, rgdNew, i + rgdIns.Length, rgd.Length - i);
			return RewriteWave(wave, rgdNew);
			}

		// The silence reaches the wave's file, as a paste into it does.
		public static void ClearSamples(AsNative.Wave wave, int iSample1st, int cSamples)
			{
			// The step is one channel's sample. For example, 16-bit stereo with iSample1st 10 and
			// cSamples 5 clears bytes 40 to 58 in steps of 2, which is 10 values. The loop stops
			// at the data's end.
			int cbSample = BytesPerSample(wave) / wave.Channels;
			for (int ob = iSample1st * BytesPerSample(wave); ob < (iSample1st + cSamples) * BytesPerSample(wave) && ob < wave.CbData; ob += cbSample)
				wave.SetSample(ob, 0);
			if (!string.IsNullOrEmpty(wave.Path))
				ErrMgr.MsgIfHresult(wave.Save());
			InvalidateWaveView(wave);
			}

		public static bool WaveDeleteBytes(AsNative.Wave wave, int ob, int cb)
			{
			// The range must lie inside the data; a range ending exactly at CbData is allowed and
			// moves no bytes.
			if (ob < 0 || cb <= 0 || ob + cb > wave.CbData)
				return false;
			// The tail after the range is moved down over it before the size shrinks, so no later
			// bytes are lost.
			Array.Copy(wave.Data, ob + cb, wave.Data, ob, wave.CbData - ob - cb);
			wave.CbData -= cb;
			InvalidateWaveMix();
			return true;
			}

		public static bool WaveSetCb(AsNative.Wave wave, int cb)
			{
			if (cb < 0)
				return false;
			wave.CbData = cb;
			InvalidateWaveMix();
			return true;
			}

	/*---- Search: distortion (clipped samples) or silence ----*/

		const double LEVEL_CLIPPED = 0.999;
		/// <summary>
		/// A frame is quiet when every channel is below 1/512 of full scale.
		/// </summary>
		const double LEVEL_SILENT = 1.0 / 512;
		const int MSEC_SILENCE_MIN = 100;

		// iMenuItem 0: the previous distortion; 1: the next distortion; 2: the previous silence; 3: the
		// next silence; searched from the song position in the active audio track; moves the song
		// position to the clipped sample or the start of the silence it found.
		public static void MenuAudioSearch(int iMenuItem)
			{
			int iTrack = Core.TrackActive();
			AsNative.Wave wave = (TrkUtil.TrackKind(iTrack) == TrackKind.Audio) ? GetWaveOfTrack(iTrack) : null;
			if (wave == null) {
				ErrMgr.MsgWarning(446); // Please select an Audio track first.
				return;
				}
			double[] rgd = ReadWave(wave);
			int cChannels = wave.Channels;
			int cSamplesShift = SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(iTrack));
			int cFrames = rgd.Length / cChannels;
			// Even items search back and odd items forward; items 2 and 3 search for silence.
			bool fBack = (iMenuItem & 1) == 0, fSilence = iMenuItem >= 2;
			int iStep = fBack ? -1 : 1;
			// The search starts one frame past the position in the searching direction, so a hit
			// at the current position is not found again. The start is clamped to -1..cFrames,
			// where the loop does not run.
			int iFrame = Math.Max(-1, Math.Min(cFrames, PosMgr.GetPosSample() - cSamplesShift + iStep));
			// The shortest silence counted, in frames; for example, 44100 × 100 / 1000 = 4410.
			int cFramesSilentMin = wave.SamplesPerSecond * MSEC_SILENCE_MIN / 1000;
			int iFound = -1, cRun = 0;
			for (; iFrame >= 0 && iFrame < cFrames && iFound < 0; iFrame += iStep) {
				double peak = 0;
				for (int c = 0; c < cChannels; c++)
					peak = Math.Max(peak, Math.Abs(rgd[iFrame * cChannels + c]));
				if (!fSilence) {
					// Distortion is the first frame where any channel reaches 0.999 of full scale.
					if (peak >= LEVEL_CLIPPED)
						iFound = iFrame;
					}
				else if (peak >= LEVEL_SILENT) {
					// A loud frame ends a quiet run. Searching back, a long enough run counts only
					// once its earliest frame is known. Searching forward, a run counts as soon as
					// it reaches the minimum, starting at iFrame - cRun + 1.
					if (cRun >= cFramesSilentMin)
						iFound = iFrame + 1;	// going back: the silence starts after this frame
					cRun = 0;
					}
				else if (++cRun >= cFramesSilentMin && !fBack)
					iFound = iFrame - cRun + 1;
				}
			// Searching back, a quiet run that reaches the first frame starts at frame 0.
			if (iFound < 0 && fBack && cRun >= cFramesSilentMin)
				iFound = 0;
			if (iFound < 0)
				ErrMgr.MsgWarning0(fSilence ? "No silence found." : "No distortion found.");
			else
				PosMgr.SetPosSample(cSamplesShift + iFound, false);
			}

	/*---- Wave out through the engine's audio player ----*/

		public static bool IsOpenToWaveOut()	{ return m_fOpenToWaveOut; }
		public static void NotifyCloseOut()		{ m_fOpenToWaveOut = false; }
		public static void WaveDonePlaying()	{ m_fOpenToWaveOut = false; SampleMgr.SampleDonePlaying(); }
		public static void MonitorDonePlaying()	{ }
		public static void WaveOutUnload()		{ WaveCloseOut(); }

		public static void WaveCloseOut()
			{
			// The player is closed only when this class opened it; the flag is cleared either way.
			if (m_fOpenToWaveOut && WOut.PlayWave() != null)
				WOut.PlayWave().Close();
			m_fOpenToWaveOut = false;
			}

		public static bool WaveSend(AsNative.ISrcWave pSrcWave, int lSample1st, int cSamples)
			{
			AsNative.IPlayWave pw = WOut.PlayWave();
			if (pw == null || pSrcWave == null)
				return false;
			// A failing SetSrcWave stops before Send. The open flag is set only when both succeed.
			if (ErrMgr.MsgIfHresult(pw.SetSrcWave(pSrcWave)) || ErrMgr.MsgIfHresult(pw.Send(lSample1st, cSamples)))
				return false;
			m_fOpenToWaveOut = true;
			return true;
			}

		// Plays the wave at the pan (0..127) and volume (0..127) through a mix of its own.
		public static bool WaveSendMixedWave(AsNative.ISrcWave pSrcWave, int cChannels, int iPan, int iVol)
			{
			AsNative.Wave wave = pSrcWave as AsNative.Wave;
			AsNative.Mix pmix;
			int hEvent, iWave;
			// Output already playing is closed first, because the player takes this mix as its
			// only source.
			WaveCloseOut();
			// A new mix is made for each call and is not the shared PMix, so the song's real-time
			// mix is not disturbed.
			g.HSnd.CreateMix(out pmix);
			// The format, the wave, its pan and volume, and its event are set in that order; the
			// first failure is reported and nothing is played.
			if (ErrMgr.MsgIfHresult(pmix.SetFormat((short) cChannels, (wave != null) ? wave.SamplesPerSecond : m_cSamplesPerSec, WaveOutBitsPerSample(), 0))
					|| ErrMgr.MsgIfHresult(pmix.AddWave2(pSrcWave, 127 * 63, 0, out hEvent, out iWave, 0))
					|| ErrMgr.MsgIfHresult(SetMixPanVol(pmix, iWave, iPan, iVol))
					|| ErrMgr.MsgIfHresult(pmix.AddEvent(hEvent, 0)))
				return false;
			// A source that is not a Wave sends a count of 0.
			return WaveSend(pmix, 0, (wave != null) ? CSamplesInWave(wave) : 0);
			}

		// Playing the song: the enabled audio tracks are mixed into the mix wave, which the engine's audio
		// player plays from the song position through the real-time mix, with the metronome's audio clicks
		// (these to the end of the song, or while recording until Stop).
		public static void CaptureStartPlayingTime()
			{
			// The tracks are rendered again only when something has invalidated the mix and there
			// is audio to render.
			if (!m_fWaveMixValid && SamplesDurationWave() > 0) {
				string fullpathMix = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "asmix.wav");
				// If rendering or loading the mix fails, the mix stays invalid and nothing is
				// played.
				if (!MixAudioTracks(fullpathMix, m_cChannelsOut, WaveOutBitsPerSample(), m_cSamplesPerSec)
						|| !LoadWavePath(m_waveMix, fullpathMix))
					return;
				m_fWaveMixValid = true;
				}
			int iSample = PosMgr.GetPosSample(), cUnits = 127 + Met.VolumeUnits(), hEvent, iWave;
			// The length to send is the longer of the mix and the clicks, measured from the
			// position. When Met.VolumeUnits() adds nothing, cUnits stays at 127 or below and the
			// clicks add no length.
			int cSamples = Math.Max(m_fWaveMixValid ? CSamplesInWave(m_waveMix) : 0, (cUnits <= 127) ? 0
					: RecPlay.IsRecordingMoreThanVu() ? 0x7FFFFFFE : SeqMgr.SamplesOfMsec(SeqMgr.MsecDuration())) - iSample;
			// With the position past both the mix and the clicks, nothing is sent.
			if (cSamples <= 0)
				return;
			AsNative.Mix pmix = PMix();
			// The shared mix is closed and given the current output format before the mix wave and
			// clicks are added again.
			pmix.Close();
			pmix.SetFormat(WaveOutChannels(), m_cSamplesPerSec, WaveOutBitsPerSample(), 0);
			if (m_fWaveMixValid)
				pmix.AddWave2((AsNative.ISrcWave) (object) m_waveMix, cUnits * 63, 0, out hEvent, out iWave, 0);
			Met.PrepareToMixAudio(pmix, cUnits);
			WaveSend(pmix, iSample, cSamples);
			}
	}
}
