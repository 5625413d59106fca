using System;
using System.Collections.Generic;
using System.Text;
using AsBase;
using AsNative;

namespace astudio
{
	// Notation held in a track for the Staff editor: rests, decorations, chord labels, tie breaks,
	// staccato marks, lyrics and verses, staff styles and clefs, swing, accents; and the text forms
	// of events for the event list.
	public static partial class TrkUtil
	{
		const int SEQSPEC_EndOfRest = 10, SEQSPEC_TieBreak = 13, SEQSPEC_Staccato = 14, SEQSPEC_ChordLabel = 22,
			SEQSPEC_UpBeat = 24, SEQSPEC_Decor = 26, SEQSPEC_StaffStyle = 51;

		/*---- rests: the end of the last rest of a track ----*/

		public static void InsertEndOfRest(int iTrack, int ticks, bool fExplicit)
		{
			if (ValidTrack(iTrack))
				InsertEndOfRest1(g.Tracks[iTrack], ticks, fExplicit);
		}

		public static void InsertEndOfRest1(ITrack trk, int ticks, bool fExplicit)
		{
			InsertSeqSpecificEvent1(trk, ticks, SeqSpecific(SEQSPEC_EndOfRest) + (fExplicit ? "\u0001" : "\u0000"));
		}

		public static void SetEndOfRest1(ITrack trk, int ticks, bool fExplicit)
		{
			DeleteExtraEndOfRests1(trk, true);
			InsertEndOfRest1(trk, ticks, fExplicit);
		}

		public static void DeleteExtraEndOfRests(ITrack trk) { DeleteExtraEndOfRests1(trk, false); }

		// all but the last end of rest, or every one when fAll
		public static void DeleteExtraEndOfRests1(ITrack trk, bool fAll)
		{
			List<RawEv> rg = RawEvents(trk);
			int iLast = fAll ? -1 : rg.FindLastIndex(ev => SeqKindOfBody(ev.body) == SEQSPEC_EndOfRest);
			int c = rg.Count;
			for (int i = rg.Count - 1; i >= 0; i--)
				if (i != iLast && SeqKindOfBody(rg[i].body) == SEQSPEC_EndOfRest)
					rg.RemoveAt(i);
			if (rg.Count != c)
				PutRawEvents(trk, rg);
		}

		static int SeqKindOfBody(byte[] body)
		{
			if (body.Length < 2 || body[0] != 0xFF || body[1] != 0x7F)
				return -1;
			int i = 2;
			while (i < body.Length && (body[i] & 0x80) != 0)
				i++;
			i++;
			return i + 2 < body.Length && body[i] == 0x05 && body[i + 1] == 0x0F ? body[i + 2] : -1;
		}

		// the first measure ends at ticks (a pick-up measure)
		public static void InsertUpBeat(ITrack trk, int ticks)
		{
			MidiEvent ev;
			while ((ev = FirstSeqSpecificEvent1(trk, SEQSPEC_UpBeat)) != null)
				ev.DeleteEvent();
			if (ticks > 0)
				InsertSeqSpecificEvent1(trk, ticks, SeqSpecific(SEQSPEC_UpBeat));
			SeqMgr.SetSeqModified();
		}

		/*---- decorations, chord labels ----*/

		public static void InsertDecoration1(ITrack trk, int iDecor, int ticks, int ticksEnd, int xvOffset, int yvOffset, int xvWidth)
		{
			byte[] rgb = ChordUtil.EncodeStaffDecorParm(iDecor, xvOffset, yvOffset, xvWidth, 0, Math.Max(0, ticksEnd - ticks), 0);
			string str = SeqSpecific(SEQSPEC_Decor);
			for (int i = 3; i < rgb.Length; i++)
				str += (char)rgb[i];
			if (iDecor == 20)
			{
				// text: the text and its font, as the user enters them, after the position (font link, 0, text)
				string strText = null;
				byte[] rgbFont = null;
				byte fontCharSet = 0;
				bool fUnicode = false;
				DlgMsg.PromptTextDecor(ref strText, ref rgbFont, ref fontCharSet, ref fUnicode);
				if (string.IsNullOrEmpty(strText))
					return;
				str += StrUtl.StrOfRgb(rgbFont) + '\0' + StrUtl.StrOfRgb(SeqMgr.CodepageGetBytes(strText));
			}
			InsertSeqSpecificEvent1(trk, ticks, str);
			SeqMgr.SetSeqModified();
		}

