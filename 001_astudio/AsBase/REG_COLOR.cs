using System;

namespace AsBase
{
	// Colours of RegUtilAs1.GetRegColor (7 active, 8 inactive track)
	public enum REG_COLOR
	{
		TRACK_FG_ACTIVE = 7,
		TRACK_FG_INACTIVE = 8,
	}
}
