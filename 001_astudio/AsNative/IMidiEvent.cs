/*
 * Contract for one event in a track: its kind, two parameters, string parameter, index, ticks,
 * ticks before it and owning track, with most getters giving their result code in hr.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMidiEvent
	{
		int Clone(out AsNative.MidiEvent evClone);
		int GetIndex(out int hr);
		int GetKind(out int hr);
		int GetP1(out int hr);
		int GetP2(out int hr);
		string GetStringParam(out int hr);
		int GetTicks(out int hr);
		int GetTicksBefore(out int hr);
		AsNative.ITrack GetTrack(out int hr);
		int SeqSpecificKind();
		int SetTicksBefore(int ticksBefore);
		int State { get; }
		int TicksNoteDown(short iNote);
		int TrackOffset { get; }
	}
}
