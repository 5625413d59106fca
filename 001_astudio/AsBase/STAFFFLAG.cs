using System;

namespace AsBase
{
	// ViewStaff.m_flagsDrawStaff bits: 8 flushes the decorations at the end
	public enum STAFFFLAG
	{
		EndOfNotes = 8,
	}
}
