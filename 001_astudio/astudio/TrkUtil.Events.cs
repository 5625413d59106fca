/*
 * Reads and edits track events through MidiEvent cursors, and inserts by splicing raw bytes into
 * the track. Lookups start from TrackFirstEvent1 or TrackFirstEventAtOrAfter1 and step forward
 * with EvAdvanceToNextEvent, which stops at both end kinds; KindMatches lets one filter cover a
 * whole status class. Each insert builds an event body (MidiBody, MetaBody). InsertBody then
 * rewrites the whole track with that body and its delta time, and shrinks the next event's delta
 * so later times hold. A note is a note-on plus a matching note-off, with optional flags in a
 * sequencer-specific event after the note-on at its time. Cursors move in place, so functions that
 * must keep a position Clone it before scanning.
 */
using System;
using System.Collections.Generic;
using AsBase;
using AsNative;

namespace astudio
{
	// Events of a track: walking, reading, inserting and deleting. A track keeps its events as the
	// bytes of a Standard MIDI File track chunk (delta time, status, data); an event kind is the
	// status shifted left 8 (0x9000 note on, 0xB000|ctrl controller, 0xFF00|type meta, 0xFFFF past
	// the end). Sequencer-specific events (FF 7F) start with the 3 character prefix SeqSpecific(kind):
	// 05 0F and the kind, as ChordUtil.EncodeStaffDecorParm writes it.
	public static partial class TrkUtil
	{
		/// <summary>
		/// KIND_END (past the end of the data) and KIND_EOT (the end-of-track meta event) both stop
		/// every walk here through IsEnd.
		/// </summary>
		const int KIND_END = 0xFFFF;
		const int KIND_EOT = 0xFF2F;
		const int KIND_SEQSPEC = 0xFF7F;
		const int KIND_LYRIC = 0xFF05;

		/*---- walking ----*/

		static bool IsEnd(MidiEvent ev)
		{
			int hr;
			// A null cursor counts as the end, so callers can pass a lookup result straight in.
			if (ev == null)
				return true;
			int kind = ev.GetKind(out hr);
			return kind == KIND_END || kind == KIND_EOT;
		}

		// a filter kind with a zero low byte stands for every event of its class (0xB000: any controller)
		static bool KindMatches(int kind, int kindWanted)
		{
			if (kind == kindWanted)
				return true;
			// Only channel classes with a zero low byte widen: 0xB000 matches 0xB007 (0xB007 &
			// 0xF000 is 0xB000), while 0xFF00 or 0xB007 match only themselves.
			if (kindWanted < 0xF000 && (kindWanted & 0xFF) == 0)
				return (kind & 0xF000) == kindWanted;
			return false;
		}

		/// <summary>
		/// Moves ev one event on, in place. Returns false when ev is null or already at the end,
		/// when the step fails, or when it lands on an end event, so loops built on it never handle
		/// an end event.
		/// </summary>
		public static bool EvAdvanceToNextEvent(ref MidiEvent ev)
		{
			if (ev == null || IsEnd(ev))
				return false;
			return ev.AdvanceToNextEvent() == 0 && !IsEnd(ev);
		}

		/// <summary>
		/// Returns 0 with ev on the next matching event after the start, 1 when none is left, and
		/// -1 for null. The event ev starts on is never tested.
		/// </summary>
		public static int HrEvAdvanceToNext(ref MidiEvent ev, int kind)
		{
			if (ev == null)
				return -1;
			while (EvAdvanceToNextEvent(ref ev))
			{
				int hr;
				if (KindMatches(ev.GetKind(out hr), kind))
					return 0;
			}
			return 1;
		}

		public static bool EvAdvanceToNext(ref MidiEvent ev, int kind)
		{
			return HrEvAdvanceToNext(ref ev, kind) == 0;
		}

		/// <summary>
		/// Peeks with a clone, so ev only moves when the next event exists and has the same time;
		/// ev ends on the last event sharing its time.
		/// </summary>
		public static void EvAdvanceToLastEventAtThisTime(ref MidiEvent ev)
		{
			int hr;
			if (ev == null)
				return;
			int ticks = ev.GetTicks(out hr);
			MidiEvent evNext;
			while (!IsEnd(ev) && ev.Clone(out evNext) == 0 && evNext.AdvanceToNextEvent() == 0 && !IsEnd(evNext)
				&& evNext.GetTicks(out hr) == ticks)
				ev = evNext;
		}

		public static int HrEventOfIndex(ITrack trk, int index, ref MidiEvent ev)
		{
			return HrEventOfIndex(trk, index, 0, ref ev);
		}

