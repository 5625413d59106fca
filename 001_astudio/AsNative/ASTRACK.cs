using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class ASTRACK
	{
		public static short AUDIO { get; set; }
	}
}
