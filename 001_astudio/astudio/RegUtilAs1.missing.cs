using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class RegUtilAs1
	{
		public static dynamic eFntClrFont { get; set; }
		public static void LoadSynthsForPort(string p0) { throw new NotImplementedException(); }
	}
}
