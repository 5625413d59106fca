/*
 * Stores a MIDI loop or rhythm pattern as a flat event array split into loops, saves and loads it
 * through SaveProg and LoadProg, edits it on a scratch track and plays it from TimerHook. The main
 * loop's events come first, and each sub loop's events follow as a contiguous slice located by
 * LoopEntry.iEvent1st and cEvents; InvalidateLoopDurations rebuilds these as running sums. A
 * loop-reference event inside a slice points to another loop and carries a repeat count. LoadProg
 * also converts older loopback records into sub loops. StateChange must run before TimerHook: it
 * converts tick offsets to milliseconds, starts the first voice and allocates the note-off queue,
 * which TimerHook then drains while sending note-ons a short look-ahead early.
 */
using System;
using System.Runtime.InteropServices;
using AsNative;
using AsBase;

namespace astudio
{
    public partial class PtoolSeq : IAddins.IPtool
    {
        /// <summary>
        /// Selects rhythm behavior: a percussion track with drums in EditProperties, the rhythm
        /// image and tooltip, and the class that NewRuntimeInstance creates.
        /// </summary>
        public bool m_fRhythm;

        /// <summary>
        /// Handle passed to Performer.OutEvent; -1 means not playing, and TimerHook returns as soon
        /// as it sees -1.
        /// </summary>
        public int m_hTool;
        /// <summary>
        /// Copied from SeqMgr.g_iTicksPerMeasure4_4; converts loopback measure counts to ticks and
        /// rounds loop lengths up to whole measures.
        /// </summary>
        public int m_iTicksPerMeasure;
        /// <summary>
        /// Synth index; -1 means none chosen, and StateChange then uses synth 0 if any synth
        /// exists.
        /// </summary>
        public int m_iSynth = -1;
        public int m_iChan;
        /// <summary>
        /// Tempo in microseconds per quarter note, as returned by SeqMgr.TempoUsecPerQnote and
        /// passed to SetTempo.
        /// </summary>
        public int m_tempo;
        /// <summary>
        /// Cached length of the whole event array in ticks; -1 means it must be recomputed by
        /// TicksDurLoop.
        /// </summary>
        public int m_ticksDur;
        public int m_tsNumerator;
        public int m_tsDenominator;
        /// <summary>
        /// Event capacity; m_rgEvents has one extra slot, and conversion, copying and track reading
        /// stop before exceeding this count.
        /// </summary>
        public static int CEVENT_MAX = 300;

// loop system members: events
//
        public struct EventEntry
        {
            public int ticks; // offset of event in ticks from beginning of sound/loop
            /// <summary>
            /// Millisecond offset, filled from ticks by StateChange before playback.
            /// </summary>
            public int msec;
            public int ticksDur; // duration of event; -1 if unknown
            public int msecDur; // duration of event; -1 if unknown
            //event type
            public short iClass;
            public short iItem; // vid or serial# of midi note, or Loopback subloop index
            /// <summary>
            /// For loop-reference events, TicksDurLoop and TimerHook pass iItem through
            /// LoopMgr.ILoopSave and read iVol as the repeat count.
            /// </summary>
            public short iVol;  // midivolume or ticksShift << 6 + cLoopRepetitions
        }
        /// <summary>
        /// Number of used slots in m_rgEvents: main loop events first, then each sub loop's slice
        /// in loop order.
        /// </summary>
        public int m_cEvents;
        public EventEntry[] m_rgEvents = new EventEntry[PtoolSeq.CEVENT_MAX + 1];

// loop system members: loop
//
        public struct LoopEntry
        {
            public short iEvent1st; // index of first event
            public short cEvents; // events in loop
            /// <summary>
            /// Tag stored with the program; EditProperties maps it back to a live loop with
            /// LoopMgr.ILoopLoadITrackSave.
            /// </summary>
            public short iTagPersist;
            /// <summary>
            /// Cached loop length in ticks, -1 until TicksDurLoop computes it.
            /// </summary>
            public int ticksDur;
        }
        /// <summary>
        /// Maximum loop count; m_rgLoops is allocated with one more slot.
        /// </summary>
        public static int m_ubRgLoops = 16;
        public int m_cLoops;
        public LoopEntry[] m_rgLoops = new LoopEntry[m_ubRgLoops + 1];

// voice activation data (when you play the loop)
//
        public static int C_NOTEOFFQ = 10;

        public struct NoteOffQ
        {
            /// <summary>
            /// Absolute Environment.TickCount time at which the note-off is due.
            /// </summary>
            public int msecFire;
            public short iNote;
        }
        /// <summary>
        /// Note-offs kept sorted by msecFire; StateChange allocates C_NOTEOFFQ slots on start and
        /// drops the array on stop.
        /// </summary>
        public NoteOffQ[] m_rgNoteOffQ;
        public int m_cNoteOffQ;

        /// <summary>
        /// Maximum number of voices playing at once; StartVoice ignores requests beyond it.
        /// </summary>
        public static int m_ubRgVoices = 7;

