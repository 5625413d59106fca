using System;

namespace AsBase
{
	// Automation sources: MIDI controllers 0..127, then pitch bend and the US-428 faders (descending).
	public class AUTOMATION
	{
		public const int NONE = -1;
		public const int PITCH_BEND_WHEEL = 128;
		public const int U428FADER1 = 137;
		public const int U428FADER2 = 136;
		public const int U428FADER3 = 135;
		public const int U428FADER4 = 134;
		public const int U428FADER5 = 133;
		public const int U428FADER6 = 132;
		public const int U428FADER7 = 131;
		public const int U428FADER8 = 130;
		public const int U428FADER9 = 129;
		public static class MODE
		{
			public const int UNHIDDEN = 1;
		}
	}
}
