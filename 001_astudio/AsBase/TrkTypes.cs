using System;

namespace AsBase
{
	// Track kinds (TrkUtil.TrackKind: 2 is audio)
	public static class TrkTypes
	{
		public const short TrkAudio = 2;
	}
}
