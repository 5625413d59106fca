using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class AUTO_MODES
	{
		public static int START_TO_END { get; set; }
	}
}
