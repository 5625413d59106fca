using System;

namespace AsBase
{
	// Registry bits (RegUtilAs.TestRegBit); PAN_INT_127 is the 0..127 scale bit (53)
	public enum REG_BIT
	{
		AUTOMATION_SHOW = 69,
		DRAW_WAVES_NOT_AUTOSCALE = 57,
		FULLSIZE_TRACKS_NOT_ZOOMED_OUT = 70,
		PAN_INT_127 = 53,
		SHOW_BOOK_HELP = 73,
		VU_DRAW_ON_REC_MON = 76,
	}
}
