using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UiPrompt
	{
		public static bool ToDouble(string p0, ref double p1, double p2, double p3, ref string p4) { throw new NotImplementedException(); }
	}
}