        public struct VoiceEntry
        {
            /// <summary>
            /// Environment.TickCount at which the current pass began; each event's msec offset is
            /// added to it.
            /// </summary>
            public int msecStart;
            /// <summary>
            /// Length of one pass in milliseconds, added to msecStart on every restart.
            /// </summary>
            public int msecsDur;
            /// <summary>
            /// Loop index, or -1 to play the whole event array.
            /// </summary>
            public short iLoop;
            public short iEventNext;
            public short cEventsLeft;
            /// <summary>
            /// Passes still to play; -1 repeats until playback stops.
            /// </summary>
            public short cRepeat;
        }
        public VoiceEntry[] m_rgVoices = new VoiceEntry[m_ubRgVoices + 1];
        public int m_cVoicesActive;

// public IPtool members
//
        public virtual void SaveProg(ref object[] rgValues, ref int cValues)
        {
            // Slots 0 to 9 form the header and event data starts at slot 10, the same layout
            // LoadProg reads.
            const int ip = 10;
            const int ivERSION = 0, icEvents =1, ivOLUME=2, itEMPO=3,
                itsNUMER=4, itsDENOM=5, ofsCmdline=6,
                icLoops=7, ilOOPbACK=8;
            int i;
            // Version 4 is written, so LoadProg reads five values per event and accepts loops.
            rgValues[ivERSION] = 4;
            rgValues[icEvents] = m_cEvents;
            // LoadProg reads this slot as the number of loopback records, so 0 means none follow.
            rgValues[ivOLUME] = 0;
            rgValues[itEMPO] = m_tempo;
            rgValues[itsNUMER] = m_tsNumerator;
            rgValues[itsDENOM] = m_tsDenominator;
            // The synth is saved by name and resolved again with SynthMgr.SynthOfName on load.
            rgValues[ofsCmdline] = SynthMgr.GetSynthName(m_iSynth);
            rgValues[icLoops] = m_cLoops;
            rgValues[ilOOPbACK] = 0;
            rgValues[9] = 0;
            // Ten header slots, five per event and two per loop: for 3 events and 1 loop, 1*2 +
            // (3+2)*5 = 27 = 10 + 15 + 2, the exact total LoadProg checks.
            int cNewSize = m_cLoops * 2 + (m_cEvents +2)* 5;

            // cValues reports the used count even when rgValues is already longer.
            cValues = cNewSize;
            if (cNewSize > rgValues.Length)
            {
                // The array only grows; a longer array keeps its extra trailing entries beyond
                // cValues.
                Array.Resize(ref rgValues,cNewSize);
            }

            int j = ip ; // index used to store stuff into rgValues

            i = 0;
            if (i < m_cEvents)
            do
            {
                // Value order per event is ticks, item, volume, duration, class.
                rgValues[j] = m_rgEvents[i].ticks; ++j;
                rgValues[j] = m_rgEvents[i].iItem; ++j;
                rgValues[j] = m_rgEvents[i].iVol; ++j;
                rgValues[j] = m_rgEvents[i].ticksDur; ++j;
                rgValues[j] = m_rgEvents[i].iClass; ++j;

                ++i;
            }
            while (i < m_cEvents);

            i = 0;
            if (i < m_cLoops)
            do
            {
                // Each loop saves only its event count and tag; first indices are rebuilt from the
                // counts on load.
                rgValues[j] = m_rgLoops[i].cEvents; ++j;
                rgValues[j] = m_rgLoops[i].iTagPersist; ++j;

                ++i;
            }
            while (i < m_cLoops);
        }

