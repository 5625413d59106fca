using System;

namespace AsNative
{
	// registry bits of the reverb dialog
	public static class RMEK
	{
		public static readonly object NO_REVERB_INTENSITY_WARNING = 245;
	}
}
