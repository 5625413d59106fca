using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ShellUtil
	{
		public static string PathOfLinkTarget(string p0) { throw new NotImplementedException(); }
	}
}
