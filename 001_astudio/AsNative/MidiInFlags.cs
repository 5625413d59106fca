/*
 * Two distinct bit values for MIDI input flags, so they can be combined.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum MidiInFlags
	{
		kfInDevIn = 2,
		kfInDevRestartMaster = 1,
	}
}
