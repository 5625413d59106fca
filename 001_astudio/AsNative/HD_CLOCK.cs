using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class HD_CLOCK
	{
		public const int HDCP_FPS = 1;	// clock parameter: external frame rate
	}
}
