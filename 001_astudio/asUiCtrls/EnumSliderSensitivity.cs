using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace asUiCtrls
{
	public static class EnumSliderSensitivity
	{
		public static int NORMAL { get; set; }
	}
}
