using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class NativeConstants
	{
		public const int MIXERLINE_COMPONENTTYPE_DST_HEADPHONES = 1;
		public const int MIXERLINE_COMPONENTTYPE_DST_LINE = 2;
		public const int MIXERLINE_COMPONENTTYPE_DST_MONITOR = 3;
		public const int MIXERLINE_COMPONENTTYPE_DST_SPEAKERS = 4;
		public const int MIXERLINE_COMPONENTTYPE_DST_TELEPHONE = 5;
		public const int MIXERLINE_COMPONENTTYPE_DST_VOICEIN = 6;
		public const int MIXERLINE_COMPONENTTYPE_DST_WAVEIN = 7;
		public const int MIXERLINE_COMPONENTTYPE_SRC_COMPACTDISC = 8;
		public const int MIXERLINE_COMPONENTTYPE_SRC_LINE = 9;
		public const int MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE = 10;
		public const int MIXERLINE_COMPONENTTYPE_SRC_PCSPEAKER = 11;
		public const int MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER = 12;
		public const int MIXERLINE_COMPONENTTYPE_SRC_TELEPHONE = 13;
		public static int MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT { get; set; }
	}
}
