using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class DebugFlags
	{
		public static int kfFEnableMapperWithSynthAndRewire { get; set; }
		public static int kfFEnableMidiInWithSynthAndRewire { get; set; }
		public static int kfFEnableWaveInWithSynthAndRewire { get; set; }
		public static int kfFEnableWaveOutWithSynthAndRewire { get; set; }
		public static int kfFNoMidiIn { get; set; }
		public static int kfFNoMidiOut { get; set; }
	}
}
