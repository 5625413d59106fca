using System;

namespace AsBase
{
	// Performer tool plug results (as Performer reads HitTest: 0 no hit, 100 the body, below 0 an out
	// plug, above 0 an in plug) and key property flags
	public static class TFLAGS
	{
		public const int T_NO_CHG = -1;
		public const int T_SELECTED = 100;
		public const int HEARTBEAT = 2;
		public const int KEY_MAJ = 256;
		public const int KEY_UP = 512;
		public const int T_NEW_TOOL = 1;
	}
}
