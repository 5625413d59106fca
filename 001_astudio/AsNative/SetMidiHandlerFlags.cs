using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum SetMidiHandlerFlags
	{
		CheckMidiInState = 0,
		InitChanCountsAndPortInList = 1,
		RecomputeMidiInState = 2,
	}
}
