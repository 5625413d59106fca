using System;

namespace AsBase
{
	// Performer tool plug results and key property flags
	public static class TFLAGS
	{
		public const int T_NO_CHG = 0;
		public const int T_SELECTED = 1;
		public const int HEARTBEAT = 2;
		public const int KEY_MAJ = 256;
		public const int KEY_UP = 512;
		public const int T_NEW_TOOL = 1024;
	}
}