        /// <summary>
        /// Restores state written by SaveProg or an older version and returns false on any
        /// unreadable or inconsistent value; fields read before a failure keep their new values.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool LoadProg(object[] rgValues, int cValues)
        {
            const int ip = 10;
            const int ofsCmdline=6, icLoops=7;
            int i;
            int j;  // index used to store stuff into rgValues
            int cFields; // values stored per event

            int ver = 0; // version of this data
            int iVolume = 0;

            if (!Conv.ToInt32(rgValues[0], ref ver)) return false;

            if (cValues < 10) return false;

            // Values per event: 3 (ticks, item, volume) for version 1, 4 adding duration for
            // version 2, and 5 adding class for versions 3 and 4.
            switch (ver)
            {
                case 4:
                case 3:
                    cFields = 5; break;
                case 2:
                    cFields = 4; break;
                case 1:
                    cFields = 3; break;
                default:
                    return false;
            }

            if (!Conv.ToInt32(rgValues[1], ref m_cEvents)) return false;
            // Slot 2 is used as the number of three-value loopback records that follow the loop
            // data.
            if (!Conv.ToInt32(rgValues[2], ref iVolume)) return false;
            if (!Conv.ToInt32(rgValues[3], ref m_tempo)) return false;
            if (!Conv.ToInt32(rgValues[4], ref m_tsNumerator)) return false;
            if (!Conv.ToInt32(rgValues[5], ref m_tsDenominator)) return false;

            if (!Conv.ToInt32(rgValues[icLoops], ref m_cLoops)) return false;

            // Pushes the loaded signature and tempo to the sequencer globals and refreshes
            // m_iTicksPerMeasure, which ConvertLoopbackToLoop below depends on.
            SetMyTempo();
            string cmdline = rgValues[ofsCmdline].ToString();

            // check stuff
            if ((m_cLoops > 0) && (ver < 4))
            {
                ErrMgr.MsgWarning0("Cannot load this program. Please email it to "+AsK.G_STR_EMAIL+", and we'll send you back a repaired copy of the file.");
                return false;
            }
            int iSynth = SynthMgr.SynthOfName(cmdline);
            m_iSynth = iSynth;
            // A synth without a drum channel falls back to channel 9.
            int iChanSynth = SynthMgr.SynthDrumChan(iSynth);
            m_iChan = iChanSynth;
            if (iChanSynth == -1) m_iChan = 9;
            int cLoops = m_cLoops;
            if (cLoops > m_ubRgLoops) return false;
            int cEvents = m_cEvents;
            if (cLoops < 0 || cEvents < 0 || cEvents > CEVENT_MAX || iVolume < 0) return false;
            // The count must match exactly; for version 2 with 4 events and 1 loopback, 0 + 4*4 +
            // 10 + 1*3 = 29 values.
            if ( (cLoops*2) + (cEvents*cFields) + 10 + iVolume*3 != cValues) return false;
            if (cValues > rgValues.Length) return false;

            // restore events
            j = ip ;

            #region nevents;
            i = 0;
            if (i < cEvents)
            do
            {
                if (!Conv.ToInt32(rgValues[j], ref m_rgEvents[i].ticks)) return false;
                if (!Conv.ToInt16(rgValues[j+1], ref m_rgEvents[i].iItem)) return false;
                if (!Conv.ToInt16(rgValues[j+2], ref m_rgEvents[i].iVol)) return false;
                // Defaults for versions that store no duration or class.
                m_rgEvents[i].ticksDur = 1;
                m_rgEvents[i].iClass = 0;
                if (cFields > 3)
                {
                    if (!Conv.ToInt32(rgValues[j+3], ref m_rgEvents[i].ticksDur)) return false;
                    if (cFields > 4)
                        if (!Conv.ToInt16(rgValues[j+4], ref m_rgEvents[i].iClass)) return false;
                }
                j += cFields;

                ++i;
            }
            while (i < cEvents) ;
            #endregion

            #region loops
            // restore loop array
            i = 0;
            if (i < m_cLoops)
            do
            {
                // A loop field that cannot be converted aborts the load.
                byte f = (byte)((Conv.ToInt16(rgValues[j], ref m_rgLoops[i].cEvents))?1:0);
                ++j;
                if (f == 0) return false;

                byte f1 = (byte)((Conv.ToInt16(rgValues[j], ref m_rgLoops[i].iTagPersist))?1:0);
                ++j;
                if (f1 == 0) return false;

                ++i;
            }
            while (i < m_cLoops);

            // restore loopback array
            if (iVolume > 0)
            {
                int ticksStartLoopback = 0;
                int cMeasures = 0, cRepetitions = 0;

                // create a main loop if loopbacks occurred
                m_cLoops = 1;

                // Loop 0 becomes the main sequence, and each loopback record appends one sub loop
                // at index 1 or above.
                i = 0;
                if (i <= iVolume-1)
                do
                {
                    if (!Conv.ToInt32(rgValues[j], ref ticksStartLoopback)) return false;
                    if (!Conv.ToInt32(rgValues[j+1], ref cMeasures)) return false;
                    if (!Conv.ToInt32(rgValues[j+2], ref cRepetitions)) return false;
                    j += 3;

                    if  (!ConvertLoopbackToLoop(ticksStartLoopback, cMeasures, cRepetitions))
                    {
                        return false;
                    }

                    ++i;
                }
                while (i <= iVolume-1);

                // fix up loop items

                m_rgLoops[0].cEvents = (short)m_cEvents;
                // The main loop's count is the total minus every sub loop's slice, because the
                // converted sub loop events sit at the tail of the array.
                i = 1;
                if (i < m_cLoops)
                do
                {
                    m_rgLoops[0].cEvents -= m_rgLoops[i].cEvents;

                    ++i;
                }
                while (i < m_cLoops);

                // Chains first indices so each slice starts where the previous one ends.
                i = 1;
                if (i < m_cLoops)
                do
                {
                    m_rgLoops[i].iEvent1st = (short)(m_rgLoops[i - 1].iEvent1st +
                        m_rgLoops[i - 1].cEvents);

                    ++i;
                }
                while (i < m_cLoops);
            }
            #endregion

            // Clears cached durations and recomputes the first index of every loop after loop 0.
            InvalidateLoopDurations();

            return true;
        }

// ConvertLoopbackToLoop
//
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ConvertLoopbackToLoop(int ticksStartLoopback, int cMeasures, int cRepeat)
        {
            // Turns a span of cMeasures measures starting at ticksStartLoopback into a sub loop;
            // with 480 ticks per measure, start 960, 2 measures and cRepeat 3, the loop body
            // covers ticks 960 to 1920 and iEnd is the first event at tick 4*960 + 960 = 4800 or
            // later.
            int iEvent1st = EventOfTicks(ticksStartLoopback);
            int iEnd; // first event after the loopback protion
            int cEvents;
            int iLoop;
            int ticksPerMeasure = m_iTicksPerMeasure;

            iEnd = EventOfTicks((cRepeat + 1) * ticksPerMeasure * cMeasures + ticksStartLoopback );

            cEvents = EventOfTicks(ticksPerMeasure * cMeasures + ticksStartLoopback) -
                iEvent1st;
            // Warns and refuses when the added copies would reach CEVENT_MAX or no loop slot is
            // left.
            if (((m_cEvents+cEvents) >= CEVENT_MAX) || (m_cLoops >= m_ubRgLoops))
            {
                ErrMgr.MsgWarning(392); // "cannot upgrade to new loop format"
                return false;
            }

            // Appends the body's events at the tail with ticks made relative to the loop start, so
            // the sub loop plays from tick 0.
            CopyEvents(m_cEvents, iEvent1st, cEvents, ticksStartLoopback);
            m_cEvents += cEvents;

            iLoop = m_cLoops; ++m_cLoops;
            m_rgLoops[iLoop].cEvents = (short)cEvents;
            // The body's first event stays in place but is overwritten as a loop reference: item
            // is the new loop index and volume the repeat count.
            m_rgEvents[iEvent1st].iClass = (short)(PtoolSeq.eKind.eLoop);
            m_rgEvents[iEvent1st].iItem = (short)iLoop;
            m_rgEvents[iEvent1st].iVol = (short)cRepeat;

            // Moves everything from iEnd onward, including the copies just appended, down behind
            // the loop event, dropping the repeated span; the new count is iEvent1st + 1 + (count
            // with copies - iEnd).
            CopyEvents(iEvent1st + 1, iEnd, m_cEvents - iEnd, 0);
            m_cEvents = iEvent1st - iEnd + m_cEvents + 1;

            return true;
        }

// CopyEvents
//
        private void CopyEvents(int iEventDst, int iEventSrc, int cEvents,
            int ticksSubtract)
        {
            // Copies nothing when the destination range would reach CEVENT_MAX.
            if (iEventDst + cEvents >= CEVENT_MAX)
            {
                ErrMgr.DebugAssertFalseUlc(1412); // "copying events will overflow array"
                return;
            }
            if (cEvents > 0)
            do {
                m_rgEvents[iEventDst] = m_rgEvents[iEventSrc];
                m_rgEvents[iEventDst].ticks -= ticksSubtract;
                ++iEventDst; ++iEventSrc; --cEvents;
            }
            while (cEvents > 0);
        }

// InvalidateLoopDurations
//
// DESCRIPTION:
//  Stomp on cached track durations for main track and loop tracks.
//
        private void InvalidateLoopDurations()
        {
            int i;

            // Marks the whole-array length for recomputation.
            m_ticksDur = -1;
            i = 0;
            if (i < m_cLoops)
            do
            {
                if (i > 0)
                {
                    // Each loop after loop 0 starts at the previous loop's start plus its count;
                    // loop 0 keeps its stored start.
                    m_rgLoops[i].iEvent1st = (short)(
                        m_rgLoops[i - 1].cEvents + m_rgLoops[i - 1].iEvent1st);
                }
                m_rgLoops[i].ticksDur = -1;

                ++i;
            }
            while (i < m_cLoops);
        }

// TicksDurLoop
//
// DESCRIPTION:
//  Cache values if possible.
//
        private int TicksDurLoop(int iLoop)
        {
            // Returns the tick length of loop iLoop, or of the whole array for -1, as the latest
            // event end rounded up to whole measures, and caches it.
            int ticksDur, i;
            int iEvent1st, iEventMax; // lower & upper bound on the array index to check
            int iSub;

            if (iLoop == -1)
            {
                ticksDur = m_ticksDur;
                if (ticksDur != -1) return ticksDur;

                iEvent1st = 0;
                iEventMax = m_cEvents;
            }
            else
            {
                ticksDur = m_rgLoops[iLoop].ticksDur;
                if (ticksDur != -1) return ticksDur;

                iEvent1st = m_rgLoops[iLoop].iEvent1st;
                // iEventMax receives the slice's event count, not an end index.
                iEventMax = m_rgLoops[iLoop].cEvents;
            }

            ticksDur = 0;
            for (i = iEvent1st; i <= iEvent1st + iEventMax - 1; ++i)
            {
                // A loop reference lasts its sub loop's length times its repeat count; the sub
                // loop's length is computed recursively and cached first.
                if (m_rgEvents[i].iClass == (short)PtoolSeq.eKind.eLoop)
                {
                    iSub = LoopMgr.ILoopSave(m_rgEvents[i].iItem);

                    if (m_rgLoops[iSub].ticksDur == -1)
                        m_rgLoops[iSub].ticksDur = TicksDurLoop(iSub);
                    m_rgEvents[i].ticksDur = m_rgLoops[iSub].ticksDur * m_rgEvents[i].iVol;
                }

                int foo = m_rgEvents[i].ticks + m_rgEvents[i].ticksDur;
                if (foo > ticksDur) ticksDur = foo;
            }

            int tpm = m_iTicksPerMeasure;
            // Rounds up to a whole measure: with 480 ticks per measure an end of 1000 becomes
            // ((1000+479)/480)*480 = 1440; an empty slice gives 0.
            ticksDur = ((ticksDur + tpm - 1) / tpm) * tpm;

            if ((iLoop != -1) && (m_rgLoops[iLoop].ticksDur == -1))
                m_rgLoops[iLoop].ticksDur = ticksDur;
            if (iLoop == -1) m_ticksDur = ticksDur;
            return ticksDur;
        }

// EventOfTicks
//
        private int EventOfTicks(int ticks)
        {
            // Returns the first index whose ticks reach the given value, or m_cEvents when none
            // does; as a split point this assumes events are in ascending tick order.
            int i;
            for (i = 0; i < m_cEvents; ++i)
            {
                if (m_rgEvents[i].ticks >= ticks) break;
            }
            return i;
        }

// 5 Functions that convert internal representation into IAS event lists & back, and
// can play sounds from internal representation of loops instead of going through
// the track viewer...
//

