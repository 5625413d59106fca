using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgMrgTrk
	{
		// Shortest note length included: nlen 2 quarter .. 6 64th (as Quantize's minimum-note
		// list numbers them), 7 any note, 0 any event.
		public static class gp
		{
			public const int nlenZ = 0;
			public const int nlenQ = 2;
			public const int nlenE = 3;
			public const int nlenS = 4;
			public const int nlenT = 5;
			public const int nlenO = 6;
			public const int nlenA = 7;
		}
	}
}
