using System;

namespace asUiCtrls
{
	// Slider.Sensitivity: drag speed, NORMAL moves the whole range over the track length.
	public static class EnumSliderSensitivity
	{
		public const int NORMAL = 50;
	}
}
