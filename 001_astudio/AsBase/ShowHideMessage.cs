using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class ShowHideMessage
	{
		public static int HideOnly { get; set; }
		public static int ShowOnly { get; set; }
	}
}
