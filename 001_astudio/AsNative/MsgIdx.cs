using System;

namespace AsNative
{
	// log entry codes of the window stack
	public static class MsgIdx
	{
		public static readonly object msgMdiDlOpn = 1;
		public static readonly object msgMdiShow = 2;
		public static readonly object mdiHideShow = 3;
	}
}