		public static void InsertChordLabel(ITrack trk, int ticks, string strLabel)
		{
			InsertSeqSpecificEvent1(trk, ticks, SeqSpecific(SEQSPEC_ChordLabel) + strLabel);
			SeqMgr.SetSeqModified();
		}

		/*---- tie breaks and staccato: a note split at a bar line goes on from a tie-break event ----*/

		// returns the byte offset of the new event
		public static int InsertTieBreak1(ITrack trk, int ticks, int iNote, int iVol, int iChan)
		{
			int hr;
			string str = SeqSpecific(SEQSPEC_TieBreak) + (char)(iNote & 0x7F) + (char)(iVol & 0x7F) + (char)(iChan & 0x0F);
			InsertSeqSpecificEvent1(trk, ticks, str);
			int offset = -1;
			for (MidiEvent ev = TrackFirstEventAtOrAfter1(trk, ticks); ev != null && ev.GetTicks(out hr) == ticks; ev = EvAdvanceToNextEvent(ref ev) ? ev : null)
				if (EvStringParm(ev) == str)
					offset = ev.TrackOffset;
			return offset;
		}

		public static void SetTieBreakEventsChan(ref MidiEvent ev, int iChan)
		{
			int hr;
			string s = EvStringParm(ev);
			if (!IsSeqSpecificEvent(ev, SEQSPEC_TieBreak) || s.Length < 6 || s[5] == iChan)
				return;
			ITrack trk = ev.GetTrack(out hr);
			int ticks = ev.GetTicks(out hr), index = ev.GetIndex(out hr);
			ev.DeleteEvent();
			InsertTieBreak1(trk, ticks, s[3], s[4], iChan);
			HrEventOfIndex(trk, index, ref ev);
		}

		public static bool GetStaccatoEv(MidiEvent ev)
		{
			int hr;
			MidiEvent evNext;
			if (ev == null || ev.Clone(out evNext) != 0)
				return false;
			int ticks = ev.GetTicks(out hr);
			while (EvAdvanceToNextEvent(ref evNext) && evNext.GetTicks(out hr) == ticks && !IsNoteOn(evNext))
			{
				if (IsSeqSpecificEvent(evNext, SEQSPEC_Staccato))
					return true;
				if (IsSeqSpecificEvent(evNext, SEQSPEC_TieBreak))
					break;
			}
			return false;
		}

		public static bool GetStaccato(ITrack trk, int iTrkEv)
		{
			MidiEvent ev = null;
			return HrEventOfIndex(trk, iTrkEv, ref ev) == 0 && GetStaccatoEv(ev);
		}

		// the note's place on the scale of the key (7 a octave, from far below note 0) and its half steps
		// above that scale note
		static int DegreeOfNote(int iNote, int iKey, out int cHalf)
		{
			int r = iNote - ChordUtil.KeynoteOfKey(iKey) + 240, d = 6;
			while (ChordUtil.NoteOfDegree(d, iKey) > r % 12)
				d--;
			cHalf = r % 12 - ChordUtil.NoteOfDegree(d, iKey);
			return r / 12 * 7 + d;
		}

		// the note cSteps scale steps away in the key (fInvert: mirrored around note cSteps on the scale)
		static int NoteMovedDiatonic(int iNote, int cSteps, int iKey, bool fInvert)
		{
			int cHalf, cHalfMid, iDegree = DegreeOfNote(iNote, iKey, out cHalf);
			iDegree = fInvert ? 2 * DegreeOfNote(cSteps, iKey, out cHalfMid) - iDegree : iDegree + cSteps;
			return ChordUtil.KeynoteOfKey(iKey) - 240 + iDegree / 7 * 12 + ChordUtil.NoteOfDegree(iDegree % 7, iKey) + (fInvert ? -cHalf : cHalf);
		}

