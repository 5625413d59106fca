using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class ASState
	{
		public static int Closing { get; set; }
		public static int StateActive { get; set; }
		public static int StateRun { get; set; }
	}
}
