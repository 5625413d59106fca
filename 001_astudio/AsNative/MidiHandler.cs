namespace AsNative
{
	// The numbers SynthMgr.HandleMidiEvent1 dispatches on; -1 asks for the default of the moment, 0..4 are the defaults.
	// AutomationWavesEdit, RtInput_MidiOut and SyncInput_MidiThru are only compared, set by no caller. MidiMgr is the
	// Test MIDI Connections page's (13): it listens on every MIDI in device and sends to every out port.
	public enum MidiHandler
	{
		AppDefined = -1, MidiClock, MidiClock_MidiOut, RtInput_ActiveTracksSynth, SyncInput_MidiOut, MacroKeyPad,
		AppDefinedMidiInPortsRoutOut, MidiOutput = 7, PianoRollWindow, Performer = 10, MidiMgr = 13,
		AutomationWavesEdit = 16, RtInput_MidiOut, SyncInput_MidiThru,
	}
}
