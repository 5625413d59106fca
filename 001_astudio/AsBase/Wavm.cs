using System;

namespace AsBase
{
	// RIFF/WAVE constants: chunk tags as little-endian ints, and the canonical PCM header.
	public static class Wavm
	{
		public const int FOURCC_RIFF = 0x46464952;	// "RIFF"
		public const int FOURCC_WAVE = 0x45564157;	// "WAVE"
		public const int FOURCC_fmt_ = 0x20746d66;	// "fmt "
		public const int FOURCC_data = 0x61746164;	// "data"
		public const int FOURCC_fact = 0x74636166;	// "fact"
		public const int FOURCC_LIST = 0x5453494c;	// "LIST"
		public const int FOURCC_FORM = 0x4d524f46;	// "FORM" (.aif)
		public const short WFORMAT_TAG_PCM = 1;
		public const int WUFORMATSIZE_PCM = 18;		// WAVEFORMATEX with cbSize
		public const int WAV_DATA_HEADER_OFFSET = 46;	// 12 RIFF + 8+18 fmt + 8 data
	}
}
