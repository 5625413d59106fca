using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgShowTip
	{
		public static int NOTIP_ONCE { get; set; }
		public static int POS_RIGHT { get; set; }
		public static void ShowTip(string p0, string p1, dynamic p2, int p3, System.Drawing.Size p4, bool p5) { throw new NotImplementedException(); }
		public dynamic logcode { get; set; }
		public static dynamic regbit { get; set; }
		public dynamic result { get; set; }
	}
}
