using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class LoopMgr
	{
		public static int DoEditReplaceWithLoop(int p0, int p1, int p2, int p3, int p4, string p5) { throw new NotImplementedException(); }
		public static bool LoadLoopsFromTrack(int p0, ref int p1) { throw new NotImplementedException(); }
		// A loop's view zoom; the most is the roll's largest rhythm zoom (TrkRoll.PIXELS_RHYTHM_ZOOM_MAX).
		public enum zoomLevel { zoom_Max = 16 }
	}
}
