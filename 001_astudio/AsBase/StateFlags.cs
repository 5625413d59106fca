using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class StateFlags
	{
		public static int STATE_EDIT { get; set; }
	}
}
