using System;

namespace AsBase
{
	public enum PageKind
	{
		PG_OPT = 11,	// the Options page's MIDI handler (SynthMgr.HandleMidiEvent1 hands it the MIDI events)
	}
}
