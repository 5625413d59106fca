using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class AsMsg
	{
		public static int ERR_CANT_SET_UP_SBANKS { get; set; }
	}
}
