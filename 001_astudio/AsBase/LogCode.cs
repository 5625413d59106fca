/*
 * Four consecutive codes, 1109 to 1112, continuing straight after EventLogId's last code, 1108.
 */
using System;

namespace AsBase
{
	// Log entry codes (LogUtil1.LogEntryCoded)
	public static class LogCode
	{
		public const int pos_delay_update_pos = 1109;
		public const int pos_delay_update_pos_to_0 = 1110;
		public const int pos_resume_update_pos = 1111;
		public const int pos_resume_update_pos_to_0 = 1112;
	}
}