		/// <summary>
		/// trk is either an ITrack or a boxed int index into g.Tracks; anything else returns -1 and
		/// leaves ev unchanged. mode is passed through to ITrack.Event.
		/// </summary>
		public static int HrEventOfIndex(object trk, int index, int mode, ref MidiEvent ev)
		{
			ITrack t = trk as ITrack;
			if (trk is int)
				t = g.Tracks[(int)trk];
			if (t == null)
				return -1;
			MidiEvent evOut;
			int hr = t.Event(index, mode, out evOut);
			ev = evOut;
			return hr;
		}

		public static MidiEvent TrackFirstEvent(int iTrack) { return TrackFirstEvent1(g.Tracks[iTrack]); }
		/// <summary>
		/// With fSkipStartOfTrack, the time-0 start-of-track events (see IsStartOfTrackKind) are
		/// stepped over; returns null when the track holds nothing else.
		/// </summary>
		public static MidiEvent TrackFirstEvent(int iTrack, bool fSkipStartOfTrack)
		{
			MidiEvent ev = TrackFirstEvent1(g.Tracks[iTrack]);
			if (fSkipStartOfTrack)
			{
				int hr;
				while (!IsEnd(ev) && ev.GetTicks(out hr) == 0 && IsStartOfTrackKind(ev))
					if (!EvAdvanceToNextEvent(ref ev))
						return null;
			}
			return ev;
		}

		public static MidiEvent TrackFirstEvent1(ITrack trk)
		{
			MidiEvent ev;
			// A failed FirstEvent, or a track whose first event is already an end, gives null.
			if (trk == null || trk.FirstEvent(out ev) != 0 || IsEnd(ev))
				return null;
			return ev;
		}

		public static MidiEvent TrackFirstEventAtOrAfter(int iTrack, int ticks) { return TrackFirstEventAtOrAfter1(g.Tracks[iTrack], ticks); }
		public static MidiEvent TrackFirstEventAtOrAfter1(ITrack trk, int ticks)
		{
			int hr;
			MidiEvent ev = TrackFirstEvent1(trk);
			// Linear walk from the start of the track; null when every event lies before ticks.
			while (ev != null && ev.GetTicks(out hr) < ticks)
				if (!EvAdvanceToNextEvent(ref ev))
					return null;
			return ev;
		}
		/// <summary>
		/// For dynamic callers: casts trk to ITrack and converts ticks, so a value that is not a
		/// track, or that Convert.ToInt32 cannot convert, throws.
		/// </summary>
		public static MidiEvent TrackFirstEventAtOrAfter1(dynamic trk, object ticks) { return TrackFirstEventAtOrAfter1((ITrack)trk, Convert.ToInt32(ticks)); }

		public static MidiEvent TrackFirstEventOf(int iTrack, int kind) { return TrackFirstEventOf1(g.Tracks[iTrack], kind, 0); }
		public static MidiEvent TrackFirstEventOf(int iTrack, int kind, int ticks) { return TrackFirstEventOf1(g.Tracks[iTrack], kind, ticks); }
		public static MidiEvent TrackFirstEventOf1(ITrack trk, int kind) { return TrackFirstEventOf1(trk, kind, 0); }

		// first event of the kind at or after ticks; null when there is none
		public static MidiEvent TrackFirstEventOf1(ITrack trk, int kind, int ticks)
		{
			int hr;
			MidiEvent ev = TrackFirstEventAtOrAfter1(trk, ticks);
			if (ev == null)
				return null;
			// The first event is tested here because EvAdvanceToNext never tests the event it
			// starts on.
			if (KindMatches(ev.GetKind(out hr), kind))
				return ev;
			return EvAdvanceToNext(ref ev, kind) ? ev : null;
		}

		// last event of the kind at or before ticks
		public static MidiEvent TrackFirstEventOfAtOrBefore1(ITrack trk, int kind, int ticks)
		{
			int hr;
			MidiEvent evFound = null;
			// Walks every matching event from the start, and each one not past ticks replaces
			// evFound. The last such event wins; the result is null when the first match is
			// already later.
			MidiEvent ev = TrackFirstEventOf1(trk, kind, 0);
			while (ev != null && ev.GetTicks(out hr) <= ticks)
			{
				// Stored as a clone because ev keeps moving on the next line.
				ev.Clone(out evFound);
				if (!EvAdvanceToNext(ref ev, kind))
					break;
			}
			return evFound;
		}

		public static MidiEvent TrackFirstNoteOnAtOrAfter(int iTrack, int ticks, bool fAllowVol0)
		{
			return TrackFirstNoteOnAtOrAfter(g.Tracks[iTrack], ticks, fAllowVol0, false);
		}
		/// <summary>
		/// trk may be a track index or an ITrack; the cast throws for anything else.
		/// </summary>
		public static MidiEvent TrackFirstNoteOnAtOrAfter(object trk, int ticks, bool fAllowVol0, bool fReserved)
		{
			ITrack t = trk is int ? g.Tracks[(int)trk] : (ITrack)trk;
			MidiEvent ev = TrackFirstEventOf1(t, 0x9000, ticks);
			// With fAllowVol0 false, note-ons of velocity 0 are skipped, since they end a note.
			while (ev != null && !fAllowVol0 && NoteVol(ev) == 0)
				if (!EvAdvanceToNext(ref ev, 0x9000))
					return null;
			return ev;
		}

