/*
 * Holds one short constant, AUDIO, valued 2, the same as TrkTypes.TrkAudio.
 */
using System;

namespace AsNative
{
	public static class ASTRACK
	{
		public const short AUDIO = 2;
	}
}
