/*
 * Bit numbers 240 to 244, one apart and each boxed as an object; RMEK continues the run at 245.
 */
using System;

namespace AsNative
{
	// registry bits of the main window
	public static class SubIdx
	{
		public static readonly object fShowingSplash = 240;
		public static readonly object fCreateTrackWarningValid = 241;
		public static readonly object fCreateTrackWarningNewPos = 242;
		public static readonly object deceiMixerShowGM = 243;
		public static readonly object fZoomCtrlTrack = 244;
	}
}
