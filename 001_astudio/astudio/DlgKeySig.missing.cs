using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgKeySig
	{
		public void ComboMode_SelectedIndexChanged(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void ShowDlg(int* p0, System.Drawing.Point p1, int p2) { throw new NotImplementedException(); }
	}
}
