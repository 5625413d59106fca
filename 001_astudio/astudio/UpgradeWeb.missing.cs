using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UpgradeWeb
	{
		public static dynamic modWinInet { get; set; }
	}
}
