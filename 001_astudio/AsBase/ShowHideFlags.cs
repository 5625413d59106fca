using System;

namespace AsBase
{
	// ShowHide flags of the forms: 2 show, 4 invalidate, 8 tip, 16 update, 32 close, 64 hide
	public static class ShowHideFlags
	{
		public const int show = 2;
		public const int iActivigtate = 8;
		public const int update = 16;
		public const int hide = 32;
		public const int minimize = 64;
	}
}
