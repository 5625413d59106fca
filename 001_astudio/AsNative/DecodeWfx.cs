using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class DecodeWfx
	{
		public static object GetReceiveString { get; set; }
		public static object GetSamplingRateBits { get; set; }
		public static int Yes { get; set; }
	}
}
