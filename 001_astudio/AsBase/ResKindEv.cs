using System;

namespace AsBase
{
	// Event kinds: 65535 is the null (end) event
	public static class ResKindEv
	{
		public const int NULL_EV = 65535;
	}
}
