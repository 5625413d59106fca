using System;

namespace AsBase
{
	// ShowHide flags of the forms: 2 show, 4 invalidate, 8 tip, 16 update, 32 close, 64 hide
	public static class SHFLAG
	{
		public const int NoReshow = 1;
		public const int Show = 2;
		public const int HideCancel = 32;
		public const int HideNoCancel = 64;
		public const int HideHide = 256;
	}
}
