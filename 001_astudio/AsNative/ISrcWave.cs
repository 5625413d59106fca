using System;

namespace AsNative
{
	public interface ISrcWave
	{
		// channels, samples per second, bits per sample
		int SetFormat(short p0, int p1, short p2, int p3);
	}
}
