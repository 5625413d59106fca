using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum WaveFormatValues
	{
		WFORMAT_TAG_PCM = 0,
		WFORMAT_TAG_PCMFLOAT = 1,
	}
}
