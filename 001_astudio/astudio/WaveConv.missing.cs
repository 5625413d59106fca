using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class WaveConv
	{
		public static bool ExportAudioMix(string p0, byte[] p1, int p2) { throw new NotImplementedException(); }
		public static bool ExportWaveInFormat(AsNative.Wave p0, string p1, byte[] p2, bool p3) { throw new NotImplementedException(); }
		public static int InsertAudioTrack(int p0, int p1, ref AsNative.Wave p2) { throw new NotImplementedException(); }
		public static void MenuConvertWavFile() { throw new NotImplementedException(); }
		public static void MenuSplitIntoMonoTracks() { throw new NotImplementedException(); }
		public static bool WaveImportNewPathToTrack(int p0, string p1, bool p2, bool p3, ref bool p4) { throw new NotImplementedException(); }
		public static void WaveImportToTrack(int p0, string p1, bool p2) { throw new NotImplementedException(); }
	}
}
