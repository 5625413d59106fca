using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace asUiCtrls
{
	public static class EnumSliderStyle
	{
		public static int ARW_HORZ { get; set; }
	}
}
