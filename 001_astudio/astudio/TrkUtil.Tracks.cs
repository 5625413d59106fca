/*
 * Reads and writes per-track settings and carries out the track-level menu commands. Text
 * attributes are kept as tick-0 meta events. Numeric properties live in one comma-separated
 * sequencer-specific event per track: TrackProps parses it over a copy of the defaults, and
 * SetTrackProp rewrites it whole. Bank/program, channel and time-signature queries walk the
 * track's events through the event API. Insert/delete time, exports, compression and end-of-track
 * handling work another way: RawEvents decodes the track bytes into (ticks, body) records, the
 * code edits that list, and PutRawEvents or RgbOfRawEvents writes it back. Most edits then mark
 * the sequence modified through SeqMgr.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
{
	// Track attributes and the File/Track menu operations. Name, copyright, instrument and comment
	// are the standard meta events at the start of a track; the sequencer's own properties (kind,
	// channel, port, synth, bank/program, flags, volume, pan, staff style ...) live in one
	// sequencer-specific event at the start of the track, so they are saved and loaded with the song.
	public static partial class TrkUtil
	{
		/// <summary>
		/// KindOfAttr maps these values to meta event kinds; ATTR_TRACKNAME and any value it does
		/// not list fall to the track-name kind 0xFF03.
		/// </summary>
		public const int ATTR_TRACKNAME = 0;
		public const int ATTR_COPYRIGHT = 1;
		public const int ATTR_INSTRUMENT = 2;
		public const int ATTR_COMMENT = 3;

		/// <summary>
		/// Bits of the flags that EditTrackInsDelTimeMenu and InsDelTime take: Midi must be set for
		/// any track to change, and Insert chooses inserting time over deleting it.
		/// </summary>
		public enum DeleteTrackFlags
		{
			Insert = 1,
			Audio = 2,
			Midi = 4,
			InFromCurTrack = Audio | Midi,
		}

		public const short TT_SERIAL = 1;
		/// <summary>
		/// TF_ values are bits of the PROP_Flags property; TF_TRACK_UI_ENABLED is in the default
		/// flags, so a track without a property event reads as enabled.
		/// </summary>
		public const int TF_TRACK_UI_ENABLED = 4;
		const int TF_RECORD = 8;
		const int TF_SOLO = 128;
		public const int StytFull = 0;
		public const string SZ_Volume = "Volume";

		/// <summary>
		/// Marks the track property event among sequencer-specific events; SEQSPEC_SongFlags (2)
		/// marks the song flags on the first track.
		/// </summary>
		const int SEQSPEC_TrackProps = 1;

		// indexes into the track property event, with their defaults
		const int PROP_Kind = 0, PROP_Chan = 1, PROP_Port = 2, PROP_Synth = 3, PROP_BankProg = 4, PROP_Flags = 5,
			PROP_Vol = 6, PROP_Pan = 7, PROP_Swing = 8, PROP_StaffStyle = 9, PROP_WaveChan = 10, PROP_WaveDevIn = 11,
			PROP_AudioBits = 12, PROP_Count = 13;
		/// <summary>
		/// Indexed by the PROP_ constants, so its length must equal PROP_Count. A value of -1 for
		/// channel, synth and bank/program means unset: TrackChan1 then falls back to the events,
		/// and EnsureTrackHasBankProg sets program 0. Pan 64 is centre, which TrackPanUser maps to
		/// 0.
		/// </summary>
		static readonly int[] s_rgPropDefault = { 0, -1, 0, -1, -1, TF_TRACK_UI_ENABLED, 100, 64, 0, 0, 0, 0, 16 };

		/// <summary>
		/// Always returns a fresh array, so callers may change it. The event's string drops its
		/// first three characters and splits on commas. Missing trailing fields keep their
		/// defaults, extra fields are ignored, and an unparsable field becomes 0 because TryParse
		/// zeroes its output. Example: a list "2,5" gives kind 2, channel 5 and defaults for the
		/// rest. A null track gives the defaults.
		/// </summary>
		static int[] TrackProps(ITrack trk)
		{
			int[] rg = (int[])s_rgPropDefault.Clone();
			MidiEvent ev = trk == null ? null : FirstSeqSpecificEvent1(trk, SEQSPEC_TrackProps);
			if (ev != null)
			{
				string[] rgs = EvStringParm(ev).Substring(3).Split(',');
				for (int i = 0; i < rgs.Length && i < PROP_Count; i++)
					int.TryParse(rgs[i], out rg[i]);
			}
			return rg;
		}

		/// <summary>
		/// Each call parses the whole property event again, so callers that read several properties
		/// pay one parse per read.
		/// </summary>
		static int TrackProp(ITrack trk, int iProp) { return TrackProps(trk)[iProp]; }
		/// <summary>
		/// An invalid index returns the default without touching g.Tracks.
		/// </summary>
		static int TrackProp(int iTrack, int iProp) { return ValidTrack(iTrack) ? TrackProp(g.Tracks[iTrack], iProp) : s_rgPropDefault[iProp]; }

		/// <summary>
		/// Returns early only when the value is unchanged and the event already exists. Writing a
		/// default to a track without the event therefore still creates it. Every existing property
		/// event is deleted, so duplicates collapse into one. A single event is then inserted at
		/// the track start with all PROP_Count values, e.g. "0,-1,0,-1,-1,4,100,64,0,0,0,0,16"
		/// after the prefix.
		/// </summary>
		static void SetTrackProp(ITrack trk, int iProp, int val)
		{
			int[] rg = TrackProps(trk);
			if (rg[iProp] == val && FirstSeqSpecificEvent1(trk, SEQSPEC_TrackProps) != null)
				return;
			rg[iProp] = val;
			MidiEvent ev;
			while ((ev = FirstSeqSpecificEvent1(trk, SEQSPEC_TrackProps)) != null)
				ev.DeleteEvent();
			InsertMetaEventStartOfTrack1(trk, KIND_SEQSPEC, SeqSpecific(SEQSPEC_TrackProps) + string.Join(",", Array.ConvertAll(rg, i => i.ToString())));
			if (g.Seq != null)
				SeqMgr.SetSeqModified();
		}
		/// <summary>
		/// Indexes g.Tracks without a ValidTrack check, unlike the reading overload.
		/// </summary>
		static void SetTrackProp(int iTrack, int iProp, int val) { SetTrackProp(g.Tracks[iTrack], iProp, val); }

		/*---- counting and checking ----*/

		public static bool ValidTrack(int iTrack) { return g.Tracks != null && iTrack >= 1 && iTrack <= g.Tracks.Count(); }
		/// <summary>
		/// An invalid index is reported through ErrMgr as a debug assertion, and execution goes on.
		/// </summary>
		public static void AssertValidTrack(int iTrack)
		{
			if (!ValidTrack(iTrack))
				ErrMgr.DebugAssertFalseUlc(0x7a1);
		}

		/// <summary>
		/// Counts tracks whose PROP_Kind equals kind; it returns 0 when g.Tracks is null.
		/// </summary>
		public static int TrackCount(int kind)
		{
			int c = 0;
			for (int i = 1; g.Tracks != null && i <= g.Tracks.Count(); i++)
				if (TrackKind(i) == kind)
					c++;
			return c;
		}

		/// <summary>
		/// Same result as ITrackOfKindIndex.
		/// </summary>
		public static int IndexOfTrackOfKind(int kind, int iNth) { return ITrackOfKindIndex(kind, iNth); }

		// the iNth (1-based) track of the kind, or -1
		public static int ITrackOfKindIndex(int kind, int iNth)
		{
			// iNth is decremented on each match and the method returns when it reaches 0. An iNth
			// of 0 or less never reaches 0 and gives -1. Example: tracks of kinds [1, 2, 1] with
			// kind 1 and iNth 2 return 3.
			for (int i = 1; g.Tracks != null && i <= g.Tracks.Count(); i++)
				if (TrackKind(i) == kind && --iNth == 0)
					return i;
			return -1;
		}

		/*---- attributes ----*/

		static int KindOfAttr(int iAttr)
		{
			switch (iAttr)
			{
				case ATTR_COPYRIGHT: return 0xFF02;
				case ATTR_INSTRUMENT: return 0xFF04;
				case ATTR_COMMENT: return 0xFF01;
				case 5: return 0xFF07;		// TrackAttr.FILE_PATH: the wave file of an audio track, as a cue point
				default: return 0xFF03;
			}
		}

		/// <summary>
		/// iAttr goes through Convert.ToInt32, so a boxed int or an enum value both work; an
		/// invalid track gives "".
		/// </summary>
		public static string GetTrackAttr(int iTrack, object iAttr) { return ValidTrack(iTrack) ? GetTrackAttr1(g.Tracks[iTrack], Convert.ToInt32(iAttr)) : ""; }

		// comments are the text events at tick 0, one a line
		public static string GetTrackAttr1(ITrack trk, int iAttr)
		{
			// Only events at tick 0 count; the walk stops at the first event of the kind past tick
			// 0.
			int hr, kind = KindOfAttr(iAttr);
			string str = null;
			for (MidiEvent ev = TrackFirstEventOf1(trk, kind, 0); ev != null && ev.GetTicks(out hr) == 0; ev = EvAdvanceToNext(ref ev, kind) ? ev : null)
			{
				string s = SeqMgr.CodepageGetString(RgbParmOfEvent(ev));
				// Every kind but text returns its first tick-0 event. Text events are joined with
				// CRLF, so events "a" then "b" give "a\r\nb". No events give "".
				if (kind != 0xFF01)
					return s;
				str = str == null ? s : str + "\r\n" + s;
			}
			return str ?? "";
		}

		public static void SetTrackAttr(int iTrack, object iAttr, string str) { SetTrackAttr1(g.Tracks[iTrack], Convert.ToInt32(iAttr), str); }
		/// <summary>
		/// All tick-0 events of the kind are removed first, so a null or empty string clears the
		/// attribute.
		/// </summary>
		public static void SetTrackAttr1(ITrack trk, int iAttr, string str)
		{
			int hr, kind = KindOfAttr(iAttr);
			MidiEvent ev;
			while ((ev = TrackFirstEventOf1(trk, kind, 0)) != null && ev.GetTicks(out hr) == 0)
				ev.DeleteEvent();
			if (string.IsNullOrEmpty(str))
				return;
			// Comments split into one event per line after CRLF is normalised to LF. Other
			// attributes stay one event, even if they hold line breaks.
			string[] rgs = kind == 0xFF01 ? str.Replace("\r\n", "\n").Split('\n') : new string[] { str };
			// Lines are inserted last to first, which keeps them in order when each insertion
			// lands ahead of the earlier ones at the track start.
			for (int i = rgs.Length - 1; i >= 0; i--)
				InsertMetaEventRgbStartOfTrack(trk, kind, SeqMgr.CodepageGetBytes(rgs[i]));
			if (g.Seq != null)
				SeqMgr.SetSeqModified();
		}

		/// <summary>
		/// Builds a meta body and inserts it at tick 0; a failing HRESULT goes to
		/// ErrMgr.MsgIfHresult rather than being thrown.
		/// </summary>
		static void InsertMetaEventRgbStartOfTrack(ITrack trk, int kind, byte[] rgb)
		{
			ErrMgr.MsgIfHresult(InsertBody(trk, 0, MetaBody(kind, rgb), true));
		}

		/// <summary>
		/// An empty name, including for an invalid index where GetTrackAttr returns "", gives
		/// "Track n"; for example, unnamed track 3 reads "Track 3".
		/// </summary>
		public static string TrackName(int iTrack)
		{
			string s = TrackNameNoTrackPrefix(iTrack);
			return s.Length > 0 ? s : "Track " + iTrack;
		}
		public static string TrackNameNoTrackPrefix(int iTrack) { return GetTrackAttr(iTrack, ATTR_TRACKNAME); }

		/// <summary>
		/// Writes the fallback name into the track so it is stored with the song rather than
		/// computed on each read.
		/// </summary>
		public static void EnsureTrackHasName(int iTrack)
		{
			if (TrackNameNoTrackPrefix(iTrack).Length == 0)
				SetTrackAttr(iTrack, ATTR_TRACKNAME, "Track " + iTrack);
		}

		/*---- kind, channel, port, synth ----*/

		public static short TrackKind(int iTrack) { return (short)TrackProp(iTrack, PROP_Kind); }
		/// <summary>
		/// Reads the kind from a track object instead of an index, skipping the ValidTrack check.
		/// </summary>
		public static int TrackKind1(ITrack trk) { return TrackProp(trk, PROP_Kind); }
		public static int TrackKindViewer(int iTrack) { return TrackKind(iTrack); }
		/// <summary>
		/// Only kind 2 counts as non-MIDI; every other value, including the default 0, is treated
		/// as MIDI.
		/// </summary>
		public static bool IsTrkKindMidi(int kind) { return kind != 2; }
		public static bool IsTrackMidi(int iTrack) { return IsTrkKindMidi(TrackKind(iTrack)); }

		/// <summary>
		/// Returns false only for an invalid index; otherwise it stores the kind, even when
		/// unchanged, through SetTrackProp.
		/// </summary>
		public static bool SetTrackKind(int iTrack, int kind)
		{
			if (!ValidTrack(iTrack))
				return false;
			SetTrackProp(iTrack, PROP_Kind, kind);
			return true;
		}

		/// <summary>
		/// Gives -1 for an invalid index, the same value as a track with no channel.
		/// </summary>
		public static short TrackChan(int iTrack) { return ValidTrack(iTrack) ? (short)TrackChan1(g.Tracks[iTrack]) : (short)-1; }

		// the channel set for the track, else the channel of its first channel event
		public static int TrackChan1(ITrack trk)
		{
			// A stored channel of 0 or more wins. Otherwise the channel of the first event with
			// kind below 0xF000 is used, which excludes the 0xFFxx meta kinds. The result is -1
			// when no such event exists.
			int hr;
			int iChan = TrackProp(trk, PROP_Chan);
			if (iChan >= 0)
				return iChan;
			for (MidiEvent ev = TrackFirstEvent1(trk); ev != null; ev = EvAdvanceToNextEvent(ref ev) ? ev : null)
				if (ev.GetKind(out hr) < 0xF000)
					return ev.GetChan(out hr);
			return -1;
		}

		/// <summary>
		/// Indexes g.Tracks without a validity check.
		/// </summary>
		public static void SetTrackChan(int iTrack, int iChan) { SetTrackChan1(g.Tracks[iTrack], iChan); }

		// moves every channel event of the track onto the channel
		public static void SetTrackChan1(ITrack trk, int iChan)
		{
			// The property is stored first. A negative channel clears the setting and leaves the
			// events as they are; otherwise every channel event on another channel is moved onto
			// iChan.
			int hr;
			SetTrackProp(trk, PROP_Chan, iChan);
			if (iChan < 0)
				return;
			for (MidiEvent ev = TrackFirstEvent1(trk); ev != null; ev = EvAdvanceToNextEvent(ref ev) ? ev : null)
				if (ev.GetKind(out hr) < 0xF000 && ev.GetChan(out hr) != iChan)
					ev.SetChan((short)iChan);
		}

		/// <summary>
		/// An existing channel, stored or taken from the events, is kept and returned unchanged.
		/// </summary>
		public static int EnsureTrackHasChan(int iTrack, int iChan)
		{
			int iChanCur = TrackChan(iTrack);
			if (iChanCur >= 0)
				return iChanCur;
			if (iChan < 0)
			{
				// the lowest channel no other track uses
				bool[] rgUsed = new bool[16];
				for (int i = 1; i <= g.Tracks.Count(); i++)
					if (i != iTrack && TrackChan(i) >= 0)
						rgUsed[TrackChan(i) & 15] = true;
				iChan = Array.IndexOf(rgUsed, false);
				if (iChan < 0)
					iChan = 0;
			}
			// SetTrackChan also moves the track's existing channel events onto the chosen channel.
			SetTrackChan(iTrack, iChan);
			return iChan;
		}

		/// <summary>
		/// Channels are 0-based inside and 1-based for display, so 9 shows as "10"; a negative
		/// channel shows "Any".
		/// </summary>
		public static string ChanName(int iChan) { return iChan < 0 ? "Any" : (iChan + 1).ToString(); }
		/// <summary>
		/// Returns the first track whose channel, stored or derived from its events, equals iChan,
		/// or -1.
		/// </summary>
		public static int TrackOfChan(int iChan)
		{
			for (int i = 1; i <= g.Tracks.Count(); i++)
				if (TrackChan(i) == iChan)
					return i;
			return -1;
		}

		public static int TrackPort(int iTrack) { return TrackProp(iTrack, PROP_Port); }
		public static int TrackPortUltimate(int iTrack) { return TrackPort(iTrack); }
		public static int TrackSynth(int iTrack) { return TrackProp(iTrack, PROP_Synth); }
		public static int TrackSynth1(ITrack trk) { return TrackProp(trk, PROP_Synth); }
		public static void SetTrackSynthNoUpdate(int iTrack, int iSynth) { SetTrackProp(iTrack, PROP_Synth, iSynth); }
		public static void SetTrackSynth(int iTrack, int iSynth) { SetTrackSynthNoUpdate(iTrack, iSynth); }

		public static int TrackWaveChan(int iTrack) { return TrackProp(iTrack, PROP_WaveChan); }
		public static void SetTrackWaveChan(int iTrack, int i) { SetTrackProp(iTrack, PROP_WaveChan, i); }
		public static int TrackWaveDevIn(int iTrack) { return TrackProp(iTrack, PROP_WaveDevIn); }
		public static void SetTrackWaveDevIn(int iTrack, int i) { SetTrackProp(iTrack, PROP_WaveDevIn, i); }
		public static int TrackAudioBitsPerSample(int iTrack) { return TrackProp(iTrack, PROP_AudioBits); }
		public static void SetTrackAudioBitsPerSample(int iTrack, int i) { SetTrackProp(iTrack, PROP_AudioBits, i); }
		public static int TrackStaffStyle(int iTrack) { return TrackProp(iTrack, PROP_StaffStyle); }
		public static int TrackStaffStyle1(ITrack trk) { return TrackProp(trk, PROP_StaffStyle); }
		public static void SetTrackStaffStyleEntireTrackNoPrompt(int iTrack, int iStyle) { SetTrackProp(iTrack, PROP_StaffStyle, iStyle); }

		/*---- bank and program: bank in the high bits, program in the low 7 ----*/

		public static short BankProg(int iBank, int iProg) { return (short)((iBank << 7) | (iProg & 0x7F)); }
		/// <summary>
		/// A negative value means unset and decodes to -1 for both parts. Example: BankProg(2, 5) =
		/// (2 &lt;&lt; 7) | 5 = 261, which decodes back to bank 2, program 5.
		/// </summary>
		public static void DecodeBankProg(int bankProg, ref int iBank, ref int iProg)
		{
			iBank = bankProg < 0 ? -1 : bankProg >> 7;
			iProg = bankProg < 0 ? -1 : bankProg & 0x7F;
		}

		public static int TrackBankProg(int iTrack) { return TrackBankProg(iTrack, false, 0); }
		public static int TrackBankProg(int iTrack, bool fAtPos) { return TrackBankProg(iTrack, fAtPos, 0); }
		/// <summary>
		/// An invalid index gives -1. With fAtPos false the ticks argument is not used.
		/// </summary>
		public static int TrackBankProg(int iTrack, bool fAtPos, int ticks)
		{
			bool f = false;
			return ValidTrack(iTrack) ? TrackBankProg1(g.Tracks[iTrack], fAtPos, ref f, ticks) : -1;
		}
		public static int TrackBankProg1(ITrack trk) { bool f = false; return TrackBankProg1(trk, false, ref f, 0); }

		// the last program change (with its bank selects) at or before ticks, else the stored one
		public static int TrackBankProg1(ITrack trk, bool fAtPos, ref bool fFromEvent, int ticks)
		{
			// The stored property is the answer when no program change is found. The bank builds
			// up from controller 0, its value going above the low 7 bits, and controller 32, its
			// value going into the low 7 bits. Each program change takes the bank built so far.
			int hr, iBank = 0, bp = TrackProp(trk, PROP_BankProg);
			fFromEvent = false;
			for (MidiEvent ev = TrackFirstEvent1(trk); ev != null; ev = EvAdvanceToNextEvent(ref ev) ? ev : null)
			{
				if (fAtPos && ev.GetTicks(out hr) > ticks)
					break;
				int kind = ev.GetKind(out hr);
				if (kind == 0xB000)
					iBank = (ev.GetP2(out hr) << 7) | (iBank & 0x7F);
				else if (kind == 0xB020)
					iBank = (iBank & ~0x7F) | ev.GetP2(out hr);
				else if ((kind & 0xF000) == 0xC000)
				{
					bp = BankProg(iBank, ev.GetP1(out hr));
					fFromEvent = true;
					// Without fAtPos the first program change in the track decides. With fAtPos
					// the walk goes on, so the last one at or before ticks decides. Example: CC0 =
					// 1, CC32 = 3, program 10 give bank 131 and 131 * 128 + 10 = 16778.
					if (!fAtPos)
						break;
				}
			}
			return bp;
		}

		public static void SetTrackBankProg(int iTrack, int bankProg) { SetTrackBankProgAt(iTrack, bankProg, 0); }
		/// <summary>
		/// Uses the track's own channel; a track without one (-1) ends up on channel 0.
		/// </summary>
		public static void SetTrackBankProgAt(int iTrack, int bankProg, int ticks) { SetTrackBankProgAt(iTrack, bankProg, ticks, TrackChan(iTrack)); }

		// replaces the bank selects and program change at ticks (-1: the track's start); they go
		// before the notes there, after the start-of-track events
		public static void SetTrackBankProgAt(int iTrack, int bankProg, int ticks, int iChan)
		{
			// A negative tick is clamped to 0. Bank selects and program changes at exactly that
			// tick are deleted. The loop advances only when it keeps an event, relying on the
			// deletion to leave ev at the following one.
			int hr, iBank = 0, iProg = 0;
			ticks = Math.Max(0, ticks);
			ITrack trk = g.Tracks[iTrack];
			MidiEvent ev = TrackFirstEventAtOrAfter1(trk, ticks);
			while (ev != null && ev.GetTicks(out hr) == ticks)
			{
				int kind = ev.GetKind(out hr);
				if (kind == 0xB000 || kind == 0xB020 || (kind & 0xF000) == 0xC000)
					EventDeleteKeepPtr(ref ev, true);
				else if (!EvAdvanceToNextEvent(ref ev))
					break;
			}
			// At tick 0 the stored property is also updated. A negative bankProg thus clears both
			// the events there and, at tick 0, the stored value.
			if (ticks == 0)
				SetTrackProp(trk, PROP_BankProg, bankProg);
			if (bankProg < 0)
				return;
			DecodeBankProg(bankProg, ref iBank, ref iProg);
			iChan = Math.Max(0, iChan);
			List<RawEv> rg = RawEvents(trk);
			// The new events go after the start-of-track events at that tick and before everything
			// else there, or at the end when nothing follows. Example: bank 131, program 10 write
			// CC0 = 1, CC32 = 3 and program 10.
			int i = rg.FindIndex(r => r.ticks > ticks || (r.ticks == ticks && !IsStartOfTrackBody(r.body)));
			rg.InsertRange(i < 0 ? rg.Count : i, new RawEv[] {
				new RawEv { ticks = ticks, body = MidiBody(0xB000, iChan, 0, (iBank >> 7) & 0x7F) },
				new RawEv { ticks = ticks, body = MidiBody(0xB020, iChan, iBank & 0x7F, 0) },
				new RawEv { ticks = ticks, body = MidiBody(0xC000, iChan, iProg, 0) } });
			PutRawEvents(trk, rg);
			if (g.Seq != null)
				SeqMgr.SetSeqModified();
		}

		/// <summary>
		/// Only MIDI tracks with neither a program change nor a stored value get bank 0, program 0
		/// at the start.
		/// </summary>
		public static void EnsureTrackHasBankProg(int iTrack)
		{
			if (IsTrackMidi(iTrack) && TrackBankProg(iTrack) < 0)
				SetTrackBankProg(iTrack, 0);
		}

		/*---- flags, volume, pan ----*/

		// no track (-1) has no flags set
		public static bool TrackFlag(int iTrack, object flag) { return ValidTrack(iTrack) && (TrackProp(iTrack, PROP_Flags) & Convert.ToInt32(flag)) != 0; }
		/// <summary>
		/// Reads the raw flag word, skipping the index and validity path that TrackFlag uses.
		/// </summary>
		public static int TrackFlags1(track trk) { return TrackProp(trk, PROP_Flags); }
		public static void SetTrackFlags1(track trk, int flags) { SetTrackProp(trk, PROP_Flags, flags); }
		/// <summary>
		/// Sets or clears only the given bits and keeps the others. Because SetTrackProp does not
		/// check the index, an invalid iTrack reads the defaults and then indexes g.Tracks.
		/// </summary>
		public static void SetTrackFlag(int iTrack, int flag, bool f)
		{
			int flags = TrackProp(iTrack, PROP_Flags);
			SetTrackProp(iTrack, PROP_Flags, f ? flags | flag : flags & ~flag);
		}

		public static bool TrackUiEnabled(int iTrack) { return TrackFlag(iTrack, TF_TRACK_UI_ENABLED); }
		public static void SetTrackUiEnabled(int iTrack, bool f) { SetTrackFlag(iTrack, TF_TRACK_UI_ENABLED, f); }
		public static bool TrackUiSolo(int iTrack) { return TrackFlag(iTrack, TF_SOLO); }
		public static void SetTrackUiSolo(int iTrack, bool f) { SetTrackFlag(iTrack, TF_SOLO, f); }
		public static bool IsTrackRecordEnabled(int iTrack) { return TrackFlag(iTrack, TF_RECORD); }

		public static int TrackVol(int iTrack) { return TrackProp(iTrack, PROP_Vol); }
		public static int TrackPan(int iTrack) { return TrackProp(iTrack, PROP_Pan); }
		/// <summary>
		/// Centre 64 maps to 0, so stored values 0..127 show as -64..63.
		/// </summary>
		public static object TrackPanUser(int iTrack) { return TrackPan(iTrack) - 64; }
		public static bool SetTrackVol(int iTrack, int iVol) { return SetTrackVolOrPan1(iTrack, PROP_Vol, iVol); }
		public static bool SetTrackPan(int iTrack, int iPan) { return SetTrackVolOrPan1(iTrack, PROP_Pan, iPan); }
		/// <summary>
		/// Controller number 10 selects pan; every other number selects volume.
		/// </summary>
		public static void SetTrackVolOrPan(int iTrack, int iCtrl, int val, bool fReserved) { SetTrackVolOrPan1(iTrack, iCtrl == 10 ? PROP_Pan : PROP_Vol, val); }

		/// <summary>
		/// The value is clamped to 0..127 first, so 140 becomes 127. The method returns false for
		/// an invalid track or when the clamped value equals the current one, so callers learn
		/// whether anything changed.
		/// </summary>
		static bool SetTrackVolOrPan1(int iTrack, int iProp, int val)
		{
			val = Math.Max(0, Math.Min(127, val));
			if (!ValidTrack(iTrack) || TrackProp(iTrack, iProp) == val)
				return false;
			SetTrackProp(iTrack, iProp, val);
			return true;
		}

		/// <summary>
		/// percent is used as a factor and rounded half up: volume 100 with 0.85 gives (int)85.5 =
		/// 85, and 1.5 gives 150, which SetTrackVol clamps to 127.
		/// </summary>
		public static void ChangeTrackVolByPercent(int iTrack, float percent) { SetTrackVol(iTrack, (int)(TrackVol(iTrack) * percent + 0.5f)); }

		/*---- swing ----*/

		public static bool DoesTrackSwing(object trk)
		{
			// Takes a track object or anything Convert.ToInt32 accepts as an index. Any nonzero
			// stored value counts as swing.
			if (trk is ITrack)
				return TrackProp((ITrack)trk, PROP_Swing) != 0;
			return TrackProp(Convert.ToInt32(trk), PROP_Swing) != 0;
		}
		/// <summary>
		/// Stored as 1 or 0 in PROP_Swing.
		/// </summary>
		public static void SetTrackSwing(int iTrack, bool f) { SetTrackProp(iTrack, PROP_Swing, f ? 1 : 0); }
		public static void ToggleSwingSetting(int iTrack) { SetTrackSwing(iTrack, !DoesTrackSwing(iTrack)); }

		/*---- time ----*/

		public static int TrackDur(int iTrack) { return ValidTrack(iTrack) ? TrackDur1(g.Tracks[iTrack]) : 0; }

		// ticks of the last event that is not the end of track
		public static int TrackDur1(ITrack trk)
		{
			// Events come in time order, so the last one visited gives the duration; a track
			// without events gives 0.
			int hr, ticks = 0;
			for (MidiEvent ev = TrackFirstEvent1(trk); ev != null; ev = EvAdvanceToNextEvent(ref ev) ? ev : null)
				ticks = ev.GetTicks(out hr);
			return ticks;
		}

		/// <summary>
		/// Converts the tick duration with g.Seq.MillisecsOfTicks1, and the cast drops the
		/// fraction.
		/// </summary>
		public static int MsecTrackDur(int iTrack)
		{
			int ticks = TrackDur(iTrack);
			double msec;
			g.Seq.MillisecsOfTicks1(ticks, ref ticks, out msec);
			return (int)msec;
		}

		/// <summary>
		/// Quarter-note ticks times 4 times num over denom. With 480 per quarter, 6/8 gives 480 * 4
		/// * 6 / 8 = 1440. A denominator of 0 or less divides by 1.
		/// </summary>
		public static int TicksPerMeasureNumDenom(int num, int denom) { return SeqMgr.TicksPerQNote() * 4 * num / Math.Max(1, denom); }

		public static void TrackTimeSig(int iTrack, int ticks, ref int num, ref int denom, ref int ticksPerMeasure, ref int ticksMeasure, ref int iMeasure)
		{
			bool f = false;
			TrackTimeSig1(g.Tracks[iTrack], ticks, ref num, ref denom, ref ticksPerMeasure, ref ticksMeasure, ref iMeasure, ref f);
		}

		// the time signature in force at ticks: ticks per measure, where the measure holding ticks
		// starts and its number (as ViewStaff, ViewTab and SeqMgr read them)
		public static void TrackTimeSig1(ITrack trk, int ticks, ref int num, ref int denom, ref int ticksPerMeasure, ref int ticksMeasure, ref int iMeasure, ref bool fFound)
		{
			// Without a time signature at or before ticks, the answer is 4/4 from tick 0. The
			// first byte is the numerator and the second is the power of two for the denominator,
			// as in the MIDI time-signature event. Empty parameters keep 4.
			int hr, ticksSig = 0;
			num = 4; denom = 4; iMeasure = 0; fFound = false;
			ticksPerMeasure = TicksPerMeasureNumDenom(num, denom);
			for (MidiEvent ev = TrackFirstEventOf1(trk, 0xFF58, 0); ev != null && ev.GetTicks(out hr) <= ticks; ev = EvAdvanceToNext(ref ev, 0xFF58) ? ev : null)
			{
				int t = ev.GetTicks(out hr);
				// Whole measures between signatures are added before switching, so a signature off
				// a measure boundary counts only the complete measures before it.
				iMeasure += (t - ticksSig) / Math.Max(1, ticksPerMeasure);
				string s = EvStringParm(ev);
				num = s.Length > 0 ? s[0] : 4;
				denom = s.Length > 1 ? 1 << s[1] : 4;
				ticksSig = t;
				ticksPerMeasure = TicksPerMeasureNumDenom(num, denom);
				fFound = true;
			}
			// Example: 480 per quarter, 3/4 at tick 0 (1440 per measure), ticks 3000: two whole
			// measures, so iMeasure 2 and ticksMeasure 2880.
			int cMeasures = Math.Max(0, ticks - ticksSig) / Math.Max(1, ticksPerMeasure);
			iMeasure += cMeasures;
			ticksMeasure = ticksSig + cMeasures * ticksPerMeasure;
		}

		/// <summary>
		/// Only the numerator and denominator reach the caller; the other outputs are discarded.
		/// </summary>
		public static void TrackTimeSigMin(int iTrack, int ticks, ref int num, ref int denom)
		{
			int t = 0, m = 0, tpm = 0;
			TrackTimeSig(iTrack, ticks, ref num, ref denom, ref t, ref m, ref tpm);
		}

		public static int TrackTicksPerMeasure(int iTrack, int ticks) { return TrackTicksPerMeasure1(ValidTrack(iTrack) ? g.Tracks[iTrack] : null, ticks); }
		public static int TrackTicksPerMeasure1(ITrack trk, int ticks) { int t = 0; return TrackTicksPerMeasure1(trk, ticks, ref t); }
		/// <summary>
		/// Without a track the 4/4 measure length is returned. ticksSig receives the start of the
		/// measure holding ticks, since it fills the ticksMeasure slot of TrackTimeSig1.
		/// </summary>
		public static int TrackTicksPerMeasure1(ITrack trk, int ticks, ref int ticksSig)
		{
			int num = 4, denom = 4, m = 0, tpm = TicksPerMeasureNumDenom(4, 4);
			bool f = false;
			if (trk != null)
				TrackTimeSig1(trk, ticks, ref num, ref denom, ref tpm, ref ticksSig, ref m, ref f);
			return tpm;
		}

		public static int TrackMeasureStart(int iTrack, int ticks) { return TrackMeasureStart1(ValidTrack(iTrack) ? g.Tracks[iTrack] : null, ticks); }

		// ticks where the measure holding ticks starts
		public static int TrackMeasureStart1(ITrack trk, int ticks)
		{
			// The outputs start at zero, and TrackTimeSig1 overwrites them all before use.
			int num = 0, denom = 0, tpm = 0, ticksMeasure = 0, m = 0;
			bool f = false;
			TrackTimeSig1(trk, ticks, ref num, ref denom, ref tpm, ref ticksMeasure, ref m, ref f);
			return ticksMeasure;
		}

		// ticks where the measure (0-based) starts
		public static int TrackFindTimeAtMeasure1(ITrack trk, int iMeasure)
		{
			// Each signature's measure number is computed from the previous one, and the walk
			// stops at the first signature past iMeasure. Example at 480 per quarter: 4/4 from 0,
			// 3/4 at 3840 (measure 2); measure 4 starts at 3840 + 2 * 1440 = 6720. A null track
			// counts 4/4 from tick 0.
			int hr, ticksSig = 0, iMeasureSig = 0, tpm = TicksPerMeasureNumDenom(4, 4);
			for (MidiEvent ev = trk == null ? null : TrackFirstEventOf1(trk, 0xFF58, 0); ev != null; ev = EvAdvanceToNext(ref ev, 0xFF58) ? ev : null)
			{
				int t = ev.GetTicks(out hr);
				int m = iMeasureSig + (t - ticksSig) / Math.Max(1, tpm);
				if (m > iMeasure)
					break;
				string s = EvStringParm(ev);
				iMeasureSig = m;
				ticksSig = t;
				tpm = TicksPerMeasureNumDenom(s.Length > 0 ? s[0] : 4, s.Length > 1 ? 1 << s[1] : 4);
			}
			return ticksSig + (iMeasure - iMeasureSig) * tpm;
		}

		public static int TrackFindTimeAtMeasure(int iTrack, int iMeasure) { return TrackFindTimeAtMeasure1(ValidTrack(iTrack) ? g.Tracks[iTrack] : null, iMeasure); }

		public static void SetTrackTimeSig(int iTrack, int ticks, int num, int denom) { SetTrackTimeSig1(g.Tracks[iTrack], ticks, num, denom); }
		/// <summary>
		/// Only a signature at exactly ticks is replaced; one later in the track stays.
		/// </summary>
		public static void SetTrackTimeSig1(ITrack trk, int ticks, int num, int denom)
		{
			int hr, iPow = 0;
			MidiEvent ev = TrackFirstEventOf1(trk, 0xFF58, ticks);
			if (ev != null && ev.GetTicks(out hr) == ticks)
				ev.DeleteEvent();
			// The denominator becomes the smallest power-of-two exponent reaching it: 8 gives 3,
			// and 6 also gives 3.
			while ((1 << iPow) < denom)
				iPow++;
			InsertMetaEvent1(trk, ticks, 0xFF58, "" + (char)num + (char)iPow + (char)24 + (char)8);
		}

		public static int TrackKey(int iTrack, int ticks) { return TrackKey1(g.Tracks[iTrack], ticks); }
		/// <summary>
		/// A track without a key signature at or before ticks reads 0.
		/// </summary>
		public static int TrackKey1(ITrack trk, int ticks)
		{
			MidiEvent ev = TrackFirstEventOfAtOrBefore1(trk, 0xFF59, ticks);
			return ev == null ? 0 : KeyOfKeySigEvent(ev);
		}

		public static void SetTrackKey(int iTrack, int ticks, int key) { SetTrackKey1(g.Tracks[iTrack], ticks, key); }
		/// <summary>
		/// As in a MIDI key signature, key counts sharps when positive and flats when negative; it
		/// is written as a signed byte, so -3 becomes 0xFD. The mode byte is 0. Only a key
		/// signature at exactly ticks is replaced.
		/// </summary>
		public static void SetTrackKey1(ITrack trk, int ticks, int key)
		{
			int hr;
			MidiEvent ev = TrackFirstEventOf1(trk, 0xFF59, ticks);
			if (ev != null && ev.GetTicks(out hr) == ticks)
				ev.DeleteEvent();
			InsertMetaEvent1(trk, ticks, 0xFF59, "" + (char)(byte)(sbyte)key + (char)0);
		}

		/*---- erasing and removing tracks ----*/

		public static void EraseTrack(int iTrack, int flags) { EraseTrack1(iTrack, flags, false); }

		// erases the events of the track; the start-of-track properties stay, and with flags 0 also the
		// settings at its start (program, controllers, time and key signature: all at tick 0 but notes and lyrics)
		public static void EraseTrack1(int iTrack, int flags, bool fUpdate)
		{
			// Start-of-track kinds always stay. With flags 0, tick-0 events also stay, except
			// notes and lyrics: the mask 0xE000 matches both 0x8000 and 0x9000. Kept events are
			// stepped over, and deleted ones leave ev on the next event. The walk ends at the
			// end-of-track event.
			int hr;
			MidiEvent ev = TrackFirstEvent(iTrack);
			while (ev != null)
			{
				if (IsStartOfTrackKind(ev) || (flags == 0 && ev.GetTicks(out hr) == 0
					&& (ev.GetKind(out hr) & 0xE000) != 0x8000 && ev.GetKind(out hr) != KIND_LYRIC))
				{
					if (!EvAdvanceToNextEvent(ref ev))
						break;
				}
				else
					EventDeleteKeepPtr(ref ev, true);
				if (IsEnd(ev))
					break;
			}
			SeqMgr.SetSeqModified();
		}

		/// <summary>
		/// Invalid indexes are ignored. The track is removed before NotifyTrackIndexChange is told
		/// of it, so the count it sees is already reduced.
		/// </summary>
		public static void RemoveTrack(int iTrack)
		{
			if (!ValidTrack(iTrack))
				return;
			g.Tracks.Remove(iTrack);
			NotifyTrackIndexChange(0, iTrack, -1);
			// an active track past the end is none, as Core.DoFileTrackListChanged clears it
			if (Core.TrackActive() > g.Tracks.Count())
				g.Core.SetTrackActive(-1);
			SeqMgr.SetSeqModified();
		}

		/// <summary>
		/// Only OK deletes; PosMgr is then told the content changed.
		/// </summary>
		public static void DeleteTrackMenu(int iTrack)
		{
			if (!ValidTrack(iTrack))
				return;
			if (MessageBox.Show("Delete track " + TrackName(iTrack) + "?", "Delete Track", MessageBoxButtons.OKCancel) != DialogResult.OK)
				return;
			RemoveTrack(iTrack);
			PosMgr.FileContentChanged();
		}

		/*---- insert and delete time ----*/

		// the start-of-track events and the tempo, time and key signatures: what holds from a time on
		static bool StaysAtStart(byte[] body)
		{
			// Besides the start-of-track events, keeps meta types 0x51 tempo, 0x58 time signature
			// and 0x59 key signature.
			return IsStartOfTrackBody(body) || (body[0] == 0xFF && body.Length > 1 && (body[1] == 0x51 || body[1] == 0x58 || body[1] == 0x59));
		}

		// moves every event at or after ticks later by ticksIns; at the song start what StaysAtStart stays
		public static void InsertTicksAtPos1(ITrack trk, int ticks, int ticksIns)
		{
			// Zero or negative lengths change nothing. Events after ticks move. Events at ticks
			// move too, except note-offs, which end notes from before, and, at tick 0, what
			// StaysAtStart. Shifted times are computed in long and capped at int.MaxValue.
			if (ticksIns <= 0)
				return;
			List<RawEv> rg = RawEvents(trk);
			for (int i = 0; i < rg.Count; i++)
				if (rg[i].ticks > ticks || rg[i].ticks == ticks && !(ticks == 0 && StaysAtStart(rg[i].body)) && !IsRawNoteOff(rg[i].body))
					rg[i] = new RawEv { ticks = (int)Math.Min(int.MaxValue, (long)rg[i].ticks + ticksIns), body = rg[i].body };
			// MergeRaw re-sorts the list stably, because events left at ticks can now follow ones
			// that were before them. Example: insert 480 at 960; a note-on at 960 moves to 1440,
			// while a note-off at 960 stays.
			PutRawEvents(trk, MergeRaw(new List<RawEv>[] { rg }));
		}

		// the end of a note at the insert tick belongs to the note before it
		static bool IsRawNoteOff(byte[] body) { return (body[0] & 0xF0) == 0x80 || (body[0] & 0xF0) == 0x90 && body.Length > 2 && body[2] == 0; }

		// deletes the events in [ticks, ticks+ticksDel) and moves later ones earlier; what StaysAtStart,
		// controllers, programs and the ends of notes begun before stay at ticks (what holds after the
		// span holds there), and a note begun in the span goes with its end
		static void DeleteTicksAtPos(ITrack trk, int ticks, int ticksDel)
		{
			// mpBefore counts notes still sounding that began before the span, and mpIn those that
			// began inside it. Both are keyed by channel << 8 | note number. A note-off first
			// closes a note from before, and otherwise one from inside.
			long ticksEnd = (long)ticks + ticksDel;
			List<RawEv> rg = new List<RawEv>();
			Dictionary<int, int> mpBefore = new Dictionary<int, int>(), mpIn = new Dictionary<int, int>();
			foreach (RawEv ev in RawEvents(trk))
			{
				bool fNote = MergeClass(ev.body) == MT_Notes, fOn = fNote && (ev.body[0] & 0xF0) == 0x90 && ev.body[2] != 0;
				int key = ((ev.body[0] & 0x0F) << 8) | (ev.body.Length > 1 ? ev.body[1] : 0);
				Dictionary<int, int> mpEnded = null;
				if (fNote && !fOn)
					mpEnded = mpBefore.ContainsKey(key) && mpBefore[key] > 0 ? mpBefore : mpIn.ContainsKey(key) && mpIn[key] > 0 ? mpIn : null;
				if (mpEnded != null)
					mpEnded[key]--;
				bool fIn = ev.ticks >= ticks && ev.ticks < ticksEnd;
				if (fOn)
				{
					Dictionary<int, int> mp = fIn ? mpIn : mpBefore;
					mp[key] = mp.ContainsKey(key) ? mp[key] + 1 : 1;
				}
				// Events before the span stay, and ends of notes begun inside it are dropped, even
				// past the span. Other events after the span move back by ticksDel. Inside the
				// span, only StaysAtStart events, ends of earlier notes, controllers and program
				// changes are kept, all moved to ticks. Example, deleting [960, 1920): a note
				// 480–1200 now ends at 960; a note 1000–2400 vanishes; an event at 2000 moves to
				// 1040.
				if (ev.ticks < ticks)
					rg.Add(ev);
				else if (mpEnded == mpIn)
					continue;
				else if (!fIn)
					rg.Add(new RawEv { ticks = ev.ticks - ticksDel, body = ev.body });
				else if (StaysAtStart(ev.body) || mpEnded == mpBefore || MergeClass(ev.body) == MT_Ctrl || (ev.body[0] & 0xF0) == 0xC0)
					rg.Add(new RawEv { ticks = ticks, body = ev.body });
			}
			PutRawEvents(trk, rg);
		}

		/// <summary>
		/// The dialog may change flags. Undo for every MIDI track is captured as one step before
		/// any change, and only when the Midi bit is set. A cancelled dialog returns false.
		/// </summary>
		public static bool EditTrackInsDelTimeMenu(int flags, Sel sel)
		{
			DlgInsDelTime dlg = new DlgInsDelTime();
			if (!dlg.ShowDlg(ref flags, Core.TrackActive(), sel))
				return false;
			// one undo step for all the MIDI tracks it changes
			Undo.BeginMultitrackUndoRecord();
			for (int i = 1; i <= g.Tracks.Count() && (flags & (int)DeleteTrackFlags.Midi) != 0; i++)
				if (IsTrackMidi(i))
					Undo.CaptureUndoTrack(i, (flags & (int)DeleteTrackFlags.Insert) != 0 ? "Insert time" : "Delete time");
			Undo.EndMultitrackUndoRecord();
			return InsDelTime(flags, sel.TicksStart(), sel.TicksSelected());
		}

		static bool InsDelTime(int flags, int ticksStart, int ticksLen)
		{
			// Returns false without a length or without the Midi bit; non-MIDI tracks are skipped.
			// A length of int.MaxValue means to the end and is cut to int.MaxValue - ticksStart.
			if (ticksLen <= 0 || (flags & (int)DeleteTrackFlags.Midi) == 0)
				return false;
			for (int i = 1; i <= g.Tracks.Count(); i++)
			{
				if (!IsTrackMidi(i))
					continue;
				if ((flags & (int)DeleteTrackFlags.Insert) != 0)
					InsertTicksAtPos1(g.Tracks[i], ticksStart, ticksLen);
				else
					DeleteTicksAtPos(g.Tracks[i], ticksStart, ticksLen == int.MaxValue ? int.MaxValue - ticksStart : ticksLen);
			}
			SeqMgr.SetSeqModified();
			return true;
		}

		/*---- whole-track copies: raw events of a track ----*/

		struct RawEv
		{
			/// <summary>
			/// Absolute tick of the event, not a delta.
			/// </summary>
			public int ticks;
			/// <summary>
			/// Complete event bytes, with any running status put back as the first byte.
			/// </summary>
			public byte[] body;
		}

		// the events of a track as (time, bytes), end of track left out
		static List<RawEv> RawEvents(ITrack trk)
		{
			// Standard MIDI track parsing. Deltas are variable-length, 7 bits per byte with the
			// high bit meaning more. Meta events are FF, type, length, data, and sysex events are
			// F0/F7, length, data. Program change and channel pressure have one data byte, and
			// other channel messages two. Running status is reused when a data byte follows the
			// delta.
			List<RawEv> rg = new List<RawEv>();
			byte[] rgb = TrackBytes(trk);
			int i = 0, ticks = 0, status = 0;
			while (i < rgb.Length)
			{
				int delta = 0;
				while (i < rgb.Length && (rgb[i] & 0x80) != 0)
					delta = (delta << 7) | (rgb[i++] & 0x7F);
				if (i >= rgb.Length)
					break;
				delta = (delta << 7) | rgb[i++];
				ticks += delta;
				int start = i;
				if (i < rgb.Length && (rgb[i] & 0x80) != 0)
					status = rgb[i++];
				if (status == 0xFF || status == 0xF0 || status == 0xF7)
				{
					if (status == 0xFF)
						i++;
					int len = 0;
					while (i < rgb.Length && (rgb[i] & 0x80) != 0)
						len = (len << 7) | (rgb[i++] & 0x7F);
					len = (len << 7) | rgb[Math.Min(i++, rgb.Length - 1)];
					i += len;
				}
				else
					i += (status & 0xF0) == 0xC0 || (status & 0xF0) == 0xD0 ? 1 : 2;
				// Truncated data is clamped to the array end instead of read past it.
				i = Math.Min(i, rgb.Length);
				List<byte> body = new List<byte>();
				if ((rgb[start] & 0x80) == 0)
					body.Add((byte)status);
				for (int j = start; j < i; j++)
					body.Add(rgb[j]);
				// Parsing stops at the first end-of-track meta (0x2F), which is not added.
				if (status == 0xFF && body.Count > 1 && body[1] == 0x2F)
					break;
				rg.Add(new RawEv { ticks = ticks, body = body.ToArray() });
				// Meta and sysex events end running status, so a later data byte without a status
				// gets 0 as its status.
				if (status >= 0xF0)
					status = 0;
			}
			return rg;
		}

		static byte[] RgbOfRawEvents(List<RawEv> rg)
		{
			List<byte> rgb = new List<byte>();
			int ticks = 0;
			foreach (RawEv ev in rg)
			{
				// Expects the list sorted by ticks, since each delta is taken from the previous
				// event. Every body is written with its full status. One end-of-track at delta 0
				// always closes the bytes.
				PutVlq(rgb, ev.ticks - ticks);
				rgb.AddRange(ev.body);
				ticks = ev.ticks;
			}
			rgb.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });
			return rgb.ToArray();
		}

		static MidiSequence NewSeqLike(MidiSequence seq, int format, int cTracks)
		{
			int hr;
			// The new sequence copies the time division and takes the given format. AddAt at
			// Count()+1 appends cTracks empty tracks, and the list is created if the sequence has
			// none.
			MidiSequence seqNew = new MidiSequence();
			if (seqNew.Tracks == null)
				seqNew.Tracks = new Tracks();
			seqNew.TimeDivision = seq.TimeDivision;
			seqNew.Format = format;
			for (int i = 0; i < cTracks; i++)
				seqNew.Tracks.AddAt(seqNew.Tracks.Count() + 1, out hr);
			return seqNew;
		}

		// merges events of every track by time; at equal times the earlier track comes first
		static List<RawEv> MergeRaw(IEnumerable<List<RawEv>> rgrg)
		{
			// Array.Sort is not stable. The index tie-break keeps equal-time events in list order
			// and, within a list, in their own order. Example: two events at tick 0, from list 1
			// then list 2, keep that order.
			List<RawEv> rg = new List<RawEv>();
			foreach (List<RawEv> r in rgrg)
				rg.AddRange(r);
			RawEv[] rga = rg.ToArray();
			int[] rgi = new int[rga.Length];
			for (int i = 0; i < rgi.Length; i++)
				rgi[i] = i;
			Array.Sort(rgi, (a, b) => rga[a].ticks != rga[b].ticks ? rga[a].ticks.CompareTo(rga[b].ticks) : a.CompareTo(b));
			return new List<RawEv>(Array.ConvertAll(rgi, i => rga[i]));
		}

		static void ExportFormat0(string path)
		{
			// Only MIDI tracks are merged, into the single track of a new format 0 sequence that
			// is saved to path. The open song is left unchanged.
			List<List<RawEv>> rgrg = new List<List<RawEv>>();
			for (int i = 1; i <= g.Tracks.Count(); i++)
				if (IsTrackMidi(i))
					rgrg.Add(RawEvents(g.Tracks[i]));
			MidiSequence seq = NewSeqLike(g.Seq, 0, 1);
			SetTrackBytes(seq.Tracks[1], RgbOfRawEvents(MergeRaw(rgrg)));
			seq.Path = path;
			ErrMgr.MsgIfHresult(seq.Save());
		}

		// karaoke: format 1 with the lyrics copied into text events of their own track
		static void ExportKar(string path)
		{
			List<RawEv> rgWords = new List<RawEv>();
			// The words track opens with a text event holding this fixed string and a track name
			// of "Words".
			rgWords.Add(new RawEv { ticks = 0, body = MetaBody(0xFF01, SeqMgr.CodepageGetBytes("@KMIDI KARAOKE FILE")) });
			rgWords.Add(new RawEv { ticks = 0, body = MetaBody(0xFF03, SeqMgr.CodepageGetBytes("Words")) });
			List<List<RawEv>> rgrg = new List<List<RawEv>>();
			for (int i = 1; i <= g.Tracks.Count(); i++)
			{
				if (!IsTrackMidi(i))
					continue;
				List<RawEv> rg = RawEvents(g.Tracks[i]);
				rgrg.Add(rg);
				foreach (RawEv ev in rg)
					if (ev.body[0] == 0xFF && ev.body[1] == 0x05)
					{
						byte[] body = (byte[])ev.body.Clone();
						body[1] = 0x01;
						rgWords.Add(new RawEv { ticks = ev.ticks, body = body });
					}
			}
			// Sorting the words by time keeps the two opening events first, because the sort is
			// stable at tick 0.
			rgWords = MergeRaw(new List<RawEv>[] { rgWords });
			// Format 1: one track per MIDI track in order, then the words track last.
			MidiSequence seq = NewSeqLike(g.Seq, 1, rgrg.Count + 1);
			for (int i = 0; i < rgrg.Count; i++)
				SetTrackBytes(seq.Tracks[i + 1], RgbOfRawEvents(rgrg[i]));
			SetTrackBytes(seq.Tracks[rgrg.Count + 1], RgbOfRawEvents(rgWords));
			seq.Path = path;
			ErrMgr.MsgIfHresult(seq.Save());
		}

		static string PromptExportPath(string strExt, string strFilter)
		{
			// The dialog is disposed by the using block. When the song has a path, its name is
			// suggested with the new extension. Cancel returns null.
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Filter = strFilter;
				dlg.DefaultExt = strExt;
				if (!string.IsNullOrEmpty(g.Seq.Path))
					dlg.FileName = System.IO.Path.GetFileNameWithoutExtension(g.Seq.Path) + "." + strExt;
				return dlg.ShowDialog() == DialogResult.OK ? dlg.FileName : null;
			}
		}

		public static void ExportMidi0()
		{
			string path = PromptExportPath("mid", "MIDI format 0 (*.mid)|*.mid");
			if (path != null)
				ExportFormat0(path);
		}

		public static void ExportKaraoke()
		{
			string path = PromptExportPath("kar", "Karaoke (*.kar)|*.kar");
			if (path != null)
				ExportKar(path);
		}

		// rewrites every track with full status bytes dropped where running status allows
		public static void CompressAllTracks()
		{
			for (int iTrack = 1; iTrack <= g.Tracks.Count(); iTrack++)
			{
				List<RawEv> rg = RawEvents(g.Tracks[iTrack]);
				List<byte> rgb = new List<byte>();
				int ticks = 0, status = 0;
				foreach (RawEv ev in rg)
				{
					PutVlq(rgb, ev.ticks - ticks);
					ticks = ev.ticks;
					// A status byte is dropped when it equals the previous channel status. Meta
					// and sysex events reset the saved status to 0, so the next channel event
					// writes its status again.
					int i = ev.body[0] == status && status < 0xF0 ? 1 : 0;
					status = ev.body[0] < 0xF0 ? ev.body[0] : 0;
					for (; i < ev.body.Length; i++)
						rgb.Add(ev.body[i]);
				}
				rgb.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });
				SetTrackBytes(g.Tracks[iTrack], rgb.ToArray());
			}
		}

		public static void MergeIntoActiveTrack()
		{
			// Merging a track into itself, or an invalid choice, does nothing.
			int iTrack = Core.TrackActive(), iTrackMerge = -1, nlen = 0;
			DlgMrgTrk dlg = new DlgMrgTrk();
			if (!dlg.ShowDlg(ref iTrackMerge, ref nlen) || iTrackMerge == iTrack || !ValidTrack(iTrackMerge))
				return;
			// Include: all events, or only the notes at least the length chosen (shorter ones go with the merged track)
			int c = 0, ticksMin = nlen == DlgMrgTrk.gp.nlenZ || nlen == DlgMrgTrk.gp.nlenA ? 0 : Quantize.TicksOfNlen(nlen);
			// Notes shorter than the minimum are deleted from the source track before merging. The
			// loop advances only when it keeps a note, relying on the deletion to move ev on.
			for (MidiEvent ev = TrackFirstEventOf1(g.Tracks[iTrackMerge], 0x9000); ev != null; )
				if (IsNoteOn(ev) && NoteDuration(ev) < ticksMin)
					DeleteNoteOnOffEvents(ref ev, true);
				else if (!EvAdvanceToNext(ref ev, 0x9000))
					break;
			// nlenZ copies every class but meta events; otherwise only notes are copied.
			MergeTrack1(g.Tracks[iTrackMerge], g.Tracks[iTrack], 0, int.MaxValue, 0, 0, 127, 0, nlen == DlgMrgTrk.gp.nlenZ ? MERGETRACK_CopyAll & ~MT_Meta : MT_Notes, ref c);
			// Reapplies the active track's channel to all its events, so the merged notes take it.
			// A track without a channel is left as it is.
			SetTrackChan1(g.Tracks[iTrack], TrackChan(iTrack));
			RemoveTrack(iTrackMerge);
			PosMgr.FileContentChanged();
		}

		/*---- quantize ----*/

		// fStretch: the dialog's stretch mode alone (Edit > Stretch / Compress time) on the Composer's
		// selection of the active track; what starts in it is scaled from its start, what follows moves with its end
		public static unsafe void QuantizeMenu(bool fAll, bool fStretch)
		{
			// Defaults are a sixteenth grid at 100% strength. Flag 0x80 selects every MIDI track,
			// 0x200 puts the dialog in stretch mode, and 0x20 turns on duration quantizing.
			int nlenStart = (int)QCODE.QN_SIXTEENTH, nlenDur = (int)QCODE.QN_SIXTEENTH, flags = fAll ? 0x80 : 0, strength = 100, sens = 100, rnd = 0, flagsTempo = 0;
			int ticksStart = 0, ticksEnd = 0, iTrack = Core.TrackActive();
			double scale = 1.0;
			// Stretch needs a visible edit form with a selection on a MIDI active track; otherwise
			// it returns without a message. The unsafe context is for the pointer outputs of
			// GetSelection.
			if (fStretch && !(TrkStaff.IsEditFormVisible() && TrkStaff.Active().GetSelection(&ticksStart, &ticksEnd) && IsTrackMidi(iTrack)))
				return;
			DlgQuant dlg = new DlgQuant();
			if (fStretch)
				flags |= 0x200;
			if (!dlg.ShowDlg(ref nlenStart, ref nlenDur, ref flags, ref strength, ref sens, ref rnd, ref flagsTempo, ticksEnd - ticksStart, ref scale))
				return;
			if (fStretch)
			{
				// Stretch changes only the active track, with a single undo capture, and skips the
				// quantize path.
				Undo.CaptureUndoTrack(iTrack, "Stretch / Compress time");
				TrackScaleTime(null, g.Tracks[iTrack], scale, 0, ticksStart, ticksEnd);
				SeqMgr.SetSeqModified();
				PosMgr.FileContentChanged();
				return;
			}
			// one undo step for all the tracks, as the dialog tells
			Undo.BeginMultitrackUndoRecord();
			// The active track is always quantized, and other MIDI tracks only when flag 0x80 is
			// set. A start length of 0 turns start quantizing off.
			for (int i = 1; i <= g.Tracks.Count(); i++)
				if (IsTrackMidi(i) && (i == Core.TrackActive() || (flags & 0x80) != 0))
				{
					Undo.CaptureUndoTrack(i, "Quantize");
					QuantizeTrack(g.Tracks[i], nlenStart > 0 ? Quantize.TicksOfNlen(nlenStart) : 0,
						(flags & 0x20) != 0 && nlenDur > 0 ? Quantize.TicksOfNlen(nlenDur) : 0, strength);
				}
			Undo.EndMultitrackUndoRecord();
			SeqMgr.SetSeqModified();
			PosMgr.FileContentChanged();
		}

		// moves note starts (and durations) toward the grid by strength percent
		static void QuantizeTrack(ITrack trk, int ticksGrid, int ticksGridDur, int strength)
		{
			// Works in two passes, collecting first and then editing, so that re-inserting notes
			// does not disturb the walk that finds them.
			int hr;
			if (ticksGrid <= 0 && ticksGridDur <= 0)
				return;
			List<int[]> rgNotes = new List<int[]>();
			for (MidiEvent ev = TrackFirstEventOf1(trk, 0x9000, 0); ev != null; ev = EvAdvanceToNext(ref ev, 0x9000) ? ev : null)
			{
				if (!IsNoteOn(ev))
					continue;
				int t = ev.GetTicks(out hr), dur = NoteDuration(ev);
				// The nearest grid point, rounding half up, is approached by strength percent.
				// Example: grid 120, note at 170, strength 50: nearest 120, so 170 + (-50) * 50 /
				// 100 = 145.
				int tq = ticksGrid > 0 ? t + ((t + ticksGrid / 2) / ticksGrid * ticksGrid - t) * strength / 100 : t;
				// Durations round to the nearest grid multiple but never below one grid: 50 on a
				// grid of 120 becomes 120.
				int dq = ticksGridDur > 0 ? Math.Max(ticksGridDur, (dur + ticksGridDur / 2) / ticksGridDur * ticksGridDur) : dur;
				// Only changed notes are recorded, with the old start, note, channel, velocity,
				// new start and new duration.
				if (tq != t || dq != dur)
					rgNotes.Add(new int[] { t, NoteOfEvent(ev), NoteChan(ev), NoteVol(ev), tq, dq });
			}
			foreach (int[] n in rgNotes)
			{
				// The note is found again by old tick, note number and channel. If it is not found
				// the note is skipped; otherwise its on and off are replaced by a new note.
				MidiEvent ev = TrackFirstEventOf1(trk, 0x9000, n[0]);
				while (ev != null && !(ev.GetTicks(out hr) == n[0] && NoteOfEvent(ev) == n[1] && NoteChan(ev) == n[2] && IsNoteOn(ev)))
					ev = EvAdvanceToNext(ref ev, 0x9000) && ev.GetTicks(out hr) == n[0] ? ev : null;
				if (ev == null)
					continue;
				DeleteNoteOnOffEvents(ref ev, false);
				NoteInsertChan(trk, n[1], n[4], n[5], n[3], n[2], 0);
			}
		}

		/*---- combos ----*/

		// grf: bit k lists tracks of kind k; 512 adds a first row for no track (Core's row is iTrack - g_fHideTrack1).
		// Each row's item data is its track.
		public static void FillTrackCombo(ComboBox cb, int grf) { FillTrackCombo1(cb, grf, Core.TrackActive()); }
		/// <summary>
		/// grf &gt;&gt; kind &amp; 1 tests the bit for the track's kind, so grf 1 lists kind-0
		/// tracks and 512|1 adds "(none)" with data -1. Listing starts after the first
		/// g_fHideTrack1 tracks. The row holding iTrackSel is selected, else the first row; an
		/// empty combo gets no selection.
		/// </summary>
		public static void FillTrackCombo1(ComboBox cb, int grf, int iTrackSel)
		{
			cb.Items.Clear();
			if ((grf & 512) != 0)
				UiCtrl.CtrlAddItem(cb, "(none)", -1);
			for (int i = SeqMgr.g_fHideTrack1 + 1; i <= g.Tracks.Count(); i++)
				if ((grf >> TrackKind(i) & 1) != 0)
					UiCtrl.CtrlAddItem(cb, i + ": " + TrackName(i), i);
			if (cb.Items.Count > 0)
				cb.SelectedIndex = Math.Max(0, UiCtrl.IndexOfItemData(cb, iTrackSel));
		}

		/*---- per song ----*/

		// the track properties live in their events, so there is nothing to load or reset
		public static void Init() { }

		// a new song holds the hidden first track (tempo, time and key) and one MIDI track
		public static void NewSong()
		{
			// Inserting stops once the count exceeds g_fHideTrack1, or when InsertTrack fails, so
			// a failing insert cannot loop forever.
			if (Core.TrackActive() > g.Tracks.Count())		// the active track was the old song's, as Core's track-list rule says
				g.Core.SetTrackActive(-1);
			while (g.Tracks.Count() <= SeqMgr.g_fHideTrack1 && SeqMgr.InsertTrack(0))
			{
			}
		}
		/// <summary>
		/// Nothing to do: SetTrackProp writes the property event at once.
		/// </summary>
		public static void SaveTrackProps() { }

		const int SEQSPEC_SongFlags = 2;
		/// <summary>
		/// The flags are stored as a decimal string in a sequencer-specific event on the first
		/// track.
		/// </summary>
		public static void SaveVersion(int flagsSong) { Save1stTrackSeqSpecificEvent(SEQSPEC_SongFlags, flagsSong.ToString()); }

		// every track ends with an end-of-track event at its last event for writing the file
		public static void SetEndOfTracks(MidiSequence seq)
		{
			// Decoding and re-encoding each track writes every status in full, drops anything
			// after the first end-of-track, and puts one end-of-track at delta 0 after the last
			// event.
			for (int i = 1; i <= seq.Tracks.Count(); i++)
				SetTrackBytes(seq.Tracks[i], RgbOfRawEvents(RawEvents(seq.Tracks[i])));
		}

		// What SetEndOfTracks added for the file goes again; the song stays as saved.
		public static void StripEndOfTracks()
		{
			// Modified is saved first and restored after the rewrite, so the song keeps its saved
			// or unsaved state.
			sbyte fModified = g.Seq.Modified;
			for (int i = 1; i <= g.Tracks.Count(); i++)
			{
				byte[] rgb = RgbOfRawEvents(RawEvents(g.Tracks[i]));
				// Cuts the four bytes RgbOfRawEvents always appends: delta 0 and the FF 2F 00
				// end-of-track.
				Array.Resize(ref rgb, rgb.Length - 4);
				SetTrackBytes(g.Tracks[i], rgb);
			}
			g.Seq.Modified = fModified;
		}
	}
}
