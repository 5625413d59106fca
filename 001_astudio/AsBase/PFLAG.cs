using System;

namespace AsBase
{
	// Performer widget flags
	public static class PFLAG
	{
		public const sbyte TIMER = 1;
		public const sbyte LOOPABLE = 2;
	}
}
