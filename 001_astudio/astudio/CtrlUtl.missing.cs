using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class CtrlUtl
	{
		public static int[] CompressParamRamp(int p0, int p1, int[] p2, bool p3, astudio.ViewAutom p4) { throw new NotImplementedException(); }
		public static void CopyMidiCtrlDataFromTrack(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5, int p6, int[] p7, astudio.ViewAutom p8) { throw new NotImplementedException(); }
		public static void CopyNoteRampDataFromGraph(astudio.GraphCtrl p0, int p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void EffConnectChainForVsti(int p0) { throw new NotImplementedException(); }
		public static void EraseTrackCtrlData1(AsNative.ITrack p0, int p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static int GetMidiCtrlValAt(int p0, int p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void InsertDelete(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static bool NextCtrlParm(int p0, ref int p1, ref int p2) { throw new NotImplementedException(); }
		public static bool ReadCompressedWfxDataMidi(int p0, int p1, int p2, ref int[] p3) { throw new NotImplementedException(); }
		public static void SetTrackRPN1(AsNative.ITrack p0, int p1, int p2) { throw new NotImplementedException(); }
	}
}
