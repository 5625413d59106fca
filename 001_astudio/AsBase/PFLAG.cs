using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class PFLAG
	{
		public static sbyte LOOPABLE { get; set; }
		public static sbyte TIMER { get; set; }
	}
}
