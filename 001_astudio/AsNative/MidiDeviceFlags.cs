using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class MidiDeviceFlags
	{
		public static int kfPortFBypassPlayback { get; set; }
		public static int kfPortFDisableSeqPlayback { get; set; }
		public static int kfPortIsMicrosoftSynth { get; set; }
		public static int kfPortIsSfontDev { get; set; }
		public static int kfPortIsWaveMapper { get; set; }
		public static int kfPortJustBumped { get; set; }
		public static int kfPortJustSynced { get; set; }
		public static int kfPortSynced { get; set; }
	}
}
