using System;
using System.Runtime.InteropServices;

namespace AsBase
{
	// Copies of managed arrays handed to the native layer as memory handles; FreeHandleOfRgb frees them.
	// The callers pass handles on as 32-bit ints (HGLOBALs of a 32-bit process), so a handle is a small
	// number in a table of blocks rather than an address, which would not fit in an int on a 64-bit runtime.
	public static class InteropUtil
	{
		static readonly System.Collections.Generic.Dictionary<int, byte[]> s_rgBlock = new System.Collections.Generic.Dictionary<int, byte[]>();
		static int s_hLast = 0x1000;

		public static IntPtr HandleOfRgb(byte[] rgb) { return HandleOfRgb(rgb, 0, rgb.Length); }
		public static IntPtr HandleOfRgb(byte[] rgb, int cb) { return HandleOfRgb(rgb, 0, cb); }
		public static IntPtr HandleOfRgb(byte[] rgb, int ib, int cb)
		{
			byte[] block = new byte[Math.Max(0, cb)];
			if (cb > 0)
				Buffer.BlockCopy(rgb, ib, block, 0, cb);
			lock (s_rgBlock)
			{
				do
					s_hLast = s_hLast >= 0x7ffffff0 ? 0x1000 : s_hLast + 16;
				while (s_rgBlock.ContainsKey(s_hLast));
				s_rgBlock[s_hLast] = block;
				return new IntPtr(s_hLast);
			}
		}
		public static nint HandleOfRgi(int[] rgi, int c)
		{
			byte[] rgb = new byte[Math.Max(0, c) * 4];
			Buffer.BlockCopy(rgi, 0, rgb, 0, rgb.Length);
			return HandleOfRgb(rgb);
		}
		public static IntPtr HandleOfRgs(short[] rgs, int c)
		{
			byte[] rgb = new byte[Math.Max(0, c) * 2];
			Buffer.BlockCopy(rgs, 0, rgb, 0, rgb.Length);
			return HandleOfRgb(rgb);
		}
		public static void FreeHandleOfRgb(object h)
		{
			lock (s_rgBlock)
				s_rgBlock.Remove((int)(IntPtr)h);
		}
		// The first cb bytes of the block (all of it when cb is negative); an unknown handle gives zeros.
		public static byte[] RgbOfHandle(IntPtr h, int cb)
		{
			byte[] block;
			lock (s_rgBlock)
				s_rgBlock.TryGetValue((int)h, out block);
			if (cb < 0)
				cb = block == null ? 0 : block.Length;
			byte[] rgb = new byte[cb];
			if (block != null)
				Buffer.BlockCopy(block, 0, rgb, 0, Math.Min(cb, block.Length));
			return rgb;
		}
	}
}
