using System;

namespace AsBase
{
	// Program states (g.State())
	public static class AppState
	{
		public const int Ready = 1;
	}
}