		// notes in the range and pitch span move by cSteps (with DLGTRANSPOSE_Invert, 2, they mirror around
		// note cSteps), tie breaks with them; with DLGTRANSPOSE_Diatonic, 1, the steps are steps of the scale
		// of the track's key at the note
		// fAfterTrackTranspose: the notes were moved already by ITrack.Transpose (unless flag 1 skipped it),
		// so only the tie breaks move here
		public static void TransposeTrackTieBreakEvents(ITrack trk, int cSteps, int ticksStart, int ticksEnd, int iNoteLow, int iNoteHigh, int flags, bool fAfterTrackTranspose)
		{
			bool fNotesMoved = fAfterTrackTranspose && (flags & 1) == 0;
			Func<int, int, byte> fnMove = (n, iKey) => (byte)Math.Max(0, Math.Min(127, (flags & 1) != 0 ? NoteMovedDiatonic(n, cSteps, iKey, (flags & 2) != 0)
				: (flags & 2) != 0 ? 2 * cSteps - n : n + cSteps));
			List<RawEv> rg = RawEvents(trk);
			Dictionary<int, int> mpOpen = new Dictionary<int, int>(), mpKeyOn = new Dictionary<int, int>();
			bool fChanged = false;
			int iKeyCur = 0;
			for (int i = 0; i < rg.Count; i++)
			{
				byte[] b = rg[i].body;
				if (b[0] == 0xFF && b.Length > 3 && b[1] == 0x59)
					iKeyCur = (sbyte)b[3];
				if (SeqKindOfBody(b) == SEQSPEC_TieBreak)
				{
					int o = b.Length - 3;
					if (rg[i].ticks >= ticksStart && rg[i].ticks <= ticksEnd && b[o] >= iNoteLow && b[o] <= iNoteHigh)
					{
						b[o] = fnMove(b[o], iKeyCur);
						fChanged = true;
					}
					continue;
				}
				if (MergeClass(b) != MT_Notes || fNotesMoved)
					continue;
				int key = ((b[0] & 0x0F) << 8) | b[1];
				bool fOn = (b[0] & 0xF0) == 0x90 && b[2] != 0;
				int c = mpOpen.ContainsKey(key) ? mpOpen[key] : 0;
				if (fOn && rg[i].ticks >= ticksStart && rg[i].ticks < ticksEnd && b[1] >= iNoteLow && b[1] <= iNoteHigh)
				{
					mpOpen[key] = c + 1;
					mpKeyOn[key] = iKeyCur;
				}
				else if (!fOn && c > 0)
					mpOpen[key] = c - 1;
				else
					continue;
				b[1] = fnMove(b[1], mpKeyOn[key]);
				fChanged = true;
			}
			if (fChanged)
			{
				PutRawEvents(trk, rg);
				SeqMgr.SetSeqModified();
			}
		}

		/*---- notes at a place ----*/

		// a note of the pitch that starts in [ticksStart, ticksEnd] (fStartOnly), else one sounding then
		public static bool IsNoteIn1(ITrack trk, int ticksStart, int ticksEnd, int iNote, object evFound, bool fStartOnly)
		{
			int hr;
			for (MidiEvent ev = TrackFirstEventOf1(trk, 0x9000, 0); ev != null; ev = EvAdvanceToNext(ref ev, 0x9000) ? ev : null)
			{
				int t = ev.GetTicks(out hr);
				if (t > ticksEnd)
					break;
				if (!IsNoteOn(ev) || NoteOfEvent(ev) != iNote)
					continue;
				if (fStartOnly ? t >= ticksStart : t + NoteDuration(ev) > ticksStart)
					return true;
			}
			return false;
		}

		// a drum (note or kit note) of the instrument there
		public static bool IsInstIn(ITrack trk, int iLoop, int ticksStart, int ticksEnd, int inst, bool fStartOnly)
		{
			int hr;
			if (IsNoteIn1(trk, ticksStart, ticksEnd, inst, null, fStartOnly))
				return true;
			for (MidiEvent ev = FirstSeqSpecificEvent1(trk, SEQSPEC_TieBreak); ev != null; NextSeqSpecificEvent1(trk, ref ev, SEQSPEC_TieBreak))
			{
				int t = ev.GetTicks(out hr);
				string s = EvStringParm(ev);
				if (t > ticksEnd)
					break;
				if (s.Length > 3 && s[3] == inst && t >= ticksStart)
					return true;
			}
			return false;
		}

