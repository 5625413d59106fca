using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class WOut
	{
		public static bool Open(int p0) { throw new NotImplementedException(); }
	}
}
