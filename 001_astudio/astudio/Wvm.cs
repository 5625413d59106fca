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
		public static void CmdChangeDriverSettingsCallback() { throw new NotImplementedException(); }
		public static void DynMixSample(int p0) { throw new NotImplementedException(); }
		public static bool EnableDynMixing(int p0) { throw new NotImplementedException(); }
		public static int EncodePanVol(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static bool FlushRecordingWave(AsNative.Wave p0) { throw new NotImplementedException(); }
		public static AsNative.PlayAsio g_PlayAsio { get; set; }
		public static AsNative.IPlayWave g_PlayCore;
		public static AsNative.IPlayDirShow g_PlayDirShow;
		public static AsNative.IPlayWave g_PlayWaveOut;
		public static int IMultiFileRecNext() { throw new NotImplementedException(); }
		public static void MicrophoneClose() { throw new NotImplementedException(); }
		public static int MicrophoneListenToPitch(int p0) { throw new NotImplementedException(); }
		public static bool MicrophoneOpen() { throw new NotImplementedException(); }
		public static string MultiFileRecFilenameBase() { throw new NotImplementedException(); }
		public static void PauseRecording() { throw new NotImplementedException(); }
		public static bool StartRecordingWave(int p0, int p1, int p2, bool p3) { throw new NotImplementedException(); }
		public static void StopRecording(bool p0) { throw new NotImplementedException(); }
		public static void StopRecordingWave(int p0, int p1, ref string p2, ref string p3, ref bool p4, int p5) { throw new NotImplementedException(); }
		public static bool TrackAlreadyBeingPlayedByMultitimbralVsti(AsNative.IVstEffect p0, int p1) { throw new NotImplementedException(); }
		public class WaveDescRec
		{
			public int bitsPerSample { get; set; }
			public int cbData { get; set; }
			public int channels { get; set; }
			public string filename { get; set; }
		}
	}
}
