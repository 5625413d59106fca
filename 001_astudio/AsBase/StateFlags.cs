using System;

namespace AsBase
{
	// Program states (g.State())
	public static class StateFlags
	{
		public const int STATE_EDIT = 1;
	}
}
