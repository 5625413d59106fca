/*
 * Key-down and key-up message ids, 0x0100 and 0x0101, as Windows defines them.
 */
using System;

namespace AsBase
{
	// Windows message ids.
	public static class CmdID
	{
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_KEYUP = 0x0101;
	}
}