		/*---- notes ----*/

		public static bool IsNoteOn(MidiEvent ev)
		{
			int hr;
			// A 0x9000 event with velocity 0 is a note-off, so it is not counted here; IsNoteOff
			// takes it instead.
			return ev != null && (ev.GetKind(out hr) & 0xF000) == 0x9000 && ev.GetP2(out hr) != 0;
		}

		static bool IsNoteOff(MidiEvent ev)
		{
			int hr;
			int k = ev.GetKind(out hr) & 0xF000;
			return k == 0x8000 || (k == 0x9000 && ev.GetP2(out hr) == 0);
		}

		public static int NoteOfEvent(MidiEvent ev) { int hr; return ev.GetP1(out hr); }
		public static int NoteVol(MidiEvent ev) { int hr; return ev.GetP2(out hr); }
		public static int NoteChan(MidiEvent ev) { int hr; return ev.GetChan(out hr); }

		public static MidiEvent EvMatchingNoteOff(MidiEvent evOn) { return EvMatchingNoteOff1(evOn, -1); }

		// the note-off that ends evOn (same note and channel), searched no further than ticksMax (-1: to the end)
		public static MidiEvent EvMatchingNoteOff1(MidiEvent evOn, int ticksMax)
		{
			int hr;
			MidiEvent ev;
			// The search runs on a clone, so evOn still stands on the note-on afterward.
			if (evOn == null || evOn.Clone(out ev) != 0)
				return null;
			int iNote = NoteOfEvent(evOn), iChan = NoteChan(evOn);
			while (EvAdvanceToNextEvent(ref ev))
			{
				// ticksMax -1 never stops the search; otherwise any event later than ticksMax
				// returns null, even when a matching off lies further on.
				if (ticksMax >= 0 && ev.GetTicks(out hr) > ticksMax)
					return null;
				// The first off of the same note and channel ends the note, so overlapping notes
				// of one pitch pair up in order.
				if (IsNoteOff(ev) && NoteOfEvent(ev) == iNote && NoteChan(ev) == iChan)
					return ev;
			}
			return null;
		}

		public static int TicksNoteOff(MidiEvent evOn) { return TicksNoteOff1(evOn, -1); }
		public static int TicksNoteOff1(MidiEvent evOn, int ticksMax)
		{
			int hr;
			MidiEvent evOff = EvMatchingNoteOff1(evOn, ticksMax);
			return evOff == null ? -1 : evOff.GetTicks(out hr);
		}

		public static int NoteDuration(MidiEvent evOn)
		{
			int hr;
			int ticksOff = TicksNoteOff(evOn);
			// A note with no off has duration 0. Example: on at 480, off at 720 gives 240.
			return ticksOff < 0 ? 0 : ticksOff - evOn.GetTicks(out hr);
		}
		public static int NoteDuration1(MidiEvent evOn) { return NoteDuration(evOn); }

		// a note on the track's channel, as ChordUtil and the staff insert it
		public static void NoteInsert(int iTrack, int iNote, int ticks, int ticksDur, int iVol, int flags)
		{
			NoteInsert1(g.Tracks[iTrack], iTrack, iNote, ticks, ticksDur, iVol, flags);
		}
		public static void NoteInsert1(ITrack trk, int iTrack, int iNote, int ticks, int ticksDur, int iVol, int flags)
		{
			NoteInsertChan(trk, iNote, ticks, ticksDur, iVol, -1, flags);
		}
		// iChan -1: the track's channel
		public static void NoteInsertChan(ITrack trk, int iNote, int ticks, int ticksDur, int iVol, int iChan, int flags)
		{
			// A negative TrackChan1 result is clamped to channel 0.
			if (iChan < 0)
				iChan = Math.Max(0, TrackChan1(trk));
			InsertMidiEvent1(trk, ticks, 0x9000, iChan, iNote, iVol);
			// The off is inserted after the on. InsertMidiEvent1 places it before other events at
			// ticks + ticksDur, so a note starting there comes after this one ends.
			InsertMidiEvent1(trk, ticks + ticksDur, 0x8000, iChan, iNote, 0);
			// Flags go into a sequencer-specific event at ticks, inserted after the note-on so
			// GetNoteFlagsEv can find it.
			if (flags != 0)
				SetNoteFlagsAt(trk, ticks, flags);
		}

