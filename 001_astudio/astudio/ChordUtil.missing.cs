using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ChordUtil
	{
		public static void FillNoteNames(System.Windows.Forms.ComboBox p0, int p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void FindChords(AsNative.ITrack p0, int[] p1, int[] p2, int p3, int p4, int p5, ref AsNative.MidiEvent p6) { throw new NotImplementedException(); }
		public static astudio.Chord HarmonizeOld(int p0, astudio.Chord p1, int p2, int p3) { throw new NotImplementedException(); }
		public static int IStaffOfNote(int p0, int p1) { throw new NotImplementedException(); }
		public static string NameOfKey(int p0, bool p1) { throw new NotImplementedException(); }
		public static string NameOfNote1(int p0, int p1, short* p2, int p3) { throw new NotImplementedException(); }
	}
}
