using System;

namespace AsBase
{
	// Track index meaning all tracks (track indices are >= 0, -1 is none)
	public static class GLOBALS
	{
		public const int TRACKALL = -2;
	}
}
