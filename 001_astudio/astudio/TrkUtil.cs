using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public static partial class TrkUtil
	{
		public static void SplitTrack(int p0) { throw new NotImplementedException(); }
	}
}
