using System;

namespace AsNative
{
	// log entry categories
	public static class EK
	{
		public const int UTIL = 7;
	}
}
