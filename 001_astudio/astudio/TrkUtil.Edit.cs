using System;
using System.Collections.Generic;
using AsBase;
using AsNative;

namespace astudio
{
	// Track list and editing operations: synth set-up, mute/solo, summaries, creating, cloning and
	// moving tracks, and the merge that copy, paste, recording, riffs and loops go through.
	public static partial class TrkUtil
	{
		/*---- track index changes: 0/1 delete, 2 insert (iTrackNew -1) or move, 3 update in place ----*/

		public static void TrackIndexUpdate(int flags, int iTrack, int iTrackNew, ref int iTrackRef)
		{
			if (iTrackRef < 0 || iTrack < 0)
				return;
			if (flags == 0 || flags == 1)
			{
				if (iTrackRef == iTrack)
					iTrackRef = -1;
				else if (iTrackRef > iTrack)
					iTrackRef--;
			}
			else if (flags == 2 && iTrackNew < 0)
			{
				if (iTrackRef >= iTrack)
					iTrackRef++;
			}
			else if (flags == 2)
			{
				if (iTrackRef == iTrack)
					iTrackRef = iTrackNew;
				else if (iTrackNew < iTrack && iTrackRef >= iTrackNew && iTrackRef < iTrack)
					iTrackRef++;
				else if (iTrackNew > iTrack && iTrackRef > iTrack && iTrackRef <= iTrackNew)
					iTrackRef--;
			}
		}

		public static void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
		{
			Undo.NotifyTrackIndexChange(flags, iTrack, iTrackNew);
			TrkRoll.NotifyTrackIndexChange(flags, iTrack, iTrackNew);
			TrkStaff.NotifyTrackIndexChange(flags, iTrack, iTrackNew);
			TrkWave.NotifyTrackIndexChange(flags, iTrack, iTrackNew);
			TrkCompose.NotifyTrackIndexChange(flags, iTrack, iTrackNew);
			LoopMgr.NotifyTrackIndexChange(flags, iTrack, iTrackNew);
			DXUtil.NotifyTrackIndexChange(flags, iTrack, iTrackNew);
		}

		/*---- synth ----*/

		public static void EnsureTrackHasSynthFast(int iTrack)
		{
			if (TrackSynth(iTrack) < 0 && SynthMgr.GetDefaultSynth() >= 0)
				SetTrackSynthNoUpdate(iTrack, SynthMgr.GetDefaultSynth());
		}

		public static void EnsureTrackHasSynth(int iTrack)
		{
			if (TrackSynth(iTrack) < 0 && SynthMgr.GetDefaultSynth() >= 0)
				SetTrackSynth(iTrack, SynthMgr.GetDefaultSynth());
		}

		// a rhythm track: its synth's drum channel and first drum kit
		public static void EnsureTrackHasDrums(int iTrack)
		{
			EnsureTrackHasSynth(iTrack);
			SetTrackKind(iTrack, 1);
			int iSynth = TrackSynth(iTrack), iChan = SynthMgr.SynthDrumChan(iSynth);
			SetTrackChan(iTrack, iChan >= 0 ? iChan : 9);
			int bankProg = iSynth >= 0 ? SynthMgr.SynthFirstDrumBankProg(iSynth) : -1;
			SetTrackBankProg(iTrack, bankProg >= 0 ? bankProg : 0);
			EnsureTrackHasName(iTrack);
		}

		public static void SetSynthBankProg(int iTrack, int iSynth, int bankProg)
		{
			if (!ValidTrack(iTrack))
				return;
			if (iSynth != TrackSynth(iTrack))
				SetTrackSynth(iTrack, iSynth);
			if (bankProg != TrackBankProg(iTrack))
				SetTrackBankProg(iTrack, bankProg);
			SynthMgr.SyncPortChanProgs();
			Core.InvalidateMixrPict();
		}

		static IVstEffect TrackVst(int iTrack)
		{
			return ValidTrack(iTrack) ? SynthMgr.VstOfPort(SynthMgr.PortOfSynth(TrackSynth(iTrack))) : null;
		}
		public static bool TrackSynthIsVsti(int iTrack) { return TrackVst(iTrack) != null; }
		public static bool TrackSynthIsVstiSynth(int iTrack) { IVstEffect pvst = TrackVst(iTrack); return pvst != null && DXUtil.IsVstiSynth(pvst); }
		public static bool IsTrackVsti(int iTrack) { return IsTrackMidi(iTrack) && TrackSynthIsVsti(iTrack); }

