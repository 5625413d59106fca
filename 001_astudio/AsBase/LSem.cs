using System;

namespace AsBase
{
	// Unique location codes (LogUtil.LogExceptionUlc)
	public static class LSem
	{
		public const int Err = 1113;
	}
}
