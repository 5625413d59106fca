using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public static class TrkUtil
	{
		public static void AssertValidTrack(int p0) { throw new NotImplementedException(); }
		public static object ATTR_COMMENT { get; set; }
		public static object ATTR_COPYRIGHT { get; set; }
		public static object ATTR_INSTRUMENT { get; set; }
		public static object ATTR_TRACKNAME { get; set; }
		public static short BankProg(int p0, int p1) { throw new NotImplementedException(); }
		public static void ChangeTrackVolByPercent(int p0, float p1) { throw new NotImplementedException(); }
		public static string ChanName(int p0) { throw new NotImplementedException(); }
		public static int ClefsOfStyle(int p0) { throw new NotImplementedException(); }
		public static void CompressAllTracks() { throw new NotImplementedException(); }
		public static void ConvertTimeFromSwing(ref int p0, ref int p1) { throw new NotImplementedException(); }
		public static void ConvertTimeToSwing(ref int p0, ref int p1, AsNative.ITrack p2) { throw new NotImplementedException(); }
		public static bool CopyAllTracks1(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void DecodeBankProg(int p0, ref int p1, ref int p2) { throw new NotImplementedException(); }
		public static void DeleteAllSeqSpecificEvents(int p0, int p1) { throw new NotImplementedException(); }
		public static void DeleteExtraEndOfRests(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static void DeleteExtraEndOfRests1(AsNative.ITrack p0, bool p1) { throw new NotImplementedException(); }
		public static void DeleteNoteOnOffEvents(ref AsNative.MidiEvent p0, bool p1) { throw new NotImplementedException(); }
		public static dynamic DeleteTrackFlags { get; set; }
		public static void DeleteTrackMenu(int p0) { throw new NotImplementedException(); }
		public static bool DoesTrackSwing(object p0) { throw new NotImplementedException(); }
		public static string DrumName(int p0, byte p1) { throw new NotImplementedException(); }
		public static bool EditTrackInsDelTimeMenu(int p0, astudio.Sel p1) { throw new NotImplementedException(); }
		public static void EnsureTrackHasBankProg(int p0) { throw new NotImplementedException(); }
		public static int EnsureTrackHasChan(int p0, int p1) { throw new NotImplementedException(); }
		public static void EnsureTrackHasDrums(int p0) { throw new NotImplementedException(); }
		public static void EnsureTrackHasName(int p0) { throw new NotImplementedException(); }
		public static void EnsureTrackHasSynth(int p0) { throw new NotImplementedException(); }
		public static void EnsureTrackHasSynthFast(int p0) { throw new NotImplementedException(); }
		public static void EraseTrack(int p0, int p1) { throw new NotImplementedException(); }
		public static void EraseTrack1(int p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void EvAdvanceToLastEventAtThisTime(ref AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static bool EvAdvanceToNext(ref AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static bool EvAdvanceToNextEvent(ref AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void EventDelete(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void EventDeleteGC(ref AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void EventDeleteKeepPtr(ref AsNative.MidiEvent p0, bool p1) { throw new NotImplementedException(); }
		public static string EventName(int p0) { throw new NotImplementedException(); }
		public static bool EvHasParm2(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent EvMatchingNoteOff(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent EvMatchingNoteOff1(AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static string EvStringParm(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static string EvSymbolic(AsNative.MidiEvent p0, ref bool p1) { throw new NotImplementedException(); }
		public static int EvTempo(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void ExportKaraoke() { throw new NotImplementedException(); }
		public static void ExportMidi0() { throw new NotImplementedException(); }
		public static void FillTrackCombo(System.Windows.Forms.ComboBox p0, int p1) { throw new NotImplementedException(); }
		public static void FillTrackCombo1(System.Windows.Forms.ComboBox p0, int p1, int p2) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent FirstSeqSpecificEvent(int p0, int p1) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent FirstSeqSpecificEvent1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static string GetLineFromStr(int p0, string p1, ref bool p2) { throw new NotImplementedException(); }
		public static void GetLineFromStr1(int p0, string p1, ref int p2, ref int p3) { throw new NotImplementedException(); }
		public static int GetNoteFlagsAndLyricEv(int p0, AsNative.MidiEvent p1, ref string p2, ref string p3) { throw new NotImplementedException(); }
		public static int GetNoteFlagsEv(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static bool GetStaccato(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static bool GetStaccatoEv(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static string GetTrackAttr(int p0, object p1) { throw new NotImplementedException(); }
		public static string GetTrackAttr1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static int HrEvAdvanceToNext(ref AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static int HrEventOfIndex(object p0, int p1, int p2, ref AsNative.MidiEvent p3) { throw new NotImplementedException(); }
		public static int HrEventOfIndex(AsNative.ITrack p0, int p1, ref AsNative.MidiEvent p2) { throw new NotImplementedException(); }
		public static int IndexOfTrackOfKind(int p0, int p1) { throw new NotImplementedException(); }
		public static void Init() { throw new NotImplementedException(); }
		public static void InsertChordLabel(AsNative.ITrack p0, int p1, string p2) { throw new NotImplementedException(); }
		public static void InsertDecoration1(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5, int p6) { throw new NotImplementedException(); }
		public static void InsertEndOfRest(int p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void InsertEndOfRest1(AsNative.ITrack p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void InsertLyric(AsNative.ITrack p0, int p1, int p2, ref string p3, ref string p4, ref string p5) { throw new NotImplementedException(); }
		public static void InsertMetaEvent(int p0, int p1, int p2, string p3) { throw new NotImplementedException(); }
		public static void InsertMetaEvent1(AsNative.ITrack p0, int p1, int p2, string p3) { throw new NotImplementedException(); }
		public static void InsertMetaEventAfter(AsNative.MidiEvent p0, int p1, int p2, string p3) { throw new NotImplementedException(); }
		public static void InsertMetaEventRgb(int p0, int p1, int p2, int p3, byte[] p4) { throw new NotImplementedException(); }
		public static void InsertMetaEventRgb1(AsNative.ITrack p0, int p1, int p2, int p3, byte[] p4) { throw new NotImplementedException(); }
		public static void InsertMetaEventStartOfTrack(int p0, int p1, string p2) { throw new NotImplementedException(); }
		public static void InsertMetaEventStartOfTrack1(AsNative.ITrack p0, int p1, string p2) { throw new NotImplementedException(); }
		public static void InsertMidiEvent(int p0, int p1, int p2, int p3, int p4, int p5) { throw new NotImplementedException(); }
		public static int InsertMidiEvent1(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5) { throw new NotImplementedException(); }
		public static void InsertMidiEventAndFlags(int p0, int p1, int p2, int p3, int p4, int p5, int p6) { throw new NotImplementedException(); }
		public static void InsertRgbObjInTrk(AsNative.ITrack p0, int p1, byte[] p2) { throw new NotImplementedException(); }
		public static void InsertSeqSpecificEvent(int p0, int p1, string p2) { throw new NotImplementedException(); }
		public static void InsertSeqSpecificEvent1(AsNative.ITrack p0, int p1, string p2) { throw new NotImplementedException(); }
		public static void InsertSeqSpecificEventStartOfTrack(int p0, string p1) { throw new NotImplementedException(); }
		public static void InsertTicksAtPos1(AsNative.ITrack p0, int p1, int p2) { throw new NotImplementedException(); }
		public static int InsertTieBreak1(AsNative.ITrack p0, int p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void InsertUpBeat(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static bool IsInstIn(AsNative.ITrack p0, int p1, int p2, int p3, int p4, bool p5) { throw new NotImplementedException(); }
		public static bool IsInvalidEvent(AsNative.MidiEvent p0, ref string p1) { throw new NotImplementedException(); }
		public static bool IsNoteIn1(AsNative.ITrack p0, int p1, int p2, int p3, object p4, bool p5) { throw new NotImplementedException(); }
		public static bool IsNoteOn(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static bool IsOnlyAtStartOfTrack(int p0) { throw new NotImplementedException(); }
		public static bool IsSeqSpecificEvent(AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static bool IsStartOfTrackEvent(int p0, string p1) { throw new NotImplementedException(); }
		public static bool IsTrackMidi(int p0) { throw new NotImplementedException(); }
		public static bool IsTrackRecordEnabled(int p0) { throw new NotImplementedException(); }
		public static bool IsTrackVsti(int p0) { throw new NotImplementedException(); }
		public static bool IsTrkKindMidi(int p0) { throw new NotImplementedException(); }
		public static int ITrackOfKindIndex(int p0, int p1) { throw new NotImplementedException(); }
		public static int KeyOfKeySigEvent(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void LoadRgbObjFromTrack(AsNative.MidiEvent p0, int p1, ref byte[] p2, bool p3) { throw new NotImplementedException(); }
		public static string LoadVerseFromTrack(AsNative.ITrack p0, int p1, char p2, ref bool p3, int p4, ref int p5) { throw new NotImplementedException(); }
		public static string LyricOfEvent(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void MergeIntoActiveTrack() { throw new NotImplementedException(); }
		public static void MergeTrack(AsNative.MidiSequence p0, int p1, AsNative.MidiSequence p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9) { throw new NotImplementedException(); }
		public static void MergeTrack1(AsNative.ITrack p0, AsNative.ITrack p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, ref int p9) { throw new NotImplementedException(); }
		public static int MERGETRACK_CopyAll { get; set; }
		public static int MERGETRACK_DEFAULT_Copy { get; set; }
		public static int MERGETRACK_DEFAULT_Paste { get; set; }
		public static void MidiEditPaste(int p0, astudio.Core p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void MidiEditPaste1(AsNative.ITrack p0, object p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void MoveTrackUpInList(int p0) { throw new NotImplementedException(); }
		public static int MsecTrackDur(int p0) { throw new NotImplementedException(); }
		public static void NewSong() { throw new NotImplementedException(); }
		public static void NextSeqSpecificEvent(int p0, ref AsNative.MidiEvent p1, int p2) { throw new NotImplementedException(); }
		public static void NextSeqSpecificEvent1(AsNative.ITrack p0, ref AsNative.MidiEvent p1, int p2) { throw new NotImplementedException(); }
		public static void NextSeqSpecificEventUpTo(AsNative.ITrack p0, ref AsNative.MidiEvent p1, int p2, int p3) { throw new NotImplementedException(); }
		public static int NoteChan(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static int NoteDuration(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static int NoteDuration1(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void NoteInsert(int p0, int p1, int p2, int p3, int p4, int p5) { throw new NotImplementedException(); }
		public static void NoteInsert1(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5, int p6) { throw new NotImplementedException(); }
		public static int NoteOfEvent(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static int NoteVol(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void NotifyTrackIndexChange(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static int OTrkNonStartOfTrackEvent(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static void PasteAllTracks1(object p0, int p1, int p2, int p3) { throw new NotImplementedException(); }
		public static void QuantizeMenu(bool p0, bool p1) { throw new NotImplementedException(); }
		public static void RealtimeMidiPanVolFlush() { throw new NotImplementedException(); }
		public static void RemoveTrack(int p0) { throw new NotImplementedException(); }
		public static bool ReplaceNotes(object p0, int p1, int p2, int p3, int p4, int p5) { throw new NotImplementedException(); }
		public static byte[] RgbParmOfEvent(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void Save1stTrackSeqSpecificEvent(int p0, string p1) { throw new NotImplementedException(); }
		public static void SaveTrackProps() { throw new NotImplementedException(); }
		public static void SaveVerseToTrack(AsNative.ITrack p0, int p1, char p2, string p3, ref bool p4) { throw new NotImplementedException(); }
		public static void SaveVersion(int p0) { throw new NotImplementedException(); }
		public static string SeqSpecific(int p0) { throw new NotImplementedException(); }
		public static int SeqSpecificKind(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static void SetEndOfRest1(AsNative.ITrack p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void SetEndOfTracks(AsNative.MidiSequence p0) { throw new NotImplementedException(); }
		public static int SetNoteFlagsEv(AsNative.MidiEvent p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void SetSynthBankProg(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void SetTieBreakEventsChan(ref AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static bool SetTrackAccents(int p0, int p1, int p2, int p3, int p4, int p5, bool p6) { throw new NotImplementedException(); }
		public static void SetTrackAttr(int p0, object p1, string p2) { throw new NotImplementedException(); }
		public static void SetTrackAttr1(AsNative.ITrack p0, int p1, string p2) { throw new NotImplementedException(); }
		public static void SetTrackAudioBitsPerSample(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackBankProg(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackBankProgAt(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void SetTrackBankProgAt(int p0, int p1, int p2, int p3) { throw new NotImplementedException(); }
		public static void SetTrackChan(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackChan1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackFlag(int p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void SetTrackFlags1(AsNative.track p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackKey(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void SetTrackKey1(AsNative.ITrack p0, int p1, int p2) { throw new NotImplementedException(); }
		public static bool SetTrackKind(int p0, int p1) { throw new NotImplementedException(); }
		public static bool SetTrackPan(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackStaffStyle(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void SetTrackStaffStyleEntireTrackNoPrompt(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackSwing(int p0, bool p1) { throw new NotImplementedException(); }
		public static void SetTrackSynth(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackSynthNoUpdate(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackTimeSig(int p0, int p1, int p2, int p3) { throw new NotImplementedException(); }
		public static void SetTrackTimeSig1(AsNative.ITrack p0, int p1, int p2, int p3) { throw new NotImplementedException(); }
		public static void SetTrackUiEnabled(int p0, bool p1) { throw new NotImplementedException(); }
		public static void SetTrackUiSolo(int p0, bool p1) { throw new NotImplementedException(); }
		public static bool SetTrackVol(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackVolOrPan(int p0, int p1, int p2, bool p3) { throw new NotImplementedException(); }
		public static void SetTrackWaveChan(int p0, int p1) { throw new NotImplementedException(); }
		public static void SetTrackWaveDevIn(int p0, int p1) { throw new NotImplementedException(); }
		public static void ShiftNoteStart(AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static void SplitTrack(int p0) { throw new NotImplementedException(); }
		public static void StripEndOfTracks() { throw new NotImplementedException(); }
		public static int StytFull { get; set; }
		public static string Symbolic(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static string SZ_Volume { get; set; }
		public static object TF_TRACK_UI_ENABLED { get; set; }
		public static int TicksNoteOff(AsNative.MidiEvent p0) { throw new NotImplementedException(); }
		public static int TicksNoteOff1(AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public static int TicksPerMeasureNumDenom(int p0, int p1) { throw new NotImplementedException(); }
		public static void ToggleSwingSetting(int p0) { throw new NotImplementedException(); }
		public static string Track1stTime0Comment(int p0) { throw new NotImplementedException(); }
		public static void TrackAlignMeasures(int p0) { throw new NotImplementedException(); }
		public static void TrackAlignMeasures1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrackAudioBitsPerSample(int p0) { throw new NotImplementedException(); }
		public static int TrackBankProg(int p0) { throw new NotImplementedException(); }
		public static int TrackBankProg(int p0, bool p1) { throw new NotImplementedException(); }
		public static int TrackBankProg(int p0, bool p1, int p2) { throw new NotImplementedException(); }
		public static int TrackBankProg1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrackBankProg1(AsNative.ITrack p0, bool p1, ref bool p2, int p3) { throw new NotImplementedException(); }
		public static short TrackChan(int p0) { throw new NotImplementedException(); }
		public static int TrackChan1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrackClefsMultStyles(int p0) { throw new NotImplementedException(); }
		public static void TrackClone(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackCount(int p0) { throw new NotImplementedException(); }
		public static int TrackCreate(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackDur(int p0) { throw new NotImplementedException(); }
		public static int TrackDur1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrackFindTimeAtMeasure(int p0, int p1) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEvent(int p0) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEvent(int p0, bool p1) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEvent1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEventAtOrAfter(int p0, int p1) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEventAtOrAfter1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEventOf(int p0, int p1) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEventOf(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEventOf1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEventOf1(AsNative.ITrack p0, int p1, int p2) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEventOfAtOrBefore1(AsNative.ITrack p0, int p1, int p2) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstNoteOnAtOrAfter(int p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstNoteOnAtOrAfter(object p0, int p1, bool p2, bool p3) { throw new NotImplementedException(); }
		public static bool TrackFlag(int p0, object p1) { throw new NotImplementedException(); }
		public static int TrackFlags1(AsNative.track p0) { throw new NotImplementedException(); }
		public static void TrackIndexUpdate(int p0, int p1, int p2, ref int p3) { throw new NotImplementedException(); }
		public static int TrackKey(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackKey1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static short TrackKind(int p0) { throw new NotImplementedException(); }
		public static int TrackKind1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrackKindViewer(int p0) { throw new NotImplementedException(); }
		public static int TrackMeasureStart(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackMeasureStart1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static double TrackMsecShift(int p0) { throw new NotImplementedException(); }
		public static string TrackName(int p0) { throw new NotImplementedException(); }
		public static string TrackNameNoTrackPrefix(int p0) { throw new NotImplementedException(); }
		public static int TrackOfChan(int p0) { throw new NotImplementedException(); }
		public static int TrackPan(int p0) { throw new NotImplementedException(); }
		public static object TrackPanUser(int p0) { throw new NotImplementedException(); }
		public static int TrackPort(int p0) { throw new NotImplementedException(); }
		public static int TrackPortUltimate(int p0) { throw new NotImplementedException(); }
		public static void TrackScaleTime(object p0, AsNative.ITrack p1, int p2, int p3) { throw new NotImplementedException(); }
		public static void TrackScaleTime(AsNative.MidiSequence p0, AsNative.ITrack p1, double p2, int p3, int p4) { throw new NotImplementedException(); }
		public static void TrackSetOnMuteSoloState(int p0, int p1) { throw new NotImplementedException(); }
		public static bool TrackShownWithPercEditor(int p0) { throw new NotImplementedException(); }
		public static int TrackStaffStyle(int p0) { throw new NotImplementedException(); }
		public static int TrackStaffStyle1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrackStaffStyleAt(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackStaffStyleAt1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static int TrackSynth(int p0) { throw new NotImplementedException(); }
		public static int TrackSynth1(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static bool TrackSynthIsVsti(int p0) { throw new NotImplementedException(); }
		public static bool TrackSynthIsVstiSynth(int p0) { throw new NotImplementedException(); }
		public static int TrackTicksPerMeasure(int p0, int p1) { throw new NotImplementedException(); }
		public static int TrackTicksPerMeasure1(AsNative.ITrack p0, int p1) { throw new NotImplementedException(); }
		public static int TrackTicksPerMeasure1(AsNative.ITrack p0, int p1, ref int p2) { throw new NotImplementedException(); }
		public static void TrackTimeSig(int p0, int p1, ref int p2, ref int p3, ref int p4, ref int p5, ref int p6) { throw new NotImplementedException(); }
		public static void TrackTimeSig1(AsNative.ITrack p0, int p1, ref int p2, ref int p3, ref int p4, ref int p5, ref int p6, ref bool p7) { throw new NotImplementedException(); }
		public static void TrackTimeSigMin(int p0, int p1, ref int p2, ref int p3) { throw new NotImplementedException(); }
		public static bool TrackUiEnabled(int p0) { throw new NotImplementedException(); }
		public static bool TrackUiSolo(int p0) { throw new NotImplementedException(); }
		public static int TrackVol(int p0) { throw new NotImplementedException(); }
		public static int TrackWaveChan(int p0) { throw new NotImplementedException(); }
		public static int TrackWaveDevIn(int p0) { throw new NotImplementedException(); }
		public static void TransposeTrackTieBreakEvents(AsNative.ITrack p0, int p1, int p2, int p3, int p4, int p5, int p6, bool p7) { throw new NotImplementedException(); }
		public static void TrkDelSel(int p0, astudio.Sel p1, bool p2, astudio.Core p3, object p4, int p5, int p6, bool p7) { throw new NotImplementedException(); }
		public static void TrkDelSel1(AsNative.ITrack p0, astudio.Sel p1, bool p2, object p3, astudio.ViewStaff p4, int p5, int p6, bool p7) { throw new NotImplementedException(); }
		public static bool TrkHasBadFormat(AsNative.ITrack p0) { throw new NotImplementedException(); }
		public static int TrkSummary(int p0) { throw new NotImplementedException(); }
		public static int TrkSummary(int p0, ref int p1) { throw new NotImplementedException(); }
		public static short TT_SERIAL { get; set; }
		public static void UpdateMidiTrackEnabled() { throw new NotImplementedException(); }
		public static bool ValidTrack(int p0) { throw new NotImplementedException(); }
		public static int HrEventOfIndex(dynamic p0, int p1, ref AsNative.MidiEvent p2) { throw new NotImplementedException(); }
		public static void MergeTrack(object p0, int p1, object p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9) { throw new NotImplementedException(); }
		public static void SetEvNoteVol(AsNative.MidiEvent p0, int p1, int p2) { throw new NotImplementedException(); }
		public static AsNative.MidiEvent TrackFirstEventAtOrAfter1(dynamic p0, object p1) { throw new NotImplementedException(); }
		public static void TrkReverseEvents(dynamic p0, int p1, int p2, ref int p3) { throw new NotImplementedException(); }
	}
}
