using System;

namespace AsNative
{
	// automation modes (AutomationUtil.Mode)
	public static class AUTO_MODES
	{
		public const int START_TO_END = 2;
	}
}
