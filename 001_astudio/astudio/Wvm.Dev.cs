/*
 * Presents the engine's one audio player and one recorder as a device list with a single output
 * and a single input. Every device index is checked against those lists, and an index out of range
 * counts as no device. The file also keeps the saved output format, which AudioInit reads back
 * through LoadRegWfxFormat. It handles the buffer-count sliders, the recording state held in
 * m_waveIn and m_hrWaveIn, and the real-time mix that is created on first use. Changes to what is
 * heard call InvalidateWaveMix, so the next playback mixes the audio tracks again.
 */
using System;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
{
	// Audio devices: the engine's audio player and recorder are one output and one input device.
	public partial class Wvm
	{
		const string SZ_WfxFmt = "WfxFmt";
		static readonly string[] m_rgszWaveOut = { "Audio Out" };
		static readonly string[] m_rgszWaveIn = { "Audio In" };
		static int m_devIdOut = 0;
		static int m_devIdIn = 0;
		static int m_devIdMixerOut = 0;
		static int m_iMultiFileRec = 0;
		static AsNative.Mix m_pmix = null;

		// Reads the output format saved by UpdateRegWfxFormat.
		static void LoadRegWfxFormat()
			{
			// No saved setting keeps the built-in defaults of 44100 Hz, 16 bits and stereo.
			string sz = RegUtilAs.GetRegSetting(SZ_WfxFmt);
			if (string.IsNullOrEmpty(sz))
				return;
			int cChannels = 0, cBits = 0, cRate = 0;
			WaveConv.DecodeWfxFormatZeroIfDefault(StrUtl.RgbOfHexStr(sz), ref cChannels, ref cBits, ref cRate);
			// Only fields that decode to a nonzero value replace the current output format.
			if (cRate > 0) m_cSamplesPerSec = cRate;
			if (cBits > 0) m_cBitsPerSampleOut = cBits;
			if (cChannels > 0) m_cChannelsOut = cChannels;
			}

		public static void UpdateRegWfxFormat()
			{
			// The format is stored as a hex string under SZ_WfxFmt, the same setting
			// LoadRegWfxFormat decodes.
			RegUtilAs.SetRegSetting(SZ_WfxFmt, StrUtl.HexStrOfRgb(WaveConv.EncodePcmWfxFormat(0, 0, 0)));
			}

		public static int WaveOutDeviceCount()	{ return m_rgszWaveOut.Length; }
		public static int WaveInDeviceCount()	{ return m_rgszWaveIn.Length; }
		public static void CountAudioInOutDevices(bool fLog)	{ if (fLog) LogAudioHardware(); }
		public static int WaveDevIdOut()		{ return m_devIdOut; }
		public static int WaveDevIdIn()		{ return m_devIdIn; }
		/// <summary>
		/// Returns a boxed 0 when the list has an entry and -1 when it is empty.
		/// </summary>
		public static object DefaultWaveDevice(bool fIn)	{ return ((fIn ? WaveInDeviceCount() : WaveOutDeviceCount()) > 0) ? 0 : -1; }

		public static string WaveNameOut(int iDev)	{ return (iDev >= 0 && iDev < m_rgszWaveOut.Length) ? m_rgszWaveOut[iDev] : ""; }
		public static string WaveNameIn(int iDev)	{ return (iDev >= 0 && iDev < m_rgszWaveIn.Length) ? m_rgszWaveIn[iDev] : ""; }
		public static string WaveNameOutCur()		{ return WaveNameOut(m_devIdOut); }
		public static string WaveNameOrKeyOut()		{ return WaveNameOut(m_devIdOut); }
		public static string WaveNameOrKeyIn()		{ return WaveNameIn(m_devIdIn); }

		public static int WaveDevIdOfKey(bool fIn, string szKey)
			{
			// Matches the key against the device names exactly; an unknown key gives -1.
			return Array.IndexOf(fIn ? m_rgszWaveIn : m_rgszWaveOut, szKey);
			}

		public static void SetWaveDevIdOut(object iDev, bool fSave, bool fReopen)
			{
			int iDevNew = Convert.ToInt32(iDev);
			// The same id, ids below -1 and ids past the list are ignored, so nothing is closed or
			// invalidated for them; -1 is accepted.
			if (iDevNew == m_devIdOut || iDevNew < -1 || iDevNew >= WaveOutDeviceCount())
				return;
			m_devIdOut = iDevNew;
			// The new id is stored first, so output reopened after the close uses it.
			if (fReopen)
				WaveCloseOut();
			InvalidateWaveMix();
			}

		public static void SetWaveDevIdIn(int iDev, bool fSave)
			{
			// An out-of-range id leaves the current input unchanged with no message.
			if (iDev >= -1 && iDev < WaveInDeviceCount())
				m_devIdIn = iDev;
			}

		public static bool DeviceSupports(int iDev, int cSamplesPerSec)	{ return iDev >= 0 && iDev < WaveOutDeviceCount(); }

		// the devices, the one in use selected
		static void FillCombo(ComboBox cb, string[] rgsz, int iDevCur)
			{
			cb.Items.Clear();
			for (int i = 0; i < rgsz.Length; i++)
				UiCtrl.CtrlAddItem(cb, rgsz[i], i);
			UiCtrl.SetListIndexOfItemData(cb, iDevCur);
			}

		public static void FillWavePortOutCombo(ComboBox cb, int flags)	{ FillCombo(cb, m_rgszWaveOut, m_devIdOut); }
		public static void FillWavePortInCombo(ComboBox cb, int flags)	{ FillCombo(cb, m_rgszWaveIn, m_devIdIn); }

		/// <summary>
		/// Returns true, after a warning, when the index is not a listed output.
		/// </summary>
		public static bool ErrIfCantOpenWaveOut(int iDev)
			{
			if (iDev >= 0 && iDev < WaveOutDeviceCount())
				return false;
			ErrMgr.MsgWarning0("This audio output device cannot be opened.");
			return true;
			}

		public static bool WarnIfNoAudioOut(bool fReport)
			{
			// Returns true when output cannot be used, either because no device is listed or
			// because WOut has no play-wave object.
			if (WaveOutDeviceCount() > 0 && WOut.PlayWave() != null)
				return false;
			if (fReport)
				ErrMgr.MsgWarning0("No audio output device is available.");
			return true;
			}

		public static bool WarnIfNoAudioIn(bool fQuiet)
			{
			if (WaveInDeviceCount() > 0)
				return false;
			if (!fQuiet)
				ErrMgr.MsgWarning0("No audio input device is available.");
			return true;
			}

		public static void LogAudioHardware()
			{
			if (Profile.IsLoggingActive())
				LogUtil.LogEntry("Audio out: " + WaveNameOutCur() + ", in: " + WaveNameOrKeyIn() + ", "
					+ AudioQualityName(SamplesPerSec(), WaveOutBitsPerSample(), WaveOutChannels()));
			}

		public static void LogAudioDeviceSupports(AsNative.Wave wave)
			{
			if (Profile.IsLoggingActive())
				LogUtil.LogEntry("Audio out: " + WaveNameOutCur() + " plays "
					+ AudioQualityName(wave.SamplesPerSecond, wave.BitsPerSample, wave.Channels));
			}

		public static int MixerDevIdOfWaveInOut(int iDev, bool fIn)	{ return iDev; }
		public static int MixerDevIdOut()			{ return m_devIdMixerOut; }
		public static void SetMixerDevIdOut(int iDev)	{ m_devIdMixerOut = iDev; }
		public static void UpdateMixerDevIdOut()		{ m_devIdMixerOut = MixerDevIdOfWaveInOut(m_devIdOut, false); }

		public static void AudioBuffersInSliderChange(asUiCtrls.Slider slider)
			{
			// The count is saved to the registry first, then handed to the engine.
			RegUtilAs.SetRegSettingLong(SZ_CAudBufsIn, slider.Value);
			((IHostSound)g.HSnd).set_BufsMax(3, slider.Value);
			}

		public static void AudioBuffersOutSliderChange(asUiCtrls.Slider slider)
			{
			RegUtilAs.SetRegSettingLong(SZ_CAudBufsOut, slider.Value);
			((IHostSound)g.HSnd).set_BufsMax(4, slider.Value);
			}

		public static void SliderAudioSlidersInit(asUiCtrls.Slider sliderIn, asUiCtrls.Slider sliderOut)
			{
			// These defaults are used only when no count has been saved.
			sliderIn.Value = RegUtilAs.GetRegSettingLong(SZ_CAudBufsIn, 44);
			sliderOut.Value = RegUtilAs.GetRegSettingLong(SZ_CAudBufsOut, 10);
			}

		public static bool AreViewersLockedOut()	{ return m_fRenderingMix || WaveConv.IsRecSndCardMixActive(); }
		public static bool LastOpenWasVuOnly()		{ return false; }
		static AsNative.Wave m_waveIn = null;
		static int m_hrWaveIn = 0;
		const int E_NO_AUDIO_IN = unchecked((int) 0x80004005);	// E_FAIL

		// Opens the engine's recorder (the wave's input device) for the wave; flags with 8 (the samples
		// dialog's Record passes 12) start recording into it, the duplex test's 784 only opens the device.
		public static bool WaveOpenIn(AsNative.Wave wave, int flags)
			{
			int iDev = wave.GetDevIdIn();
			// The recorder is considered open only for a listed input. Without flag 8 the wave is
			// just remembered and no recording starts. With flag 8 the engine's start result
			// becomes the error that WaveOpenInErr returns.
			m_hrWaveIn = (iDev >= 0 && iDev < WaveInDeviceCount()) ? 0 : E_NO_AUDIO_IN;
			m_waveIn = (m_hrWaveIn == 0) ? wave : null;
			if (m_waveIn != null && (flags & 8) != 0)
				m_hrWaveIn = g.HSnd.WaveInStart(wave);
			return m_hrWaveIn == 0;
			}

		public static int WaveOpenInErr()				{ return m_hrWaveIn; }
		/// <summary>
		/// Acts only for the wave that was opened. It clears the open state before stopping the
		/// engine and flushing the recorded data.
		/// </summary>
		public static void WaveCloseIn(AsNative.Wave wave)	{ if (wave == m_waveIn && wave != null) { m_waveIn = null; g.HSnd.WaveInStop(wave); FlushRecordingWave(wave); } }
		public static bool IsWaveInOpen()				{ return m_waveIn != null; }
		public static bool WarnIfAudioSrcIsNotMicOrLineIn()	{ return !WarnIfNoAudioIn(false); }
		public static bool IsRecordingLoopback()	{ return false; }
		public static void ReleaseRecordingLoopback()	{ }
		public static object MonitoringAnyAudioTracks()	{ return false; }
		public static void InvalidateMonitoringAnyAudioTracksCache()	{ }
		public static int GetMultiFileRecState()	{ return m_iMultiFileRec; }
		public static void SetMultiFileRecState(int i)	{ m_iMultiFileRec = i; }

		// The engine's real-time mix (metronome clicks, samples, a wave played at a pan and volume).
		public static AsNative.Mix PMix()
			{
			// Created once and reused. CaptureStartPlayingTime closes it and sets its format again
			// before each use.
			if (m_pmix == null)
				g.HSnd.CreateMix(out m_pmix);
			return m_pmix;
			}

		public static int SetMixPanVol(AsNative.Mix pmix, int iWave, int iPan, int iVol)	{ return pmix.SetPanVol(iWave, iPan, iVol); }
		public static void RealtimeAudioPanVolFlush()	{ InvalidateWaveMix(); }
		public static bool WarnIfTrackPanVolEdited(int iTrack, bool fPan)	{ InvalidateWaveMix(); return true; }	// the edit goes ahead; the audio mix is made again with the new value
		public static void TimerHook(int msNow)		{ }

		public static void SetStereoIfNecessary()
			{
			// Any loaded sample slot that holds stereo data switches the output to stereo; nothing
			// here switches it back to mono.
			for (int i = g_iwaveSample0; i < g_iwaveSample0 + g_cWaveSample; i++)
				if (g_rgWave[i].CbData != 0 && g_rgWave[i].Channels == 2)
					SetWaveOutChannels(2);
			}

		// Unloads the wave of one track, or of every audio track for -1.
		public static void UnloadTrack(int iTrack)
			{
			for (int i = 0; i < g_cWaveMixin; i++)
				if (iTrack < 0 || m_iwaveMixin0 + i == IWaveOfTrack(iTrack))
					WaveUnload(g_rgWave[m_iwaveMixin0 + i]);
			InvalidateWaveMix();
			}

		public static bool ConvertWaveStereoMono(AsNative.Wave wave, short cChannels, bool fReport)
			{
			// Already in the requested channel count: nothing is read or rewritten.
			if (wave.Channels == cChannels)
				return true;
			double[] rgd = ReadWave(wave);
			if (rgd == null)
				return false;
			// The rate is passed unchanged on both sides, so only the channels change. Stereo to
			// mono averages the two channels, and mono to stereo copies the one channel to both.
			rgd = ConvertSamples(rgd, wave.Channels, wave.SamplesPerSecond, cChannels, wave.SamplesPerSecond);
			// The channel count is set before the rewrite so the wave describes the new
			// interleaving when its data is replaced and saved.
			wave.Channels = cChannels;
			return RewriteWave(wave, rgd);
			}
	}
}
