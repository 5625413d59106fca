using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class SHFLAG
	{
		public static int HideCancel { get; set; }
		public static int HideHide { get; set; }
		public static int HideNoCancel { get; set; }
		public static int NoReshow { get; set; }
		public static int Show { get; set; }
	}
}