        private void CopyEventsToTrackFromArray(AsNative.ITrack trk,
            int iEvent1st, int cEvents)
        {
            int i;
            int ticks;
            int ev;

            i = iEvent1st;
            // Last index of the slice; a zero count skips the loop.
            int iEvent1stPlus = cEvents + iEvent1st - 1;
            if (iEvent1st <= iEvent1stPlus)
            do {
                ticks = m_rgEvents[i].ticks;

                ev = m_rgEvents[i].iClass;

                if (ev == (int) PtoolSeq.eKind.eMidi)
                {
                    // Each MIDI entry becomes a note-on with its stored velocity and a note-off
                    // ticksDur later with velocity 64.
                    TrkUtil.InsertMidiEvent1(trk, ticks, 0x9000,
                        m_iChan, m_rgEvents[i].iItem, m_rgEvents[i].iVol);
                    TrkUtil.InsertMidiEvent1(trk,
                        m_rgEvents[i].ticksDur + ticks,
                        0x8000, m_iChan,
                        m_rgEvents[i].iItem, 64);

                }
                else if (ev == (int) eKind.eLoop)
                {
                    // A loop reference is written as a sequencer-specific event whose text joins
                    // the TrkUtil.SeqSpecific(30) prefix, the loop index from LoopMgr.ILoopSave,
                    // the repeat count and a zero.
                    string eventLabel =
                        TrkUtil.SeqSpecific(30) +
                        AsBase.StrUtl.Str3fff(
                            LoopMgr.ILoopSave(m_rgEvents[i].iItem))
                        +
                        AsBase.StrUtl.Str3fff(m_rgEvents[i].iVol)
                        +
                         AsBase.StrUtl.StrOfLong(0);

                    TrkUtil.InsertSeqSpecificEvent1(trk, ticks, eventLabel);
                }
                else
                {
                    ErrMgr.DebugAssertFalseUlc(1413); // "unknown event type"
                }
                ++i;
            }
            while (i <= iEvent1stPlus);
        }

