using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class FileUtil
	{
		public static bool FileExists(string p0) { throw new NotImplementedException(); }
		public static int mruMax { get; set; }
		public static int mruMin { get; set; }
	}
}
