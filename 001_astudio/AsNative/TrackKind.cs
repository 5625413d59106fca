using System;

namespace AsNative
{
	// track kinds as TrkUtil.TrackKind returns them: 0 notes, 1 percussion, 2 audio
	public static class TrackKind
	{
		public const short Audio = 2;
		public const short kTrackVstBus = 4;
	}
}
