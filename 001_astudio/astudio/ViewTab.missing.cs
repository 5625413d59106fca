using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewTab
	{
		public void StaffDraw(System.Drawing.Graphics p0) { throw new NotImplementedException(); }
	}
}
