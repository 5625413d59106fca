using System;

namespace AsBase
{
	// Export audio dialog flags (DlgExportMixedAudio.ShowDlg): 1 the output file, 2 the source file
	// (convert), 4 the format, 16 the mix source frame, 32 the active track's title; the mix kinds
	// (mask 0xF00) show the mix source frame.
	public static class SHOWEXP
	{
		public const int Wav = 1;
		public const int Format = 4;
		public const int Ok = 32;
		public const int MixSrc = 0x100 | 16;
		public const int MixSynth = 0x200 | 16;
		public const int MixSynthAndWave = 0x400 | 16;
		public const int MixLineIn = 0x800 | 16;
	}
}
