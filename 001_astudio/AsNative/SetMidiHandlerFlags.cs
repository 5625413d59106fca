/*
 * Options for SetMidiHandler as bits 1, 2 and 4, which combine in one value.
 */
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
		CheckMidiInState = 1,
		InitChanCountsAndPortInList = 2,
		RecomputeMidiInState = 4,
	}
}
