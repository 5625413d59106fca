using System;

namespace AsBase
{
	// ShowHide flags of the forms: 1 no reshow of the active page, 2 show, 4 invalidate, 8 tip, 16 update, 32 close, 64 hide
	public static class ShowHideFlags
	{
		public const int show = 3;		// shown by the layout: no reshow of a page already active
		public const int iActivigtate = 8;
		public const int update = 16;
		public const int hide = 32;
		public const int minimize = 64;
	}
}
