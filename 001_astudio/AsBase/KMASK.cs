using System;

namespace AsBase
{
	// Bits of the shift/alt/ctrl state handed to the key handlers (UiCtrl.ShiftAltCtrlOf).
	public static class KMASK
	{
		public const int Shift = 0x1;
		public const int Ctrl = 0x2;
		public const int Alt = 0x4;
		public const int KeyUp = 0x8;
	}
}
