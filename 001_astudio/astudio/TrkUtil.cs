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
		public static void EnsureTrackHasDrums(int p0) { throw new NotImplementedException(); }
		public static void EnsureTrackHasSynth(int p0) { throw new NotImplementedException(); }
		public static void EnsureTrackHasSynthFast(int p0) { throw new NotImplementedException(); }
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
		public static bool IsTrackVsti(int p0) { throw new NotImplementedException(); }
		public static string LoadVerseFromTrack(AsNative.ITrack p0, int p1, char p2, ref bool p3, int p4, ref int p5) { throw new NotImplementedException(); }
		public static void MergeTrack(AsNative.MidiSequence p0, int p1, AsNative.MidiSequence p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9) { throw new NotImplementedException(); }
		public static void MergeTrack1(AsNative.ITrack p0, AsNative.ITrack p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, ref int p9) { throw new NotImplementedException(); }
		public static int MERGETRACK_CopyAll { get; set; }
		public static int MERGETRACK_DEFAULT_Copy { get; set; }
		public static int MERGETRACK_DEFAULT_Paste { get; set; }
		public static void MidiEditPaste(int p0, astudio.Core p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void MidiEditPaste1(AsNative.ITrack p0, object p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void MoveTrackUpInList(int p0) { throw new NotImplementedException(); }
		public static void NotifyTrackIndexChange(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static int OTrkNonStartOfTrackEvent(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static void PasteAllTracks1(object p0, int p1, int p2, int p3) { throw new NotImplementedException(); }
		public static void RealtimeMidiPanVolFlush() { throw new NotImplementedException(); }
		public static bool ReplaceNotes(object p0, int p1, int p2, int p3, int p4, int p5) { throw new NotImplementedException(); }
		public static void SaveVerseToTrack(AsNative.ITrack p0, int p1, char p2, string p3, ref bool p4) { throw new NotImplementedException(); }
		public static void SetEndOfRest1(AsNative.ITrack p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void SetSynthBankProg(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void SetTieBreakEventsChan(ref AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static bool SetTrackAccents(int p0, int p1, int p2, int p3, int p4, int p5, bool p6) { throw new NotImplementedException(); }
		public static void SetTrackStaffStyle(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void SplitTrack(int p0) { throw new NotImplementedException(); }
		public static string Symbolic(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static string Track1stTime0Comment(int p0) { throw new NotImplementedException(); }
		public static void TrackAlignMeasures(int p0) { throw new NotImplementedException(); }
		public static void TrackAlignMeasures1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrackClefsMultStyles(int p0) { throw new NotImplementedException(); }
		public static void TrackClone(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackCreate(int p0, int p1) { throw new NotImplementedException(); }
		public static void TrackIndexUpdate(int p0, int p1, int p2, ref int p3) { throw new NotImplementedException(); }
		public static double TrackMsecShift(int p0) { throw new NotImplementedException(); }
		public static void TrackScaleTime(object p0, AsNative.ITrack p1, int p2, int p3) { throw new NotImplementedException(); }
		public static void TrackScaleTime(AsNative.MidiSequence p0, AsNative.ITrack p1, double p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void TrackSetOnMuteSoloState(int p0, int p1) { throw new NotImplementedException(); }
		public static bool TrackShownWithPercEditor(int p0) { throw new NotImplementedException(); }
		public static int TrackStaffStyleAt(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackStaffStyleAt1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static bool TrackSynthIsVsti(int p0) { throw new NotImplementedException(); }
		public static bool TrackSynthIsVstiSynth(int p0) { throw new NotImplementedException(); }
		public static void TransposeTrackTieBreakEvents(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5, int p6, bool p7) { throw new NotImplementedException(); }
		public static void TrkDelSel(int p0, astudio.Sel p1, bool p2, astudio.Core p3, object p4, int p5, int p6, bool p7) { throw new NotImplementedException(); }
		public static void TrkDelSel1(AsNative.ITrack p0, astudio.Sel p1, bool p2, object p3, astudio.ViewStaff p4, int p5, int p6, bool p7) { throw new NotImplementedException(); }
		public static bool TrkHasBadFormat(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrkSummary(int p0) { throw new NotImplementedException(); }
		public static int TrkSummary(int p0, ref int p1) { throw new NotImplementedException(); }
		public static void UpdateMidiTrackEnabled() { throw new NotImplementedException(); }
		public static void MergeTrack(object p0, int p1, object p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9) { throw new NotImplementedException(); }
		public static void TrkReverseEvents(dynamic p0, int p1, int p2, ref int p3) { throw new NotImplementedException(); }
	}
}
