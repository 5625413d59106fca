/*
 * Shared HRESULT values: the success code and two failure codes.
 */
using System;

namespace AsNative
{
	public static class Misc
	{
		public const int S_OK = 0;
		public const int AS_HRESULT_FROM_WIN32_DEVICE_IN_USE = unchecked((int)0x80070964);	// ERROR_DEVICE_IN_USE
		public const int AS_E_MM_WINDOW_NOT_OPEN = unchecked((int)0x80041016);
	}
}
