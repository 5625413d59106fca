using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgEQ
	{
		public string HzOfBand(int p0) { throw new NotImplementedException(); }
	}
}
