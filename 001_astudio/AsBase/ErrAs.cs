using System;

namespace AsBase
{
	// Unique location codes for ErrMgr asserts.
	public static class ErrAs
	{
		public const int ERR_CORE_CALLED_IN_RECURSIVELY = 1104;
	}
}
