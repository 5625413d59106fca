using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class AUTOMATION
	{
		public const int NONE = 1;
		public const int PITCH_BEND_WHEEL = 2;
		public const int U428FADER1 = 3;
		public const int U428FADER2 = 4;
		public const int U428FADER3 = 5;
		public const int U428FADER4 = 6;
		public const int U428FADER5 = 7;
		public const int U428FADER6 = 8;
		public const int U428FADER7 = 9;
		public const int U428FADER8 = 10;
		public const int U428FADER9 = 11;
		public static class MODE
		{
			public static int UNHIDDEN { get; set; }
		}
	}
}
