namespace AsNative
{
	public enum MidiHandler
	{
		AppDefined, AppDefinedMidiInPortsRoutOut, AutomationWavesEdit, MacroKeyPad, MidiClock, MidiClock_MidiOut, MidiMgr,
		MidiOutput, Performer, PianoRollWindow, RtInput_ActiveTracksSynth, RtInput_MidiOut, SyncInput_MidiOut, SyncInput_MidiThru,
	}
}