		public static void ShiftNoteStart(MidiEvent evOn, int ticksDelta)
		{
			int hr;
			ITrack trk = evOn.GetTrack(out hr);
			// Time, duration, pitch, velocity and channel are read before the delete, which moves
			// evOn to another event.
			int ticks = evOn.GetTicks(out hr), dur = NoteDuration(evOn);
			int iNote = NoteOfEvent(evOn), iVol = NoteVol(evOn), iChan = NoteChan(evOn);
			DeleteNoteOnOffEvents(ref evOn, false);
			// The end stays put. Example: on at 480 lasting 240, shifted by 60, becomes on at 540
			// lasting 180, still ending at 720. A shift past the end gives duration 0. No flags
			// event is written for the moved note.
			NoteInsertChan(trk, iNote, ticks + ticksDelta, Math.Max(0, dur - ticksDelta), iVol, iChan, 0);
		}

		public static void DeleteNoteOnOffEvents(ref MidiEvent evOn, bool fKeepPtr)
		{
			// The off is deleted first because it lies after the on, so removing it leaves the
			// on's byte offset valid for the delete below.
			MidiEvent evOff = EvMatchingNoteOff(evOn);
			if (evOff != null)
				evOff.DeleteEvent();
			EventDeleteKeepPtr(ref evOn, fKeepPtr);
		}

		public static void SetEvNoteVol(MidiEvent ev, int iNote, int iVol)
		{
			int hr;
			ev.SetP2(out hr, (short)iVol);
		}

		/*---- parameters ----*/

		public static string EvStringParm(MidiEvent ev)
		{
			int hr;
			return ev == null ? "" : (ev.GetStringParam(out hr) ?? "");
		}

		public static byte[] RgbParmOfEvent(MidiEvent ev)
		{
			string s = EvStringParm(ev);
			// Each char of the parameter string becomes one byte, keeping only its low 8 bits.
			byte[] rgb = new byte[s.Length];
			for (int i = 0; i < s.Length; i++)
				rgb[i] = (byte)s[i];
			return rgb;
		}

		public static string LyricOfEvent(MidiEvent ev) { return SeqMgr.CodepageGetString(RgbParmOfEvent(ev)); }

		public static int EvTempo(MidiEvent ev)
		{
			string s = EvStringParm(ev);
			// Three bytes big-endian, microseconds per quarter note: 07 A1 20 gives 0x07A120 =
			// 500000. That is also the value used when the data is shorter than 3 bytes.
			return s.Length < 3 ? 500000 : (s[0] << 16) | (s[1] << 8) | s[2];
		}

		public static int KeyOfKeySigEvent(MidiEvent ev)
		{
			string s = EvStringParm(ev);
			// The first data byte is a signed count: positive for sharps, negative for flats, so
			// 0xFD reads as -3.
			return s.Length < 1 ? 0 : (sbyte)(byte)s[0];
		}

		public static bool EvHasParm2(MidiEvent ev)
		{
			int hr;
			int k = ev.GetKind(out hr) & 0xF000;
			// Program (0xC000) and channel pressure (0xD000) carry one data byte; meta and system
			// kinds carry none here.
			return k < 0xF000 && k != 0xC000 && k != 0xD000;
		}

		public static bool IsInvalidEvent(MidiEvent ev, ref string strMsg)
		{
			int hr;
			if (ev == null)
			{
				strMsg = "no event";
				return true;
			}
			int kind = ev.GetKind(out hr);
			// A failed GetKind, or a kind below 0x8000 (no status bit), counts as bad.
			if (hr != 0 || (kind < 0x8000 && kind != KIND_END))
			{
				strMsg = "bad event kind " + kind.ToString("X");
				return true;
			}
			// Channel messages may only carry 7-bit data; P2 is checked only for kinds that have
			// it.
			if (kind < 0xF000 && (ev.GetP1(out hr) > 127 || (EvHasParm2(ev) && ev.GetP2(out hr) > 127)))
			{
				strMsg = "bad parameter";
				return true;
			}
			return false;
		}

		/*---- sequencer-specific (FF 7F) events ----*/

		public static string SeqSpecific(int kind) { return "\u0005\u000F" + (char)kind; }

		/// <summary>
		/// The kind is the third char after the 05 0F prefix; a short string or another prefix
		/// gives -1.
		/// </summary>
		static int SeqKindOfStr(string s) { return s.Length >= 3 && s[0] == '\u0005' && s[1] == '\u000F' ? s[2] : -1; }

		public static int SeqSpecificKind(MidiEvent ev)
		{
			int hr;
			if (ev == null || ev.GetKind(out hr) != KIND_SEQSPEC)
				return -1;
			return SeqKindOfStr(EvStringParm(ev));
		}

		public static bool IsSeqSpecificEvent(MidiEvent ev, int kind) { return SeqSpecificKind(ev) == kind; }

