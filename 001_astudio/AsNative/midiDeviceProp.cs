using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// Device properties: 0 name, then as in MIDIOUTCAPS (1 manufacturer .. 8 support), 9 type and 10 subtype
	public enum midiDeviceProp
	{
		MDP_NAME = 0,
		kiDevOut_NAME = 0,
		kiDevOut_TECHNOLOGY = 4,
		midiAudioVoices = 5,
		midiAudioPolyphony = 6,
		midiAudioChannelMask = 7,
		midiAudioVolumeSupport = 8,
		dwOptions = 8,
		kiDevOut_TYPE = 9,
		kiDevOut_SUBTYPE = 10,
	}
}
