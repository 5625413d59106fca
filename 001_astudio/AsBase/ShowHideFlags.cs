using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class ShowHideFlags
	{
		public const int hide = 0;
		public const int iActivigtate = 1;
		public const int minimize = 2;
		public const int show = 3;
		public const int update = 4;
	}
}