        /// <summary>
        /// Appends every note LoopMgr.EvNextLoopNote enumerates for loop iLoop at the end of
        /// m_rgEvents, stopping once CEVENT_MAX entries exist.
        /// </summary>
        private void CopyEventsFromTrackToArray(int iTrackContainer, AsNative.ITrack trk, int iLoop)
        {
            AsNative.MidiEvent mev = null;
            int valuesLim = 0;
            int COMP;
            int fForEachChan = 0;
            int iReserved = 0;

            if (m_cEvents < CEVENT_MAX)
            while (LoopMgr.EvNextLoopNote(ref mev, iLoop, ref valuesLim,
                              ref fForEachChan, ref iReserved))
            {
                int class_, item = 0;

                m_rgEvents[m_cEvents].ticks = ((IMidiEvent) mev).GetTicks(out COMP);
                // Stays -1 for entries that are neither MIDI notes nor loop references.
                m_rgEvents[m_cEvents].ticksDur = -1;
                class_ = LoopMgr.ClassOfIInst(valuesLim, ref item);
                m_rgEvents[m_cEvents].iClass = (short)class_;
                if (class_ == (int)PtoolSeq. eKind.eMidi)
                {
                    m_rgEvents[m_cEvents].iItem = (short)item;
                    m_rgEvents[m_cEvents].ticksDur = TrkUtil.NoteDuration(mev);
                    var i = m_cEvents;
                    if (m_rgEvents[i].ticksDur < 1) m_rgEvents[i].ticksDur = 1;

                    // The note event's P2 value is kept as the velocity.
                    m_rgEvents[m_cEvents].iVol = (short)((IMidiEvent)mev).GetP2(out COMP);
                }
                else if (class_ == (int)PtoolSeq. eKind.eLoop)
                {
                    // Loop references store the id from LoopMgr.ILoopLoadITrackSave and take their
                    // repeat count from fForEachChan as the enumerator set it.
                    m_rgEvents[m_cEvents].iItem = (short)LoopMgr.ILoopLoadITrackSave(iTrackContainer,item);
                    m_rgEvents[m_cEvents].iVol = (short)fForEachChan;
                }
                ++m_cEvents;
                if (m_cEvents >= CEVENT_MAX) break;
            }
        }

// VoiceStart - Start really playing the sound
//
        private void StartVoice(int iLoop, int cRepeat)
        {
            int iEvent1st;
            int cEvents;
            int i;

            // A negative iLoop plays the whole event array.
            if (iLoop < 0)
            {
                iEvent1st = 0;
                cEvents = m_cEvents;
            }
            else
            {
                iEvent1st = m_rgLoops[iLoop].iEvent1st;
                cEvents = m_rgLoops[iLoop].cEvents;
            }

            // When every voice slot is taken the request is dropped without notice.
            if (m_cVoicesActive < m_ubRgVoices)
            {
                i = m_cVoicesActive; ++m_cVoicesActive;
                m_rgVoices[i].msecStart = Environment.TickCount;
                m_rgVoices[i].iLoop = (short)iLoop;
                m_rgVoices[i].iEventNext = (short)iEvent1st;
                m_rgVoices[i].cEventsLeft = (short)cEvents;
                m_rgVoices[i].cRepeat = (short)cRepeat;
                m_rgVoices[i].msecsDur = 0;
                if (cEvents > 0)
                {
                    // The pass length is the loop's measure-rounded tick length in milliseconds,
                    // so restarts land on measure boundaries.
                    int part = this.TicksDurLoop(iLoop);
                    m_rgVoices[i].msecsDur = SeqMgr.MsecOfTicksInt(part);
                }
            }
        }
 // RestartVoice
        private void RestartVoice(int iVoice)
        {
            int iLoop;
            iLoop = m_rgVoices[iVoice].iLoop;
            if (iLoop < 0)
            {
                m_rgVoices[iVoice].iEventNext = 0;
                m_rgVoices[iVoice].cEventsLeft = (short)m_cEvents;
            }
            else
            {
                m_rgVoices[iVoice].iEventNext = m_rgLoops[iLoop].iEvent1st;
                m_rgVoices[iVoice].cEventsLeft = m_rgLoops[iLoop].cEvents;
            }

            // Advancing the start by one pass length schedules the next pass directly after the
            // previous one instead of from the current time, so timer delays do not add up.
            m_rgVoices[iVoice].msecStart += m_rgVoices[iVoice].msecsDur;
        }
 // StopVoice
        private void StopVoice(int iVoice)
        {
            int i;
            m_cVoicesActive -= 1;
            // Removes the voice by shifting later voices down one slot; TimerHook then decrements
            // its index so the shifted voice is not skipped.
            for (i = iVoice ; i < m_cVoicesActive ;)
            {

                // The left side's index is evaluated before ++i, so slot i receives slot i+1.
                m_rgVoices[i] = m_rgVoices[++i];
            }
        }

// QueueNoteOffEvent - insert a note-off into the queue, sorted by firing time
//
        private void QueueNoteOffEvent(int msecFire, int iSynthNote)
        {
            int i, j;
            // A full queue drops the note-off.
            if (m_cNoteOffQ < C_NOTEOFFQ)
            {
                // Inserts after every entry due at or before msecFire, so equal times stay in
                // arrival order; with 100 and 200 queued, a new 200 goes to slot 2.
                i = 0;
                while ((i < m_cNoteOffQ) && (m_rgNoteOffQ[i].msecFire <= msecFire)) ++i;
                for (j = m_cNoteOffQ; j > i; --j)
                {
                    m_rgNoteOffQ[j] = m_rgNoteOffQ[j - 1];
                }
                m_rgNoteOffQ[i].msecFire = msecFire;
                m_rgNoteOffQ[i].iNote = (short)iSynthNote;
                ++m_cNoteOffQ;
            }
        }

