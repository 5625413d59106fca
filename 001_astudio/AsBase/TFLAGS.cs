using System;

namespace AsBase
{
	// Performer tool plug results (as Performer reads HitTest: 0 no hit, 100 the body, below 0 an out
	// plug, above 0 an in plug) and key property flags
	// (ChordUtil.FillKeySigCombo's: 1 the major keys, 2 the minor keys 8 to 22)
	public static class TFLAGS
	{
		public const int T_NO_CHG = -1;
		public const int T_SELECTED = 100;
		public const int HEARTBEAT = 2;
		public const int KEY_MAJ = 1;
		public const int KEY_UP = 2;
		public const int T_NEW_TOOL = 1;
	}
}
