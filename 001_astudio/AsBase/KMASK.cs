using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class KMASK
	{
		public static int Alt { get; set; }
		public static int Ctrl { get; set; }
		public static int KeyUp { get; set; }
		public static int Shift { get; set; }
	}
}
