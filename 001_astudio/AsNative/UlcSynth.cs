/*
 * Three codes, numbered 0 to 2 in the order they are declared.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum UlcSynth
	{
		MidiInAlreadyClosed = 0,
		MsgCannotOpenMidiInDevice = 1,
		ReleaseStudioHints = 2,
	}
}
