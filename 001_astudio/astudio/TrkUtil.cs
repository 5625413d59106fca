using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public static partial class TrkUtil
	{
		public static int ClefsOfStyle(int p0) { throw new NotImplementedException(); }
		public static void ConvertTimeFromSwing(ref int p0, ref int p1) { throw new NotImplementedException(); }
		public static void ConvertTimeToSwing(ref int p0, ref int p1, AsNative.ITrack p2) { throw new NotImplementedException(); }
		public static void DeleteExtraEndOfRests(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static void DeleteExtraEndOfRests1(AsNative.ITrack p0, bool p1) { throw new NotImplementedException(); }
		public static string DrumName(int p0, byte p1) { throw new NotImplementedException(); }
		public static string EventName(int p0) { throw new NotImplementedException(); }
		public static string EvSymbolic(AsNative.MidiEvent p0, ref bool p1) { throw new NotImplementedException(); }
		public static string GetLineFromStr(int p0, string p1, ref bool p2) { throw new NotImplementedException(); }
		public static void GetLineFromStr1(int p0, string p1, ref int p2, ref int p3) { throw new NotImplementedException(); }
		public static int GetNoteFlagsAndLyricEv(int p0, AsNative.MidiEvent p1, ref string p2, ref string p3) { throw new NotImplementedException(); }
		public static bool GetStaccato(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static bool GetStaccatoEv(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void InsertChordLabel(AsNative.ITrack p0, int p1, string p2) { throw new NotImplementedException(); }
		public static void InsertDecoration1(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5, int p6) { throw new NotImplementedException(); }
		public static void InsertEndOfRest(int p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void InsertEndOfRest1(AsNative.ITrack p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void InsertLyric(AsNative.ITrack p0, int p1, int p2, ref string p3, ref string p4, ref string p5) { throw new NotImplementedException(); }
		public static int InsertTieBreak1(AsNative.ITrack p0, int p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void InsertUpBeat(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static bool IsInstIn(AsNative.ITrack p0, int p1, int p2, int p3, int p4, bool p5) { throw new NotImplementedException(); }
		public static bool IsNoteIn1(AsNative.ITrack p0, int p1, int p2, int p3, object p4, bool p5) { throw new NotImplementedException(); }
		public static string LoadVerseFromTrack(AsNative.ITrack p0, int p1, char p2, ref bool p3, int p4, ref int p5) { throw new NotImplementedException(); }
		public static void SaveVerseToTrack(AsNative.ITrack p0, int p1, char p2, string p3, ref bool p4) { throw new NotImplementedException(); }
		public static void SetEndOfRest1(AsNative.ITrack p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void SetTieBreakEventsChan(ref AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static bool SetTrackAccents(int p0, int p1, int p2, int p3, int p4, int p5, bool p6) { throw new NotImplementedException(); }
		public static void SetTrackStaffStyle(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void SplitTrack(int p0) { throw new NotImplementedException(); }
		public static string Symbolic(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static string Track1stTime0Comment(int p0) { throw new NotImplementedException(); }
		public static void TrackAlignMeasures(int p0) { throw new NotImplementedException(); }
		public static void TrackAlignMeasures1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrackClefsMultStyles(int p0) { throw new NotImplementedException(); }
		public static int TrackStaffStyleAt(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackStaffStyleAt1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static void TransposeTrackTieBreakEvents(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5, int p6, bool p7) { throw new NotImplementedException(); }
		public static bool TrkHasBadFormat(AsNative.ITrack p0) { throw new NotImplementedException(); }
	}
}
