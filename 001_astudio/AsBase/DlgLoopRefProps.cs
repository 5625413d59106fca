using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class DlgLoopRefProps : System.Windows.Forms.Form
	{
		public bool ShowDlg(int p0, int p1, ref int p2, ref int p3, ref string p4, int p5) { throw new NotImplementedException(); }
	}
}
