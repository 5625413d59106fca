/*
 * Contract for one MIDI track: its raw bytes read, written and deleted by offset, its events
 * reached by index, offset, kind or as first and last, event insertion, transposing, splitting and
 * erasing, plus channel, counts, flags, version and patch library.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface ITrack
	{
		int ByteCount { get; set; }
		int Chan { get; }
		void CompareTimeSig(AsNative.ITrack trkOther, out int ticks, out int timeSig1, out int timeSig2);
		int DeleteBytes(int off, int cb);
		void EraseTrack();
		int Event(int iEvent, int mode, out AsNative.MidiEvent ev);
		int EventAtOffset(int offset, out AsNative.MidiEvent ev);
		int EventCount { get; }
		int FirstEvent(out AsNative.MidiEvent ev);
		int FirstEvent1(int mode, out AsNative.MidiEvent ev);
		int FirstEventOf(int kind, int at, out AsNative.MidiEvent ev);
		/// <summary>
		/// Bit 1 is the play bit: Midi.Preroll skips the events of tracks where it is clear.
		/// </summary>
		int Flags { get; set; }
		System.IntPtr GetBytes(int off, int cb, out int cbRead);
		int Index { get; set; }
		void InsertEvent(int evkindUse, int ticks, int evkind, short iParm1, short iParm2, out int offNew);
		void InsertEventBefore(object evFrom, int ticksPrev, int ticks, int evkind, short iParm1, short iParm2, ref int offNew);
		int LastEvent(out AsNative.MidiEvent ev);
		AsNative.PatchLib PatchLib { get; set; }
		int PutBytes1(int h, int off, int reserved, int cb);
		int SplitTrack(AsNative.Tracks tracks);
		void Transpose(short cSteps);
		int Version { get; set; }
		int VoiceCount { get; }
	}
}
