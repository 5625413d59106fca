using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DXUtil
	{
		public static void EffLoadSong() { throw new NotImplementedException(); }
		public static AsNative.IVstEffect LoadVst(string p0, bool p1) { throw new NotImplementedException(); }
		public static AsNative.IVstEffect PvstOfSelectedListBoxEntry(System.Windows.Forms.ListBox p0) { throw new NotImplementedException(); }
		public static AsNative.IVstEffect VstLoadCatch(string p0, out int p1) { throw new NotImplementedException(); }
	}
}
