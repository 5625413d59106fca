using System;

namespace IAddins
{
	// Event kinds of IPtool.InEvent: the MIDI status byte in bits 8..15 (channel in bits 8..11),
	// as in the all-notes-off kind 0xB07B that PtoolSndMod sends itself.
	public enum RmidEvent
	{
		rmidiNoteOff = 0x8000,
		rmidiNoteOn = 0x9000,
		rmidiControlChange = 0xB000,
	}
}
