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
		// File menu items of the recent files (MDI.RecentFileListLoad tags them 21 + i).
		public const int mruMin = 21;
		public const int mruMax = 30;
	}
}
