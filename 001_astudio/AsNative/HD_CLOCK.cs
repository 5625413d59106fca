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
		public static object HDCP_FPS { get; set; }
	}
}
