using System;

namespace AsBase
{
	// No MIDI channel (channels are 0..15)
	public enum ChanNotSpecified
	{
		kUntargeted = -1,
	}
}
