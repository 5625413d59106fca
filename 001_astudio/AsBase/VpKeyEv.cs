using System;

namespace AsBase
{
	// Selection keys (virtual-key codes)
	public static class VpKeyEv
	{
		public const int K_right = 39;
	}
}
