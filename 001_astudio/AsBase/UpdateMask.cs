using System;

namespace AsBase
{
	// Pending update bits of Core.m_maskUpdate1 (Core.UpdateTapeButtons, InvalidateCueList)
	public enum UpdateMask
	{
		TapeButtons = 16,
		Cues = 2048,
	}
}
