using System;

namespace AsNative
{
	public static class MidiItem
	{
		public const int iWave = 2;	// the audio track kind
	}
}
