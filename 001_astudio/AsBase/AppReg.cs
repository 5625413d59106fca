/*
 * Four registry bit positions, 59, 60, 61 and 63, each given to the bit test.
 */
using System;

namespace AsBase
{
	// Registry bits (RegUtilAs.TestRegBit)
	public static class AppReg
	{
		public const int BIT_NEW_SETTINGS = 59;
		public const int BIT_MIGRATED_TO_MUSIC_PATH = 60;
		public const int BIT_SHOW_VU_ONLY_ON_AUDIO_VIEW = 61;
		public const int BIT_NO_VU_PLAY_DRAW = 63;
	}
}
