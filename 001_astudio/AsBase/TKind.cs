using System;

namespace AsBase
{
	// Track kinds (TrkUtil.TrackKind: 2 is audio)
	public enum TKind
	{
		tkTrkWave = 2,
	}
}
