/*
 * Two adjacent bit numbers: ExportTooBig is 65 and NoMonitorMsgs is 66.
 */
using System;

namespace AsBase
{
	// Registry bits (RegUtilAs.TestRegBit)
	public static class RegBit
	{
		public const int ExportTooBig = 65;
		public const int NoMonitorMsgs = 66;
	}
}
