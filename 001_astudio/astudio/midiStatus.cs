using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public enum midiStatus
	{
		MS_Done = 0,
		MS_NotSet = 1,
		MS_Ready = 2,
		MS_Running = 3,
		MS_StartPending = 4,
		MS_WaitVstiChange = 5,
		MS_off = 6,
		Pause = 7,
		STATUS_badState = 8,
		STATUS_mask = 9,
		STATUS_paused = 10,
		STATUS_playing = 11,
		STATUS_prerolled = 12,
		STATUS_prerolling = 13,
		STATUS_stopped = 14,
		Stop = 15,
		midiOff = 16,
		msMsecLatency = 17,
	}
}
