/*
 * Three consecutive codes from 0: Active, MidiInDefault and SetMidiHandler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum UlcProfMidi0
	{
		Active = 0,
		MidiInDefault = 1,
		SetMidiHandler = 2,
	}
}