		/*---- note flags and lyrics of a note ----*/

		// Reads the note flags and lyric events after the note at its time. With flags 0, evNote is left
		// on the first event past the note and them (the staff scan goes on from there). Returns the note flags.
		public static int GetNoteFlagsAndLyricEv(int flags, MidiEvent evNote, ref string strLyric, ref string strLyricLy)
		{
			int hr, flagsNote = GetNoteFlagsEv(evNote);
			MidiEvent ev;
			if (evNote == null || evNote.Clone(out ev) != 0)
				return flagsNote;
			int ticks = evNote.GetTicks(out hr);
			int cRead = 0;
			while (EvAdvanceToNextEvent(ref ev) && ev.GetTicks(out hr) == ticks)
			{
				int kind = ev.GetKind(out hr);
				if (kind == 0xFF01)
					strLyric = LyricOfEvent(ev);
				else if (kind == KIND_LYRIC)
					strLyricLy = LyricOfEvent(ev);
				else if (!IsSeqSpecificEvent(ev, SEQSPEC_NoteFlags))
					break;
				cRead++;
			}
			if (flags == 0)
				for (int i = 0; i <= cRead; i++)
					evNote.AdvanceToNextEvent();
			return flagsNote;
		}

		/*---- lyrics: the verses of a syllable are the lines of one lyric event ----*/

		static string[] Lines(string str) { return (str ?? "").Split(new string[] { "\r\n" }, StringSplitOptions.None); }

		public static string GetLineFromStr(int iLine, string str, ref bool fMore)
		{
			string[] rgs = Lines(str);
			fMore = iLine + 1 < rgs.Length;
			return iLine >= 0 && iLine < rgs.Length ? rgs[iLine] : "";
		}

		// first and last character of the line, -1 when there is no such line
		public static void GetLineFromStr1(int iLine, string str, ref int ichStart, ref int ichEnd)
		{
			ichStart = ichEnd = -1;
			int ich = 0;
			string[] rgs = Lines(str);
			for (int i = 0; i < rgs.Length; i++)
			{
				if (i == iLine)
				{
					ichStart = ich;
					ichEnd = ich + rgs[i].Length - 1;
					return;
				}
				ich += rgs[i].Length + 2;
			}
		}

		// the syllable becomes line iVerse of the lyric at ticks, between strPrev and strNext
		public static void InsertLyric(ITrack trk, int iVerse, int ticks, ref string strPrev, ref string strVerse, ref string strNext)
		{
			string str = strPrev ?? "";
			int cLines = Lines(str).Length - 1;
			for (; cLines < iVerse; cLines++)
				str += "\r\n";
			str += (strVerse ?? "") + (strNext ?? "");
			if (str.Replace("\r\n", "").Trim().Length == 0)
				return;
			InsertMetaEventRgb1(trk, 0, ticks, KIND_LYRIC, SeqMgr.CodepageGetBytes(str));
			SeqMgr.SetSeqModified();
		}

		static List<MidiEvent> LyricEvents(ITrack trk)
		{
			List<MidiEvent> rg = new List<MidiEvent>();
			MidiEvent evT;
			for (MidiEvent ev = TrackFirstEventOf1(trk, KIND_LYRIC, 0); ev != null; ev = EvAdvanceToNext(ref ev, KIND_LYRIC) ? ev : null)
				if (ev.Clone(out evT) == 0)
					rg.Add(evT);
			return rg;
		}

		// the times that take a syllable each: the track's notes (a chord takes one) and its lyric events,
		// with the lyric found at each
		static SortedDictionary<int, string> LyricSlots(ITrack trk, List<MidiEvent> rg)
		{
			int hr;
			SortedDictionary<int, string> mp = new SortedDictionary<int, string>();
			for (MidiEvent ev = TrackFirstEventOf1(trk, 0x9000, 0); ev != null; ev = EvAdvanceToNext(ref ev, 0x9000) ? ev : null)
				if (IsNoteOn(ev))
					mp[ev.GetTicks(out hr)] = "";
			foreach (MidiEvent ev in rg)
				mp[ev.GetTicks(out hr)] = LyricOfEvent(ev);
			return mp;
		}