		// rhythm tracks, and tracks on their synth's drum channel or a drum kit
		public static bool TrackShownWithPercEditor(int iTrack)
		{
			if (!ValidTrack(iTrack) || TrackKind(iTrack) == 2)
				return false;
			if (TrackKind(iTrack) == 1)
				return true;
			int iSynth = TrackSynth(iTrack), iChan = TrackChan(iTrack);
			return iSynth >= 0 && ((iChan >= 0 && iChan == SynthMgr.SynthDrumChan(iSynth)) || SynthMgr.SynthProgIsDrum(iSynth, TrackBankProg(iTrack)));
		}

		/*---- mute, solo, enabled ----*/

		const int TF_MUTE = 1;

		// 0 on, 1 muted, 2 solo
		public static void TrackSetOnMuteSoloState(int iTrack, int state)
		{
			if (!ValidTrack(iTrack))
				return;
			SetTrackFlag(iTrack, TF_MUTE, state == 1);
			SetTrackUiSolo(iTrack, state == 2);
			UpdateMidiTrackEnabled();
			Core.InvalidateMixrPict();
		}

		// a track plays when enabled, not muted and, while any track is soloed, soloed itself
		public static void UpdateMidiTrackEnabled()
		{
			if (g.Tracks == null)
				return;
			bool fSolo = false;
			for (int i = 1; i <= g.Tracks.Count(); i++)
				fSolo |= TrackUiSolo(i);
			for (int i = 1; i <= g.Tracks.Count(); i++)
			{
				bool f = TrackUiEnabled(i) && !TrackFlag(i, TF_MUTE) && (!fSolo || TrackUiSolo(i));
				ITrack trk = g.Tracks[i];
				trk.Flags = f ? trk.Flags | 1 : trk.Flags & ~1;
			}
		}

		// volume and pan go into the track's properties as they change, so nothing is pending
		public static void RealtimeMidiPanVolFlush() { }

		/*---- summary: 1 MIDI events, 2 audio data, 16 notes, 32 audio track ----*/

		public static int TrkSummary(int iTrack)
		{
			int ret = 0;
			TrkSummary(iTrack, ref ret);
			return ret;
		}

		public static int TrkSummary(int iTrack, ref int ret)
		{
			int hr, flags = 0;
			if (!ValidTrack(iTrack))
				return 0;
			if (TrackKind(iTrack) == 2)
			{
				flags = 32;
				if (Wvm.SamplesDurationWaveTrack(iTrack) > 0)
					flags |= 2;
			}
			else
				for (MidiEvent ev = TrackFirstEvent1(g.Tracks[iTrack]); ev != null; ev = EvAdvanceToNextEvent(ref ev) ? ev : null)
				{
					if (ev.GetKind(out hr) < 0xF000)
						flags |= 1;
					if (IsNoteOn(ev))
					{
						flags |= 16;
						break;
					}
				}
			ret |= flags;
			return flags;
		}

		// an audio track starts where its first event is
		public static double TrackMsecShift(int iTrack)
		{
			int hr;
			if (!ValidTrack(iTrack) || TrackKind(iTrack) != 2 || g.Seq == null)
				return 0;
			MidiEvent ev = TrackFirstEvent(iTrack, true);
			if (ev == null)
				return 0;
			int ticks = ev.GetTicks(out hr), t = 0;
			double msec;
			g.Seq.MillisecsOfTicks1(ticks, ref t, out msec);
			return msec;
		}

		/*---- creating, cloning, moving ----*/

