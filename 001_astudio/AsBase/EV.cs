using System;

namespace AsBase
{
	// Event kinds: the MIDI status in the high byte (CtrlUtl: 36864 is note on)
	public static class EV
	{
		public const int NOTE_ON = 36864;
	}
}
