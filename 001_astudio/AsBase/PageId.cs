using System;

namespace AsBase
{
	// Window ids of PageMgr.FormOf
	public static class PageId
	{
		public const int TrkTab = 20;
	}
}
