using System;

namespace asUiCtrls
{
	// Slider.Style: 0 is the plain arrow-thumb slider every dialog uses (Autom lays out style 1
	// as a square knob).
	public static class EnumSliderStyle
	{
		public const int ARW_HORZ = 0;
	}
}
