using System;

namespace AsBase
{
	// Program states (g.State(): 1 running)
	public enum astate
	{
		ON = 1,
	}
}
