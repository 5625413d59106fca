using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class REG_BITS
	{
		public static object F_NO_LOOPS_EDIT { get; set; }
	}
}
