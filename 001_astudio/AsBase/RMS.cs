using System;

namespace AsBase
{
	// ShowHide flags of the forms: 2 show, 4 invalidate, 8 tip, 16 update, 32 close, 64 hide
	public enum RMS
	{
		F_SHOW = 2,
		F_OWNEW = 4,
		F_CLOSE = 64,
	}
}
