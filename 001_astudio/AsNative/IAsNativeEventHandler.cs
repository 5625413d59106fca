using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// What the engine tells the program (Core): MIDI in, clicks, its timer, end of playing, progress, flags
	public interface IAsNativeEventHandler
	{
		void Handle_MidiEvent(int idevidIn, int msecSinceRecStarted, int dwEvent);
		void Handle_MetronomeClick();
		void Handle_Timer();
		void Handle_DonePlayingWave();
		void Handle_DonePlayingMidi();
		void Handle_MidiLongEvent();
		void Handle_Progress(short percent);
		void Handle_MidiSlaveSmptePos(int msecPos);
		void Handle_PlayerPianoEvent();
		void Handle_EventFlags();
		void Handle_EffectAutomation(int tagEffect, int index, float value);
	}
}
