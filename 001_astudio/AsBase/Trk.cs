using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class Trk : AsNative.ITrack
	{
		public int ByteCount { get; set; }
		public int Chan { get; set; }
		public void CompareTimeSig(AsNative.ITrack p0, out int p1, out int p2, out int p3) { throw new NotImplementedException(); }
		public int DeleteBytes(int p0, int p1) { throw new NotImplementedException(); }
		public void EraseTrack() { throw new NotImplementedException(); }
		public int Event(int p0, int p1, out AsNative.MidiEvent p2) { throw new NotImplementedException(); }
		public int EventAtOffset(int p0, out AsNative.MidiEvent p1) { throw new NotImplementedException(); }
		public int EventCount { get; set; }
		public int FirstEvent(out AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public int FirstEvent1(int p0, out AsNative.MidiEvent p1) { throw new NotImplementedException(); }
		public int FirstEventOf(int p0, int p1, out AsNative.MidiEvent p2) { throw new NotImplementedException(); }
		public int Flags { get; set; }
		public System.IntPtr GetBytes(int p0, int p1, out int p2) { throw new NotImplementedException(); }
		public int Index { get; set; }
		public void InsertEvent(int p0, int p1, int p2, short p3, short p4, out int p5) { throw new NotImplementedException(); }
		public void InsertEventBefore(object p0, int p1, int p2, int p3, short p4, short p5, ref int p6) { throw new NotImplementedException(); }
		public int LastEvent(out AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public AsNative.PatchLib PatchLib { get; set; }
		public int PutBytes1(int p0, int p1, int p2, int p3) { throw new NotImplementedException(); }
		public int SplitTrack(AsNative.Tracks p0) { throw new NotImplementedException(); }
		public void Transpose(short p0) { throw new NotImplementedException(); }
		public int Version { get; set; }
		public object VoiceCount { get; set; }
	}
}
