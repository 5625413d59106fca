using System;

namespace AsBase
{
	// Track kinds (TrkUtil.TrackKind: 0 notes, 1 drums, 2 audio)
	public enum TRKKIND
	{
		TRKKIND_NoteTrack = 0,
		TRKKIND_Melody = 0,
		TRKKIND_DrumKit = 1,
		TRKKIND_Percussion = 1,
		TRKKIND_ControlTrack = 3,
	}
}