        private void GetMyTempo()
        {
            m_tsNumerator = m_tsNumerator;
            m_tsDenominator = m_tsDenominator;
            // Takes the sequencer's current tempo and ticks per measure; the constructor calls
            // this.
            m_tempo = SeqMgr.TempoUsecPerQnote();
            m_iTicksPerMeasure = SeqMgr.g_iTicksPerMeasure4_4;
        }

        private void GetTempo(out int tsNumerator, out int tsDenominator, out int Tempo)
        {
            tsNumerator = m_tsNumerator;
            tsDenominator = m_tsDenominator;
            Tempo = SeqMgr.TempoUsecPerQnote();
        }

        private void SetMyTempo()
        {
            int usecPerQuarterNote = m_tempo;

            int tsDenominator = m_tsDenominator;
            // Writes the stored signature and tempo to the sequencer globals, then reads ticks per
            // measure back from the sequencer.
            SeqMgr.g_tsNumerator = m_tsNumerator;
            SeqMgr.g_tsDenominator = tsDenominator;
            g.Core.SetTempo(usecPerQuarterNote, false);
            m_iTicksPerMeasure = SeqMgr.g_iTicksPerMeasure4_4;
        }

        private void SetTempo(int tsNumerator, int tsDenominator, int usecPerQuarterNote)
        {
            SeqMgr.g_tsNumerator = tsNumerator;
            SeqMgr.g_tsDenominator = tsDenominator;
            g.Core.SetTempo(usecPerQuarterNote, false);
        }

        public virtual void Draw(System.Drawing.Graphics canvas, int x, int y)
        {
            const int IDBM_GadgetLoop = 68;
            const int IDBM_GadgetRhythm = 25;

            // Rhythm tools draw the rhythm image, others the loop image.
            int imgno = m_fRhythm ? IDBM_GadgetRhythm : IDBM_GadgetLoop;
            ImgUtil.ImageDraw(canvas, imgno, x, y, 1F);
        }

        public PtoolSeq()
        {
            // Captures the sequencer's tempo and ticks per measure so loop lengths can be computed
            // before any load.
            GetMyTempo();
        }

        public virtual string ToolTipText()
        {
            // Also used as the scratch track's name and the editor dialog's title in
            // EditProperties.
            return m_fRhythm ? "Rhythm" : "MIDI Loop";
        }