		// flags: 1 no synth/channel/program set-up, 2 not MIDI, 4 blank (no name). iTrackNew < 1: at the end
		public static int TrackCreate(int flags, int iTrackNew)
		{
			int hr;
			bool fAppend = iTrackNew < 1 || iTrackNew > g.Tracks.Count();
			g.Tracks.AddAt(fAppend ? g.Tracks.Count() + 1 : iTrackNew, out hr);
			if (ErrMgr.MsgIfHresult(hr))
				return -1;
			int iTrack = fAppend ? g.Tracks.Count() : iTrackNew;
			if (!fAppend)
				NotifyTrackIndexChange(2, iTrack, -1);
			if ((flags & 4) == 0)
				EnsureTrackHasName(iTrack);
			if ((flags & 7) == 0)
			{
				EnsureTrackHasSynth(iTrack);
				EnsureTrackHasChan(iTrack, -1);
				EnsureTrackHasBankProg(iTrack);
			}
			SeqMgr.SetSeqModified();
			return iTrack;
		}

		// a copy of the track right after it
		public static void TrackClone(int iTrack, int flags)
		{
			if (!ValidTrack(iTrack))
				return;
			int iTrackNew = TrackCreate(7, iTrack + 1);
			if (iTrackNew < 0)
				return;
			SetTrackBytes(g.Tracks[iTrackNew], TrackBytes(g.Tracks[iTrack]));
			g.Core.FileTrackListChanged(iTrackNew);
			g.Core.SetTrackActive(iTrackNew);
			SynthMgr.SyncPortChanProgs();
		}

		// the track changes places with the one above it
		public static void MoveTrackUpInList(int iTrack)
		{
			if (!ValidTrack(iTrack) || iTrack <= SeqMgr.g_fHideTrack1 + 1)
				return;
			bool fActive = Core.TrackActive() == iTrack;
			byte[] rgb = TrackBytes(g.Tracks[iTrack]);
			SetTrackBytes(g.Tracks[iTrack], TrackBytes(g.Tracks[iTrack - 1]));
			SetTrackBytes(g.Tracks[iTrack - 1], rgb);
			NotifyTrackIndexChange(2, iTrack, iTrack - 1);
			SeqMgr.SetSeqModified();
			g.Core.FileTrackListChanged(iTrack - 1);
			if (fActive)
				g.Core.SetTrackActive(iTrack - 1);
			UpdateMidiTrackEnabled();
		}

		// Split Track Using Keyboard Split Point: the active track's notes below the split note move to
		// a new track after it, which gets the same start-of-track settings
		public static void SplitTrack(int iNoteSplit)
		{
			int iTrack = Core.TrackActive();
			if (!ValidTrack(iTrack) || !IsTrackMidi(iTrack) || iNoteSplit <= 0)
				return;
			int iTrackNew = TrackCreate(7, iTrack + 1);
			if (iTrackNew < 0)
				return;
			PutRawEvents(g.Tracks[iTrackNew], RawEvents(g.Tracks[iTrack]).FindAll(ev => IsStartOfTrackBody(ev.body)));
			int c = 0;
			MergeTrack1(g.Tracks[iTrack], g.Tracks[iTrackNew], 0, int.MaxValue, 0, 0, iNoteSplit - 1, 0, MT_Notes | MT_Move, ref c);
			g.Core.FileTrackListChanged(iTrackNew);
			SynthMgr.SyncPortChanProgs();
		}

		/*---- merging: the kinds of events taken ----*/

		internal const int MT_Ctrl = 1, MT_Other = 2, MT_Text = 4, MT_SeqSpec = 8, MT_Meta = 16, MT_Notes = 32;
		internal const int MT_Insert = 128, MT_Special = 256, MT_Move = 0x8000, MT_Replace = 0x20000;	// 0x10000 is RecPlay's with recorded program changes
		const int MT_LoopBacks = 0x400, MT_KeepModified = 0x800, MT_RenderLoops = 0x2000;

		public static int MERGETRACK_CopyAll = MT_Ctrl | MT_Other | MT_Text | MT_SeqSpec | MT_Meta | MT_Notes;
		public static int MERGETRACK_DEFAULT_Copy = MT_Ctrl | MT_Other | MT_Text | MT_SeqSpec;
		public static int MERGETRACK_DEFAULT_Paste = MT_Ctrl | MT_Other | MT_Text | MT_SeqSpec | MT_Notes;

