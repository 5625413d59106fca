using System;

namespace AsBase
{
	// ShowHide flags of the forms: 2 show, 4 invalidate, 8 tip, 16 update, 32 close, 64 hide
	public static class SHOWHIDE
	{
		public const int Show = 2;
		public const int TipOnce = 8;
		public const int Hide = 64;
	}
}
