using System;

namespace AsBase
{
	// String resource ids (ErrMgr.MsgWarning*)
	public static class AsMsg
	{
		public const int ERR_CANT_SET_UP_SBANKS = 1105;
	}
}
