using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class ResKindTrk
	{
		public static short TRK_TEMPO { get; set; }
	}
}
