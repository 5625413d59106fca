using System;

namespace IAddins
{
	// Transport state passed to IPtool.StateChange: Performer stops with 0, then starts in two
	// phases, 1 then 2.
	public enum EToolState
	{
		TOS_stopped = 0,
		TOS_paused = 1,
		TOS_playing = 2,
	}
}
