using System;

namespace AsBase
{
	public enum PageKind
	{
		PG_OPT = (int)AsNative.MidiHandler.MidiMgr,
	}
}