		static int MergeClass(byte[] body)
		{
			int st = body[0];
			if (st == 0xFF)
			{
				int type = body.Length > 1 ? body[1] : 0;
				if (type == 0x7F)
					return MT_SeqSpec;
				return type >= 1 && type <= 7 ? MT_Text : MT_Meta;
			}
			if (st >= 0xF0)
				return MT_Meta;
			if ((st & 0xF0) == 0x80 || (st & 0xF0) == 0x90)
				return MT_Notes;
			return (st & 0xF0) == 0xB0 ? MT_Ctrl : MT_Other;
		}

		static bool IsStartOfTrackBody(byte[] body)
		{
			if (body[0] != 0xFF || body.Length < 2)
				return false;
			if (body[1] != 0x7F)
				return body[1] <= 4 || body[1] == 0x20 || body[1] == 0x21;
			int i = 2;
			while (i < body.Length && (body[i] & 0x80) != 0)
				i++;
			i++;
			return i + 2 < body.Length && body[i] == 0x05 && body[i + 1] == 0x0F && IsOnlyAtStartOfTrack(body[i + 2]);
		}

		static bool HasEot(ITrack trk)
		{
			byte[] rgb = TrackBytes(trk);
			int n = rgb.Length;
			return n >= 3 && rgb[n - 3] == 0xFF && rgb[n - 2] == 0x2F && rgb[n - 1] == 0;
		}

		// rewrites the track from its events, keeping an end of track only where there was one
		static void PutRawEvents(ITrack trk, List<RawEv> rg)
		{
			bool fEot = HasEot(trk);
			byte[] rgb = RgbOfRawEvents(rg);
			if (!fEot)
				Array.Resize(ref rgb, rgb.Length - 4);
			SetTrackBytes(trk, rgb);
		}

		// Copies the events of trkSrc in [ticksFirst, ticksLast) to trkDst, moved to start at ticksDest;
		// notes only between iNoteLow and iNoteHigh, each note with its note-off. iGmReset gets the kind of the last
		// General MIDI reset taken (Sysex.Gm1On, GmOff, Gm2On), else 0, as SeqMgr.CreateInvisibleFirstTrack reads it.
		// Loop-back events (PMSG_TrackLoop) go with MT_LoopBacks, and with MT_RenderLoops each renders its
		// loop there through LoopMgr; MT_KeepModified leaves the song's modified state to the caller.
		public static void MergeTrack1(ITrack trkSrc, ITrack trkDst, int ticksFirst, int ticksLast, int ticksDest, int iNoteLow, int iNoteHigh, int reserved, int flags, ref int iGmReset)
		{
			if (trkSrc == null || trkDst == null)
				return;
			if (ticksLast < ticksFirst)
				ticksLast = ticksFirst + 1;
			List<RawEv> rgSrc = RawEvents(trkSrc), rgKeep = new List<RawEv>(), rgCopy = new List<RawEv>();
			Dictionary<int, int> mpOpen = new Dictionary<int, int>();
			long shift = (long)ticksDest - ticksFirst;
			foreach (RawEv ev in rgSrc)
			{
				int cls = MergeClass(ev.body);
				bool fTake = (flags & cls) != 0 && !IsStartOfTrackBody(ev.body)
					&& ((flags & MT_LoopBacks) != 0 || SeqKindOfBody(ev.body) != (int)TRKMETASTATE.PMSG_TrackLoop);
				if (fTake && cls == MT_Notes)
				{
					int key = ((ev.body[0] & 0x0F) << 8) | ev.body[1];
					bool fOn = (ev.body[0] & 0xF0) == 0x90 && ev.body[2] != 0;
					if (fOn)
						fTake = ev.ticks >= ticksFirst && ev.ticks < ticksLast && ev.body[1] >= iNoteLow && ev.body[1] <= iNoteHigh;
					else
						fTake = false;
					if (fOn && fTake)
						mpOpen[key] = mpOpen.ContainsKey(key) ? mpOpen[key] + 1 : 1;
					else if (!fOn && mpOpen.ContainsKey(key) && mpOpen[key] > 0)
					{
						mpOpen[key]--;
						fTake = true;
					}
				}
				else if (fTake)
					fTake = ev.ticks >= ticksFirst && ev.ticks < ticksLast;
				if (fTake)
					rgCopy.Add(new RawEv { ticks = (int)Math.Max(0, Math.Min(int.MaxValue, ev.ticks + shift)), body = ev.body });
				else
					rgKeep.Add(ev);
			}
			if ((flags & MT_Move) != 0 && trkSrc != trkDst)
				PutRawEvents(trkSrc, rgKeep);
			List<RawEv> rgDst = RawEvents(trkDst);
			if ((flags & MT_Replace) != 0 && rgCopy.Count > 0)
			{
				long ticksEnd = ticksLast == int.MaxValue ? rgCopy[rgCopy.Count - 1].ticks + 1L : ticksDest + ((long)ticksLast - ticksFirst);
				rgDst = rgDst.FindAll(ev => MergeClass(ev.body) != MT_Notes || (ev.body[0] & 0xF0) != 0x90 || ev.ticks < ticksDest || ev.ticks >= ticksEnd || ev.body[1] < iNoteLow || ev.body[1] > iNoteHigh);
				rgDst = DropUnmatchedOffs(rgDst);
			}
			PutRawEvents(trkDst, MergeRaw(new List<RawEv>[] { rgDst, rgCopy }));
			RawEv evGm = rgCopy.FindLast(ev => ev.body.Length > 5 && ev.body[0] == 0xF0 && ev.body[2] == 0x7E && ev.body[4] == 0x09);
			iGmReset = evGm.body == null ? 0 : evGm.body[5] & 3;
			if ((flags & MT_RenderLoops) != 0)
				RenderLoopBacks(trkSrc, ticksFirst, ticksLast, shift);
			if (g.Seq != null && (flags & MT_KeepModified) == 0)
				SeqMgr.SetSeqModified();
		}

