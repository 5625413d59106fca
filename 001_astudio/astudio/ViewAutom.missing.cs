using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewAutom
	{
		public void MouseEvent(int p0, System.Windows.Forms.MouseEventArgs p1) { throw new NotImplementedException(); }
		public void PaintGraph(System.Drawing.Graphics p0) { throw new NotImplementedException(); }
		public void ResetTrackToConst() { throw new NotImplementedException(); }
	}
}
