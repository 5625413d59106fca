/*
 * Repairs the loaded song in place and reports what changed. DoRepairSong walks the tracks, and
 * the loops inside looped tracks, and hands each one to RepairTrack. RepairTrack scans a track
 * event by event: it deletes or masks bytes of unreadable events, drops duplicate or redundant
 * events, moves lyrics and note flags onto the next note, and closes notes that are left sounding.
 * Some of its edits return a code that makes DoRepairSong scan the same track again from the
 * start. Counters and prompt answers live in static fields that DoRepairSong resets each run, so
 * each Yes/No question is asked at most once per run. At the end, AppendRepairMsg builds the
 * summary, tracks that mix MIDI channels are split, and a modified song loses its file name.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
{
    public class RepairSong
    {
        /// <summary>
        /// Assigns the four outcome codes that RepairTrack returns and DoRepairSong tests: 0 means
        /// the track is done, 1 means scan the same track again from its first event, 2 means drop
        /// the track (or loop), and 3 means stop the whole repair.
        /// </summary>
        static RepairSong()
        {
            RESULT_Failed = 3;
            RESULT_DelCurTrack = 2;
            RESULT_RestartCurTrack = 1;
            RESULT_Ok = 0;
        }

        // return value:
        private static int RESULT_Ok;
        private static int RESULT_RestartCurTrack;
        private static int RESULT_DelCurTrack;
        private static int RESULT_Failed;


        /// <summary>
        /// One slot of RepairTrack's recent-controller filter: evkind is the controller kind with
        /// the channel nibble masked off (0xB307 becomes 0xB007), and parm2 is the last value seen
        /// for it, so a repeat with the same value can be spotted.
        /// </summary>
        private struct CtrlFilterType
        {
            public int evkind;
            public short parm2;

        }

        // Modifiers:
        private static short m_cAddNoteOff;

        /// <summary>
        /// Each counter here tallies one kind of change for the summary built in DoRepairSong; most
        /// are capped at 30000 inside RepairTrack, and AppendRepairMsg prints "over" when a count
        /// sits exactly at that cap.
        /// </summary>
        private static short m_cRemNoteOn;
        private static short m_cRemNoteOff;
        private static short m_cRemTie;
        private static short m_cRemProgChg;
        private static short m_cRemRedCtrl;
        private static short m_cRemRedPitchBend;
        private static short m_cRemRedMisc;
        private static short m_cRemOther;
        private static short m_cRemTracks;
        private static short m_cShiftedLyrics;
        private static short m_cShiftedNoteFlags;
        private static short m_cMovedToStartOfTrack;
        private static short m_cBadParm;
        private static short m_cChanChanges;

        /// <summary>
        /// Counts events down to the next progress-bar update; RepairTrack resets it to 100
        /// whenever it drops below zero, so the bar moves on the first scanned event and then on
        /// every 101st.
        /// </summary>
        private static short m_countDownProgress;
        /// <summary>
        /// Last percent sent to the progress bar, used to nudge a repeated value by 10 so that each
        /// update differs from the one before.
        /// </summary>
        private static short m_percentPrev;

        /// <summary>
        /// Bytes removed from track buffers; an int rather than a capped short because a whole
        /// chunk tail can be removed in one step.
        /// </summary>
        private static int m_cBytesDeleted;

        /// <summary>
        /// Largest tick gap allowed before an event; RepairTrack deletes bytes of an event whose
        /// gap reaches it, unless the gap equals the event's own absolute tick.
        /// </summary>
        private static int m_ticksMaxBefore;

        /// <summary>
        /// True only between the setup and the cleanup in DoRepairSong; IsActive exposes it.
        /// </summary>
        private static bool m_fRepairSongIsActive;
        /// <summary>
        /// True when the user answered No to the single-instrument question, which keeps later
        /// program changes that differ from the track's program.
        /// </summary>
        private static bool m_fMultProgOk;
        /// <summary>
        /// Each m_fAsked flag records that its Yes/No question has been shown in this run, and the
        /// matching m_fDelete flag holds the answer, so the question appears at most once and its
        /// answer is applied to every later note in every track.
        /// </summary>
        private static bool m_fAskedDuration0;
        private static bool m_fAskedDurationMeasure;
        private static bool m_fAskedIfMultProgOk;
        private static bool m_fAskedNeverEnd;
        private static bool m_fDeleteDuration0;
        private static bool m_fDeleteNeverEnd;
        private static bool m_fDeleteDurationMeasure;
        /// <summary>
        /// Set by RepairTrack when a kept event conflicts with the track's channel; DoRepairSong
        /// then splits tracks after all are scanned, and RepairTrack stops re-inserting bank and
        /// program events at tick 0.
        /// </summary>
        private static bool m_fSplitTracks;

        /// <summary>
        /// Repairs every track of the loaded song and shows a summary. Returns false when the
        /// initial save query returns false or any track repair reports RESULT_Failed; an exception
        /// is logged and turned into an error message without changing the returned value.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool DoRepairSong()
        {
            int iTrk;
            string strMsgCollect;
            string strErrMsg = null;
            ITrack pTrk = null;
            int countTracks;
            bool bOk;
            int result;
            bool showingHourGlass;
            int nOldVer;
            bool fChanged;
            bool bLoopsInTrack;
            bool fRedoTrack;
            int iLoop;

            ITrack pTrkSave = null;

            Exception x = null;

            // Zero every counter so the summary covers only this run.
            m_cAddNoteOff =
            0; m_cRemNoteOn =
            0; m_cRemNoteOff =
            0; m_cRemTie =
            0; m_cRemProgChg =
            0; m_cRemRedCtrl =
            0; m_cRemRedPitchBend =
            0; m_cRemRedMisc =
            0; m_cRemOther =
            0; m_cRemTracks =
            0; m_cShiftedLyrics =
            0; m_cShiftedNoteFlags =
            0; m_cMovedToStartOfTrack =
            0; m_cBadParm =
            0; m_cBytesDeleted =
            0; m_cChanChanges =
            0;

            // Forget earlier prompt answers and any split request left by a previous run.
            m_fMultProgOk =
            false; m_fAskedIfMultProgOk =
            false; m_fAskedNeverEnd =
            false; m_fAskedDuration0 =
            false; m_fAskedDurationMeasure =
            false; m_fDeleteDurationMeasure =
            false; m_fDeleteDuration0 =
            false; m_fDeleteNeverEnd =
            false; m_fSplitTracks =
            false;
            // For example, if a 4/4 measure were 1920 ticks, the gap limit would be 768000 ticks.
            m_ticksMaxBefore = SeqMgr.g_iTicksPerMeasure4_4 * 400;
            m_countDownProgress = 0;
            m_percentPrev = 0;
            strErrMsg = "";
            // The save query comes first; when it returns false the repair is abandoned before the
            // active flag, the progress bar or the update freeze have been touched.
            if (!SeqMgr.QuerySave0(false))
            {
                return false;
            }

            // Paired with ClearFileFormatErr in the cleanup, so the whole repair runs with this
            // mode set.
            ErrMgr.SetFileFormatErr();
            m_fRepairSongIsActive = true;

            bool hadToShowHourGlass = false;
            // If the wait cursor is already up at entry, it is turned off here, and
            // hadToShowHourGlass records that for the final cleanup.
            if (g.Core.Cursor == Cursors.WaitCursor)
            {
                hadToShowHourGlass = true;
                PageMgr.HourGlass(false);
            }

            PageMgr.ShowMixer();

            bOk = true;

            showingHourGlass = true;
            PageMgr.HourGlass(showingHourGlass);
            g.Core.UpdateProgress(0);
            MDI.UpdateAllInvalidRegions();

            // Paired with UpdatesThaw at the end; the try/catch below keeps an exception from
            // skipping it.
            Core.UpdatesFreeze();

            // Loop-level repair runs once, before any track is scanned.
            LoopMgr.RepairSong();

            countTracks = g.Tracks.Count();
            try
            {
                iTrk = 1; // not 0 (don't need to look at conductor track)
                // Visits track indices 1 through countTracks; both are adjusted when a track is
                // removed, so the track that shifts down into the freed slot is not skipped.
                do
                {
                    // Tracks whose TrackKind is 2 are skipped entirely.
                    if (TrkUtil.TrackKind(iTrk) != 2)
                    {
                        // Repeats the same track for as long as a repair asks for a rescan through
                        // fRedoTrack.
                        do
                        {
                            fRedoTrack = false;
                            bLoopsInTrack = false;
                            // Loop handling applies only past g_fHideTrack1, and only when the
                            // track has loops and ILoopMain returns something other than -1.
                            if (iTrk >= SeqMgr.g_fHideTrack1 + 1 && LoopMgr.DoesTrackHaveLoops(iTrk))
                            {
                                bLoopsInTrack = LoopMgr.ILoopMain(iTrk) != -1;
                            }

                            if (bLoopsInTrack)
                            {
                                fChanged = false;
                                iLoop = -1;

                                // Walks the track's loops in order; a failure or a request to redo
                                // the whole track ends the walk.
                                while (bOk && !fRedoTrack && LoopMgr.LoopNext(ref iLoop, iTrk))
                                {
                                    // Each pass repairs the data of the current loop;
                                    // RESULT_RestartCurTrack repeats the pass on the same loop,
                                    // and any other result leaves this inner loop.
                                    while ((pTrk = LoopMgr.TrackOfLoop(iLoop)) != null)
                                    {
                                        // The version is compared after the repair to learn
                                        // whether this loop's data changed, which decides below
                                        // whether the track view is invalidated.
                                        nOldVer = pTrk.Version;
                                        result = RepairTrack(pTrk, iTrk, true);
                                        if (result == RESULT_Failed)
                                        {
                                            bOk = false;
                                            break;
                                        }

                                        if (nOldVer != pTrk.Version)
                                        {
                                            fChanged = true;
                                        }

                                        if (result == RESULT_RestartCurTrack)
                                        {
                                            // get same loop again, which is now repaired
                                            continue;
                                        }
                                        // A loop that RepairTrack gives up on is deleted, and the
                                        // track is redone from its first loop because the loop
                                        // list has changed.
                                        if (result == RESULT_DelCurTrack)
                                        {
                                            LoopMgr.DeleteLoop(iLoop, false);
                                            fRedoTrack = true;
                                        }
                                        break;
                                    }
                                }

                                // Finish with track-level loop repair, invalidating the track only
                                // when some loop's data actually changed.
                                if (bOk && !fRedoTrack)
                                {
                                    LoopMgr.RepairTrack(iTrk);
                                    if (fChanged)
                                    {
                                        LoopMgr.InvalidateTrack(iTrk, false);
                                    }
                                }
                            }
                            else
                            {
                                // A track without loops is repaired directly with fIsLoop false,
                                // which allows start-of-track events to be moved.
                                pTrkSave = g.Tracks[iTrk];

                                result = RepairTrack(pTrkSave, iTrk, false);
                                if (result == RESULT_Failed)
                                {
                                    bOk = false;
                                }
                                else if (result == RESULT_RestartCurTrack)
                                {
                                    fRedoTrack = true;
                                }
                                else if (result == RESULT_DelCurTrack)
                                {
                                    // Removing a track shifts later tracks down one index;
                                    // decrementing both the count and iTrk makes the iTrk++ below
                                    // land on the track that moved into this slot.
                                    m_cRemTracks++;
                                    g.Tracks.Remove(iTrk);
                                    countTracks--;
                                    iTrk--;  // redo this iTrack because hey we removed a track
                                }
                            }
                        } while (bOk && fRedoTrack);
                    }
                    iTrk++;
                } while (bOk && iTrk <= countTracks);

                // Splitting happens once, after every track is scanned, and only when some track
                // mixed channels and no failure occurred.
                if (bOk && m_fSplitTracks)
                {
                    SeqMgr.TrackSplit(-1, 0);
                }
            }
            catch (Exception e)
            {
                // Keeping the exception in x skips the summary below, so only the error text is
                // shown.
                x = e;
                LogUtil.LogExceptionUlc(3118, x);
                strErrMsg =
                    "Unable to repair this song.\r\nPlease email the song file to " +
                    AsK.G_STR_EMAIL +
                    "\r\nand we will try to repair it and send it back to you.";
            }

            if (x == null)
            {
                // AppendRepairMsg adds a line only for a nonzero count, so a song that needed no
                // change yields an empty message here.
                strMsgCollect = "Removed";
                AppendRepairMsg(ref strErrMsg, m_cRemTracks, strMsgCollect, "badly-formatted tracks");
                AppendRepairMsg(ref strErrMsg, m_cAddNoteOff, "Added", "NoteOff event");
                AppendRepairMsg(ref strErrMsg, m_cRemNoteOn, strMsgCollect, "unnecessary NoteOn event");
                AppendRepairMsg(ref strErrMsg, m_cRemNoteOff, strMsgCollect, "unnecessary NoteOff event");
                AppendRepairMsg(ref strErrMsg, m_cRemTie, strMsgCollect, "note-tie event");
                AppendRepairMsg(ref strErrMsg, m_cRemProgChg, strMsgCollect, "unnecessary Program Change event");
                AppendRepairMsg(ref strErrMsg, m_cShiftedLyrics, "Shifted", "lyric event");
                AppendRepairMsg(ref strErrMsg, m_cShiftedNoteFlags, "Shifted", "note flags event");
                AppendRepairMsg(ref strErrMsg, m_cRemOther, strMsgCollect, "other event");
                AppendRepairMsg(ref strErrMsg, m_cChanChanges, "Changed MIDI channel for", "event");
                AppendRepairMsg(ref strErrMsg, m_cRemRedCtrl, strMsgCollect, "redundant MIDI Controller event");
                AppendRepairMsg(ref strErrMsg, m_cRemRedPitchBend, strMsgCollect, "redundant pitch-bend event");
                AppendRepairMsg(ref strErrMsg, m_cRemRedMisc, strMsgCollect, "redundant event");
                AppendRepairMsg(ref strErrMsg, m_cBadParm, "Repaired invalid parameters for", "event");
                AppendRepairMsg(ref strErrMsg, m_cMovedToStartOfTrack, "Moved", "event(s) that need to be at the start of track");
                AppendRepairMsg(ref strErrMsg, m_cBytesDeleted, "Deleted", "byte(s) of invalid events, that would have resulted in File Format errors");

                // A higher track count than before means the split added tracks, and resource
                // string 419 is appended.
                if (m_fSplitTracks && g.Tracks.Count() > countTracks)
                {
                    strErrMsg = strErrMsg + RsrcUtl.StringRsrc0(419);
                }
                // What was repaired leaves the song modified, so that the warning below and the
                // save prompt follow.
                if (!string.IsNullOrEmpty(strErrMsg))
                {
                    SeqMgr.SetSeqModified();
                }
                // When nothing was reported and no track failed, resource string 420 is shown
                // instead of an empty message.
                if (string.IsNullOrEmpty(strErrMsg) && bOk)
                {
                    strErrMsg = RsrcUtl.StringRsrc0(420);
                }
            }

            if (g.Seq.Modified != 0)
            {
                // make the user ask for the Save Song command rather than saving automatically,
                // even if there's an original file that we'll treat as an autosave,
                // because we want to allow user to a SaveAs to a new file and keep the original.

                if (!string.IsNullOrEmpty(g.Seq.Path) || !string.IsNullOrEmpty(SeqMgr.SongFilename()))
                {
                    // The backup warning is added only when the song had a path or file name that
                    // a save could overwrite.
                    strErrMsg = strErrMsg +
                                "\r\nWarning:  When you save this song, please save it to a new file and keep the old file as a safe backup copy" +
                                "\r\nin case you later discover that Repair Song changed the song in some undesirable way.";
                }

                // Clearing the path, name and extension forces the next save to ask for a file
                // name.
                g.Seq.Path = "";
                SeqMgr.SetSongFilename("");
                SeqMgr.SetSongExt("");
            }
            // Shows the collected text as one warning, whether it holds the summary, the fallback
            // text or the error.
            ErrMgr.MsgWarning0(strErrMsg);

            {
                // The hourglass stays up around a forced garbage collection and a finalizer wait
                // before the UI is restored.
                showingHourGlass = true;
                PageMgr.HourGlass(showingHourGlass);
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            showingHourGlass = false;
            PageMgr.HourGlass(showingHourGlass);

            // Cleanup mirrors the setup: the active flag goes off, file-format-error mode is
            // cleared, the caption and mixer picture are refreshed, the progress bar is reset with
            // -1, and updates are thawed last.
            m_fRepairSongIsActive = false;
            ErrMgr.ClearFileFormatErr();
            Core.UpdateCaption();
            Core.InvalidateMixrPict();
            g.Core.UpdateProgress(-1);
            if (!hadToShowHourGlass)
            {
                PageMgr.HourGlass(false);
            }
            Core.UpdatesThaw();

            return bOk;
        }

        /// <summary>
        /// Reports whether DoRepairSong is currently between its setup and its cleanup.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsActive()
        {
            return m_fRepairSongIsActive;
        }

        // iTrackUi = display id for messages

        private static int RepairTrack(ITrack trk, int iTrackUi, [MarshalAs(UnmanagedType.U1)] bool fIsLoop)
        {
            // Scans trk from its first event and repairs it in place. Returns RESULT_Ok when the
            // scan ends. Returns RESULT_RestartCurTrack when an edit requires scanning again from
            // the start. Returns RESULT_DelCurTrack when no event can be reached after a byte
            // deletion, and RESULT_Failed when the first event cannot be read.
            const int kRepairNone = 0;
            const int kRepairDeleteByte = 1;
            const int kRepairDeleteBytes = 2;
            const int kRepairFixParms = 3;
            // When a lookup or delete returns this code, the event is re-read with mode 2 of
            // HrEventOfIndex; if that works, its parameters are masked instead of bytes being
            // deleted.
            const int hrBadParm = -2147217388;

            // v1ev is the current event at index i; many edits re-fetch it with HrEventOfIndex,
            // because they shift the bytes after it.
            MidiEvent v1ev = null;
            MidiEvent pEvLast = null;
            MidiEvent pEvClone = null;

            int e = 0; // event time in ticks
            int i; // event index in track
            int hr = 0;
            int hrDel;
            int ts;
            int ks;
            int k = 0;
            int k1, kc, j;
            int ticksPrev;
            int iPercent;
            int iStatus;
            int iEvChan;
            int iNote;
            int mask0;
            int iParm2;
            int iFilter;
            int tNext;
            int kindNext;
            int dur1, dur2;
            int deltaPos;
            int adj;
            int nMeasTicks;
            int cbChunkSizeOriginal;
            int eventOffset1a = 0;
            string buf;
            string mn_Of_Msg = null;
            bool fRemove;
            bool fNoteEvent;
            bool fRemoveNote;
            bool fRemoveProgChg;
            bool fRemoveTie;
            bool bSplitNeeded;
            bool fPrevWasNote;
            bool fChanOk;
            bool fNewFilter;
            bool fRedundant;
            // Drives the step at the top of the loop: kRepairFixParms masks parameters, while
            // kRepairDeleteByte and kRepairDeleteBytes remove k bytes at eventOffset1a; each step
            // ends by re-reading index i.
            int repair = kRepairNone;

            // Holds up to 21 recent controller kinds with their last values; cCtrlFilters counts
            // the slots in use.
            CtrlFilterType[] ev = new CtrlFilterType[21];

            // Holds note state per channel and note number: -1 means never sounded, a value of 0
            // or more is the start tick of a sounding note, and -2 minus start marks a note that
            // has ended. Example: a note-on at tick 480 stores 480, and its note-off stores -482.
            // A second note-on at tick 480 then finds -2 - (-482) = 480 equal to e and is dropped.
            int[,] Notes = new int[16, 128];

            // strLyric holds lyric text waiting for the next note-on, and jMask and maskSet hold
            // pending note flags and the tick they came from.
            string strLyric = "";
            int jMask = 0;
            int maskSet = 0;

            // Byte size of the track buffer, refreshed before each deletion and used both for
            // progress and to tell whether a delete removed anything.
            cbChunkSizeOriginal = trk.ByteCount;

            // Track channel: -1 until a channel event is seen, then that channel, and -2 for the
            // rest of the scan once a second channel appears.
            int iChan = -1;
            // The low 7 bits of this value are what later program changes are compared against.
            int iEffBankProg = TrkUtil.TrackBankProg1(trk);
            // Bank select values seen after tick 0, and the first program change after tick 0
            // (iDefProg); unless a split is pending, they are inserted at tick 0 once the scan is
            // done.
            int iBankSelMsb = -1;
            int iBankSelLsb = -1;
            int iCurProg = -1;
            int iDefProg = -1;
            int cCtrlFilters = 0;

            // Becomes true once a note-on is kept; before that, later program changes are removed
            // without asking.
            var addNoteOffFromThisNote = false;
            // Stays false until the first event that does not belong at the start, so
            // start-of-track-only events seen after it are recognised as misplaced.
            bool fPastStartOfTrack = false;
            // Each of these flags marks a first occurrence, so later duplicates are removed.
            bool fHaveCopyright = false;
            bool fHaveTrackName = false;
            bool fHaveBarLine = false;
            // fThisIsNote carries into fPrevWasNote, so note-flag events right after a note stay
            // where they are; tNoteLast is the tick of the last kept note event, so lyrics already
            // on that tick stay put.
            bool fThisIsNote = false;
            int tNoteLast = 0;

            // Every slot starts at -1, meaning no note has sounded.
            for (k1 = 0; k1 < 16; k1++)
            {
                for (kc = 0; kc < 128; kc++)
                {
                    Notes[k1, kc] = -1;
                }
            }

            // A track whose first event cannot be read is reported as failed, which stops the
            // whole repair.
            if (trk.FirstEvent1(0, out v1ev) != 0)
            {
                return RESULT_Failed;
            }

            i = 0;

            while (true)
            {
                // Fix-parms step: mask P1, and P2 when the event has one, to 7 bits, then fall
                // back to deleting a byte unless a fresh mode-0 read of index i now gives a valid
                // event.
                if (repair == kRepairFixParms)
                {
                    // an event byte with an invalid parm byte: keep the low 7 bits of the parms
                    eventOffset1a = v1ev.TrackOffset;
                    v1ev.SetP1(out hr, (short) (v1ev.GetP1(out hr) & 0x7f));
                    if (TrkUtil.EvHasParm2(v1ev))
                    {
                        v1ev.SetP2(out hr, (short) (v1ev.GetP2(out hr) & 0x7f));
                    }

                    // Preset to byte deletion, so that if the masked event still reads as invalid,
                    // the next pass removes one byte at its offset.
                    repair = kRepairDeleteByte;
                    if (TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev) == 0)
                    {
                        eventOffset1a = v1ev.TrackOffset;
                        if (!TrkUtil.IsInvalidEvent(v1ev, ref mn_Of_Msg))
                        {
                            repair = kRepairNone;
                            if (m_cBadParm < 30000)
                            {
                                m_cBadParm++;
                            }
                        }
                    }
                    continue;
                }

                // Deletion step: kRepairDeleteByte removes one byte and counts it, while
                // kRepairDeleteBytes removes the k bytes already set where that state was chosen.
                if (repair != kRepairNone)
                {
                    if (repair == kRepairDeleteByte)
                    {
                        m_cBytesDeleted++;
                        k = 1;
                    }
                    repair = kRepairNone;

                    LogUtil1.LogEntryCoded(139, 98117, i, e, eventOffset1a, k, trk.ByteCount);

                    // bytes have been removed, but we still need an index into the track buffer
                    cbChunkSizeOriginal = trk.ByteCount;
                    // An offset at or past the end leaves nothing to delete or scan, so the scan
                    // stops.
                    if (eventOffset1a >= cbChunkSizeOriginal)
                    {
                        break;
                    }
                    if (eventOffset1a + k > cbChunkSizeOriginal)
                    {
                        // algorithm error?
                        ErrMgr.DebugAssertFalseUlc(1445);
                        // Clamp k so the delete never runs past the end of the buffer.
                        k = cbChunkSizeOriginal - eventOffset1a;
                    }

                    hr = trk.DeleteBytes(eventOffset1a, k);

                    // The following bytes shift into place, so a readable event at the same index
                    // lets the scan resume there.
                    hrDel = TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev);
                    if (hrDel == 0)
                    {
                        continue;
                    }

                    // A bad parameter rather than unreadable bytes: switch to masking instead of
                    // deleting more.
                    if (hrDel == hrBadParm && TrkUtil.HrEventOfIndex(trk, i, 2, ref v1ev) == 0)
                    {
                        repair = kRepairFixParms;
                        continue;
                    }

                    // Otherwise step back one event and go on from there; if even that index
                    // cannot be read, the track is given up.
                    i--;
                    if (TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev) != 0)
                    {
                        return RESULT_DelCurTrack;
                    }
                    continue;
                }

                // A null event means the scan has run past the end, which ends it normally.
                if (v1ev == null)
                {
                    break;
                }

                eventOffset1a = v1ev.TrackOffset;
                bSplitNeeded = false;

                // An event that reads as invalid goes to masking when a mode-2 read of index i
                // works, and to deleting a byte otherwise.
                if (TrkUtil.IsInvalidEvent(v1ev, ref mn_Of_Msg))
                {
                    repair = TrkUtil.HrEventOfIndex(trk, i, 2, ref v1ev) != 0 ? kRepairDeleteByte : kRepairFixParms;
                    continue;
                }

                // Kind 0xFFFF always ends the scan; when it lies inside the buffer rather than at
                // offset 0, everything from it to the end is first deleted and counted.
                if (v1ev.GetKind(out hr) == 0xFFFF)
                {
                    cbChunkSizeOriginal = trk.ByteCount;
                    if (eventOffset1a > 0 && // not at beginning
                        eventOffset1a < cbChunkSizeOriginal)
                    {
                        // end of chunk before the end of the track: drop the rest
                        deltaPos = cbChunkSizeOriginal - eventOffset1a;
                        m_cBytesDeleted += deltaPos;
                        hr = trk.DeleteBytes(eventOffset1a, deltaPos);
                        break;
                    }

                    if (v1ev.GetKind(out hr) == 0xFFFF)
                    {
                        break;
                    }
                }

                fPrevWasNote = fThisIsNote;
                fThisIsNote = false;

                // An event whose gap is negative, or at or above m_ticksMaxBefore without being
                // its own absolute tick, loses one byte.
                ticksPrev = v1ev.GetTicksBefore(out hr);
                if (TrkUtil.IsInvalidEvent(v1ev, ref mn_Of_Msg) || ticksPrev < 0 ||
                    (ticksPrev >= m_ticksMaxBefore && ticksPrev != v1ev.GetTicks(out hr)))
                {
                    repair = kRepairDeleteByte;
                    continue;
                }

                // Progress: each track adds up to 50 points from its position in the track list,
                // and the byte offset within the track adds the rest. Example: track 3 of 5 at
                // offset 500 of 999 bytes gives (150 - 50) / 5 = 20, plus 500 * 50 / 1000 = 25,
                // for 45.
                m_countDownProgress--;
                if (m_countDownProgress < 0)
                {
                    m_countDownProgress = 100;

                    iPercent = ((iTrackUi * 50) - 50) / g.Tracks.Count(); // base on start of this track plus 0%
                    iPercent = eventOffset1a * 50 / (cbChunkSizeOriginal + 1) + iPercent;

                    // Avoid updating the same percent twice.
                    if (iPercent == m_percentPrev)
                    {
                        // A repeated value is raised by 10, or lowered by 10 when above 90, so it
                        // differs from the previous update.
                        var constant = -10;
                        if (iPercent <= 90)
                        {
                            constant = -constant;
                        }

                        iPercent = constant + iPercent;
                    }

                    m_percentPrev = (short) iPercent;

                    g.Core.UpdateProgress(iPercent);
                }

                // i is re-read from the event so the index matches the current event after any
                // edit that re-fetched it.
                e = v1ev.GetTicks(out hr);
                i = v1ev.GetIndex(out hr);
                ts = v1ev.GetKind(out hr);

                if (e > 0)
                {
                    fPastStartOfTrack = true; // first regular (not start-of-track) event
                }

                fRemove = false;
                fNoteEvent = false;

                // Kinds from 0xF000 up are handled here; below that, the top nibble is the MIDI
                // status.
                if (ts >= 0xF000)
                {
                    // all non-Midi events
                    if (ts == 0xFF7F)
                    {
                        // Sequencer-specific events are dispatched by their sub-kind from here on.
                        ts = v1ev.SeqSpecificKind();

                        // In a normal track, a start-of-track-only event found later is cut and
                        // re-inserted at the start with the same text; the scan restarts because
                        // the indices have shifted. Loops are left unchanged.
                        if (TrkUtil.IsOnlyAtStartOfTrack(ts))
                        {
                            if (fPastStartOfTrack && !fIsLoop)
                            {
                                buf = TrkUtil.EvStringParm(v1ev);
                                TrkUtil.EventDelete(v1ev);

                                TrkUtil.InsertMetaEventStartOfTrack1(trk, 0xFF7F, buf);

                                m_cMovedToStartOfTrack++;
                                return RESULT_RestartCurTrack; // so we'll repair the track again with the event at the start of track
                            }
                        }
                        else
                        {
                            fPastStartOfTrack = true; // first regular (not start-of-track) event
                        }

                        // Sub-kind 27 is always removed and counted as other.
                        if (ts == 27)
                        {
                            LogUtil1.LogEntryCoded(139, 98116, i, e);
                            if (m_cRemOther < 30000)
                            {
                                m_cRemOther++;
                            }
                            fRemove = true;
                        }
                        else if (ts == 13)
                        {
                            // A tie whose note is not sounding on the tie's own channel, or began
                            // at this tick, is removed. When the track has one channel and no
                            // split is pending, it is removed only if the same holds on the track
                            // channel too. A kept tie is set to iChan and treated as a note event.
                            ks = TrkUtil.NoteChan(v1ev);
                            iNote = TrkUtil.NoteOfEvent(v1ev);

                            fRemoveTie = false;
                            if (Notes[ks, iNote] < 0 || e == Notes[ks, iNote])
                            {
                                if (iChan < 0 || m_fSplitTracks)
                                {
                                    LogUtil1.LogEntryCoded(139, 98100, i, e, iNote,
                                        Notes[iChan < 0 ? ks : iChan, iNote]);
                                    fRemoveTie = true;
                                }
                                else if (Notes[iChan, iNote] < 0 || e == Notes[iChan, iNote])
                                {
                                    LogUtil1.LogEntryCoded(139, 98101, i, e, iNote, Notes[iChan, iNote]);
                                    fRemoveTie = true;
                                }
                            }

                            if (fRemoveTie)
                            {
                                if (m_cRemTie < 30000)
                                {
                                    m_cRemTie++;
                                }
                                fRemove = true;
                            }
                            else
                            {
                                TrkUtil.SetTieBreakEventsChan(ref v1ev, iChan);
                                if (ks != iChan && m_cChanChanges < 30000)
                                {
                                    m_cChanChanges++;
                                }
                                fThisIsNote = true;
                                fNoteEvent = true;
                            }
                        }
                        else if (ts == 14 || ts == 15)
                        {
                            // A note-flag event not right after a note is removed. Its flags are
                            // kept in jMask with its tick in maskSet, and a later note-on at that
                            // same tick receives them.
                            if (!fPrevWasNote)
                            {
                                // save the note flags for the next note, and remove this event
                                maskSet = e;

                                if (ts == 14)
                                {
                                    jMask = 4; // 'tie break'
                                }
                                else
                                {
                                    // Kind 15 combines two values that StrUtl.IffIn reads from the
                                    // event text; the second value exists only when the text is
                                    // longer than 4 characters and is scaled by 128.
                                    buf = TrkUtil.EvStringParm(v1ev);
                                    jMask = StrUtl.IffIn(buf, 3);

                                    if (buf.Length > 4)
                                    {
                                        jMask = StrUtl.IffIn(buf, 4) * 128 + jMask;
                                    }
                                }
                                if (m_cShiftedNoteFlags < 30000)
                                {
                                    m_cShiftedNoteFlags++;
                                }

                                LogUtil1.LogEntryCoded(139, 98102, i, e);
                                fRemove = true;
                            }
                        }
                        else if (ts == 10)
                        {
                            // Sub-kind 10 is kept only when it is the track's last event, found by
                            // comparing its offset with the offset of LastEvent.
                            if (trk.LastEvent(out pEvLast) == 0 && pEvLast != null
                                && pEvLast.TrackOffset != eventOffset1a)
                            {
                                LogUtil1.LogEntryCoded(139, 98103, i, e);
                                if (m_cRemOther < 30000)
                                {
                                    m_cRemOther++;
                                }
                                fRemove = true;
                            }
                        }
                        else if (ts == 6)
                        {
                            // the first one is fine, but later ones in the same track are redundant
                            if (fHaveBarLine)
                            {
                                if (m_cRemRedMisc < 30000)
                                {
                                    m_cRemRedMisc++;
                                }
                                fRemove = true;
                            }
                            else
                            {
                                fHaveBarLine = true;
                            }
                        }
                    }
                    else if (ts == 0xFF20)
                    {
                        // The first value in the event text must be 15 or less and must match the
                        // track channel, or no channel is set yet; otherwise the event is removed.
                        k = StrUtl.IffIn(TrkUtil.EvStringParm(v1ev), 0);
                        if (!(k <= 0xF && (k == iChan || iChan < 0)))
                        {
                            LogUtil1.LogEntryCoded(139, 98104, i, e);
                            if (m_cRemOther < 30000)
                            {
                                m_cRemOther++;
                            }
                            fRemove = true;
                        }
                    }
                    else if (ts == 0xFF05)
                    {
                        // A lyric not on the tick of the last kept note event is appended to
                        // strLyric and removed, and the next note-on re-inserts the collected text
                        // at its own tick. Example: note at 480, lyric at 500, next note at 960,
                        // so the lyric ends up at 960.
                        if (e != tNoteLast)
                        {
                            // save the lyric for transfer onto the next note
                            strLyric += TrkUtil.EvStringParm(v1ev);
                            if (m_cShiftedLyrics < 30000)
                            {
                                m_cShiftedLyrics++;
                            }

                            LogUtil1.LogEntryCoded(139, 98105, i, e);
                            fRemove = true; // remove original event
                        }
                    }
                    else if (ts == 0xFF02)
                    {
                        if (fHaveCopyright)
                        {
                            if (m_cRemRedMisc < 30000)
                            {
                                m_cRemRedMisc++;
                            }
                            fRemove = true;
                        }
                        else
                        {
                            fHaveCopyright = true;
                        }
                    }
                    else if (ts == 0xFF03)
                    {
                        if (fHaveTrackName)
                        {
                            if (m_cRemRedMisc < 30000)
                            {
                                m_cRemRedMisc++;
                            }
                            fRemove = true;
                        }
                        else
                        {
                            fHaveTrackName = true;
                        }
                    }
                }
                else
                {
                    // Program change and controller events do not end the start-of-track zone; any
                    // other MIDI event does.
                    iStatus = ts & 0xF000;

                    switch (iStatus)
                    {
                        case 0xC000:
                            break;
                        case 0xB000:
                            break;
                        default:
                            fPastStartOfTrack = true; // first regular (not start-of-track) event
                            break;
                    }

                    // A first channel sets iChan, and a matching one is fine. A different one
                    // turns iChan into -2, after which every later channel event sets
                    // bSplitNeeded.
                    iEvChan = v1ev.GetChan(out hr);
                    fChanOk = false;
                    if (iEvChan >= 0)
                    {
                        if (iChan == -1)
                        {
                            iChan = iEvChan;
                            fChanOk = true;
                        }
                        else if (iChan == iEvChan)
                        {
                            fChanOk = true;
                        }
                        else
                        {
                            iChan = -2;
                        }
                    }

                    // An event without a channel (negative) in a single-channel track is rewritten
                    // to that channel and re-read at index i. bSplitNeeded is set either way, but
                    // it takes effect only if the event is kept.
                    if (!fChanOk && iEvChan != iChan)
                    {
                        bSplitNeeded = true;
                        if (iChan >= 0)
                        {
                            iEvChan = iChan;
                            hr = v1ev.SetChan((short) iChan);
                            hr = TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev);

                            eventOffset1a = v1ev.TrackOffset;

                            if (m_cChanChanges < 30000)
                            {
                                m_cChanChanges++;
                            }
                        }
                    }

                    if (iStatus == 0xB000)
                    {
                        // mask0 drops the channel nibble, so 0xB307 becomes 0xB007; controllers
                        // 0x60 to 0x65, and those from 0x78 up, bypass the filter.
                        mask0 = ts & 0xF0FF;
                        if (mask0 < 0xB060 || mask0 > 0xB065)
                        {
                            // no repeated uses of the same controller that don't make sense
                            if (mask0 < 0xB078)
                            {
                                fNewFilter = true;
                                fRedundant = false;
                                iParm2 = v1ev.GetP2(out hr);

                                // The same controller with the same value marks this event
                                // redundant; the same controller with a new value only updates the
                                // stored value.
                                for (iFilter = 0; iFilter < cCtrlFilters && !fRedundant; iFilter++)
                                {
                                    if (ev[iFilter].evkind == mask0)
                                    {
                                        if (ev[iFilter].parm2 == iParm2)
                                        {
                                            fRedundant = true;
                                        }
                                        else
                                        {
                                            ev[iFilter].parm2 = (short) iParm2;
                                            fNewFilter = false;
                                        }
                                    }
                                }

                                if (fRedundant)
                                {
                                    LogUtil1.LogEntryCoded(139, 98106, iTrackUi, i, e, mask0, iParm2);
                                    if (m_cRemRedCtrl < 30000)
                                    {
                                        m_cRemRedCtrl++;
                                    }
                                    fRemove = true;
                                }
                                else if (fNewFilter)
                                {
                                    // A controller not yet in the filter takes a new slot while
                                    // fewer than 21 are in use; once all 21 are full, the entries
                                    // shift down, the oldest drops out and the new one takes the
                                    // last slot.
                                    if (cCtrlFilters <= 20)
                                    {
                                        cCtrlFilters++;
                                    }
                                    else
                                    {
                                        for (iFilter = 0; iFilter < cCtrlFilters - 1; iFilter++)
                                        {
                                            ev[iFilter] = ev[iFilter + 1];
                                        }
                                    }
                                    ev[cCtrlFilters - 1].evkind = mask0;
                                    ev[cCtrlFilters - 1].parm2 = (short) iParm2;
                                }
                            }
                        }

                        // Kept bank-select values seen after tick 0 are remembered for
                        // re-insertion at tick 0.
                        if (!fRemove)
                        {
                            if (mask0 == 0xB000)
                            {
                                // bank select
                                if (e > 0)
                                {
                                    iBankSelMsb = v1ev.GetP1(out hr);
                                }
                            }
                            else if (mask0 == 0xB020)
                            {
                                // bank select (low)
                                if (e > 0)
                                {
                                    iBankSelLsb = v1ev.GetP1(out hr);
                                }
                            }
                            else if (mask0 == 0xB07B)
                            {
                                // All Notes Off
                                for (j = 0; j < 128; j++)
                                {
                                    // Every sounding note on this channel is marked as ended, just
                                    // as its own note-off would mark it.
                                    if (Notes[iEvChan, j] >= 0)
                                    {
                                        Notes[iEvChan, j] = -2 - Notes[iEvChan, j];
                                    }
                                }
                            }
                        }
                    }
                    else if (iStatus == 0xC000)
                    {
                        // Program changes: the first one after tick 0 is removed and remembered as
                        // iDefProg, and one at tick 0 only sets iCurProg. In a single-channel
                        // track, later ones are removed when they match the track's program or
                        // come before any kept note. A differing one after a note triggers the
                        // multiple-program question once, and a Yes answer removes it.
                        fRemoveProgChg = false;
                        if (iCurProg == -1)
                        {
                            if (e > 0 && iDefProg == -1)
                            {
                                // first program change is moved to the start of the track
                                iCurProg = v1ev.GetP1(out hr);
                                iDefProg = iCurProg;
                                LogUtil1.LogEntryCoded(139, 98107, i, e);
                                fRemoveProgChg = true;
                            }
                            else
                            {
                                iCurProg = v1ev.GetP1(out hr);
                            }
                        }
                        else if (iChan != -2)
                        {
                            if (v1ev.GetP1(out hr) != (iEffBankProg & 0x7f) &&
                                addNoteOffFromThisNote)
                            {
                                if (!m_fAskedIfMultProgOk)
                                {
                                    var res =
                                        ErrMgr.MsgPromptStr(
                                            "Track \"" + TrkUtil.TrackNameNoTrackPrefix(iTrackUi) + "\" plays multiple programs (instruments).\r\n" +
                                            "Do you want each track to play a single instrument?\r\n" +
                                            "Responding Yes may result in a loss of information.\r\n" +
                                            "For example, it may cause violin and cello parts to be played as violin.",
                                            MessageBoxButtons.YesNo);
                                    MDI.UpdateAllInvalidRegions();
                                    m_fMultProgOk = res == DialogResult.No;
                                    // don't ask again - always answer like the user replied
                                    m_fAskedIfMultProgOk = true;
                                }
                                if (!m_fMultProgOk)
                                {
                                    LogUtil1.LogEntryCoded(139, 98109, i, e);
                                    fRemoveProgChg = true;
                                }
                            }
                            else
                            {
                                LogUtil1.LogEntryCoded(139, 98108, i, e);
                                fRemoveProgChg = true;
                            }
                        }

                        if (fRemoveProgChg)
                        {
                            if (m_cRemProgChg < 30000)
                            {
                                m_cRemProgChg++;
                            }
                            fRemove = true;
                        }
                    }
                    else if (iStatus == 0x9000)
                    {
                        // Note-on: a pending lyric is inserted at this tick first, and the event
                        // is re-read because the insertion shifts the buffer.
                        fThisIsNote = true;
                        iNote = v1ev.GetP1(out hr);

                        if (!string.IsNullOrEmpty(strLyric))
                        {
                            TrkUtil.InsertMetaEvent1(trk, e, 0xFF05, strLyric);
                            strLyric = "";

                            TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev);
                            eventOffset1a = v1ev.TrackOffset;
                        }

                        // Pending flags apply only when they came from this same tick; either way
                        // they are cleared.
                        if (jMask != 0)
                        {
                            if (maskSet == e)
                            {
                                TrkUtil.SetNoteFlagsEv(v1ev, jMask, jMask);
                                TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev);
                                eventOffset1a = v1ev.TrackOffset;
                            }
                            jMask = 0;
                        }

                        fRemoveNote = false;
                        // The same note is already sounding. If it began earlier, a note-off is
                        // inserted here and the whole track is rescanned; if it began at this
                        // tick, this note-on is a duplicate and is removed.
                        if (Notes[iEvChan, iNote] >= 0)
                        {
                            if (Notes[iEvChan, iNote] != e)
                            {
                                // the note with this number is still on: end it here
                                if (m_cAddNoteOff < 30000)
                                {
                                    m_cAddNoteOff++;
                                }
                                TrkUtil.InsertMidiEvent1(trk, e, 0x8000, iEvChan, iNote, 0);
                                return RESULT_RestartCurTrack;
                            }

                            LogUtil1.LogEntryCoded(139, 98110, i, e, iNote, Notes[iEvChan, iNote]);
                            fRemoveNote = true;
                        }
                        else
                        {
                            // Two duration measures choose among three optional deletions, each
                            // asked once per run: both durations zero, NoteDuration1 negative with
                            // NoteDuration zero, and NoteDuration longer than one 4/4 measure.
                            dur1 = TrkUtil.NoteDuration1(v1ev);
                            dur2 = TrkUtil.NoteDuration(v1ev);

                            if (dur1 == 0 && dur2 == 0)
                            {
                                if (!m_fAskedDuration0)
                                {
                                    var resultDur0 = ErrMgr.MsgPromptStr(
                                        "Do you want to delete all notes with a duration of 0?",
                                        MessageBoxButtons.YesNo);
                                    MDI.UpdateAllInvalidRegions();
                                    m_fDeleteDuration0 = resultDur0 == DialogResult.Yes;
                                    m_fAskedDuration0 = true;
                                }

                                if (m_fDeleteDuration0)
                                {
                                    LogUtil1.LogEntryCoded(139, 98111, i, e, iNote, Notes[iEvChan, iNote]);
                                    fRemoveNote = true;
                                }
                            }
                            else if (dur1 < 0 && dur2 == 0)
                            {
                                if (!m_fAskedNeverEnd)
                                {
                                    var neverEndCor = ErrMgr.MsgPromptStr(
                                        "Do you want to delete all notes that never end?",
                                        MessageBoxButtons.YesNo);
                                    MDI.UpdateAllInvalidRegions();
                                    m_fDeleteNeverEnd = neverEndCor == DialogResult.Yes;
                                    m_fAskedNeverEnd = true;
                                }

                                if (m_fDeleteNeverEnd)
                                {
                                    LogUtil1.LogEntryCoded(139, 98112, i, e, iNote, Notes[iEvChan, iNote]);
                                    fRemoveNote = true;
                                }
                            }
                            else if (dur2 > SeqMgr.g_iTicksPerMeasure4_4)
                            {
                                if (!m_fAskedDurationMeasure)
                                {
                                    var res19 = ErrMgr.MsgPromptStr(
                                        "Do you want to delete all notes with a duration longer than 1 measure?",
                                        MessageBoxButtons.YesNo);
                                    MDI.UpdateAllInvalidRegions();
                                    m_fDeleteDurationMeasure = res19 == DialogResult.Yes;
                                    m_fAskedDurationMeasure = true;
                                }

                                if (m_fDeleteDurationMeasure)
                                {
                                    LogUtil1.LogEntryCoded(139, 98113, i, e, iNote, Notes[iEvChan, iNote]);
                                    fRemoveNote = true;
                                }
                            }

                            // A note identical to one that has just ended and that began at this
                            // same tick is dropped, using the -2 minus start encoding in Notes.
                            if (!fRemoveNote && -2 - Notes[iEvChan, iNote] == e)
                            {
                                LogUtil1.LogEntryCoded(139, 98114, i, e, iNote, Notes[iEvChan, iNote]);
                                fRemoveNote = true;
                            }
                        }

                        if (fRemoveNote)
                        {
                            if (m_cRemNoteOn < 30000)
                            {
                                m_cRemNoteOn++;
                            }
                            fRemove = true;
                        }
                        else
                        {
                            // A kept note-on records its start tick and enables the
                            // multiple-program question for later program changes.
                            Notes[iEvChan, iNote] = e;
                            addNoteOffFromThisNote = true;
                            fNoteEvent = true;
                        }
                    }
                    else if (iStatus == 0x8000)
                    {
                        iNote = v1ev.GetP1(out hr);
                        // A note-off for a note that is not sounding is removed; otherwise its
                        // start tick is re-encoded as ended.
                        if (Notes[iEvChan, iNote] < 0)
                        {
                            LogUtil1.LogEntryCoded(139, 98115, i, e, iNote, Notes[iEvChan, iNote]);
                            if (m_cRemNoteOff < 30000)
                            {
                                m_cRemNoteOff++;
                            }
                            fRemove = true;
                        }
                        else
                        {
                            Notes[iEvChan, iNote] = -2 - Notes[iEvChan, iNote]; // effectively gets rid of identical notes starting later
                        }
                    }
                    else if (iStatus == 0xE000)
                    {
                        // A pitch bend is removed when the next event is another pitch bend on the
                        // same channel at the same tick; a clone is advanced so that v1ev stays
                        // where it is.
                        pEvClone = null;
                        hr = v1ev.Clone(out pEvClone);
                        if (hr == 0)
                        {
                            hr = pEvClone.AdvanceToNextEvent();
                            if (hr == 0)
                            {
                                tNext = pEvClone.GetTicks(out hr);
                                kindNext = pEvClone.GetKind(out hr);
                                if (tNext == e && (kindNext & 0xF000) == 0xE000 &&
                                    pEvClone.GetChan(out hr) == iEvChan)
                                {
                                    // the next pitch-bend at the same time replaces this one
                                    if (m_cRemRedPitchBend < 30000)
                                    {
                                        m_cRemRedPitchBend++;
                                    }
                                    fRemove = true;
                                }
                            }
                        }
                    }
                }

                // Kept event: advance the event and index, remember the tick of note events for
                // lyric placement, and commit a pending split.
                if (!fRemove)
                {
                    if (fNoteEvent)
                    {
                        tNoteLast = e;
                    }
                    hr = v1ev.AdvanceToNextEvent();
                    i++;
                    if (bSplitNeeded)
                    {
                        m_fSplitTracks = true;
                    }
                    continue;
                }

                // remove the current event
                cbChunkSizeOriginal = trk.ByteCount;
                // The size is sampled just before the delete, so the check below can tell whether
                // anything was removed.
                hrDel = v1ev.DeleteEvent();
                // If the deletion reports a bad parameter and the event lies within 10 bytes of
                // the end, the buffer is cut at the event and the track is rescanned.
                if (hrDel == hrBadParm)
                {
                    // an event byte with an invalid parm byte
                    if (cbChunkSizeOriginal - eventOffset1a <= 10)
                    {
                        // at end of track:
                        trk.ByteCount = eventOffset1a;
                        return RESULT_RestartCurTrack;
                    }

                    // Otherwise the event is re-read and stepped past. A failed step leads to a
                    // mode-2 read of the next event, whose parameters are masked to 7 bits the
                    // same way as in the fix-parms step.
                    if (TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev) == 0)
                    {
                        eventOffset1a = v1ev.TrackOffset;

                        hrDel = v1ev.AdvanceToNextEvent();

                        if (hrDel != 0)
                        {
                            if (TrkUtil.HrEventOfIndex(trk, i + 1, 2, ref v1ev) == 0)
                            {
                                v1ev.SetP1(out hrDel, (short) (v1ev.GetP1(out hrDel) & 0x7f)); // get low 7 bits - value range is 0..127
                                if (TrkUtil.EvHasParm2(v1ev))
                                {
                                    v1ev.SetP2(out hrDel, (short) (v1ev.GetP2(out hrDel) & 0x7f)); // get low 7 bits - value range is 0..127
                                }
                                if (TrkUtil.HrEventOfIndex(trk, i + 1, 0, ref v1ev) == 0 &&
                                    !TrkUtil.IsInvalidEvent(v1ev, ref mn_Of_Msg))
                                {
                                    if (m_cBadParm < 30000)
                                    {
                                        m_cBadParm++;
                                    }
                                    // The masking worked, so index i is re-read and the scan goes
                                    // on from it.
                                    hrDel = TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev);
                                    continue;
                                }
                            }
                            // When the next event lies further on, the bytes between the two
                            // events are handed to the deletion step.
                            if (hrDel == 0)
                            {
                                adj = v1ev.TrackOffset - eventOffset1a;
                                if (adj > 0)
                                {
                                    // remove the bytes up to the next event
                                    k = adj;
                                    repair = kRepairDeleteBytes;
                                    continue;
                                }
                            }
                        }
                    }

                    // Fallback: delete one byte at the event, or rescan the track if the event can
                    // no longer be read.
                    if (TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev) != 0)
                    {
                        return RESULT_RestartCurTrack;
                    }
                    repair = kRepairDeleteByte;
                    continue;
                }

                // After a normal delete, index i refers to the event that followed.
                if (TrkUtil.HrEventOfIndex(trk, i, 0, ref v1ev) != 0)
                {
                    return RESULT_RestartCurTrack;
                }

                if (v1ev == null)
                {
                    break;
                }

                if (cbChunkSizeOriginal == trk.ByteCount)
                {
                    // nothing was deleted
                    if ((v1ev.GetKind(out hrDel) & 0xF000) == 0x8000)
                    {
                        // A note-off that was not deleted is stepped over, so the scan does not
                        // loop on it; any other kind hits a debug assertion.
                        v1ev.AdvanceToNextEvent();
                        i = v1ev.GetIndex(out hrDel);
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1448);
                    }
                }

                // If the event now at i reads as invalid, the track is rescanned from the start.
                if (TrkUtil.IsInvalidEvent(v1ev, ref mn_Of_Msg))
                {
                    return RESULT_RestartCurTrack;
                }
            }

            // After the scan, notes still sounding on the track channel, or channel 0 when iChan
            // is negative, get a note-off 10 ticks after the track duration.
            nMeasTicks = TrkUtil.TrackDur1(trk);
            j = Math.Max(iChan, 0);

            for (k1 = 0; k1 < 128; k1++)
            {
                if (Notes[j, k1] >= 0)
                {
                    TrkUtil.InsertMidiEvent1(trk, nMeasTicks + 10, 0x8000, j, k1, 0);
                }
            } // turn off all the notes that were left on, just after the end of the track

            TrkUtil.TrackAlignMeasures1(trk);

            // Without a pending split, the remembered bank-select values and first program are
            // inserted at tick 0 on the track channel, or channel 0 when none was fixed.
            if (!m_fSplitTracks)
            {
                if (iChan < 0)
                {
                    iChan = 0;
                }
                if (iBankSelMsb != -1)
                {
                    TrkUtil.InsertMidiEvent1(trk, 0, 0xB000, iChan, iBankSelMsb, 0);
                }
                if (iBankSelLsb != -1)
                {
                    TrkUtil.InsertMidiEvent1(trk, 0, 0xB020, iChan, iBankSelLsb, 0);
                }
                if (iDefProg != -1)
                {
                    TrkUtil.InsertMidiEvent1(trk, 0, 0xC000, iChan, iDefProg, 0);
                }
            }

            return RESULT_Ok;
        }

        /// <summary>
        /// Adds one sentence for a nonzero count and nothing otherwise; a count of exactly 30000,
        /// the cap used in RepairTrack, is shown as "over 30000".
        /// </summary>
        private static void AppendRepairMsg(ref string strErrMsg, int count, string strMsg1, string strMsg2)
        {
            if (count > 0)
            {
                strErrMsg = strErrMsg + strMsg1 + " ";
                if (count == 30000)
                {
                    strErrMsg = strErrMsg + "over ";
                }
                strErrMsg = strErrMsg + Convert.ToString(count) + " " + strMsg2;
                // An "s" is added only when strMsg2 ends in "ent" and count exceeds 1. Example:
                // count 3 with "Removed" and "unnecessary NoteOn event" gives "Removed 3
                // unnecessary NoteOn events." plus a line break, while "badly-formatted tracks" is
                // never changed.
                if (StrUtl.Right(strMsg2, 3) == "ent" && count > 1)
                {
                    strErrMsg = strErrMsg + "s";
                }
                strErrMsg = strErrMsg + ".\r\n";
            }
        }
    }
}
