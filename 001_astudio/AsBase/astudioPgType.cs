using System;

namespace AsBase
{
	// Page ids (PageMgr.PageActive) and window ids (PageMgr.FormOf)
	public static class astudioPgType
	{
		public const int FullScore = 1;
		public const int Kybd = 4;
		public const int TrkTab = 20;
	}
}
