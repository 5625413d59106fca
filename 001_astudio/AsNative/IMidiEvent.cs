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
		int Clone(out AsNative.MidiEvent p0);
		int GetIndex(out int p0);
		int GetKind(out int p0);
		int GetP1(out int p0);
		int GetP2(out int p0);
		string GetStringParam(out int p0);
		int GetTicks(out int p0);
		int GetTicksBefore(out int p0);
		AsNative.ITrack GetTrack(out int p0);
		int SeqSpecificKind();
		int SetTicksBefore(int p0);
		int State { get; }
		int TicksNoteDown(short p0);
		int TrackOffset { get; }
	}
}
