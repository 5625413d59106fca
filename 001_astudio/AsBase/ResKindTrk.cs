using System;

namespace AsBase
{
	// Track kinds (TrkUtil.TrackKind: 0 notes, 1 drums, 2 audio)
	public static class ResKindTrk
	{
		public const short TRK_TEMPO = 4;
	}
}
