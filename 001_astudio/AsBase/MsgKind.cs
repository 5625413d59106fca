using System;

namespace AsBase
{
	// DlgMsg flags: 1 adds the Cancel button
	public static class MsgKind
	{
		public const int OkCancel = 0x1;
	}
}
