using System;

namespace AsBase
{
	// Meta event kinds (MIDI: 0x7F sequencer specific)
	public enum MetaKind
	{
		META_TrackerKind = 127,
	}
}
