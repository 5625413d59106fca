using System;

namespace AsBase
{
	// Export audio dialog flags
	public static class SHOWEXP
	{
		public const int Ok = 1;
		public const int Wav = 2;
		public const int Format = 4;
		public const int MixSrc = 8;
		public const int MixSynth = 16;
		public const int MixSynthAndWave = 32;
		public const int MixLineIn = 64;
	}
}
