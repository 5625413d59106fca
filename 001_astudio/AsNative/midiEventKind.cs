using System;

namespace AsNative
{
	// the controller an event of the track pan/volume dialog changes
	public enum midiEventKind
	{
		mcTrackVol = 7,
		mcTrackPan = 10,
	}
}