		// each loop-back of a loop's track in [ticksFirst, ticksLast) plays its loop (repeat, msec between
		// starts) at its time moved by shift; a loop-back to its own loop has nothing to render
		static void RenderLoopBacks(ITrack trkSrc, int ticksFirst, int ticksLast, long shift)
		{
			int iLoopContainer = LoopMgr.ILoopOfTrack(trkSrc), hr;
			List<int[]> rgRender = new List<int[]>();
			MidiEvent ev = null;
			NextSeqSpecificEvent1(trkSrc, ref ev, (int)TRKMETASTATE.PMSG_TrackLoop);
			for (; ev != null; NextSeqSpecificEvent1(trkSrc, ref ev, (int)TRKMETASTATE.PMSG_TrackLoop))
			{
				string str = EvStringParm(ev);
				int ticks = ev.GetTicks(out hr);
				int iLoop = str.Length >= 11 ? LoopMgr.ILoopLoad(iLoopContainer, StrUtl.I3fffIn(str, 3)) : -1;
				if (ticks >= ticksFirst && ticks < ticksLast && iLoop >= 0 && iLoop != iLoopContainer)
					rgRender.Add(new int[] { iLoop, (int)Math.Max(0, ticks + shift), StrUtl.I3fffIn(str, 5), StrUtl.LongIn(str, 7) });
			}
			foreach (int[] rg in rgRender)
				LoopMgr.RenderLoopToTrack(rg[0], rg[1], rg[2], rg[3]);
		}

		// note-offs whose note-on was removed go too
		static List<RawEv> DropUnmatchedOffs(List<RawEv> rg)
		{
			Dictionary<int, int> mpOpen = new Dictionary<int, int>();
			List<RawEv> rgOut = new List<RawEv>();
			foreach (RawEv ev in rg)
			{
				if (MergeClass(ev.body) == MT_Notes)
				{
					int key = ((ev.body[0] & 0x0F) << 8) | ev.body[1];
					int c = mpOpen.ContainsKey(key) ? mpOpen[key] : 0;
					if ((ev.body[0] & 0xF0) == 0x90 && ev.body[2] != 0)
						mpOpen[key] = c + 1;
					else if (c == 0)
						continue;
					else
						mpOpen[key] = c - 1;
				}
				rgOut.Add(ev);
			}
			return rgOut;
		}

