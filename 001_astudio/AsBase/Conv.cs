using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class Conv
	{
		public static bool ToBool(object p0) { throw new NotImplementedException(); }
		public static bool ToDouble(string p0, ref double p1) { throw new NotImplementedException(); }
		public static bool ToInt16(object p0, ref short p1) { throw new NotImplementedException(); }
		public static bool ToInt32(object p0, ref int p1) { throw new NotImplementedException(); }
		public static bool ToInt32(string p0, ref int p1, int p2, int p3, ref string p4) { throw new NotImplementedException(); }
		public static string ToStr(object p0) { throw new NotImplementedException(); }
		public static int Val(string p0) { throw new NotImplementedException(); }
	}
}
