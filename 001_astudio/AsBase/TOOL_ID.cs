using System;

namespace AsBase
{
	// Toolbar tools, in the order of Core.m_rgToolIds (AMR.IdTool_*)
	public enum TOOL_ID
	{
		TOOBJ_TEMPO = 0,
		TOOBJ_METRONOME = 1,
		TOOBJ_TIME_UNITS = 2,
		TOOBJ_AUDIO_EFX = 3,
		TOOBJ_SYNTH = 4,
		TOOBJ_ZOOM = 5,
		TOOBJ_ENABLE_SWIPE = 6,
		TOOBJ_SYNTH_PROPS = 7,
		TOOBJ_ECHO_SYNTH = 8,
		TOOBJ_AUTOMATION = 9,
		TOOBJ_HELP = 10,
	}
}
