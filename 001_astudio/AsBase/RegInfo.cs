using System;

namespace AsBase
{
	// Registry bits (RegUtilAs.TestRegBit)
	public static class RegInfo
	{
		public const int bQuant_fAdvanced = 67;
	}
}
