using System;

namespace AsBase
{
	// ShowHide flags of the forms: 2 show, 4 invalidate, 8 tip, 16 update, 32 close, 64 hide
	public static class ShowHideMessage
	{
		public const int ShowOnly = 2;
		public const int HideOnly = 64;
	}
}