		// the syllables of verse iVerse joined by chSep, '_' for a note without one; ev gets the count of lyric events
		public static string LoadVerseFromTrack(ITrack trk, int iVerse, char chSep, ref bool fExists, int ticks, ref int cEv)
		{
			StringBuilder sb = new StringBuilder();
			bool fMore = false;
			int cch = 0;
			List<MidiEvent> rg = LyricEvents(trk);
			foreach (string strLyric in LyricSlots(trk, rg).Values)
			{
				string s = GetLineFromStr(iVerse, strLyric, ref fMore);
				if (sb.Length > 0)
					sb.Append(chSep);
				sb.Append(s.Length > 0 ? s : "_");
				if (s.Length > 0)
					cch = sb.Length;
			}
			fExists = cch > 0;
			cEv = rg.Count;
			return sb.ToString(0, cch);
		}

		// the syllables of the text go one by one into line iVerse of the lyrics at the track's notes
		public static void SaveVerseToTrack(ITrack trk, int iVerse, char chSep, string strText, ref bool fIncomplete)
		{
			string[] rgSyl = (strText ?? "").Replace("\r\n", " ").Split(new char[] { chSep }, StringSplitOptions.RemoveEmptyEntries);
			List<MidiEvent> rg = LyricEvents(trk);
			SortedDictionary<int, string> mp = LyricSlots(trk, rg);
			List<int> rgTicks = new List<int>(mp.Keys);
			List<string> rgStr = new List<string>(mp.Values);
			for (int i = rg.Count - 1; i >= 0; i--)
				rg[i].DeleteEvent();
			for (int i = 0; i < rgTicks.Count; i++)
			{
				string[] rgs = Lines(rgStr[i]);
				List<string> lines = new List<string>(rgs);
				while (lines.Count <= iVerse)
					lines.Add("");
				string syl = i < rgSyl.Length ? rgSyl[i] : "";
				lines[iVerse] = syl == "_" ? "" : syl;
				while (lines.Count > 1 && lines[lines.Count - 1].Length == 0)
					lines.RemoveAt(lines.Count - 1);
				string str = string.Join("\r\n", lines.ToArray());
				if (str.Length > 0)
					InsertMetaEventRgb1(trk, 0, rgTicks[i], KIND_LYRIC, SeqMgr.CodepageGetBytes(str));
			}
			fIncomplete = rgSyl.Length > rgTicks.Count;
			SeqMgr.SetSeqModified();
		}

		public static string Track1stTime0Comment(int iTrack)
		{
			bool f = false;
			return ValidTrack(iTrack) ? GetLineFromStr(0, GetTrackAttr1(g.Tracks[iTrack], ATTR_COMMENT), ref f).Trim() : "";
		}

		/*---- staff styles and clefs: the track's style, then changes at their times ----*/

		public static int ClefsOfStyle(int iStyle) { return iStyle >= 2 && iStyle < 7 ? 2 : 1; }

		public static int TrackStaffStyleAt(int iTrack, int ticks) { return ValidTrack(iTrack) ? TrackStaffStyleAt1(g.Tracks[iTrack], ticks) : 0; }
		public static int TrackStaffStyleAt1(ITrack trk, int ticks)
		{
			int hr, iStyle = TrackStaffStyle1(trk);
			MidiEvent ev = null;
			NextSeqSpecificEventUpTo(trk, ref ev, SEQSPEC_StaffStyle, ticks);
			while (ev != null)
			{
				string s = EvStringParm(ev);
				if (s.Length > 3 && ev.GetTicks(out hr) <= ticks)
					iStyle = s[3];
				NextSeqSpecificEventUpTo(trk, ref ev, SEQSPEC_StaffStyle, ticks);
			}
			return iStyle;
		}

