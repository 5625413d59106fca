using System;

namespace asUiCtrls
{
	// Picture shown on a slider (Slider.Image); the pictures themselves are not drawn here.
	public static class EnumExtPics
	{
		public const int none = 0;
		public const int gear = 3;
	}
}
