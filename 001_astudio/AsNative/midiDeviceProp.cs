using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum midiDeviceProp
	{
		MDP_NAME = 0,
		dwOptions = 1,
		kiDevOut_NAME = 2,
		kiDevOut_SUBTYPE = 3,
		kiDevOut_TECHNOLOGY = 4,
		kiDevOut_TYPE = 5,
		midiAudioChannelMask = 6,
		midiAudioPolyphony = 7,
		midiAudioVoices = 8,
		midiAudioVolumeSupport = 9,
	}
}
