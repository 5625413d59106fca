using System;

namespace AsBase
{
	// String resource ids (RsrcUtl.StringRsrc).
	public static class LS
	{
		public const int lsAdvanced_YesLayout = 1101;
		public const int lsLess_YesLayout = 1102;
	}
}