		public static void MergeTrack(MidiSequence seqSrc, int iTrackSrc, MidiSequence seqDst, int iTrackDst, int ticksFirst, int ticksLast, int ticksDest, int iNoteLow, int iNoteHigh, int flags)
		{
			int c = 0;
			MergeTrack1(seqSrc.Tracks[iTrackSrc], seqDst.Tracks[iTrackDst], ticksFirst, ticksLast, ticksDest, iNoteLow, iNoteHigh, 0, flags, ref c);
		}
		public static void MergeTrack(object seqSrc, int iTrackSrc, object seqDst, int iTrackDst, int ticksFirst, int ticksLast, int ticksDest, int iNoteLow, int iNoteHigh, int flags)
		{
			MergeTrack((MidiSequence)seqSrc, iTrackSrc, (MidiSequence)seqDst, iTrackDst, ticksFirst, ticksLast, ticksDest, iNoteLow, iNoteHigh, flags);
		}

		/*---- paste and delete ----*/

		public static void MidiEditPaste(int iTrack, Core core, int ticksStart, int ticksEnd, int flags)
		{
			if (ValidTrack(iTrack))
				MidiEditPaste1(g.Tracks[iTrack], core, ticksStart, ticksEnd, flags);
		}

		// Paste mix (pasted events join those there), insert (128: later events move on by the clipboard's
		// length) or special (256: DlgPaste asks; its bit 7 inserts, bits 0-3 pick lyrics, notes, controllers, program).
		public static void MidiEditPaste1(ITrack trk, object form, int ticksStart, int ticksEnd, int flags)
		{
			if (ClipUtl.Seq() == null || trk == null)
				return;
			ITrack trkClip = ClipUtl.ClipboardTrackActive();
			int ticksLen = TrackDur1(trkClip);
			if ((flags & MT_Special) != 0)
			{
				int ff = 0x0F;
				if (!new DlgPaste().ShowDlg(ref ff))
					return;
				flags = ((ff & 1) != 0 ? MT_Text : 0) | ((ff & 2) != 0 ? MT_Notes : 0) | ((ff & 4) != 0 ? MT_Ctrl : 0) | ((ff & 8) != 0 ? MT_Other : 0) | (ff & MT_Insert);
			}
			int flagsMerge = flags & MERGETRACK_CopyAll;
			if ((flags & MT_Insert) != 0)
				InsertTicksAtPos1(trk, ticksStart, ticksLen);
			int c = 0;
			MergeTrack1(trkClip, trk, 0, int.MaxValue, ticksStart, 0, 127, 0, flagsMerge, ref c);
			int iChan = TrackProp(trk, PROP_Chan);
			if (iChan >= 0)
				SetTrackChan1(trk, iChan);
			g.Core.FileContentChanged();
		}

		// the selection of every track onto the clipboard, one clipboard track per track
		public static bool CopyAllTracks1(int iTrack, int ticksStart, int ticksEnd)
		{
			int c = g.Tracks.Count();
			ClipUtl.ClearClipboard1(c, iTrack);
			if (ClipUtl.Seq() == null || ClipUtl.Seq().Tracks.Count() != c)
				return false;
			if (ticksEnd <= ticksStart)
				ticksEnd = int.MaxValue;
			for (int i = 1; i <= c; i++)
			{
				int n = 0;
				MergeTrack1(g.Tracks[i], ClipUtl.Seq().Tracks[i], ticksStart, ticksEnd, 0, 0, 127, 0, MERGETRACK_DEFAULT_Paste | MT_Meta, ref n);
			}
			return true;
		}

		public static void PasteAllTracks1(object form, int iTrack, int ticksStart, int ticksEnd)
		{
			MidiSequence seqClip = ClipUtl.Seq();
			if (seqClip == null)
				return;
			// one undo step for all the tracks
			Undo.BeginMultitrackUndoRecord();
			for (int i = 1; i <= seqClip.Tracks.Count(); i++)
			{
				while (g.Tracks.Count() < i)
					if (TrackCreate(0, -1) < 0)
						break;
				if (g.Tracks.Count() < i)
					break;
				Undo.CaptureUndoTrack(i, "Paste to All Tracks");
				int n = 0;
				MergeTrack1(seqClip.Tracks[i], g.Tracks[i], 0, int.MaxValue, ticksStart, 0, 127, 0, MERGETRACK_DEFAULT_Paste | MT_Meta | MT_Replace, ref n);
			}
			Undo.EndMultitrackUndoRecord();
			g.Core.FileContentChanged();
		}

