using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// What Wave.DecodeWfxFormat is asked for (the format's name, or its rate, bits and channels),
	// and the answer that it could decode the format
	public static class DecodeWfx
	{
		public const int GetReceiveString = 0;
		public const int GetSamplingRateBits = 1;
		public const int Yes = 0;
	}
}
