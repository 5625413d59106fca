using System;

namespace AsBase
{
	// Automation modes (AutomationUtil.ModeUI: 0 off, 2 and up record)
	public enum AutomationMode
	{
		Overdubbing = 2,
	}
}