		// from ticks on; at 0 the whole track
		public static void SetTrackStaffStyle(int iTrack, int iStyle, int ticks)
		{
			int hr;
			if (!ValidTrack(iTrack))
				return;
			ITrack trk = g.Tracks[iTrack];
			if (ticks <= 0)
			{
				MidiEvent evDel;
				while ((evDel = FirstSeqSpecificEvent1(trk, SEQSPEC_StaffStyle)) != null)
					evDel.DeleteEvent();
				SetTrackStaffStyleEntireTrackNoPrompt(iTrack, iStyle);
				return;
			}
			MidiEvent ev = null;
			NextSeqSpecificEventUpTo(trk, ref ev, SEQSPEC_StaffStyle, ticks);
			while (ev != null)
			{
				if (ev.GetTicks(out hr) == ticks)
				{
					ev.DeleteEvent();
					ev = null;
				}
				NextSeqSpecificEventUpTo(trk, ref ev, SEQSPEC_StaffStyle, ticks);
			}
			if (TrackStaffStyleAt1(trk, ticks) != iStyle)
				InsertSeqSpecificEvent1(trk, ticks, SeqSpecific(SEQSPEC_StaffStyle) + (char)iStyle);
			SeqMgr.SetSeqModified();
		}

		// 0 for one style; else the most clefs any of its styles has
		public static int TrackClefsMultStyles(int iTrack)
		{
			if (!ValidTrack(iTrack))
				return 0;
			ITrack trk = g.Tracks[iTrack];
			int iStyle = TrackStaffStyle1(trk), cClefs = ClefsOfStyle(iStyle);
			bool fMult = false;
			for (MidiEvent ev = FirstSeqSpecificEvent1(trk, SEQSPEC_StaffStyle); ev != null; NextSeqSpecificEvent1(trk, ref ev, SEQSPEC_StaffStyle))
			{
				string s = EvStringParm(ev);
				if (s.Length > 3 && s[3] != iStyle)
				{
					fMult = true;
					cClefs = Math.Max(cClefs, ClefsOfStyle(s[3]));
				}
			}
			return fMult ? cClefs : 0;
		}

		/*---- swing 8ths: the first 8th of a beat takes 2/3 of it ----*/

		static int ToSwing(int t)
		{
			int q = SeqMgr.TicksPerQNote(), b = (int)Math.Floor((double)t / q) * q, x = t - b;
			return b + (x < q / 2 ? x * 4 / 3 : 2 * q / 3 + (x - q / 2) * 2 / 3);
		}

		static int FromSwing(int t)
		{
			int q = SeqMgr.TicksPerQNote(), b = (int)Math.Floor((double)t / q) * q, x = t - b;
			return b + (x < 2 * q / 3 ? x * 3 / 4 : q / 2 + (x - 2 * q / 3) * 3 / 2);
		}

		// ticks -1: no position, the note starts on the beat
		public static void ConvertTimeToSwing(ref int ticks, ref int ticksDur, ITrack trk)
		{
			int t = Math.Max(0, ticks), tEnd = ToSwing(t + ticksDur);
			if (ticks >= 0)
				ticks = ToSwing(t);
			ticksDur = tEnd - ToSwing(t);
		}

		public static void ConvertTimeFromSwing(ref int ticks, ref int ticksDur)
		{
			int t = Math.Max(0, ticks), tEnd = FromSwing(t + ticksDur);
			if (ticks >= 0)
				ticks = FromSwing(t);
			ticksDur = tEnd - FromSwing(t);
		}

		/*---- accents ----*/

		// Notes on beat iBeat (0-based, -1 none) of a measure get volAcc, on iBeat2 volAcc2, the others
		// volNonAcc. With fTest nothing changes: true when all notes have one volume.
		public static bool SetTrackAccents(int iTrack, int volNonAcc, int iBeat, int volAcc, int iBeat2, int volAcc2, bool fTest)
		{
			int hr, volFirst = -1;
			if (!ValidTrack(iTrack))
				return false;
			ITrack trk = g.Tracks[iTrack];
			List<RawEv> rg = RawEvents(trk);
			foreach (RawEv ev in rg)
			{
				if (MergeClass(ev.body) != MT_Notes || (ev.body[0] & 0xF0) != 0x90 || ev.body[2] == 0)
					continue;
				if (fTest)
				{
					if (volFirst >= 0 && ev.body[2] != volFirst)
						return false;
					volFirst = ev.body[2];
					continue;
				}
				int num = 4, denom = 4, ticksSig = 0, iMeasure = 0, tpm = 0;
				bool f = false;
				TrackTimeSig1(trk, ev.ticks, ref num, ref denom, ref tpm, ref ticksSig, ref iMeasure, ref f);
				int ticksBeat = Math.Max(1, tpm / Math.Max(1, num)), ticksIn = (ev.ticks - ticksSig) % Math.Max(1, tpm);
				int vol = volNonAcc;
				if (ticksIn % ticksBeat == 0 && ticksIn / ticksBeat == iBeat)
					vol = volAcc;
				else if (ticksIn % ticksBeat == 0 && ticksIn / ticksBeat == iBeat2)
					vol = volAcc2;
				ev.body[2] = (byte)Math.Max(1, Math.Min(127, vol));
			}
			if (fTest)
				return true;
			PutRawEvents(trk, rg);
			SeqMgr.SetSeqModified();
			return true;
		}

