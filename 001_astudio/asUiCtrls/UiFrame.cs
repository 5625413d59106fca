using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace asUiCtrls
{
	public class UiFrame : System.Windows.Forms.Control
	{
		public static void SetDefaultColors(System.Drawing.Color p0, System.Drawing.Color p1) { throw new NotImplementedException(); }
	}
}
