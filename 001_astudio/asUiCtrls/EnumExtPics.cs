using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace asUiCtrls
{
	public static class EnumExtPics
	{
		public static int gear { get; set; }
		public static int none { get; set; }
	}
}
