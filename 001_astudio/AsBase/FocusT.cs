using System;

namespace AsBase
{
	// Focus ids of MDI.SetFocusCutCopy (Core.iWaveForm + n)
	public static class FocusT
	{
		public const int EditTrackWave = 2;
	}
}
