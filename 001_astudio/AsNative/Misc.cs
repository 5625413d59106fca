using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class Misc
	{
		public static int AS_E_MM_WINDOW_NOT_OPEN { get; set; }
		public static int AS_HRESULT_FROM_WIN32_DEVICE_IN_USE { get; set; }
		public static int S_OK { get; set; }
	}
}
