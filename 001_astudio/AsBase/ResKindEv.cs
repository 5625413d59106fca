using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class ResKindEv
	{
		public static int NULL_EV { get; set; }
	}
}
