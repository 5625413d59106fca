using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewSynthsAddin
	{
		// MIDI port flags (SynthMgr.GetPortFlag): 2048 marks a port disabled under ASIO
		// (IsMidiOutDevDisabled), 64 the saved feedback elimination; list flag 4 lists devices.
		public enum portflag
		{
			MIDIPORT_OUT_DEVIDS = 4,
			MIDIPORT_IN_REALTIME = 0,
			MIDIPORT_OUT_ELIMINATE_FEEDBACK = 64,
			MIDIPORT_OUT_DISABLE_FOR_ASIO = 2048,
			MIDIPORT_OUT_USES_MAPPER = MidiDeviceFlags.kfPortIsWaveMapper,	// set on a port of the MIDI mapper
		}
		// Synth flags (SynthMgr.GetSynthFlag), as Ports names them.
		public enum synthflag
		{
			SYNTHFLAG_CANT_ECHO_IN = 1,
			SYNTHFLAG_VSTI_HANDLES_PANVOL = 4,
		}
	}
}
