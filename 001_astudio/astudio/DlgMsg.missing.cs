using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgMsg
	{
		public System.Windows.Forms.DialogResult ShowFormAt(int x, int y) { return ShowFormAt(new Point(x, y), ClientSize); }
		public static int ICON_I { get; set; }
		public static string InputBox(string p0, string p1) { throw new NotImplementedException(); }
	}
}
