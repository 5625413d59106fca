using System;

namespace AsBase
{
	// Windows virtual-key codes.
	public static class VK
	{
		public const int LBUTTON = 0x01;
	}
}
