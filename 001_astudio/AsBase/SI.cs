using System;

namespace AsBase
{
	// ShowHide flags of the forms: 2 show, 4 invalidate, 8 tip, 16 update, 32 close, 64 hide
	public enum SI
	{
		SHF_BECOMING_VISIBLE = 2,
		SHF_CLOSE = 32,
		SHF_LOSING_VISIBILITY = 64,
	}
}
