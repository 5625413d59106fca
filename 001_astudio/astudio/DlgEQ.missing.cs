using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgEQ
	{
		// Lower edge of band iBand (its upper edge is the next band's): 0, then two octaves a band
		// from 220 Hz (the edges CEffHolder names); the last edge is half the sampling rate.
		public string HzOfBand(int iBand)
		{
			if (iBand <= 0)
				return "0";
			return Convert.ToString(iBand >= C_BANDS ? Wvm.SamplesPerSec() / 2 : 55 << (2 * iBand));
		}
	}
}
