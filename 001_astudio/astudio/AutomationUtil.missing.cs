using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class AutomationUtil
	{
		public static void AutoFlush() { throw new NotImplementedException(); }
		public static void AutoWrite(int p0, object p1, int p2) { throw new NotImplementedException(); }
		public static object VAL_TOUCH_UP { get; set; }
		public static int WTY_DURING_PLAY_LIVE { get; set; }
		public static int WTY_REMOTE_DONE { get; set; }
	}
}
