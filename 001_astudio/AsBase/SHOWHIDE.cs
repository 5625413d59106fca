using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class SHOWHIDE
	{
		public static int Hide { get; set; }
		public static int Show { get; set; }
		public static int TipOnce { get; set; }
	}
}
