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
		void CompareTimeSig(AsNative.ITrack p0, out int p1, out int p2, out int p3);
		int DeleteBytes(int p0, int p1);
		void EraseTrack();
		int Event(int p0, int p1, out AsNative.MidiEvent p2);
		int EventAtOffset(int p0, out AsNative.MidiEvent p1);
		int EventCount { get; }
		int FirstEvent(out AsNative.MidiEvent p0);
		int FirstEvent1(int p0, out AsNative.MidiEvent p1);
		int FirstEventOf(int p0, int p1, out AsNative.MidiEvent p2);
		int Flags { get; set; }
		System.IntPtr GetBytes(int p0, int p1, out int p2);
		int Index { get; set; }
		void InsertEvent(int p0, int p1, int p2, short p3, short p4, out int p5);
		void InsertEventBefore(object p0, int p1, int p2, int p3, short p4, short p5, ref int p6);
		int LastEvent(out AsNative.MidiEvent p0);
		AsNative.PatchLib PatchLib { get; set; }
		int PutBytes1(int p0, int p1, int p2, int p3);
		int SplitTrack(AsNative.Tracks p0);
		void Transpose(short p0);
		int Version { get; set; }
		int VoiceCount { get; }
	}
}