		public static MidiEvent FirstSeqSpecificEvent(int iTrack, int kind) { return FirstSeqSpecificEvent1(g.Tracks[iTrack], kind); }
		public static MidiEvent FirstSeqSpecificEvent1(ITrack trk, int kind)
		{
			MidiEvent ev = null;
			NextSeqSpecificEvent1(trk, ref ev, kind);
			return ev;
		}

		public static void NextSeqSpecificEvent(int iTrack, ref MidiEvent ev, int kind) { NextSeqSpecificEvent1(g.Tracks[iTrack], ref ev, kind); }

		// ev null: first of the kind; else the next one after ev; null when no more
		public static void NextSeqSpecificEvent1(ITrack trk, ref MidiEvent ev, int kind) { NextSeqSpecificEventUpTo(trk, ref ev, kind, int.MaxValue); }

		public static void NextSeqSpecificEventUpTo(ITrack trk, ref MidiEvent ev, int kind, int ticksEnd)
		{
			int hr;
			bool fFound = false;
			// With ev null the search starts at the first FF 7F event of the track; otherwise it
			// starts after ev, which is never returned again.
			if (ev == null)
			{
				ev = TrackFirstEventOf1(trk, KIND_SEQSPEC, 0);
				fFound = ev != null;
			}
			else
				fFound = EvAdvanceToNext(ref ev, KIND_SEQSPEC);
			// Stops at the first FF 7F event past ticksEnd, leaving ev null, even if a matching
			// one would follow.
			while (fFound && ev.GetTicks(out hr) <= ticksEnd)
			{
				if (IsSeqSpecificEvent(ev, kind))
					return;
				fFound = EvAdvanceToNext(ref ev, KIND_SEQSPEC);
			}
			ev = null;
		}

		public static void DeleteAllSeqSpecificEvents(int iTrack, int kind)
		{
			MidiEvent ev;
			// Searches again from the start after each delete, rather than stepping on from the
			// deleted event.
			while ((ev = FirstSeqSpecificEvent(iTrack, kind)) != null)
				ev.DeleteEvent();
		}

		public static bool IsOnlyAtStartOfTrack(int kindSeqSpec)
		{
			return kindSeqSpec == SEQSPEC_TrackProps || kindSeqSpec == 19 || kindSeqSpec == 20 || kindSeqSpec == 0x27
				|| kindSeqSpec == 38 || kindSeqSpec == 47;
		}

		static bool IsStartOfTrackKind(MidiEvent ev)
		{
			int hr;
			int kind = ev.GetKind(out hr);
			// Start-of-track kinds are meta 0xFF00 to 0xFF04, channel prefix 0xFF20, port 0xFF21,
			// and the sequencer-specific kinds that IsOnlyAtStartOfTrack lists.
			return (kind >= 0xFF00 && kind <= 0xFF04) || kind == 0xFF20 || kind == 0xFF21
				|| (kind == KIND_SEQSPEC && IsOnlyAtStartOfTrack(SeqSpecificKind(ev)));
		}

		public static bool IsStartOfTrackEvent(int kind, string strParm)
		{
			// Same test as IsStartOfTrackKind, for an event not yet inserted, read from its kind
			// and parameter string.
			if (kind == KIND_SEQSPEC)
				return IsOnlyAtStartOfTrack(SeqKindOfStr(strParm ?? ""));
			return (kind >= 0xFF00 && kind <= 0xFF04) || kind == 0xFF20 || kind == 0xFF21;
		}

		/*---- deleting ----*/

		public static void EventDelete(MidiEvent ev)
		{
			if (ev != null)
				ErrMgr.MsgIfHresult(ev.DeleteEvent());
		}

		// deletes the event; ev then stands on the event that followed it, or is null at the end
		public static void EventDeleteKeepPtr(ref MidiEvent ev, bool fKeepPtr)
		{
			int hr;
			if (ev == null)
				return;
			// Offset and track are taken before the delete. Afterward the following event's bytes
			// sit at that same offset, where EventAtOffset finds them.
			int offset = ev.TrackOffset;
			ITrack trk = ev.GetTrack(out hr);
			EventDelete(ev);
			MidiEvent evNext = null;
			// A failed lookup, as after deleting the last event, leaves ev null.
			if (trk != null && trk.EventAtOffset(offset, out evNext) != 0)
				evNext = null;
			ev = evNext;
		}

		// lets go of the event (it stays in its track)
		public static void EventDeleteGC(ref MidiEvent ev)
		{
			// Only the reference is dropped, unlike EventDelete, which removes the event.
			ev = null;
		}

		/*---- inserting ----*/

