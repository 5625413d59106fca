using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class FileVer
	{
		public static bool GetFileVerInfo(string p0, ref System.Diagnostics.FileVersionInfo p1) { throw new NotImplementedException(); }
	}
}
