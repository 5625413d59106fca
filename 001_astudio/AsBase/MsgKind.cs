using System;

namespace AsBase
{
	// DlgMsg kinds
	public static class MsgKind
	{
		public const int OkCancel = 1;
	}
}
