using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	/// <summary>
	/// Indices of the bitmaps that ImgUtil.Init adds; MAX is the last one (76, "x"), and the glyphs follow it.
	/// </summary>
	public struct IMG
	{
		public static int MAX = 76;
	}
}