		public static void TrkDelSel(int iTrack, Sel sel, bool fDeleteTime, Core core, object view, int iNoteLow, int iNoteHigh, bool fAll)
		{
			if (ValidTrack(iTrack))
				TrkDelSel1(g.Tracks[iTrack], sel, fDeleteTime, core, view as ViewStaff, iNoteLow, iNoteHigh, fAll);
		}

		// Deletes the selected events (notes only between iNoteLow and iNoteHigh unless fAll takes
		// the other events too); fDeleteTime also closes the gap.
		public static void TrkDelSel1(ITrack trk, Sel sel, bool fDeleteTime, object form, ViewStaff view, int iNoteLow, int iNoteHigh, bool fAll)
		{
			int ticksStart = sel.TicksStart(), ticksEnd = sel.TicksEnd();
			if (trk == null || ticksEnd <= ticksStart)
				return;
			List<RawEv> rg = RawEvents(trk);
			rg = rg.FindAll(ev => IsStartOfTrackBody(ev.body) || ev.ticks < ticksStart || ev.ticks >= ticksEnd
				|| (MergeClass(ev.body) == MT_Notes ? (ev.body[0] & 0xF0) != 0x90 || ev.body[2] == 0 || ev.body[1] < iNoteLow || ev.body[1] > iNoteHigh
					: !fAll || MergeClass(ev.body) == MT_Meta));
			rg = DropUnmatchedOffs(rg);
			if (fDeleteTime)
				for (int i = 0; i < rg.Count; i++)
					if (rg[i].ticks >= ticksEnd)
						rg[i] = new RawEv { ticks = rg[i].ticks - (ticksEnd - ticksStart), body = rg[i].body };
			PutRawEvents(trk, MergeRaw(new List<RawEv>[] { rg }));
			SeqMgr.SetSeqModified();
		}

		/*---- reversing, scaling, replacing ----*/

		// notes in [ticksStart, ticksEnd) are played backwards: each starts where another ended
		public static void TrkReverseEvents(dynamic trkIn, int iTrack, int ticksStart, ref int ticksEnd)
		{
			ITrack trk = trkIn as ITrack ?? g.Tracks[iTrack];
			List<RawEv> rg = RawEvents(trk);
			List<int[]> rgNotes = new List<int[]>();
			List<RawEv> rgOut = new List<RawEv>();
			Dictionary<int, int> mpOpen = new Dictionary<int, int>();
			int ticksMax = ticksStart;
			foreach (RawEv ev in rg)
			{
				bool fNote = MergeClass(ev.body) == MT_Notes;
				int key = fNote ? ((ev.body[0] & 0x0F) << 8) | ev.body[1] : 0;
				if (fNote && (ev.body[0] & 0xF0) == 0x90 && ev.body[2] != 0 && ev.ticks >= ticksStart && ev.ticks < ticksEnd)
				{
					mpOpen[key] = rgNotes.Count;
					rgNotes.Add(new int[] { ev.ticks, ev.ticks, ev.body[0], ev.body[1], ev.body[2] });
				}
				else if (fNote && mpOpen.ContainsKey(key) && ((ev.body[0] & 0xF0) == 0x80 || ev.body[2] == 0))
				{
					rgNotes[mpOpen[key]][1] = ev.ticks;
					ticksMax = Math.Max(ticksMax, ev.ticks);
					mpOpen.Remove(key);
				}
				else
					rgOut.Add(ev);
			}
			int ticksPivot = Math.Max(ticksMax, ticksEnd);
			foreach (int[] n in rgNotes)
			{
				int tOn = ticksStart + ticksPivot - n[1], tOff = ticksStart + ticksPivot - n[0];
				rgOut.Add(new RawEv { ticks = tOn, body = new byte[] { (byte)n[2], (byte)n[3], (byte)n[4] } });
				rgOut.Add(new RawEv { ticks = tOff, body = new byte[] { (byte)(0x80 | (n[2] & 0x0F)), (byte)n[3], 0 } });
			}
			rgOut.Sort((a, b) => a.ticks.CompareTo(b.ticks));
			PutRawEvents(trk, MergeRaw(new List<RawEv>[] { rgOut }));
			ticksEnd = ticksPivot;
			SeqMgr.SetSeqModified();
		}

