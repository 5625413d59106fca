using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class RecPlay
	{
		public static void RecNoteOn(AsNative.ITrack p0, int p1, int p2, int p3) { throw new NotImplementedException(); }
		public static bool StartPlaying1(int p0) { throw new NotImplementedException(); }
		public static bool StartPlaying2() { throw new NotImplementedException(); }
		public static bool StartRecording(int p0) { throw new NotImplementedException(); }
		public static bool VuMonitorStart(object p0, bool p1) { throw new NotImplementedException(); }
	}
}
