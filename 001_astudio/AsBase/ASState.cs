using System;

namespace AsBase
{
	// Program states (g.State(): 0 starting, 1 running, 2 maybe ending, 3 ending)
	public static class ASState
	{
		public const int StateActive = 2;		// past running: DoneAddingForms stops before the show pass
		public const int StateRun = 1;
		public const int Closing = 2;
	}
}
