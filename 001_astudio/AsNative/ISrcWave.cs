using System;

namespace AsNative
{
	public interface ISrcWave
	{
		// channels, samples per second, bits per sample
		int SetFormat(short cChannels, int nSamplesPerSec, short cBitsPerSample, int flags);
	}
}
