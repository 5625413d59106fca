using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// Device technology (property 4 of an out device), as the MOD_ values of MIDIOUTCAPS
	public static class midiDeviceTechnology
	{
		public const int kkMidiDevOut_MAPPER = 5;
		public const int kkMidiDevOut_SYNTH = 2;
		public const int kkMidiDevOut_WAVEMAPPER = 7;
	}
}
