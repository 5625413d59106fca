using System;

namespace AsBase
{
	public class RsrcString
	{
		// String resource ids (RsrcUtl.StringRsrc).
		public enum RKEY
		{
			DlgAutoTipLowLatency = 1103,
		}
	}
}