		static void PutVlq(List<byte> rgb, int v)
		{
			// Writes a standard MIDI variable-length quantity: 7 bits per byte, high bit set on
			// all but the last, and negatives written as 0. Examples: 200 gives 81 48, and 0 gives
			// 00.
			if (v < 0)
				v = 0;
			// Starts at the group at bit 21 and drops leading zero groups, so at most 4 bytes are
			// written.
			int shift = 21;
			while (shift > 0 && (v >> shift) == 0)
				shift -= 7;
			for (; shift > 0; shift -= 7)
				rgb.Add((byte)(0x80 | ((v >> shift) & 0x7F)));
			rgb.Add((byte)(v & 0x7F));
		}

		static byte[] RgbOfStr(string s)
		{
			byte[] rgb = new byte[s.Length];
			for (int i = 0; i < s.Length; i++)
				rgb[i] = (byte)s[i];
			return rgb;
		}

		static byte[] MetaBody(int kind, byte[] rgbData)
		{
			List<byte> rgb = new List<byte>();
			if (kind == 0xF000 || kind == 0xF700)
				rgb.Add((byte)(kind >> 8));
			else
			{
				rgb.Add(0xFF);
				rgb.Add((byte)(kind & 0xFF));
			}
			// a whole system exclusive message (F0 ... F7, as Sysex.RgbGmReset gives it) has its F0 as the status above
			int ib = kind == 0xF000 && rgbData.Length > 0 && rgbData[0] == 0xF0 ? 1 : 0;
			// The length counts the data after a leading F0. Example: kind 0xF000 with data F0 01
			// 02 F7 gives F0 03 01 02 F7. Kind 0xFF05 with 2 bytes gives FF 05 02 and the bytes.
			PutVlq(rgb, rgbData.Length - ib);
			rgb.AddRange(new ArraySegment<byte>(rgbData, ib, rgbData.Length - ib));
			return rgb.ToArray();
		}

		static byte[] MidiBody(int kind, int iChan, int iParm1, int iParm2)
		{
			// The status nibble comes from the kind's high byte and the channel from iChan. Kind
			// 0x9000, channel 2, note 60, velocity 100 gives 92 3C 64; kind 0xB007, channel 0,
			// iParm1 100 gives B0 07 64. Class 0xF0 kinds give only their status byte.
			int status = (kind >> 8) & 0xF0;
			if (status == 0xF0)
				return new byte[] { (byte)(kind >> 8) };
			byte st = (byte)(status | (iChan & 0x0F));
			// a controller given in the kind carries its value in parm 1
			if (status == 0xB0 && (kind & 0xFF) != 0)
				return new byte[] { st, (byte)(kind & 0x7F), (byte)(iParm1 & 0x7F) };
			if (status == 0xC0 || status == 0xD0)
				return new byte[] { st, (byte)(iParm1 & 0x7F) };
			return new byte[] { st, (byte)(iParm1 & 0x7F), (byte)(iParm2 & 0x7F) };
		}

		static byte[] TrackBytes(ITrack trk)
		{
			// The whole track is copied out through a native handle, which is freed once copied.
			int cb = trk.ByteCount, cbRead;
			if (cb <= 0)
				return new byte[0];
			IntPtr h = trk.GetBytes(0, cb, out cbRead);
			byte[] rgb = InteropUtil.RgbOfHandle(h, cb);
			InteropUtil.FreeHandleOfRgb(h);
			return rgb;
		}

		static int SetTrackBytes(ITrack trk, byte[] rgb)
		{
			// The byte count is set before writing; an empty array leaves an empty track.
			trk.ByteCount = rgb.Length;
			if (rgb.Length == 0)
				return 0;
			IntPtr pv = InteropUtil.HandleOfRgb(rgb, rgb.Length);
			int hr = trk.PutBytes1((int)pv, 0, 0, rgb.Length);
			InteropUtil.FreeHandleOfRgb(pv);
			return hr;
		}

