using System;

namespace AsBase
{
	public class AsMgr
	{
		// Program states (astudio.g.State()): work on an open sound file goes on up to Running.
		public static class PROCSTATE
		{
			public const int SoundFileOpen = 1;
		}
	}
}
