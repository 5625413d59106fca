using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// Port flag bits the program keeps per MIDI out port (above the low bits it uses by number)
	public static class MidiDeviceFlags
	{
		public const int kfPortFBypassPlayback = 0x8000;
		public const int kfPortFDisableSeqPlayback = 0x10000;
		public const int kfPortIsMicrosoftSynth = 0x80000;
		public const int kfPortIsSfontDev = 0x40000;
		public const int kfPortIsWaveMapper = 0x20000;
		public const int kfPortJustBumped = 0x4000;
		public const int kfPortJustSynced = 0x2000;
		public const int kfPortSynced = 0x1000;
	}
}
