using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class EV
	{
		public static int NOTE_ON { get; set; }
	}
}
