using System;

namespace IAddins
{
	// Unique location codes of debug assertions raised by the tools.
	public enum UlcAssert
	{
		AStudio_ToolSndMod_c = 1417,
	}
}