		/*---- measures ----*/

		public static void TrackAlignMeasures(int iTrack)
		{
			if (ValidTrack(iTrack))
				TrackAlignMeasures1(g.Tracks[iTrack]);
		}

		// each time signature after the first moves onto the next bar line of the one before it
		public static void TrackAlignMeasures1(ITrack trk)
		{
			int hr, ticksSig = 0, tpm = TicksPerMeasureNumDenom(4, 4);
			bool fFirst = true;
			for (MidiEvent ev = TrackFirstEventOf1(trk, 0xFF58, 0); ev != null; ev = EvAdvanceToNext(ref ev, 0xFF58) ? ev : null)
			{
				int t = ev.GetTicks(out hr);
				string s = EvStringParm(ev);
				if (!fFirst && (t - ticksSig) % tpm != 0)
				{
					int tNew = ticksSig + ((t - ticksSig) / tpm + 1) * tpm;
					ev.DeleteEvent();
					InsertMetaEvent1(trk, tNew, 0xFF58, s);
					TrackAlignMeasures1(trk);
					return;
				}
				fFirst = false;
				ticksSig = t;
				tpm = Math.Max(1, TicksPerMeasureNumDenom(s.Length > 0 ? s[0] : 4, s.Length > 1 ? 1 << s[1] : 4));
			}
		}

		// a track whose bytes do not read as events to their end
		public static bool TrkHasBadFormat(ITrack trk)
		{
			byte[] rgb = TrackBytes(trk);
			int i = 0, status = 0;
			while (i < rgb.Length)
			{
				int c = 0;
				while (i < rgb.Length && (rgb[i] & 0x80) != 0 && ++c < 4)
					i++;
				if (i++ >= rgb.Length || c >= 4)
					return true;
				if (i >= rgb.Length)
					return true;
				if ((rgb[i] & 0x80) != 0)
					status = rgb[i++];
				else if (status == 0)
					return true;
				if (status == 0xFF || status == 0xF0 || status == 0xF7)
				{
					if (status == 0xFF)
						i++;
					int len = 0;
					while (i < rgb.Length && (rgb[i] & 0x80) != 0)
						len = (len << 7) | (rgb[i++] & 0x7F);
					if (i >= rgb.Length)
						return true;
					len = (len << 7) | rgb[i++];
					i += len;
					status = 0;
				}
				else if (status > 0xF0)
					return true;
				else
					i += (status & 0xF0) == 0xC0 || (status & 0xF0) == 0xD0 ? 1 : 2;
			}
			return i > rgb.Length;
		}

		/*---- text ----*/

		static readonly string[] s_rgNoteName = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
		static string NoteName(int iNote) { return s_rgNoteName[iNote % 12] + (iNote / 12 - 1); }

