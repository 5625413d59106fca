/*
 * Names native midiDeviceProp value 10 by casting the integer to that enum.
 */
using System;

namespace AsBase
{
	public static class EnumDefs
	{
		public static class midiDeviceProp
		{
			public const AsNative.midiDeviceProp MPOD_LOCALCONTROL = (AsNative.midiDeviceProp)10;
		}
	}
}
