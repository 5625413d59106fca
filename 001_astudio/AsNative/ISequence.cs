/*
 * Contract for a MIDI sequence: loading and saving by path, tempo and time division; Midi calls
 * Rewind before walking the events of all tracks with GetNextEvent1.
 */
using System;

namespace AsNative
{
	public interface ISequence
	{
		int GetNextEvent1(ref int ticks, ref int evkind, ref int dw, ref short iTrack);
		void Load();
		int Modified { get; set; }
		string Path { get; set; }
		void Rewind();
		void Save();
		void SetTempoAt(int ticks, int tempo);
		int TimeDivision { get; set; }
		AsNative.Tracks Tracks { get; set; }
	}
}
