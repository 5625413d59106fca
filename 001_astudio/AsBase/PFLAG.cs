using System;

namespace AsBase
{
	// Performer widget flags
	public static class PFLAG
	{
		public const sbyte TIMER = 2;		// TFLAGS.HEARTBEAT: the tool asks for TimerHook calls
		public const sbyte LOOPABLE = 1;	// the tool takes MIDI input (the keyboard tool's flag)
	}
}
