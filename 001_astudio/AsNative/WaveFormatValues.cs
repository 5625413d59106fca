using System;

namespace AsNative
{
	// wFormatTag of a WAVEFORMATEX
	public enum WaveFormatValues
	{
		WFORMAT_TAG_PCM = 1,
		WFORMAT_TAG_PCMFLOAT = 3,
	}
}
