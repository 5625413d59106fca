using System;

namespace AsBase
{
	// Event State bits
	public enum EventState
	{
		flSnapshot = 64,
	}
}
