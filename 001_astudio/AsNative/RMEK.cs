using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class RMEK
	{
		public static object NO_REVERB_INTENSITY_WARNING { get; set; }
	}
}
