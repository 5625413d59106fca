using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	// The MIDI engine's state (Midi.SetStatus/GetStatus): 0 off, 1 stopped, 2 paused, 3 prerolling, 4 prerolled, 5 playing
	public enum midiStatus
	{
		/// <summary>
		/// Names sharing a value are the same constant; a switch may list only one of them.
		/// </summary>
		MS_off = 0,
		midiOff = 0,
		None = 0,
		MS_WaitVstiChange = 0,
		msMsecLatency = 0,
		MS_Done = 1,
		MS_NotSet = 1,
		Stop = 1,
		STATUS_stopped = 1,
		MS_Ready = 2,
		Pause = 2,
		STATUS_paused = 2,
		MS_StartPending = 3,
		STATUS_prerolling = 3,
		STATUS_prerolled = 4,
		MS_Running = 5,
		STATUS_playing = 5,
		/// <summary>
		/// Neither 0xFF nor -1 is one of the 0-5 states.
		/// </summary>
		STATUS_mask = 0xFF,
		STATUS_badState = -1,
	}
}
