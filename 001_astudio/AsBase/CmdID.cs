using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class CmdID
	{
		public static int WM_KEYDOWN { get; set; }
		public static int WM_KEYUP { get; set; }
	}
}
