/*
 * Three consecutive codes, 1106 through 1108, each a distinct int.
 */
using System;

namespace AsBase
{
	// Log entry codes (LogUtil1.LogEntryCoded)
	public static class EventLogId
	{
		public const int sMdiAdd = 1106;
		public const int sMdiStack = 1107;
		public const int sAssertUlc = 1108;
	}
}
