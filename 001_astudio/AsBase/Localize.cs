using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class Localize
	{
		public static void CtrlAddItemIds(System.Windows.Forms.ComboBox p0, int p1) { throw new NotImplementedException(); }
		public static void SetCtrlCaptionIds(System.Windows.Forms.Button p0, int p1) { throw new NotImplementedException(); }
	}
}
