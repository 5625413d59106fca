using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UiText
	{
		public static float TextWidth(string p0, IAddins.IFontAttrs p1, System.Drawing.Graphics p2) { throw new NotImplementedException(); }
		public static float TextWidthHeight(string p0, IAddins.IFontAttrs p1, System.Drawing.Graphics p2, ref float p3) { throw new NotImplementedException(); }
	}
}
