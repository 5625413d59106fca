using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Performer
	{
		public static bool SaveProg(string p0) { throw new NotImplementedException(); }
	}
}
