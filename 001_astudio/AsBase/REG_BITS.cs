using System;

namespace AsBase
{
	// Registry bits (RegUtilAs.TestRegBit)
	public static class REG_BITS
	{
		public const int F_NO_LOOPS_EDIT = 64;
	}
}
