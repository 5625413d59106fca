using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Kybd
	{
		public dynamic enum_szDD { get; set; }
		public static void ShowKeyName(System.Drawing.Graphics p0, int p1) { throw new NotImplementedException(); }
	}
}
