using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum REG_BIT
	{
		AUTOMATION_SHOW = 0,
		DRAW_WAVES_NOT_AUTOSCALE = 1,
		FULLSIZE_TRACKS_NOT_ZOOMED_OUT = 2,
		PAN_INT_127 = 3,
		SHOW_BOOK_HELP = 4,
		VU_DRAW_ON_REC_MON = 5,
	}
}
