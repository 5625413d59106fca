/*
 * Measures text in the font of an IFontAttrs with GDI+ MeasureString; TextWidth calls
 * TextWidthHeight and throws the height away.
 */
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
		public static float TextWidth(string strText, IAddins.IFontAttrs fa, System.Drawing.Graphics canvas)
		{
			float height = 0;
			return TextWidthHeight(strText, fa, canvas, ref height);
		}

		public static float TextWidthHeight(string strText, IAddins.IFontAttrs fa, System.Drawing.Graphics canvas, ref float height)
		{
			// A null string is measured as an empty one.
			SizeF sz = canvas.MeasureString(strText ?? "", fa.Font);
			height = sz.Height;
			return sz.Width;
		}
	}
}
