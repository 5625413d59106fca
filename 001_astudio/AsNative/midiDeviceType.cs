/*
 * Values for the type of an out device: 0 for MIDI, 1 for wave.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum midiDeviceType
	{
		kkMidiDevOut_MIDI = 0,
		kkMidiDevOut_WAVE = 1,
	}
}
