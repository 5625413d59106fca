using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum TOOL_ID
	{
		TOOBJ_AUDIO_EFX = 0,
		TOOBJ_AUTOMATION = 1,
		TOOBJ_ECHO_SYNTH = 2,
		TOOBJ_ENABLE_SWIPE = 3,
		TOOBJ_HELP = 4,
		TOOBJ_METRONOME = 5,
		TOOBJ_SYNTH = 6,
		TOOBJ_SYNTH_PROPS = 7,
		TOOBJ_TEMPO = 8,
		TOOBJ_TIME_UNITS = 9,
		TOOBJ_ZOOM = 10,
	}
}