		public static string EventName(int kind)
		{
			switch (kind & 0xF000)
			{
				case 0x8000: return "Note Off";
				case 0x9000: return "Note On";
				case 0xA000: return "Key Pressure";
				case 0xB000: return "Control " + (kind & 0xFF);
				case 0xC000: return "Program";
				case 0xD000: return "Chan Pressure";
				case 0xE000: return "Pitch Bend";
			}
			switch (kind)
			{
				case 0xF000: return "Sysex";
				case 0xFF00: return "Sequence Number";
				case 0xFF01: return "Text";
				case 0xFF02: return "Copyright";
				case 0xFF03: return "Track Name";
				case 0xFF04: return "Instrument";
				case KIND_LYRIC: return "Lyric";
				case 0xFF06: return "Marker";
				case 0xFF07: return "Cue Point";
				case 0xFF20: return "Channel Prefix";
				case 0xFF21: return "Port";
				case KIND_EOT: return "End of Track";
				case 0xFF51: return "Tempo";
				case 0xFF54: return "SMPTE Offset";
				case 0xFF58: return "Time Signature";
				case 0xFF59: return "Key Signature";
				case KIND_SEQSPEC: return "Sequencer Specific";
				case KIND_END: return "End";
			}
			return "Event " + kind.ToString("X4");
		}

		public static string Symbolic(MidiEvent ev)
		{
			int hr;
			if (ev == null)
				return "";
			int kind = ev.GetKind(out hr);
			if (kind < 0xF000)
			{
				string str = EventName(kind & 0xF000) + " ";
				switch (kind & 0xF000)
				{
					case 0x8000:
					case 0x9000:
					case 0xA000:
						str += NoteName(ev.GetP1(out hr)) + " " + ev.GetP2(out hr);
						break;
					case 0xB000:
						str = EventName(0xB000 | (kind == 0xB000 ? ev.GetP1(out hr) : kind & 0x7F)) + " " + ev.GetP2(out hr);
						break;
					case 0xE000:
						str += ((ev.GetP2(out hr) << 7 | ev.GetP1(out hr)) - 8192);
						break;
					default:
						str += ev.GetP1(out hr);
						break;
				}
				return str + " ch " + (ev.GetChan(out hr) + 1);
			}
			string s = EvStringParm(ev);
			switch (kind)
			{
				case 0xFF51:
					return "Tempo " + (60000000.0 / Math.Max(1, EvTempo(ev))).ToString("0.00");
				case 0xFF58:
					return "Time Signature " + (s.Length > 0 ? (int)s[0] : 4) + "/" + (s.Length > 1 ? 1 << s[1] : 4);
				case 0xFF59:
					return "Key Signature " + KeyOfKeySigEvent(ev) + (s.Length > 1 && s[1] != 0 ? " minor" : " major");
				case KIND_SEQSPEC:
					int k = SeqKindOfStr(s);
					return EventName(kind) + " " + k + (k == SEQSPEC_ChordLabel || k == 0 ? ": " + s.Substring(Math.Min(3, s.Length)) : "");
				case KIND_EOT:
				case KIND_END:
					return EventName(kind);
			}
			if (kind >= 0xFF01 && kind <= 0xFF07)
				return EventName(kind) + ": " + LyricOfEvent(ev);
			StringBuilder sb = new StringBuilder(EventName(kind));
			foreach (char ch in s)
				sb.Append(' ').Append(((int)ch).ToString("X2"));
			return sb.ToString();
		}

		// one line of the event list: time, then the event; fEnd set at the end of the track
		public static string EvSymbolic(MidiEvent ev, ref bool fEnd)
		{
			int hr;
			fEnd = IsEnd(ev);
			return ev == null ? "" : ev.GetTicks(out hr).ToString().PadLeft(9) + "  " + Symbolic(ev);
		}

		// the track synth's name of the drum on the note, else the General MIDI one
		public static string DrumName(int iTrack, byte iNote)
		{
			int iNoteDrum = 0;
			string sz = null;
			IAddins.ISynth synth = ValidTrack(iTrack) ? SynthMgr.SynthOfIndex(TrackSynth(iTrack)) : null;
			if (synth != null)
				for (int i = 0; i < 128; i++)
				{
					synth.DrumInfo(TrackBankProg(iTrack), i, ref iNoteDrum, ref sz);
					if (iNoteDrum == iNote && !string.IsNullOrEmpty(sz))
						return sz;
				}
			for (int i = 0; i < 128; i++)
			{
				SynthMgr.NoteInfoGmDrum(i, ref iNoteDrum, ref sz);
				if (iNoteDrum < 0)
					break;
				if (iNoteDrum == iNote)
					return sz;
			}
			return "";
		}
	}
}
