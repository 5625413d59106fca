using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class InteropUtil
	{
		public static void FreeHandleOfRgb(object p0) { throw new NotImplementedException(); }
		public static System.IntPtr HandleOfRgb(byte[] p0) { throw new NotImplementedException(); }
		public static System.IntPtr HandleOfRgb(byte[] p0, int p1) { throw new NotImplementedException(); }
		public static System.IntPtr HandleOfRgb(byte[] p0, int p1, int p2) { throw new NotImplementedException(); }
		public static nint HandleOfRgi(int[] p0, int p1) { throw new NotImplementedException(); }
		public static System.IntPtr HandleOfRgs(short[] p0, int p1) { throw new NotImplementedException(); }
		public static byte[] RgbOfHandle(System.IntPtr p0, int p1) { throw new NotImplementedException(); }
	}
}
