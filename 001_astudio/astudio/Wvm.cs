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
		public static int AllocWaveIndexForRecording(int p0, int p1, ref int p2, ref int p3) { throw new NotImplementedException(); }
		public static bool AreViewersLockedOut() { throw new NotImplementedException(); }
		public static void AudioBuffersInSliderChange(asUiCtrls.Slider p0) { throw new NotImplementedException(); }
		public static void AudioBuffersOutSliderChange(asUiCtrls.Slider p0) { throw new NotImplementedException(); }
		public static void CmdChangeDriverSettingsCallback() { throw new NotImplementedException(); }
		public static bool ConvertWaveStereoMono(AsNative.Wave p0, short p1, bool p2) { throw new NotImplementedException(); }
		public static void CountAudioInOutDevices(bool p0) { throw new NotImplementedException(); }
		public static object DefaultWaveDevice(bool p0) { throw new NotImplementedException(); }
		public static bool DeviceSupports(byte p0, short p1) { throw new NotImplementedException(); }
		public static void DynMixSample(int p0) { throw new NotImplementedException(); }
		public static bool EnableDynMixing(int p0) { throw new NotImplementedException(); }
		public static int EncodePanVol(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static bool ErrIfCantOpenWaveOut(int p0) { throw new NotImplementedException(); }
		public static void FillWavePortInCombo(System.Windows.Forms.ComboBox p0, int p1) { throw new NotImplementedException(); }
		public static void FillWavePortOutCombo(System.Windows.Forms.ComboBox p0, int p1) { throw new NotImplementedException(); }
		public static bool FlushRecordingWave(AsNative.Wave p0) { throw new NotImplementedException(); }
		public static AsNative.PlayAsio g_PlayAsio { get; set; }
		public static AsNative.IPlayWave g_PlayCore;
		public static AsNative.IPlayDirShow g_PlayDirShow;
		public static AsNative.IPlayWave g_PlayWaveOut;
		public static int GetMultiFileRecState() { throw new NotImplementedException(); }
		public static int IMultiFileRecNext() { throw new NotImplementedException(); }
		public static void InvalidateMonitoringAnyAudioTracksCache() { throw new NotImplementedException(); }
		public static bool IsRecordingLoopback() { throw new NotImplementedException(); }
		public static bool IsWaveInOpen() { throw new NotImplementedException(); }
		public static bool LastOpenWasVuOnly() { throw new NotImplementedException(); }
		public static void LogAudioDeviceSupports(AsNative.Wave p0) { throw new NotImplementedException(); }
		public static void LogAudioHardware() { throw new NotImplementedException(); }
		public static void MicrophoneClose() { throw new NotImplementedException(); }
		public static int MicrophoneListenToPitch(int p0) { throw new NotImplementedException(); }
		public static bool MicrophoneOpen() { throw new NotImplementedException(); }
		public static int MixerDevIdOfWaveInOut(int p0, bool p1) { throw new NotImplementedException(); }
		public static int MixerDevIdOut() { throw new NotImplementedException(); }
		public static object MonitoringAnyAudioTracks() { throw new NotImplementedException(); }
		public static string MultiFileRecFilenameBase() { throw new NotImplementedException(); }
		public static void PauseRecording() { throw new NotImplementedException(); }
		public static AsNative.Mix PMix() { throw new NotImplementedException(); }
		public static void RealtimeAudioPanVolFlush() { throw new NotImplementedException(); }
		public static void ReleaseRecordingLoopback() { throw new NotImplementedException(); }
		public static void SetMixerDevIdOut(int p0) { throw new NotImplementedException(); }
		public static int SetMixPanVol(AsNative.Mix p0, int p1, int p2, int p3) { throw new NotImplementedException(); }
		public static void SetMultiFileRecState(int p0) { throw new NotImplementedException(); }
		public static void SetStereoIfNecessary() { throw new NotImplementedException(); }
		public static void SetWaveDevIdIn(dynamic p0, bool p1) { throw new NotImplementedException(); }
		public static void SetWaveDevIdOut(object p0, bool p1, bool p2) { throw new NotImplementedException(); }
		public static void SliderAudioSlidersInit(asUiCtrls.Slider p0, asUiCtrls.Slider p1) { throw new NotImplementedException(); }
		public static bool StartRecordingWave(int p0, int p1, int p2, bool p3) { throw new NotImplementedException(); }
		public static void StopRecording(bool p0) { throw new NotImplementedException(); }
		public static void StopRecordingWave(int p0, int p1, ref string p2, ref string p3, ref bool p4, int p5) { throw new NotImplementedException(); }
		public static void TimerHook(int p0) { throw new NotImplementedException(); }
		public static bool TrackAlreadyBeingPlayedByMultitimbralVsti(AsNative.IVstEffect p0, int p1) { throw new NotImplementedException(); }
		public static void UnloadTrack(int p0) { throw new NotImplementedException(); }
		public static void UpdateMixerDevIdOut() { throw new NotImplementedException(); }
		public static void UpdateRegWfxFormat() { throw new NotImplementedException(); }
		public static bool WarnIfAudioSrcIsNotMicOrLineIn() { throw new NotImplementedException(); }
		public static bool WarnIfNoAudioIn(bool p0) { throw new NotImplementedException(); }
		public static bool WarnIfNoAudioOut(bool p0) { throw new NotImplementedException(); }
		public static bool WarnIfTrackPanVolEdited(int p0, bool p1) { throw new NotImplementedException(); }
		public static void WaveCloseIn(AsNative.Wave p0) { throw new NotImplementedException(); }
		public static byte WaveDevIdIn() { throw new NotImplementedException(); }
		public static dynamic WaveDevIdOfKey(bool p0, string p1) { throw new NotImplementedException(); }
		public static byte WaveDevIdOut() { throw new NotImplementedException(); }
		public static int WaveInDeviceCount() { throw new NotImplementedException(); }
		public static string WaveNameIn(int p0) { throw new NotImplementedException(); }
		public static string WaveNameOrKeyIn() { throw new NotImplementedException(); }
		public static string WaveNameOrKeyOut() { throw new NotImplementedException(); }
		public static string WaveNameOut(int p0) { throw new NotImplementedException(); }
		public static string WaveNameOutCur() { throw new NotImplementedException(); }
		public static bool WaveOpenIn(AsNative.Wave p0, int p1) { throw new NotImplementedException(); }
		public static int WaveOpenInErr() { throw new NotImplementedException(); }
		public static int WaveOutDeviceCount() { throw new NotImplementedException(); }
		public class WaveDescRec
		{
			public int bitsPerSample { get; set; }
			public int cbData { get; set; }
			public int channels { get; set; }
			public string filename { get; set; }
		}
	}
}
