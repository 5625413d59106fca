using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewWav
	{
		public void ForceTrack(int p0) { throw new NotImplementedException(); }
	}
}
