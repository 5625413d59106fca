using System;
using System.Runtime.InteropServices;

namespace AsBase
{
	// Copies of managed arrays in unmanaged memory for the native layer; FreeHandleOfRgb frees them.
	public static class InteropUtil
	{
		public static IntPtr HandleOfRgb(byte[] rgb) { return HandleOfRgb(rgb, 0, rgb.Length); }
		public static IntPtr HandleOfRgb(byte[] rgb, int cb) { return HandleOfRgb(rgb, 0, cb); }
		public static IntPtr HandleOfRgb(byte[] rgb, int ib, int cb)
		{
			IntPtr h = Marshal.AllocHGlobal(Math.Max(1, cb));
			if (cb > 0)
				Marshal.Copy(rgb, ib, h, cb);
			return h;
		}
		public static nint HandleOfRgi(int[] rgi, int c)
		{
			IntPtr h = Marshal.AllocHGlobal(Math.Max(1, c * 4));
			if (c > 0)
				Marshal.Copy(rgi, 0, h, c);
			return h;
		}
		public static IntPtr HandleOfRgs(short[] rgs, int c)
		{
			IntPtr h = Marshal.AllocHGlobal(Math.Max(1, c * 2));
			if (c > 0)
				Marshal.Copy(rgs, 0, h, c);
			return h;
		}
		public static void FreeHandleOfRgb(object h)
		{
			IntPtr p = (IntPtr)h;
			if (p != IntPtr.Zero)
				Marshal.FreeHGlobal(p);
		}
		public static byte[] RgbOfHandle(IntPtr h, int cb)
		{
			byte[] rgb = new byte[Math.Max(0, cb)];
			if (cb > 0 && h != IntPtr.Zero)
				Marshal.Copy(h, rgb, 0, cb);
			return rgb;
		}
	}
}
