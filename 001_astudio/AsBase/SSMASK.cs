using System;

namespace AsBase
{
	// What a song holds (bits)
	public static class SSMASK
	{
		public const int HasMidiNotes = 16;
		public const int HasAudio = 16;		// notes: sound that only the sound card's synth makes, so a mix of it is recorded
		public const int IsStereo = 4;
	}
}
