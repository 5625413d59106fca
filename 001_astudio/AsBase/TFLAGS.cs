using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class TFLAGS
	{
		public static int HEARTBEAT { get; set; }
		public static int KEY_MAJ { get; set; }
		public static int KEY_UP { get; set; }
		public static int T_NEW_TOOL { get; set; }
		public static int T_NO_CHG { get; set; }
		public static int T_SELECTED { get; set; }
	}
}
