using System;

namespace AsBase
{
	// What a song holds (bits)
	public static class SSMASK
	{
		public const int HasMidiNotes = 16;
		public const int HasAudio = 32;
		public const int IsStereo = 4;
	}
}
