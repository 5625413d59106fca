using System;
using AsBase;
using AsNative;

namespace astudio
{
	partial class SynthMgr
	{
		// Sequencer-specific chunks of track 1 that hold the synths' channel and zone maps.
		public enum chunkKind { chSynths = 1, chChanMap = 33, chZoneMap = 34 }

		// Device id of a device name: MIDI out ids count the mapper as 0 (MidiNameOut), MIDI in and
		// audio ids from 0; with fUnique the name is as MidiNameOutUnique gives it. -1 when none has it.
		public static int DevIdOfName(string devNameDesired, bool fIn, bool fMidi, bool fUnique)
		{
			if (string.IsNullOrEmpty(devNameDesired))
				return -1;
			int cDev = fMidi ? (fIn ? m_cMidiInDevices : m_cMidiOutDevices)
				: (fIn ? Wvm.WaveInDeviceCount() : Wvm.WaveOutDeviceCount());
			for (int iDev = 0; iDev < cDev; iDev++)
			{
				string strName = !fMidi ? (fIn ? Wvm.WaveNameIn(iDev) : Wvm.WaveNameOut(iDev))
					: fIn ? MidiNameIn(iDev) : fUnique ? MidiNameOutUnique(iDev) : MidiNameOut(iDev);
				if (strName == devNameDesired)
					return iDev;
			}
			return -1;
		}

		// SetupDuplex bit of the MIDI in with MIDI out conflict (DuplexTest)
		public const int DUPLEX_CM_MidiAllowStart = 64;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int ERR_NoFreeChanForInstrument = 3104;
		public const int ERR_SetChanOrPort = 3105;
		// MidiOutPortType.flags bits beside PRTFLG and MidiDeviceFlags: opened for MIDI in echo; programs synced,
		// the bit ResyncPort clears so that SyncPortChanProgs sends them again
		public const int fMidiOutInput = 32;
		public const short fMidiOutSynced = MidiDeviceFlags.kfPortJustSynced;
		// synth flags: 1 software synth, 2 flag 1 computed, 4 no echo of the active track's notes
		public const int fSynthEchoNotify = 4;
		public const int LOGSYN_MacroRemote = 29;
		// MIDI macro actions, in the order of m_rgMidiMacroActionName
		public const int MacroErase = 0;	// the Play tape button
		public const int MacroRec = 1;
		public const int MacroRew = 2;
		public const int MacroEraseSong = 3;
		public const int MacroDelNote = 4;
		public const int MacroDelEditKey = 5;
		public const int MacroNextStep = 6;
		public const int MacroVolumeValue = 7;
		public const int MacroPlay = 8;
		public const int MacroStop = 9;
		public const int MacroMC = 10;
		// DlgSelInstr map styles
		public const int MapStyleChanAuto = 0;
		public const int MapStyleChanAllowNone = 1;
		// event kinds: control change, and a remote control (iParm1 its id)
		public const int MIDICONTROL = 0xB000;
		public const int MIDIREMOTE = 0xB0FF;
		// handler 14: a control is picked (DlgSelControl); 15: a routing is learned (MidiRoute)
		public const int MidiHandlerExc = 14;
		public const int MidiHandlerRemAutomationForExc = 15;
		public const int MM_CTRL_LocalControlOnOff = 122;

		// The notes sounded together on the active track's synth and channel for msecDur
		public static void PlayNotes(int[] rgiNotes, int[] rgiVol, int cNotes, int flags, int msecDur)
		{
			for (int i = 0; i < cNotes; i++)
				PlayNote(rgiNotes[i], ChanActiveTrack(), Core.TrackActive(), rgiVol[i], msecDur);
		}

		// Profile test flags that keep MIDI in closed: half duplex with MIDI out, with audio out
		public const int PROFBIT_DisableMidInOut = Profile.TFLAG_HalfDuplexMIDI;
		public const int PROFBIT_DisableMidInWaveout = Profile.TFLAG_HalfDuplexMidiInWaveOut;
		public const int PROFBIT_DisableMidIn = PROFBIT_DisableMidInOut | PROFBIT_DisableMidInWaveout;
		// US-428 faders as remote ids below the automation's own (-1 volume, -2 pan, -3 synth)
		public const int RmPort_US428_BASE = 16;
		public const int RsB_UIDisableSwipeAndAutoSense = 227;
		public const short TrackKindAudio = AsNative.TrackKind.Audio;
		// The General MIDI family of each group of eight programs (m_rgFamily's order)
		static SynthMgr()
		{
			m_rgGmPatchFamily = new patchFamilyValues[16];
			for (int i = 0; i < 16; i++)
				m_rgGmPatchFamily[i] = (patchFamilyValues)i;
		}
		public enum MIDI_HANDLER
		{
			UIMIDI_AUTOMATION = 14,
		}
	}
}
