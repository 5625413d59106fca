using System;

namespace AsBase
{
	// What a song holds (bits)
	public static class SSMASK
	{
		public const int HasMidiNotes = 1;
		public const int HasAudio = 2;
		public const int IsStereo = 4;
	}
}
