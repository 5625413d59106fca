/*
 * Names the Windows virtual-key codes for Tab and the four arrow keys.
 */
using System;

namespace AsBase
{
	// Windows virtual-key codes.
	public enum VirtualKey
	{
		Tab = 0x09,
		Left = 0x25,
		Up = 0x26,
		Right = 0x27,
		Down = 0x28,
	}
}
