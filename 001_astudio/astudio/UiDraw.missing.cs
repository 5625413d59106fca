using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UiDraw
	{
		public static void ArcWide(System.Drawing.Graphics p0, System.Drawing.Rectangle p1, object p2, bool p3, int p4) { throw new NotImplementedException(); }
	}
}
