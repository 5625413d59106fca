using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public partial class Wvm
	{
		// Recording: the g_cWaveRec recording waves take what the engine's recorder hears (HostSound.WaveInStart);
		// each one started for a track (lTag) is put into that track when recording stops.
		static readonly bool[] m_rgfRecAlloc = new bool[4];
		static readonly bool[] m_rgfRecording = new bool[4];
		static readonly int[] m_rgiTrackRec = new int[4];

		static AsNative.Wave WaveRec(int iWaveRec)	{ return g_rgWave[g_iwaveRec0 + iWaveRec]; }

		// A recording wave for the input device: the one already on it, else a free one; -1 if none is free.
		public static int AllocWaveIndexForRecording(int iDevIn, int bitsPerSampleDesired, ref int cWaveRecActive, ref int bitsPerSampleResult)
			{
			int iWaveRec = -1;
			for (int i = 0; i < g_cWaveRec && iWaveRec < 0; i++)
				if (m_rgfRecAlloc[i] && WaveRec(i).GetDevIdIn() == iDevIn)
					iWaveRec = i;
			for (int i = 0; i < g_cWaveRec && iWaveRec < 0; i++)
				if (!m_rgfRecAlloc[i])
					iWaveRec = i;
			if (iWaveRec >= 0) {
				int cBits = (bitsPerSampleDesired > 0) ? bitsPerSampleDesired : m_cBitsPerSampleNewTracks;
				if (cBits > 16 && AddinMgr.RequiresMaudio24BitTracks())
					cBits = 16;
				AsNative.Wave wave = WaveRec(iWaveRec);
				lock (wave) {
					wave.SetDevIdIn((short) iDevIn);
					wave.BitsPerSample = (short) cBits;
					}
				m_rgfRecAlloc[iWaveRec] = true;
				bitsPerSampleResult = cBits;
				}
			cWaveRecActive = 0;
			for (int i = 0; i < g_cWaveRec; i++)
				if (m_rgfRecAlloc[i])
					cWaveRecActive++;
			return iWaveRec;
			}

		// Starts the recorder into recording wave iWaveRec for track lTag; fVuOnly: only the meters listen.
		public static bool StartRecordingWave(int iWaveRec, int lTag, int iDevBusRewire, bool fVuOnly)
			{
			if (iWaveRec < 0 || iWaveRec >= g_cWaveRec)
				return false;
			AsNative.Wave wave = WaveRec(iWaveRec);
			lock (wave) {
				wave.CbData = 0;
				wave.SamplesPerSecond = m_cSamplesPerSec;
				wave.Path = fVuOnly ? null : MakeWaveFullPath();
				}
			m_rgfRecAlloc[iWaveRec] = true;
			m_rgiTrackRec[iWaveRec] = fVuOnly ? -1 : lTag;
			if (ErrMgr.MsgIfHresult(g.HSnd.WaveInStart(wave))) {
				m_rgfRecAlloc[iWaveRec] = false;
				return false;
				}
			m_rgfRecording[iWaveRec] = true;
			return true;
			}

		// Stops the recorder; what was recorded stays in the recording waves.
		public static void PauseRecording()
			{
			for (int i = 0; i < g_cWaveRec; i++)
				if (m_rgfRecording[i]) {
					g.HSnd.WaveInStop(WaveRec(i));
					m_rgfRecording[i] = false;
					}
			}

		// Puts each recording into the track it was started for, then frees the recording waves.
		public static void StopRecording(bool fLoopback)
			{
			PauseRecording();
			for (int i = 0; i < g_cWaveRec; i++) {
				if (m_rgfRecAlloc[i] && TrkUtil.ValidTrack(m_rgiTrackRec[i])) {
					string pathToKill = "", pathToKillAlt = "";
					bool fForceSave = false;
					StopRecordingWave(m_rgiTrackRec[i], TrkUtil.TrackWaveChan(m_rgiTrackRec[i]), ref pathToKill, ref pathToKillAlt, ref fForceSave, 0);
					if (fForceSave)
						SeqMgr.SetSeqModifiedTo(true);
					PageMgr.KillIfFileExists1(pathToKill);
					PageMgr.KillIfFileExists1(pathToKillAlt);
					}
				m_rgfRecAlloc[i] = false;
				m_rgiTrackRec[i] = -1;
				WaveUnload(WaveRec(i));
				}
			if (fLoopback)
				ReleaseRecordingLoopback();
			}

		// Writes the recording of track iTrack over the track's audio from where recording started
		// (less msecClipStart at its start); iChan 0/1 takes one channel of a stereo recording into a
		// mono track. pathToKill: the track's former generated file, now replaced.
		public static void StopRecordingWave(int iTrack, int iChan, ref string pathToKill, ref string pathToKillAlt, ref bool fForceSave, int msecClipStart)
			{
			int iWaveRec = Array.IndexOf(m_rgiTrackRec, iTrack);
			if (iWaveRec < 0 || iWaveRec >= g_cWaveRec)
				return;
			AsNative.Wave waveRec = WaveRec(iWaveRec);
			double[] rgd;
			int cChannels, cBits;
			lock (waveRec) {
				rgd = ReadWave(waveRec);
				cChannels = waveRec.Channels;
				cBits = waveRec.BitsPerSample;
				}
			int cTrackChannels = (TrkUtil.TrackWaveChan(iTrack) == 1) ? 2 : 1;
			if (cChannels == 2 && cTrackChannels == 1 && (iChan == 0 || iChan == 1))
				rgd = ChannelOfSamples(rgd, 2, iChan);
			else if (cChannels != cTrackChannels)
				rgd = ConvertSamples(rgd, cChannels, m_cSamplesPerSec, cTrackChannels, m_cSamplesPerSec);
			int cClip = Math.Min(rgd.Length, SeqMgr.SamplesOfMsec(msecClipStart) * cTrackChannels);
			AsNative.Wave wave = GetWaveOfTrack(iTrack);
			double[] rgdTrack = (wave != null && wave.Channels == cTrackChannels) ? ReadWave(wave) : new double[0];
			int cShift = SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(iTrack));
			int ib = Math.Max(0, SeqMgr.SamplesOfMsec(RecPlay.MsecPosRecordingStarted()) - cShift) * cTrackChannels;
			int cCopy = rgd.Length - cClip;
			// start and end times that limit recording (punch-in) keep only what was recorded between them
			if (RecPlay.StartEndLimitsRecord() && RecPlay.MsecStartRecPlay() >= 0 && RecPlay.MsecEndRecPlay() >= 0) {
				int ibStart = Math.Max(0, SeqMgr.SamplesOfMsec(RecPlay.MsecStartRecPlay()) - cShift) * cTrackChannels;
				int ibEnd = Math.Max(0, SeqMgr.SamplesOfMsec(RecPlay.MsecEndRecPlay()) - cShift) * cTrackChannels;
				cClip = Math.Min(rgd.Length, cClip + Math.Max(0, ibStart - ib));
				ib = Math.Max(ib, ibStart);
				cCopy = Math.Max(0, Math.Min(rgd.Length - cClip, ibEnd - ib));
				}
			if (ib + cCopy > rgdTrack.Length)
				Array.Resize(ref rgdTrack, ib + cCopy);
			Array.Copy(rgd, cClip, rgdTrack, ib, cCopy);
			if (wave != null && IsGeneratedPath(wave.Path))
				pathToKill = wave.Path;
			AsNative.Wave waveNew = new AsNative.Wave();
			if (!NewWaveFile(waveNew, rgdTrack, cTrackChannels, cBits, m_cSamplesPerSec))
				return;
			int iWave = IWaveOfTrack(iTrack);
			if (iWave >= 0)
				WaveUnload(g_rgWave[iWave]);
			StoreLinkToWaveCtl(iTrack, waveNew);
			fForceSave = true;
			}

		// Saves what has been recorded into the wave so far to its file.
		public static bool FlushRecordingWave(AsNative.Wave wave)
			{
			int hr;
			lock (wave)
				hr = string.IsNullOrEmpty(wave.Path) ? 0 : wave.Save();
			return !ErrMgr.MsgIfHresult(hr);
			}

		// The message's button: the output is reopened at the song's sample rate when it next plays.
		public static void CmdChangeDriverSettingsCallback()	{ WaveCloseOut(); InvalidateWaveMix(); }

		// Two 15-bit levels, left in the low half and right in the high half, by the mixer's pan law.
		public static int EncodePanVol(int iPan, int iVol, int iVolMax)
			{
			double lev = 32767.0 * Math.Max(0, Math.Min(iVol, iVolMax)) / Math.Max(1, iVolMax);
			int levLeft = (int) (lev * ((iPan <= 64) ? 1 : (127 - iPan) / 63.0));
			int levRight = (int) (lev * ((iPan >= 64) ? 1 : iPan / 64.0));
			return (levLeft & 0x7fff) | ((levRight & 0x7fff) << 16);
			}

		// Sample mixing (the sound module's samples played by notes): the samples go into the engine mix,
		// which the audio player plays while mixing is on; iVol 0 turns it off.
		public static bool EnableDynMixing(int iVol)
			{
			AsNative.Mix pmix = PMix();
			WaveCloseOut();
			pmix.Close();
			if (iVol == 0)
				return SampleMgr.SetDynMixing(null, 0);
			pmix.SetFormat(WaveOutChannels(), m_cSamplesPerSec, WaveOutBitsPerSample(), 0);
			if (!SampleMgr.SetDynMixing(pmix, iVol))
				return false;
			return WaveSend(pmix, 0, -1) && !ErrMgr.MsgIfHresult(WOut.SetPause(false));
			}

		public static void DynMixSample(int iSample)	{ SampleMgr.DynMixSample(PMix(), iSample); }

		public static int IMultiFileRecNext()			{ return m_iMultiFileRec; }
		public static string MultiFileRecFilenameBase()	{ return System.IO.Path.Combine(FolderForCreatedWavFiles(), WaveFilenameBase()); }

		// The pitch listener: records from the audio input into a scratch wave.
		public static bool MicrophoneOpen()
			{
			AsNative.Wave wave = g_rgWave[g_iwaveTmp0];
			lock (wave) {
				WaveUnloadAndReset(wave);
				wave.Channels = 1;
				wave.BitsPerSample = 16;
				wave.SetDevIdIn((short) m_devIdIn);
				}
			return !ErrMgr.MsgIfHresult(g.HSnd.WaveInStart(wave));
			}

		// Listens msec and returns the pitch heard in Hz (0 if none): the strongest autocorrelation lag.
		public static int MicrophoneListenToPitch(int msec)
			{
			AsNative.Wave wave = g_rgWave[g_iwaveTmp0];
			lock (wave)
				wave.CbData = 0;
			PageMgr.WaitWithEvents(msec);
			double[] rgd;
			lock (wave)
				rgd = ReadWave(wave);
			int cRate = wave.SamplesPerSecond;
			int lagMin = cRate / 2000, lagMax = Math.Min(cRate / 40, rgd.Length / 2);
			double peak = 0;
			foreach (double d in rgd)
				peak = Math.Max(peak, Math.Abs(d));
			if (peak < LEVEL_SILENT * 8 || lagMin < 1)
				return 0;
			double[] rgr = new double[lagMax + 1];
			double rMax = 0;
			for (int lag = lagMin; lag <= lagMax; lag++) {
				for (int i = 0; i + lag < rgd.Length; i++)
					rgr[lag] += rgd[i] * rgd[i + lag];
				rgr[lag] /= rgd.Length - lag;
				rMax = Math.Max(rMax, rgr[lag]);
				}
			// the first lag near the best: the fundamental, not a multiple of its period
			for (int lag = lagMin + 1; lag < lagMax; lag++)
				if (rgr[lag] >= 0.9 * rMax && rgr[lag] >= rgr[lag - 1] && rgr[lag] >= rgr[lag + 1])
					return (int) Math.Round((double) cRate / lag);
			return 0;
			}

		public static void MicrophoneClose()
			{
			g.HSnd.WaveInStop(g_rgWave[g_iwaveTmp0]);
			WaveUnload(g_rgWave[g_iwaveTmp0]);
			}

		// No VST instrument plays two tracks here (VST plug-ins are not supported).
		public static bool TrackAlreadyBeingPlayedByMultitimbralVsti(AsNative.IVstEffect pVstEffect, int iPort) { return false; }
		public static AsNative.PlayAsio g_PlayAsio { get; set; }
		public static AsNative.IPlayWave g_PlayCore;
		public static AsNative.IPlayDirShow g_PlayDirShow;
		public static AsNative.IPlayWave g_PlayWaveOut;
		public class WaveDescRec
		{
			public int bitsPerSample { get; set; }
			public int cbData { get; set; }
			public int channels { get; set; }
			public string filename { get; set; }
		}
	}
}
