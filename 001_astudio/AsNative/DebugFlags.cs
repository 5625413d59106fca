/*
 * Each constant is a distinct single bit, from 0x10000 up to 0x200000, so the flags can be ORed
 * into one mask and each can be tested on its own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// Profile debug flag bits (Profile.TestFlag)
	public static class DebugFlags
	{
		public const int kfFEnableMapperWithSynthAndRewire = 0x200000;
		public const int kfFEnableMidiInWithSynthAndRewire = 0x40000;
		public const int kfFEnableWaveInWithSynthAndRewire = 0x100000;
		public const int kfFEnableWaveOutWithSynthAndRewire = 0x80000;
		public const int kfFNoMidiIn = 0x10000;
		public const int kfFNoMidiOut = 0x20000;
	}
}
