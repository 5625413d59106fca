/*
 * Keeps a library of riffs in two sequences: a factory one loaded from the application folder, and
 * a user one that is saved to application data. It copies track selections into the user sequence
 * and merges riffs back into tracks. Each riff starts at a text meta marker on the riff track and
 * runs to the next marker at a different tick. A riff handle is that marker's tick, plus
 * HRIFF_USER when the riff lives in the user sequence. Init must run before the other calls, and
 * Term saves and releases. Letter shortcuts A–Z map to riff names that are kept per slot in the
 * registry.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
    public sealed class RiffMgr
    {
        public static int SHORTCUT_NULL = -1;
        /// <summary>
        /// Index of the track that holds riff markers and riff events in both sequences; Init pads
        /// each sequence to at least two tracks before any lookup uses it.
        /// </summary>
        public static int RIFF_TRACK = 2;
        /// <summary>
        /// Offset added to a marker's tick to form a user-sequence handle; EvOfHriff tests the same
        /// value as 1 &lt;&lt; 28, so any handle below it resolves to the factory sequence.
        /// </summary>
        public static int HRIFF_USER = 0x10000000;
        public static int HRIFF_NULL = -1;
        static int UB_rgKbShortcut = 25;
        public static MidiSequence m_seqFactory;
        public static MidiSequence m_seqUser;
        public static string SZ_rif = "rif";
        /// <summary>
        /// Slot i holds the riff name bound to letter 'A' + i, empty or null for none; the slots
        /// are loaded from and saved to registry values "rif0" through "rif25".
        /// </summary>
        static string[] m_rgKbShortcut = new string[26]; //riff shortcut -- None or 'A'..'Z'

        /// <summary>
        /// Meta event kind of a riff marker; its text parameter carries the riff name, read back
        /// with EvStringParm.
        /// </summary>
        const int META_RIFF_MARKER = 0xFF06;
        const int AT_FIND = 1;
        const int SI_NEWRIFF = 377;

        // Loads factory and user riffs
        public static void Init()
        {
            int wh;
            Tracks trks;
            string szUriff;

            ((IHostSound) g.HSnd).CreateSequence(out m_seqFactory);
            wh = ((IHostSound) g.HSnd).CreateSequence(out m_seqUser);

            if ((m_seqFactory != null) && (m_seqUser != null))
            {
                ((ISequence) m_seqFactory).Path = ShellUtil.AppPathNoDebug() + "html\\riff.mid";
                // The user file is read from application data when it exists, otherwise from the
                // copy in the application folder; Term saves back to the application-data path.
                szUriff = ShellUtil.GetAppDataPath("URIFF.MID");
                if (!BaseFileUtil.FileExists(szUriff))
                {
                    szUriff = ShellUtil.AppPathNoDebug() + "URIFF.MID";
                }
                ((ISequence) m_seqUser).Path = szUriff;

                ((ISequence) m_seqFactory).Load();
                trks = ((ISequence) m_seqFactory).Tracks;
                // Tracks are appended at the end until there are at least two, even when the
                // loaded file has fewer.
                if ((trks != null) && (((ITracks) (trks)).Count() < 2))
                {
                    do
                    {
                        ((ITracks) trks).AddAt(-1, out wh);
                    } while (((ITracks) trks).Count() < 2);
                }

                ((ISequence) m_seqUser).Load();
                trks = ((ISequence) m_seqUser).Tracks;
                if ((trks != null) && (((ITracks) (trks)).Count() < 2))
                {
                    do
                    {
                        ((ITracks) trks).AddAt(-1, out wh);
                    } while (((ITracks) trks).Count() < 2);
                }

                // Reads all 26 slots; each registry value name is "rif" followed by the slot
                // number, for example slot 3 is "rif3".
                for (int i = 0; i <= 25; i++)
                {
                    m_rgKbShortcut[i] = RegUtilAs.GetRegSetting(SZ_rif + Convert.ToString(i).Trim());
                }
            }
        }


        public static void Term()
        {
            if (m_seqUser != null)
            {
                // Only a modified user sequence is written, and its path is first switched to the
                // application-data file, so a copy loaded from the application folder is saved
                // there instead.
                if (((ISequence) m_seqUser).Modified != 0)
                {
                    string szUriff = ShellUtil.GetAppDataPath("URIFF.MID");
                    if (((ISequence) m_seqUser).Path != szUriff)
                    {
                        ((ISequence) m_seqUser).Path = szUriff;
                    }
                    ((ISequence) m_seqUser).Save();
                }

                // Shortcuts are written back only inside this branch, that is, only when the user
                // sequence exists.
                for (int i = 0; i <= 25; i++)
                {
                    RegUtilAs.SetRegSetting(SZ_rif + Convert.ToString(i).Trim(), m_rgKbShortcut[i]);
                }
                // Both COM sequences are released and set to null.
                PageMgr.ReleaseComObject(m_seqFactory);
                PageMgr.ReleaseComObject(m_seqUser);
                m_seqFactory = null;
                m_seqUser = null;
            }
        }


        /// <summary>
        /// Stores the selection ticksSelStart..ticksSelEnd of trk as a user riff; the dialog
        /// supplies a name, an existing handle (or -1 for a new riff) and a shortcut slot.
        /// </summary>
        public static void CopyToRiff(ITrack trk, int ticksSelStart, int ticksSelEnd)
        {
            int hriff, ticksDur, iShortcut = 0, ticksEnd = 0;
            string strName = null;
            DlgRiffCopy dlg = new DlgRiffCopy();

            hriff = -1;
            if (dlg.ShowDlg(ref strName, ref hriff, ref iShortcut))
            {
                // A name typed as new is resolved against existing riffs, user sequence first; the
                // handle stays -1 when the name is unused.
                if (hriff == -1)
                {
                    hriff = HriffOfName(strName);
                }
                // A factory match is never deleted: the handle is reset, so a same-named user riff
                // is appended, and because lookups search the user sequence first, that copy then
                // shadows the factory riff. The value -1 also has the HRIFF_USER bit set, so the
                // second test is what keeps it from reaching Delete.
                if ((hriff & HRIFF_USER) == 0)
                {
                    // Riff is in factory seq
                    hriff = -1;
                }
                else if (hriff != -1)
                {
                    // "New Riff" used name of Existing Riff -- delete the old one.
                    Delete(hriff);
                }

                // The riff is appended at the riff track's current end: both the marker and the
                // merged selection go at that tick. For example, a track ending at 3840 gives the
                // new riff the handle HRIFF_USER + 3840.
                ticksDur = TrkUtil.TrackDur1(((ITracks) ((ISequence) m_seqUser).Tracks)[RIFF_TRACK]);
                TrkUtil.InsertMetaEvent1(((ITracks) ((ISequence) m_seqUser).Tracks)[RIFF_TRACK], ticksDur, META_RIFF_MARKER, strName);
                TrkUtil.MergeTrack1(trk, ((ITracks) ((ISequence) m_seqUser).Tracks)[RIFF_TRACK],
                    ticksSelStart, ticksSelEnd, ticksDur, 0, 127, 0, 34, ref ticksEnd);
                // A negative slot clears every slot bound to this name instead of assigning one.
                ShortcutDefine(strName, iShortcut);
            }
        }

        /// <summary>
        /// Removes a riff's marker and the events up to the next riff marker, which EvOfHriff
        /// locates; a handle that finds no event removes nothing.
        /// </summary>
        public static void Delete(int hriff)
        {
            int n;
            MidiEvent ev, evNext = null;

            ev = null;
            MidiSequence seq = null;
            EvOfHriff(hriff, ref seq, ref ev, ref evNext);
            if (ev != null)
            {
                // Do this before deleting any events.
                n = ((IMidiEvent) evNext).GetIndex(out n) - ((IMidiEvent) ev).GetIndex(out n);
                while (n > 0)
                {
                    TrkUtil.EventDeleteKeepPtr(ref ev, true);
                    n--;
                }
            }
        }


        /// <summary>
        /// The user picks a riff in a dialog, and it is merged at the selection start of trkDst; a
        /// cancelled dialog changes nothing.
        /// </summary>
        public static void Insert(ITrack trkDst, int ticksSelStart, int ticksSelEnd, IAsEditForm frm)
        {
            DlgRiffInsert dlg = new DlgRiffInsert();
            int hriff = -1;
            if (dlg.ShowDlg(ref hriff))
            {
                MDI.UpdateAllInvalidRegions();
                DoRiffInsert(hriff, trkDst, ticksSelStart, ticksSelEnd, frm);
            }
        }


        /// <summary>
        /// Merges the riff named by hriff into trkDst at ticksSelStart after capturing undo. When
        /// frm is null, the scroll, measure alignment, changed-file notice and position update are
        /// all skipped.
        /// </summary>
        public static void DoRiffInsert(int hriff, ITrack trkDst, int ticksSelStart, int ticksSelEnd, IAsEditForm frm)
        {
            MidiSequence seq;
            int wh, wh2 = 0, indexSave;
            MidiEvent evStart, evEnd = null;
            ITrack trkRiff;

            evStart = null;
            seq = null;

            // Undo
            indexSave = LoopMgr.ILoopOfTrack(trkDst);
            if (indexSave >= 0)
            {
                LoopMgr.CaptureUndoLoop(indexSave, "Insert Riff");
            }
            else
            {
                indexSave = LoopMgr.ITrackSaveOfTrackEvents(trkDst);
                if (indexSave >= 0)
                {
                    Undo.CaptureUndoTrack(indexSave, "Insert Riff");
                }
            }

            // Find riff in riff sequence (may end up being from application.mid)
            EvOfHriff(hriff, ref seq, ref evStart, ref evEnd);

            // Scale riff time division if necessary
            if (((ISequence) seq).TimeDivision != ((ISequence) g.Seq).TimeDivision)
            {
                for (wh = 1; wh <= ((ITracks) ((ISequence) seq).Tracks).Count(); wh++) // skip first 'tempo' track
                {
                    trkRiff = ((ITracks) ((ISequence) seq).Tracks)[wh];
                    TrkUtil.TrackScaleTime(null /* autolock*/, trkRiff, ((ISequence) seq).TimeDivision,
                        ((ISequence) g.Seq).TimeDivision);
                }
                ((ISequence) seq).TimeDivision = ((ISequence) g.Seq).TimeDivision;

                // Event could have moved when time divisions were changed
                EvOfHriff(hriff, ref seq, ref evStart, ref evEnd);
            }

            

            // Merge riff into track.
            if (evStart != null)
            {
                int ticksMergeEnd;
                // The riff track span from the start marker's tick to the end marker's tick is
                // merged into trkDst starting at ticksSelStart.
                int ticksMergeStart = ((IMidiEvent) evStart).GetTicks(out ticksMergeStart);
                ticksMergeEnd = ((IMidiEvent) evEnd).GetTicks(out ticksMergeEnd);
                TrkUtil.MergeTrack1(((ITracks) ((ISequence) seq).Tracks)[RIFF_TRACK], trkDst,
                        ticksMergeStart, ticksMergeEnd,
                        ticksSelStart,    // for now, destination == place to merge
                        0, 127,
                        0, 162, ref wh2);

                if (frm != null)
                {
                    // Adjust screen
                    frm.DelayScroll();
                    TrkUtil.TrackAlignMeasures1(trkDst);

                    // Flag content of file were changed (dirty file flag, Undo/Redo menu)
                    g.Core.FileContentChanged();

                    // Set position to end of pasted riff
                    PosMgr.SetPosTicks(ticksMergeEnd - ticksMergeStart + ticksSelStart);
                    frm.ResumeScroll();
                }
            }
            else
            {
                // Reached when the handle matches no riff; only a debug assertion is raised and
                // nothing is merged.
                ErrMgr.DebugAssertFalseUlc(1208);
            }
            TrkUtil.EventDeleteGC(ref evStart);
        }


        /// <summary>
        /// A negative iShortcut clears every slot holding strRiff, using an exact, case-sensitive
        /// match. Otherwise slot iShortcut (0 for 'A' through 25 for 'Z') receives the name, and
        /// other slots already bound to it keep it.
        /// </summary>
        public static void ShortcutDefine(string strRiff, int iShortcut)
        {
            int index;

            if (iShortcut < 0)
            {
                for (index = 0; index <= 25; index++)
                {
                    if (m_rgKbShortcut[index] == strRiff)
                    {
                        string sz = "";
                        m_rgKbShortcut[index] = sz;
                    }
                }
            }
            else
            {
                m_rgKbShortcut[iShortcut] = strRiff;
            }
        }


        /// <summary>
        /// Returns the lowest slot whose name resolves to hriff, checking the user sequence before
        /// the factory one, or -1 if none does. A slot whose name resolves to no riff yields -1, so
        /// it matches only when hriff is -1.
        /// </summary>
        public static int ShortcutOfHriff(int hriff)
        {
            string str;
            int ticks;

            for (int index = 0; index <= 25; index++)
            {
                str = m_rgKbShortcut[index];
                if (!string.IsNullOrEmpty(str))
                {
                    ticks = HriffOfName1(m_seqUser, str);
                    if (ticks == -1)
                    {
                        ticks = HriffOfName1(m_seqFactory, str);
                    }

                    if (hriff == ticks)
                    {
                        return index;
                    }
                }
            }
            return -1;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public static bool DispatchShortcut(int keyCode, int iShiftAltCtrl, ITrack trk,
                                             int ticksSelStart, int ticksSelEnd,
                                             IAsEditForm frm)
        {
            int iShortcut;

            // Only a letter key with no Shift, Alt or Ctrl counts; for example 'C' (67) maps to
            // slot 2. True is returned only when a bound name resolved to a riff that was then
            // inserted.
            if ((iShiftAltCtrl == 0) && (((keyCode) >= ('A')) && ((keyCode) <= ('Z'))))
            {
                iShortcut = keyCode - 'A';
                if (!string.IsNullOrEmpty(m_rgKbShortcut[iShortcut]))
                {
                    // Search user seq 1st.
                    int hriff = HriffOfName(m_rgKbShortcut[iShortcut]);
                    if (hriff != -1)
                    {
                        DoRiffInsert(hriff, trk, ticksSelStart, ticksSelEnd, frm);

                        LoopMgr.InvalidateTrack(LoopMgr.ITrackSaveOfTrackEvents(trk), false);
                        return true;
                    }
                }
            }
            return false;
        }

        public static void ShortcutComboFill(ComboBox ShortcutCombo)
        {
            ShortcutCombo.Items.Clear();
            // The None item comes first, so each letter's item position is its slot number plus
            // one.
            UiCtrl.CtrlAddItem(ShortcutCombo, PageMgr.g_szNone);
            for (char ch = 'A'; ch <= 'Z'; ch++)
            {
                UiCtrl.CtrlAddItem(ShortcutCombo, StrUtl.Str(ch));
            }
        }

        /// <summary>
        /// Lists riff names with their handles as item data, user riffs before factory riffs,
        /// optionally preceded by the SI_NEWRIFF entry.
        /// </summary>
        public static void FillCombo(ListControl cb, [MarshalAs(UnmanagedType.U1)] bool fAllowNew)
        {
            UiCtrl.ListClear(cb);
            if (fAllowNew)
            {
                Localize1.CtrlAddItemIds(cb, SI_NEWRIFF);
            }
            AddAllRiffsInSeq(cb, m_seqUser);
            AddAllRiffsInSeq(cb, m_seqFactory);
        }

        /// <summary>
        /// Resolves a handle to its sequence and its two bounding markers: ev is the riff's marker,
        /// and evEnd is a clone moved to the next marker. For example, HRIFF_USER + 960 selects the
        /// user sequence and searches from tick 960. If no event lies at or after that tick, ev is
        /// null and evEnd is left as passed in.
        /// </summary>
        public static void EvOfHriff(int hriff, ref MidiSequence seq, ref MidiEvent ev, ref MidiEvent evEnd)
        {
            seq = m_seqFactory;
            if (hriff >= (1 << 28))
            {
                hriff -= (1 << 28);
                seq = m_seqUser;
            }

            ev = TrkUtil.TrackFirstEventAtOrAfter1(((ITracks) ((ISequence) seq).Tracks)[RIFF_TRACK], hriff);
            if (ev != null)
            {
                MidiEvent evPrev;
                int hriffEv;

                if (((IMidiEvent) ev).GetKind(out hriffEv) != META_RIFF_MARKER)
                {
                    // if hriff is not an exact match, skip before first event with the greater ticks value.
                    TrkUtil.EvAdvanceToNext(ref ev, META_RIFF_MARKER);
                }

                evPrev = ev;
                if (evPrev != null)
                {
                    // evEnd is a clone, so advancing it leaves ev on the start marker.
                    ErrMgr.MsgIfHresult(((IMidiEvent) evPrev).Clone(out evEnd));

                    // Move ptr to end of riff ('riff' goes from 'soft start' to 'soft stop')
                    while (TrkUtil.EvAdvanceToNext(ref evEnd, META_RIFF_MARKER))
                    {
                        if (((IMidiEvent) evEnd).GetTicks(out hriffEv) != hriff)
                        {
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the handle of the riff with this name, checking the user sequence before the
        /// factory one, or -1 when neither has it.
        /// </summary>
        public static int HriffOfName(string str)
        {
            int ticks = HriffOfName1(m_seqUser, str);
            if (ticks == -1)
            {
                ticks = HriffOfName1(m_seqFactory, str);
            }
            return ticks;
        }


        public static string NameOfHriff(int hriff)
        {
            MidiEvent evStart, evEnd = null;
            evStart = null;
            MidiSequence seq = null;

            // Gives the marker's text, or an empty string when the handle finds no riff.
            EvOfHriff(hriff, ref seq, ref evStart, ref evEnd);

            if (evStart != null)
            {
                return TrkUtil.EvStringParm(evStart);
            }
            return "";
        }


        public static int TicksDurOfRiff(int hriff)
        {
            int div;
            int ticksDur, divSeq;
            MidiEvent evStart, evEnd = null;
            evStart = null;
            MidiSequence seq = null;
            EvOfHriff(hriff, ref seq, ref evStart, ref evEnd);
            if ((evStart != null) && (evEnd != null))
            {
                int t;
                ticksDur = ((IMidiEvent) evEnd).GetTicks(out t) - ((IMidiEvent) evStart).GetTicks(out t);

                divSeq = ((ISequence) g.Seq).TimeDivision;
                div = ((ISequence) seq).TimeDivision;
                // Rescales only when both divisions are ticks-per-quarter (bit 15 clear, as in the
                // MIDI file format) and they differ. For example, a 480-tick riff from a 480
                // division becomes 960 * 480 / 480 = 960 ticks for a 960 division song. The method
                // returns -1 when no riff was found.
                if (((div & 0x8000) == 0) && ((divSeq & 0x8000) == 0) &&
                     (div != divSeq))
                {
                    ticksDur = divSeq * ticksDur / div;
                }
                return ticksDur;
            }
            return -1;
        }


        ////////////////////////////////////////////////////////////////////////////////////////////
        //                                       PRIVATE
        ////////////////////////////////////////////////////////////////////////////////////////////

        static int HriffOfName1(MidiSequence seq, string str)
        {
            MidiEvent ev = null;
            int hriff = 0;

            // User-sequence handles carry the HRIFF_USER offset. The scan walks the markers on the
            // riff track and returns the first whose name matches case-insensitively; for example,
            // a user marker "Intro" at tick 960 answers "intro" with HRIFF_USER + 960.
            if (seq == m_seqUser)
            {
                hriff = HRIFF_USER;
            }
            // A sequence with no tracks is skipped and yields -1.
            if (((ITracks) ((ISequence) seq).Tracks).Count() > 0)
            {
                ErrMgr.MsgIfHresult(((ITrack) ((ITracks) ((ISequence) seq).Tracks)[RIFF_TRACK]).FirstEventOf(META_RIFF_MARKER, AT_FIND, out ev));
                if (ev != null)
                {
                    int t;
                    if (((IMidiEvent) ev).GetKind(out t) == META_RIFF_MARKER)
                    {
                        do
                        {
                            if (String.Compare(str, TrkUtil.EvStringParm(ev), true) == 0)
                            {
                                return ((IMidiEvent) ev).GetTicks(out t) + hriff;
                            }
                            TrkUtil.EvAdvanceToNext(ref ev, META_RIFF_MARKER);
                        } while (((IMidiEvent) ev).GetKind(out t) == META_RIFF_MARKER);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds each marker's name to the list in track order, with its handle as item data: the
        /// marker tick, plus HRIFF_USER when seq is the user sequence.
        /// </summary>
        static private void AddAllRiffsInSeq(ListControl cb, MidiSequence seq)
        {
            MidiEvent ev = null;
            int hriff = 0;

            if (seq == m_seqUser)
            {
                hriff = HRIFF_USER;
            }

            if (((ITracks) ((ISequence) seq).Tracks).Count() > 0)
            {
                ErrMgr.MsgIfHresult(((ITrack) ((ITracks) ((ISequence) seq).Tracks)[RIFF_TRACK]).FirstEventOf(META_RIFF_MARKER, AT_FIND, out ev));
                int t;
                if ((ev != null) && (((IMidiEvent) ev).GetKind(out t) == META_RIFF_MARKER))
                {
                    do
                    {
                        UiCtrl.CtrlAddItem(cb, TrkUtil.EvStringParm(ev), ((IMidiEvent) ev).GetTicks(out t) + hriff);
                        TrkUtil.EvAdvanceToNext(ref ev, META_RIFF_MARKER);
                    } while (((IMidiEvent) ev).GetKind(out t) == META_RIFF_MARKER);
                }
            }
        }
    }
}
