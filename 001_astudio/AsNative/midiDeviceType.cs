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
		kkMidiDevOut_WAVE = 0,
	}
}