		// Inserts one event body at ticks: after the events already at that time, or before them when
		// fBefore; a meta event other than sequencer-specific goes before the notes at that time. The event that follows keeps its own time (its delta shrinks). Returns 0 or an error.
		static int InsertBody(ITrack trk, int ticks, byte[] body, bool fBefore)
		{
			int hr;
			if (trk == null)
				return -1;
			// ticksPrev ends as the time of the last event kept before the insertion point, or 0
			// when the body goes first.
			int ticksPrev = 0;
			MidiEvent ev;
			if (trk.FirstEvent(out ev) != 0)
				ev = null;
			while (ev != null)
			{
				int kind = ev.GetKind(out hr);
				if (kind == KIND_END)
				{
					ev = null;
					break;
				}
				int t = ev.GetTicks(out hr);
				// Stops at end of track, at the first later event, or at the first event at ticks
				// when fBefore. A meta body other than FF 7F also stops at the first note-on or
				// note-off at ticks, since (kind & 0xE000) == 0x8000 covers both.
				if (kind == KIND_EOT || t > ticks || (t == ticks && (fBefore || body[0] == 0xFF && body[1] != 0x7F && (kind & 0xE000) == 0x8000)))
					break;
				ticksPrev = t;
				if (ev.AdvanceToNextEvent() != 0)
					ev = null;
			}
			// Example: events at 0 and 480, insert at 240. Then ticksPrev is 0 and delta is 240,
			// and the event at 480 (delta 480) gets 480 - 240 = 240 below, so it stays at 480.
			int delta = ticks - ticksPrev;
			List<byte> rgbNew = new List<byte>();
			PutVlq(rgbNew, delta);
			rgbNew.AddRange(body);
			byte[] rgbTrk = TrackBytes(trk);
			// When the walk ran off the end with no stopping event, the body is appended after all
			// bytes.
			int offset = ev == null ? rgbTrk.Length : ev.TrackOffset;
			// Read before the splice, since bytes and offsets change afterward.
			int ticksBeforeNext = ev == null ? 0 : ev.GetTicksBefore(out hr);
			byte[] rgb = new byte[rgbTrk.Length + rgbNew.Count];
			Array.Copy(rgbTrk, 0, rgb, 0, offset);
			rgbNew.CopyTo(rgb, offset);
			Array.Copy(rgbTrk, offset, rgb, offset + rgbNew.Count, rgbTrk.Length - offset);
			hr = SetTrackBytes(trk, rgb);
			if (hr == 0 && ev != null && trk.EventAtOffset(offset + rgbNew.Count, out ev) == 0 && ev != null)
				hr = ev.SetTicksBefore(Math.Max(0, ticksBeforeNext - delta));
			return hr;
		}

		public static void InsertMidiEvent(int iTrack, int ticks, int kind, int iChan, int iParm1, int iParm2)
		{
			InsertMidiEvent1(g.Tracks[iTrack], ticks, kind, iChan, iParm1, iParm2);
		}

		// note-offs go before other events at their time, so a note ending where the next starts
		// is ended first
		public static int InsertMidiEvent1(ITrack trk, int ticks, int kind, int iChan, int iParm1, int iParm2)
		{
			// Note-offs, including note-ons of velocity 0, go before other events at their time;
			// every other kind goes after them.
			bool fOff = (kind & 0xF000) == 0x8000 || ((kind & 0xF000) == 0x9000 && iParm2 == 0);
			int hr = InsertBody(trk, ticks, MidiBody(kind, iChan, iParm1, iParm2), fOff);
			// The sequence is marked modified only while g.Seq is set.
			if (g.Seq != null)
				SeqMgr.SetSeqModified();
			return hr;
		}

		public static void InsertMidiEventAndFlags(int iTrack, int ticks, int kind, int iChan, int iParm1, int iParm2, int flags)
		{
			InsertMidiEvent(iTrack, ticks, kind, iChan, iParm1, iParm2);
			// Flags are written only for note-on kinds, at the note's time.
			if (flags != 0 && (kind & 0xF000) == 0x9000)
				SetNoteFlagsAt(g.Tracks[iTrack], ticks, flags);
		}

		public static void InsertMetaEvent(int iTrack, int ticks, int kind, string strParm) { InsertMetaEvent1(g.Tracks[iTrack], ticks, kind, strParm); }
		public static void InsertMetaEvent1(ITrack trk, int ticks, int kind, string strParm)
		{
			ErrMgr.MsgIfHresult(InsertBody(trk, ticks, MetaBody(kind, RgbOfStr(strParm ?? "")), false));
		}

		public static void InsertMetaEventRgb(int iTrack, int flags, int ticks, int kind, byte[] rgb) { InsertMetaEventRgb1(g.Tracks[iTrack], flags, ticks, kind, rgb); }
		public static void InsertMetaEventRgb1(ITrack trk, int flags, int ticks, int kind, byte[] rgb)
		{
			ErrMgr.MsgIfHresult(InsertBody(trk, ticks, MetaBody(kind, rgb ?? new byte[0]), false));
		}

		// inserts right after ev, at its time
		public static void InsertMetaEventAfter(MidiEvent ev, int ticks, int kind, string strParm)
		{
			int hr;
			// The time is raised to ev's own when earlier, so the event never lands before ev's
			// time.
			InsertMetaEvent1(ev.GetTrack(out hr), Math.Max(ticks, ev.GetTicks(out hr)), kind, strParm);
		}

		public static void InsertMetaEventStartOfTrack(int iTrack, int kind, string strParm) { InsertMetaEventStartOfTrack1(g.Tracks[iTrack], kind, strParm); }
		public static void InsertMetaEventStartOfTrack1(ITrack trk, int kind, string strParm)
		{
			ErrMgr.MsgIfHresult(InsertBody(trk, 0, MetaBody(kind, RgbOfStr(strParm ?? "")), true));
		}

