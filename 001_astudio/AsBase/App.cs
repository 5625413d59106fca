using System;

namespace AsBase
{
	// Program states (g.State()): nothing is saved while still starting
	public static class App
	{
		public const int STATE_Idle = 0;
	}
}