        public virtual void InEvent(int hChan, int ticks, int evkind, int iParm1, int iParm2)
        {
            // The tool accepts no input; an incoming event only raises a debug assertion.
            ErrMgr.DebugAssertFalseUlc(1414); // "attempt to connect MIDI loop?"
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool StateChange(int iStateNew, int hTool)
        {
            int i;

            // Stored first because TimerHook sends every event through this handle.
            m_hTool = hTool;
            if (hTool != -1)  // Starting to play a loop.
            {
                // With no synth chosen, synth 0 is used; with no synths at all, warning 273 is
                // shown and playback does not start.
                if (m_iSynth == -1)
                {
                    if (0 < SynthMgr.SynthCount()) m_iSynth = 0;
                    else { ErrMgr.MsgWarning(273); return false; }
                }
                i = 0;
                if (i < m_cEvents)
                do
                {
                    // Precomputes millisecond offsets and durations so TimerHook needs no tick
                    // conversion per event; non-positive durations become -1, which TimerHook
                    // treats as no note-off.
                    m_rgEvents[i].msec = SeqMgr.MsecOfTicksInt(m_rgEvents[i].ticks);
                    int m;
                    int ticksDur = m_rgEvents[i].ticksDur;
                    if (ticksDur > 0)
                    {
                        m = SeqMgr.MsecOfTicksInt(ticksDur);
                    }
                    else
                    {
                        m = -1;
                    }
                    m_rgEvents[i].msecDur = m;
                    ++i;
                }
                while (i < m_cEvents);

                // start playing
                m_cVoicesActive = 0;

                // create voices (only one at the moment)
                if (m_cLoops > 0)
                {
                    // The single root voice plays loop 0 when loops exist, otherwise the whole
                    // array, with repeat count -1 so it repeats until stopped.
                    StartVoice(0,-1);
                }
                else
                {
                    StartVoice(-1,-1);
                }

                // A fresh queue also discards note-offs left from an earlier run.
                m_rgNoteOffQ = new NoteOffQ[C_NOTEOFFQ];
                m_cNoteOffQ = 0;
            }
            else
            {
                m_rgNoteOffQ = null;
            }
            return true;
        }

        // this will always check first thing, but only move on when
        // it's time to play the note.
        //
        public virtual void TimerHook()
        {
            if (m_cEvents == 0) return; // ignore request if no events are defined
            // Look-ahead window in milliseconds; events due within it are sent now with a tick
            // delay.
            const int mod = 100;

            int i, j;
            int msecNow = Environment.TickCount;

            if (m_cNoteOffQ > 0)
            {
                // The queue is sorted, so firing stops at the first entry not yet due.
                for (i = 0; i < m_cNoteOffQ; ++i)
                {
                    if (m_rgNoteOffQ[i].msecFire > msecNow) break;

                    // Note-off status 0x80 combined with the channel, shifted into the high byte,
                    // with velocity 0.
                    Performer.OutEvent(m_hTool, Module1.kxy, 0, (128 | m_iChan) << 8,
                        m_rgNoteOffQ[i].iNote, 0);
                    if (m_hTool == -1) return; // Performer.OutEvent erred out.
                }
                if (i > 0)
                {
                    // Moves the entries that are not yet due to the front of the queue.
                    for (j = 0;i < m_cNoteOffQ;++i, ++j)
                    {
                        m_rgNoteOffQ[j] = m_rgNoteOffQ[i];
                    }
                    m_cNoteOffQ = j;
                }
            }
            // m_cVoicesActive is read on every iteration, so voices started by loop references
            // during this call are also served in this call.
            for (int iVoice = 0; iVoice < m_cVoicesActive; ++iVoice)
            {
                int iEventNext = m_rgVoices[iVoice].iEventNext;
                int cEventsLeft = m_rgVoices[iVoice].cEventsLeft;
                // Time until the voice's next event: its offset plus the pass start, minus now.
                int deltaMsec = m_rgEvents[iEventNext].msec - msecNow +
                    m_rgVoices[iVoice].msecStart;

                // play any MIDI note that should start playing in the next tenth
                // of a second

                if ((deltaMsec) > mod)
                {
                    continue;
                }

                {
                    do // play the event!
                    {
                        // start a repetition
                        if (m_rgEvents[iEventNext].iClass == (int)eKind.eLoop)
                        {
                            int iLoop;
                            iLoop = LoopMgr.ILoopSave(m_rgEvents[iEventNext].iItem);

                            // A loop reference starts a new voice for the sub loop with the
                            // event's repeat count, while the current voice moves on to its next
                            // event.
                            StartVoice(iLoop, m_rgEvents[iEventNext].iVol);
                        }
                        else
                        {
                            int iSynthNote, p2,
                                deltaTicks, durationTicks;

                            iSynthNote = m_rgEvents[iEventNext].iItem;
                            p2 = m_rgEvents[iEventNext].iVol;

                            // Module1.kxy is advanced for each note-on and wraps to 0 past
                            // Int16.MaxValue.
                            Module1.kxy = Module1.kxy + 1;
                            if (Module1.kxy > Int16.MaxValue) Module1.kxy = 0;
                            if (m_hTool == -1) return;

                            deltaMsec = m_rgEvents[iEventNext].msec - msecNow +
                                m_rgVoices[iVoice].msecStart;
                            // Events that are already late are sent with no delay.
                            if (deltaMsec < 0) deltaMsec = 0;

                            deltaTicks = SeqMgr.TicksOfMsec(deltaMsec);

                            // Note-on status 0x90 combined with the channel; the remaining delay
                            // is converted to ticks.
                            Performer.OutEvent(m_hTool,Module1.kxy, deltaTicks, (m_iChan | 144) << 8,
                                iSynthNote, p2);
                            if (m_hTool == -1) return; // Performer.OutEvent erred out.

                            durationTicks = m_rgEvents[iEventNext].msecDur;
                            if (durationTicks > 0)
                            {
                                // The note-off time is absolute, in milliseconds: now 5000, delay
                                // 40 and duration 250 give 5290.
                                QueueNoteOffEvent(
                                    durationTicks + deltaMsec + msecNow, iSynthNote);
                            }
                        }
                        // get to next event

                        if (--cEventsLeft <= 0)
                        {
                            // restart or stop voice
                            this.m_rgVoices[iVoice].cRepeat--;
                            // The count falls by one per pass, so a voice started with 3 plays
                            // three passes; -1 would become -2 and is reset to -1, so that voice
                            // repeats until stopped.
                            var cRepeat = m_rgVoices[iVoice].cRepeat;
                            if (cRepeat == 0)
                            {
                                // --iVoice offsets the loop's ++iVoice so the voice shifted into
                                // this slot is checked next.
                                this.StopVoice(iVoice); --iVoice;
                            }
                            else
                            {
                                if (cRepeat < 0) m_rgVoices[iVoice].cRepeat = -1;
                                RestartVoice(iVoice);
                            }


                            break; // no event to look at
                        }

                        // Progress is written back before the deadline check so the next call
                        // resumes at this event.
                        m_rgVoices[iVoice].iEventNext = (short)++iEventNext;
                        m_rgVoices[iVoice].cEventsLeft = (short)cEventsLeft;

                        deltaMsec = m_rgEvents[iEventNext].msec - msecNow +
                            m_rgVoices[iVoice].msecStart;

                        if (deltaMsec > mod)
                        {
                            break; // no more events to plan to play
                        }

                    } while (true); // not infinite because we'll break sometime.
                }
            }
        }

        public virtual void DisposeTool()
        {
        }

        public virtual int HitTest(int x, int y)
        {
            // Points in the 32-by-32 corner return 100 when x is at most 22 and -1 otherwise; all
            // other points return 0.
            if ((x < 32) && (y < 32))
            {
                return (x <= 22) ? 100 : -1;
            }
            return 0;
        }

        public virtual void PlugXY(int iPlug, ref int x, ref int y)
        {
            // Only plug -1 has a position, (30, 15); every other plug gets (-1, -1).
            if (iPlug == -1)
            {
                x = 30; y = 15;
            }
            else
            {
                x = -1;
                y = -1;
            }
        }

        public virtual IAddins.IPtool NewRuntimeInstance()
        {
            // Creates a fresh instance of the same kind; no event data is carried over.
            if (m_fRhythm) return new PtoolRhythm();
            else return new PtoolSeq( );
        }

        public virtual int GetFlags()
        {
            return 2;
        }

        public virtual void EditProperties()
        {
            int iTrk;
            int i;
            TrkRoll viewer;
            int cLoops, j;
            int r,iSynthChan;
            int iItem;
            ITrack trk = null,trk2;
            AsNative.MidiSequence mev = null;

            int tsNumer, tsDenom, Tempo;

            // The sequencer's signature and tempo are saved here and restored at the end, whether
            // or not the dialog is confirmed.
            tsNumer = m_tsNumerator;
            tsDenom = m_tsDenominator;
            Tempo = SeqMgr.TempoUsecPerQnote();


            g.Core.SetTrackActive( -1);
            // create main track

            SeqMgr.InsertTrack(m_fRhythm ? (int)(TRKKIND.TRKKIND_Percussion) : (int)(TRKKIND.TRKKIND_Melody));
            // The newly inserted track becomes the active one and serves as a scratch track that
            // is removed before returning.
            iTrk = Core.TrackActive();
            TrkUtil.SetTrackAttr(iTrk, 0, ToolTipText());
            iSynthChan = m_iSynth;
            if (iSynthChan != -1) TrkUtil.SetTrackSynth(iTrk, iSynthChan);
            if (m_fRhythm) TrkUtil.EnsureTrackHasDrums(iTrk);

            viewer = new TrkRoll();

            cLoops = m_cLoops;
            if (cLoops > 0)
            {
                // One loop is created per stored loop; i then walks the event slices in loop
                // order.
                for (i = 0, j = 0; j < cLoops; ++j)
                {
                    bool b = j > 0;
                    LoopMgr.CreateNewLoop(iTrk,
                        b, // means i loop off of another
                        -1, // don't know it yet. dummy.
                        true, true, true);
                }
                for (j = 0; j < m_cLoops ; ++j)
                {
                    // The saved tag is mapped to a live loop, and that loop's track receives the
                    // loop's slice.
                    iItem = LoopMgr.ILoopLoadITrackSave(iTrk, m_rgLoops[j].iTagPersist);
                    trk2 = LoopMgr.TrackOfLoop(iItem);

                    CopyEventsToTrackFromArray(trk2, i, m_rgLoops[j].cEvents);
                    i += m_rgLoops[j].cEvents;
                    viewer.AddView(iItem);
                }
            }
            else
            {
                // Without loops, all events go straight onto the scratch track.
                CopyEventsToTrackFromArray(((AsNative.ITracks)g.Tracks)[iTrk],0,m_cEvents);
            }



            {
                viewer.Text = ToolTipText() + " properties";
                // Applies the stored tempo so the editor shows the pattern at its own tempo.
                SetMyTempo();
                // view the sound
                if ( viewer.ShowDlg())
                {
                    m_tsNumerator = m_tsNumerator;
                    m_tsDenominator = m_tsDenominator;
                    m_tempo = SeqMgr.TempoUsecPerQnote();
                    m_iTicksPerMeasure = SeqMgr.g_iTicksPerMeasure4_4;

                    // On confirm the arrays are rebuilt from every loop owned by the scratch
                    // track, in LoopMgr order.
                    m_cEvents = 0;
                    m_cLoops = 0;
                    {
                        int cEventsLastLoop = 0;

                        i = 0;
                        if (i <  LoopMgr.LoopCount())
                        do
                        {
                            if (   (!(LoopMgr.IsFreeLoopEntry(i)))
                                && (LoopMgr.ITrackSaveOfLoop(i) == iTrk))
                            {
                                if (LoopMgr.GetTrkSeq(i, ref mev, ref trk))
                                {
                                    // The loop whose sequence is the global sequence is the main
                                    // loop and is read with id -1 - iTrk; other loops record their
                                    // tag first.
                                    if ((object)mev == (object)g.Seq)
                                    {
                                        CopyEventsFromTrackToArray(iTrk, trk, -1 - iTrk); // main loop
                                    }
                                    else
                                    {

                                        m_rgLoops[m_cLoops].iTagPersist = (short)(LoopMgr.ILoopSave(m_cLoops));
                                        CopyEventsFromTrackToArray(iTrk, trk, i);
                                    }
                                    // Each loop's count is the number of events appended since the
                                    // previous loop.
                                    m_rgLoops[m_cLoops].cEvents = (short)(m_cEvents - cEventsLastLoop);
                                    cEventsLastLoop = m_cEvents;
                                    ++m_cLoops;
                                }
                            }

                            ++i;
                        }
                        while (i < LoopMgr.LoopCount());
                    }

                    r = TrkUtil.TrackSynth(iTrk);

                    m_iSynth = r;
                    // The channel follows the synth's drum channel, with 9 as fallback, as in
                    // LoadProg.
                    iSynthChan = SynthMgr.SynthDrumChan(r);
                    m_iChan = iSynthChan;
                    if (iSynthChan == -1) m_iChan = 9;

                    // Rebuilds first indices and clears cached lengths from the new counts.
                    InvalidateLoopDurations();
                    Performer.Modified();
                }
            }

            // The scratch track is removed on both confirm and cancel.
            TrkUtil.RemoveTrack(iTrk);


            SeqMgr.g_tsNumerator = tsNumer;
            SeqMgr.g_tsDenominator = tsDenom;
            g.Core.SetTempo(Tempo, false);
        }
}
}