		public static void TrackScaleTime(object lockSeq, ITrack trk, int ticksFrom, int ticksTo)
		{
			if (ticksFrom > 0 && ticksFrom != ticksTo)
				TrackScaleTime(null, trk, (double)ticksTo / ticksFrom, 0, 0);
		}

		// times after ticksStart and before ticksEnd are scaled by ratio about ticksStart, those from ticksEnd
		// on move by the change in length; a null track scales every track
		public static void TrackScaleTime(MidiSequence seq, ITrack trk, double ratio, int iTrkEv, int ticksStart, int ticksEnd = int.MaxValue)
		{
			if (trk == null)
			{
				for (int i = 1; i <= g.Tracks.Count(); i++)
					TrackScaleTime(seq, g.Tracks[i], ratio, iTrkEv, ticksStart, ticksEnd);
				return;
			}
			List<RawEv> rg = RawEvents(trk);
			int dticks = ticksEnd == int.MaxValue ? 0 : (int)Math.Round((ticksEnd - ticksStart) * ratio) - (ticksEnd - ticksStart);
			for (int i = 0; i < rg.Count; i++)
				if (rg[i].ticks > ticksStart)
					rg[i] = new RawEv { ticks = rg[i].ticks < ticksEnd ? ticksStart + (int)Math.Round((rg[i].ticks - ticksStart) * ratio) : rg[i].ticks + dticks, body = rg[i].body };
			PutRawEvents(trk, rg);
		}

		// notes iNoteOld in [ticksStart, ticksEnd) (ticksEnd -1, no selection: the whole track) become
		// iNoteNew, or go with iNoteNew -1; a volume in flags (DlgChangeNotes: 1..127, or 300 + the
		// percent of change) goes to them instead
		public static bool ReplaceNotes(object trkIn, int ticksStart, int ticksEnd, int iNoteOld, int iNoteNew, int flags)
		{
			ITrack trk = (ITrack)trkIn;
			if (ticksEnd == -1)
			{
				ticksStart = 0;
				ticksEnd = int.MaxValue;
			}
			List<RawEv> rg = RawEvents(trk), rgKeep = new List<RawEv>();
			Dictionary<int, int> mpOpen = new Dictionary<int, int>();
			bool fChanged = false;
			foreach (RawEv ev in rg)
			{
				rgKeep.Add(ev);
				if (MergeClass(ev.body) != MT_Notes || ev.body[1] != iNoteOld)
					continue;
				int ch = ev.body[0] & 0x0F;
				bool fOn = (ev.body[0] & 0xF0) == 0x90 && ev.body[2] != 0;
				int c = mpOpen.ContainsKey(ch) ? mpOpen[ch] : 0;
				if (fOn && ev.ticks >= ticksStart && ev.ticks < ticksEnd)
					mpOpen[ch] = c + 1;
				else if (!fOn && c > 0)
					mpOpen[ch] = c - 1;
				else
					continue;
				if (flags != 0)
				{
					if (fOn)
						ev.body[2] = (byte)Math.Max(1, Math.Min(127, flags < 128 ? flags : ev.body[2] * (flags - 200) / 100));
				}
				else if (iNoteNew == -1)
					rgKeep.RemoveAt(rgKeep.Count - 1);
				else
					ev.body[1] = (byte)(iNoteNew & 0x7F);
				fChanged = true;
			}
			if (fChanged)
			{
				PutRawEvents(trk, rgKeep);
				SeqMgr.SetSeqModified();
			}
			return fChanged;
		}

		// byte offset of the first event that is not a start-of-track event
		public static int OTrkNonStartOfTrackEvent(ITrack trk)
		{
			MidiEvent ev = TrackFirstEvent1(trk);
			int hr;
			while (ev != null && ev.GetTicks(out hr) == 0 && IsStartOfTrackKind(ev))
				if (!EvAdvanceToNextEvent(ref ev))
					return trk.ByteCount;
			return ev == null ? trk.ByteCount : ev.TrackOffset;
		}
	}
}
