using System;

namespace AsBase
{
	// Program states (g.State())
	public static class PosPlay
	{
		public const int State_Loaded = 1;
	}
}
