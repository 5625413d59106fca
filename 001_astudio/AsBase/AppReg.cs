using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class AppReg
	{
		public static object BIT_MIGRATED_TO_MUSIC_PATH { get; set; }
		public static object BIT_NEW_SETTINGS { get; set; }
		public static object BIT_NO_VU_PLAY_DRAW { get; set; }
		public static object BIT_SHOW_VU_ONLY_ON_AUDIO_VIEW { get; set; }
	}
}
