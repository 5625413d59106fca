using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgRampProps
	{
		public void GraphPict_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) { throw new NotImplementedException(); }
		public void ShowDlg(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5) { throw new NotImplementedException(); }
	}
}
