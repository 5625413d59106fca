using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class MidiEvent : AsNative.IMidiEvent
	{
		public int AdvanceToNext(int p0) { throw new NotImplementedException(); }
		public int AdvanceToNextEvent() { throw new NotImplementedException(); }
		public int Clone(out AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public void Clone1(out AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public int DeleteEvent() { throw new NotImplementedException(); }
		public static int flagValid { get; set; }
		public int GetChan(out int p0) { throw new NotImplementedException(); }
		public int GetDuration(out int p0) { throw new NotImplementedException(); }
		public int GetIndex(out int p0) { throw new NotImplementedException(); }
		public int GetKind(out int p0) { throw new NotImplementedException(); }
		public int GetP1(out int p0) { throw new NotImplementedException(); }
		public int GetP2(out int p0) { throw new NotImplementedException(); }
		public string GetStringParam(out int p0) { throw new NotImplementedException(); }
		public int GetTicks(out int p0) { throw new NotImplementedException(); }
		public int GetTicksBefore(out int p0) { throw new NotImplementedException(); }
		public AsNative.ITrack GetTrack(out int p0) { throw new NotImplementedException(); }
		public static int MIDIT_NOTEOFF { get; set; }
		public static int MIDIT_NOTEON { get; set; }
		public static int MIDIT_TEXTEVENT { get; set; }
		public int SeqSpecificKind() { throw new NotImplementedException(); }
		public int SetChan(short p0) { throw new NotImplementedException(); }
		public void SetP1(out int p0, short p1) { throw new NotImplementedException(); }
		public void SetP2(out int p0, short p1) { throw new NotImplementedException(); }
		public int SetTicksBefore(int p0) { throw new NotImplementedException(); }
		public int State { get; set; }
		public int TicksNoteDown(short p0) { throw new NotImplementedException(); }
		public int TrackOffset { get; set; }
	}
}