		public static void InsertSeqSpecificEvent(int iTrack, int ticks, string strParm) { InsertSeqSpecificEvent1(g.Tracks[iTrack], ticks, strParm); }
		public static void InsertSeqSpecificEvent1(ITrack trk, int ticks, string strParm) { InsertMetaEvent1(trk, ticks, KIND_SEQSPEC, strParm); }
		public static void InsertSeqSpecificEventStartOfTrack(int iTrack, string strParm) { InsertMetaEventStartOfTrack(iTrack, KIND_SEQSPEC, strParm); }

		// replaces the song-wide event of its kind in track 1
		public static void Save1stTrackSeqSpecificEvent(int kind, string strData)
		{
			// All earlier events of the kind are removed first, so track 1 holds one; the new one
			// goes first at time 0.
			DeleteAllSeqSpecificEvents(1, kind);
			InsertSeqSpecificEventStartOfTrack(1, SeqSpecific(kind) + strData);
		}

		public static void InsertRgbObjInTrk(ITrack trk, int kind, byte[] rgb)
		{
			// The body is the kind's 3-char prefix followed by rgb, inserted at time 0 before the
			// other events there; LoadRgbObjFromTrack strips the same 3 bytes.
			byte[] rgbPrefix = RgbOfStr(SeqSpecific(kind));
			byte[] rgbAll = new byte[rgbPrefix.Length + (rgb == null ? 0 : rgb.Length)];
			rgbPrefix.CopyTo(rgbAll, 0);
			if (rgb != null)
				rgb.CopyTo(rgbAll, rgbPrefix.Length);
			ErrMgr.MsgIfHresult(InsertBody(trk, 0, MetaBody(KIND_SEQSPEC, rgbAll), true));
		}

		public static void LoadRgbObjFromTrack(MidiEvent ev, int kind, ref byte[] rgb, bool fReserved)
		{
			byte[] rgbEv = RgbParmOfEvent(ev);
			// An event with 3 bytes or fewer yields an empty array.
			rgb = new byte[Math.Max(0, rgbEv.Length - 3)];
			if (rgb.Length > 0)
				Array.Copy(rgbEv, 3, rgb, 0, rgb.Length);
		}

		/*---- note flags and lyrics ----*/

		const int SEQSPEC_NoteFlags = 15;

		static void SetNoteFlagsAt(ITrack trk, int ticks, int flags)
		{
			// Flags are kept as two 7-bit bytes after the prefix, so only 14 bits survive: 300 is
			// stored as 44 then 2 (300 & 0x7F, then 300 >> 7).
			InsertSeqSpecificEvent1(trk, ticks, SeqSpecific(SEQSPEC_NoteFlags) + (char)(flags & 0x7F) + (char)((flags >> 7) & 0x7F));
		}

		// flags of the note-flags event that follows the note-on at its time
		public static int GetNoteFlagsEv(MidiEvent evOn)
		{
			int hr;
			MidiEvent ev;
			if (evOn == null || evOn.Clone(out ev) != 0)
				return 0;
			int ticks = evOn.GetTicks(out hr);
			// Stops at the first event at another time or at the next note-on, so a flags event
			// placed after another chord note is not seen.
			while (EvAdvanceToNextEvent(ref ev) && ev.GetTicks(out hr) == ticks)
			{
				if (IsSeqSpecificEvent(ev, SEQSPEC_NoteFlags))
				{
					string s = EvStringParm(ev);
					// Rebuilds the value from the two 7-bit bytes, 44 + 2 * 128 = 300; a missing
					// byte counts as 0.
					return (s.Length > 3 ? s[3] : 0) + (s.Length > 4 ? s[4] * 128 : 0);
				}
				if (IsNoteOn(ev))
					break;
			}
			return 0;
		}

		public static int SetNoteFlagsEv(MidiEvent evOn, int mask, int flags)
		{
			int hr;
			MidiEvent ev;
			int flagsOld = GetNoteFlagsEv(evOn);
			// Only bits in mask change: old 0101, mask 0011, flags 0010 gives 0100 | 0010 = 0110.
			int flagsNew = (flagsOld & ~mask) | (flags & mask);
			int ticks = evOn.GetTicks(out hr);
			// Removes the first flags event after the note-on at its time; the scan stops at
			// another note-on, as GetNoteFlagsEv does.
			if (evOn.Clone(out ev) == 0)
				while (EvAdvanceToNextEvent(ref ev) && ev.GetTicks(out hr) == ticks && !IsNoteOn(ev))
					if (IsSeqSpecificEvent(ev, SEQSPEC_NoteFlags))
					{
						ev.DeleteEvent();
						break;
					}
			// A result of 0 leaves no flags event; otherwise a new one is inserted at ticks, after
			// the events already there.
			if (flagsNew != 0)
				SetNoteFlagsAt(evOn.GetTrack(out hr), ticks, flagsNew);
			return flagsNew;
		}
	}
}
