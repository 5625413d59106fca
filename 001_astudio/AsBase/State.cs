using System;

namespace AsBase
{
	// Program states (g.State())
	public static class State
	{
		public const int SONG_LOADED = 1;
	}
}
