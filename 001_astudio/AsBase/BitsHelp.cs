using System;

namespace AsBase
{
	public static class BitsHelp
	{
		// Registry bits (RegUtilAs.TestRegBit)
		public enum State
		{
			SHOW_TIP = 144,
		}
	}
}
