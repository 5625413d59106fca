using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class LogUtil1
	{
		// Log codes of LogEntryCoded named by the callers.
		public enum LogCode { WebStartNavigate = 231 }
		public enum LogLines { MigrateSongFile = 232 }
		public static class La
		{
			public const int LTIME = 233;
		}
	}
}
