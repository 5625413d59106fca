using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class midiDeviceTechnology
	{
		public const int kkMidiDevOut_MAPPER = 0;
		public const int kkMidiDevOut_SYNTH = 1;
		public const int kkMidiDevOut_WAVEMAPPER = 2;
	}
}
