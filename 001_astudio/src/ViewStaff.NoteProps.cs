/*
 * Keyboard navigation, note-properties editing, sample-reference dragging, staff layout and
 * alternate-view scanning for a staff view, all working from the per-note attribute array
 * m_rgNoteAttr, the track m_trk and the selection ticks m_ticksSelStart/m_ticksSelEnd.
 * TicksNextPrev turns a position code and modifier keys into a target tick, which callers such as
 * ShowInsertionPoint can then show. UpdateNotePropsSelection decides whether the note-properties
 * form needs refreshing and goes through InitNoteProps, which reads the note's events and passes
 * flags and values to NoteProps. SetStaffStyle derives the clef count, the note range and the
 * vertical staff positions that drawing and GetSampleRefRect use. ScanAltViewInit and
 * TicksMaxScannedAllViews recurse along the m_viewAlt chain, so every linked view is set up with
 * the same start tick, justification, StaffTime and canvas.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;
using IAddins2;

namespace astudio
{
    public partial class ViewStaff : IViewStaffPrint
    {
        #region ONote

        void MyAssertReset()
        {
        }

        void MyAssert(int iNonZeroForSuccess)
        {
        }

        /// <summary>
        /// Forwards the code to ErrMgr so a failed check is reported there.
        /// </summary>
        void MyAssertFalseUlc(int ulc)
        {
            ErrMgr.DebugAssertFalseUlc(ulc);
        }

        void MyVerifyTrack()
        {
        }

        #endregion ONote


        #region Staff

        /// <summary>
        /// ORs in the EndOfNotes bit so any other draw flags already set are kept.
        /// </summary>
        void SetEndOfNotes()
        {
            m_flagsDrawStaff |= (int)STAFFFLAG.EndOfNotes;
        }

        /// <summary>
        /// Hands out ChordState objects from a pool indexed by m_iChordStateNextPass1, with
        /// m_cChordState counting the instances created so far. A new instance is created only when
        /// the index has reached that count; otherwise the existing object at that slot is returned
        /// as is, carrying whatever state its last use left. Example: count 3 and next index 3
        /// grows the array to 4, creates slot 3, returns it and sets the next index to 4.
        /// </summary>
        ChordState AllocChordState()
        {
            //  Dynamically grow the length of this array to created the necessary number
            //    of new object instances.

            int iNew = m_iChordStateNextPass1;
            int cNew = m_cChordState;

            // Growing by exactly one is enough because each call uses at most one new slot.
            if (cNew <= iNew) {
                ++cNew;
                m_cChordState = cNew;
                Array.Resize(ref m_rgChordState, cNew);
                m_rgChordState[iNew] = new ChordState();
            }
            //  Return an instance for the next request.

            iNew = m_iChordStateNextPass1;
            ChordState ps = m_rgChordState[iNew];
            ++m_iChordStateNextPass1;
            return ps;
        }

        /// <summary>
        /// Tick 0 uses the track's first event instead of an at-or-after search; with no track the
        /// result is null.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        MidiEvent FirstEventAtOrAfter(int ticks)
        {
            MidiEvent pevt;
            ITrack pTrk = m_trk;

            if (pTrk != null)
            {
                if (ticks == 0) {
                    pevt = TrkUtil.TrackFirstEvent1(pTrk);
                }
                else {
                    pevt = TrkUtil.TrackFirstEventAtOrAfter1(
                        pTrk, ticks);
                }
            }
            else {
                pevt = null;
            }
            return pevt;
        }

        /// <summary>
        /// Maps note attribute ina to its MIDI event and returns that event's track index in
        /// iEvent. The result is null when ina is negative, the track is missing, or the attributes
        /// were built against a different track Version and are therefore stale.
        /// </summary>
        MidiEvent GetEventOfNoteAttr(int ina, out int iEvent)
        {
            EnsureSelEndAfterStart();
            iEvent = -1;

            if (ina < 0) {
                return null;
            }

            ITrack pTrk = m_trk;
            if (pTrk == null || m_verNoteAttr != pTrk.Version) {
                return null;
            }
            int iA = m_rgNoteAttr[ina].iTrkEv;
            iEvent = iA;

            // An iTrkEv of -1 falls back to the note-on index. Any other negative index returns
            // null, with that negative value left in iEvent.
            if (iA == -1)
            {
                iA = m_rgNoteAttr[ina].iTrkEvNoteOn;
                iEvent = iA;
            }

            if (iA < 0) {
                return null;
            }

            MidiEvent pevt = null;
            // A failing HRESULT is reported through ErrMgr. A null event resets iEvent to -1, so
            // callers can trust iEvent only when the returned event is non-null.
            ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_trk, iA, ref pevt));
            if (pevt == null) {
                iEvent = -1;
            }
            return pevt;
        }

        void ShowInsertionPoint(int ticksPos)
        {
            // Re-places and re-highlights the caret only when it is elsewhere, a range is
            // selected, or the highlight is off, so repeated calls for the same tick cause no
            // redraw.
            if (m_ticksSelStart != ticksPos || m_ticksSelEnd != -1 ||
                !m_fSelectionHilited)
            {
                SetInsertionPoint(ticksPos);
                SelectionHilite(true);
            }
        }

        /// <summary>
        /// Computes the target tick for a cursor-move code: 1 prev, 2 next, 5 home, 6 end, 7 and 8
        /// as labelled, and 9 jumps to the next note group. With Ctrl, codes 1, 2, 5 and 6 work per
        /// measure, and any other code leaves the tick unchanged. The out flags tell the caller how
        /// to scroll. ticksResultRaw gets an unquantized note tick only for code 9 and is -1
        /// otherwise.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        int TicksNextPrev(int iPosition, int iShiftAltCtrl,
            out bool fDelayScroll, out bool fForceTop, out int ticksResultRaw)
        {
            int i;

            fDelayScroll = false;
            fForceTop = false;
            ticksResultRaw = -1;

            int ticksPos = m_ticksSelStart;
            // When a range is selected, moves start from the previous position indicator instead
            // of the range start.
            if (m_ticksSelEnd != -1) {
                ticksPos = m_ticksPosIndicatorPrev;
            }
            int ticksThis = ticksPos;
            if (((int)KMASK.Ctrl & iShiftAltCtrl) != 0)
            {
                if (iPosition == 1) //prevMeasure
                {
                    //  Move left to previous visible measure.
                    i = m_cNoteAttrSorted - 1;
                    // Scans the sorted attributes from the end for the last measure marker
                    // strictly before the current tick.
                    while (i >= 0)
                    {
                        if (m_rgNoteAttr[i].iMeasureKind != 0 && m_rgNoteAttr[i].ticksQ < ticksPos)
                        {
                            break;
                        }
                        --i;
                    }
                    // With no earlier marker, goes one measure before m_ticksStart, using the
                    // measure length there. For example, start 1920 and 1920 ticks per measure
                    // gives 0; a negative result is clamped at the end.
                    if (i >= 0) {
                        ticksThis = m_rgNoteAttr[i].ticksQ;
                    }
                    else {
                        //  Move before 1st measure.
                        ticksThis = m_ticksStart -
                            TrkUtil.TrackTicksPerMeasure1(m_trk, m_ticksStart);
                    }
                }
                else if (iPosition == 2) //nextMeasure
                {
                    //  Move right to next visible measure.
                    for (i = 0; i < m_cNoteAttrSorted; ++i)
                    {
                        // Takes the first measure marker strictly after the current tick; if there
                        // is none, the tick stays where it was.
                        if (m_rgNoteAttr[i].iMeasureKind != 0 && m_rgNoteAttr[i].ticksQ > ticksPos)
                        {
                            ticksThis = m_rgNoteAttr[i].ticksQ;
                            break;
                        }
                    }
                    // Scrolling is delayed when the target is still within the last drawn measure.
                    if (ticksThis <= m_ticksLastMeasure) {
                        fDelayScroll = true;
                    }
                }
                else if (iPosition == 5)  //home
                {
                    ticksThis = 0;
                    fForceTop = true;
                }
                else if (iPosition == 6)  //end
                {
                    // Ctrl+End goes to the full sequence duration rather than to the end of this
                    // track.
                    ticksThis = SeqMgr.TicksDuration();
                }
            }
            else if (iPosition == 5)  //home
            {
                ticksThis = m_ticksStart;
            }
            else if (iPosition == 6)  //end
            {
                // Goes to the last drawn measure, but steps back one drawn measure if that measure
                // starts at or after the last note. Otherwise it is raised to the end of the track
                // if that is later.
                ticksThis = m_ticksLastMeasure;
                if (ticksThis >= m_ticksLastNote) {
                    ticksThis -= m_ticksPerMeasureDrawn;
                }
                else {
                    i = m_ticksEndOfTrack;
                    if (ticksThis < i) {
                        ticksThis = i;
                    }
                }
                fDelayScroll = true;
            }
            else if (iPosition == 8)  //ctrl-end
            {
                ticksThis = m_ticksLastMeasure;
                fForceTop = true;
            }
            else if (iPosition == 7)  //ctrl-home
            {
                // Shifting left by 2 multiplies by four, so this moves back four drawn measures.
                // Example: 1920-tick measures move the tick back by 7680; a negative result
                // becomes 0.
                ticksThis = ticksPos - (m_ticksPerMeasureDrawn << 2);
                fForceTop = true;
            }
            else if (iPosition == 1 && ticksPos <= m_ticksStart)     //prev
            {
                // Moving left from the first shown tick searches the track for the last matching
                // event before the cursor. The result is clamped to no earlier than one measure
                // before m_ticksStart, so a long empty stretch cannot cause a large jump. Example:
                // start 3840, measure 1920, event at 500 gives 1920.
                MidiEvent pev = TrkUtil.TrackFirstEventOfAtOrBefore1(m_trk,
                    ticksPos - 1, 0x9000);
                if (pev == null) {
                    ticksThis = 0;
                }
                else {
                    int iIndex;
                    ticksThis = ((IMidiEvent)pev).GetTicks(out iIndex);
                    int ticksPerMeasure1 = TrkUtil.TrackTicksPerMeasure1(m_trk, m_ticksStart - 1);
                    int ticksPrevMeasure = m_ticksStart - ticksPerMeasure1;
                    if (ticksThis < ticksPrevMeasure)
                    {
                        ticksThis = ticksPrevMeasure;
                    }
                }
            }
            else if (iPosition == 1 || iPosition == 2)  //prev, next
            {
                // Ordinary prev and next are delegated to the StaffTime helper, with true meaning
                // forward.
                ticksThis = m_st.TicksNextPrev(ticksPos, iPosition == 2);
                if (ticksThis >= m_ticksStart && ticksThis <= m_ticksLastNoteDrawn) {
                    fDelayScroll = true;
                }
            }
            else if (iPosition == 9)
            {// Jump to next shorter note

                ticksThis = -1;
                int ticksFirst = -1;
                int ticksPlay = -1;
                int ticksSearch;

                // With the playback position before the staff start, the search starts at -1, so
                // the fallback below looks from tick 0.
                if (PosMgr.GetPosTicks() < m_ticksStart)
                {
                    ticksSearch = -1;
                }
                else
                {// cursor is inside staff pane

                    // Slider setting 1 allows a sixteenth of a quarter note between grouped notes,
                    // setting 0 allows an eighth, and any other value allows 1 tick. At 480 ticks
                    // per quarter these are 30 and 60.
                    int nSensitivity = g.Core.SliderSensitivity.Value;
                    int ticksTol = 1;
                    if (nSensitivity == 1) {
                        ticksTol = SeqMgr.TicksPerQNote() >> 4;
                    }
                    else if (nSensitivity == 0) {
                        ticksTol = SeqMgr.TicksPerQNote() >> 3;
                    }

                    ticksSearch = m_ticksSelStart; // search from current cursor

                    // Starts from the attribute found for the selection tick, or from the first
                    // attribute if none is found.
                    i = INoteAttrOfTicksHigh(ticksSearch, true);
                    if (i < 0) { i = 0; }
                    for (; i < m_cNoteAttrSorted; ++i)
                    {
                        var ina = m_rgNoteAttr[i];
                        if (ina.iMeasureKind != 0) // iMeasureKind must be 0
                            continue;
                        if (ina.inaTiedToPrev >= 0) // must be primary (not secondary) note
                            continue;

                        int ticksDrawn = ina.ticksDrawn;
                        int ticksRawFound = ina.ticksNoteRaw;
                        // Among primary notes drawn after the selection start, keeps the last one
                        // within the tolerance of the first one found, and stops at the first note
                        // beyond it. Example: notes at 960, 970 and 1000 with tolerance 30 give
                        // 970, and playback starts from 960.
                        if (ticksDrawn > m_ticksSelStart)
                        {
                            if (ticksFirst == -1)
                            {
                                ticksFirst = ticksDrawn;
                                ticksPlay = ticksRawFound;
                            }
                            if (ticksDrawn > ticksTol + ticksFirst)
                                break;
                            ticksThis = ticksDrawn;
                            ticksResultRaw = ticksRawFound;
                        }
                    }
                }

                // With no drawn note found, uses the first note-on after the search tick and wraps
                // to the start of the track. The tick is quantized to the drawn grid, while
                // ticksResultRaw keeps the unquantized time. With no notes at all the target is 0.
                if (ticksThis < 0)
                {
                    MidiEvent evNote = TrkUtil.TrackFirstNoteOnAtOrAfter(m_iTrackSave, ticksSearch + 1, false);
                    if (evNote == null) {
                        evNote = TrkUtil.TrackFirstNoteOnAtOrAfter(m_iTrackSave, 0, false);
                    }
                    if (evNote == null) {
                        ticksThis = 0;
                    }
                    else {
                        int iIndex;
                        ticksPlay = ((IMidiEvent)evNote).GetTicks(out iIndex);
                        ticksResultRaw = ticksPlay;
                        ticksThis = ticksPlay;
                        int ticksDur = TrkUtil.NoteDuration(evNote);
                        // The Quantize object is created once and kept. InitNoteProps later passes
                        // this same object to the note-properties form.
                        if (m_quant == null) {
                            m_quant = new Quantize();
                            m_quant.Init(0, m_nlenMinNote, m_nlenMinNote, 100, 0, 0);
                        }
                        m_quant.QuantNote(ref ticksThis, ref ticksDur, m_flagsNlenForTrack);
                    }
                }

                // When registry bit 204 is set, the notes from the play tick up to just past the
                // found raw tick are sounded.
                if (RegUtilAs.TestRegBit(204))
                {
                    SynthMgr.TrackPlayNotes(m_iTrackSave, m_trk, ticksPlay, ticksResultRaw + 1);
                }
            }
            // Every path is clamped here, so the caller never receives a negative tick.
            if (ticksThis < 0) { ticksThis = 0; }
            return ticksThis;
        }


        /// <summary>
        /// Undoes the view offset and zoom, removes a fixed left margin (6 without a grid, 23 with
        /// one), then asks the shared StaffTime for the tick. Example: x 210, left 10, zoom 2 gives
        /// 100, and with a grid 77. Returns 0 when there is no staff form.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        int TicksOfZoomedX(float xz)
        {
            if (m_pformTrkStaff != null) {
                float xv = (float)((xz - m_rcView.Left) / m_zoomX);
                if (m_nlenGrid == 0) {
                    xv -= 6f;
                }
                else {
                    xv -= 23f;
                }
                int ticks = m_stShared.TicksOfXv((int)(xv));
                return ticks;
            }
            return 0;
        }

        /// <summary>
        /// Erases the pitch-drag highlight by restoring the saved pixels. The accumulated image is
        /// restored first and the main image last. A temporary Graphics is created only when none
        /// exists, and only that one is disposed, so a caller's canvas stays valid. The previous
        /// drag x is reset even when there was nothing to restore.
        /// </summary>
        void PitchDragHiliteOff()
        {
            if (m_pformTrkStaff != null) {
                if (m_imgPitchDragRestore != null) {
                    bool fGraphicsCreated = m_canvas == null;
                    if (fGraphicsCreated) {
                        MyCreateGraphics();
                    }
                    {
                        ImgRestore img = m_imgPitchDragRestoreAcc;
                        if (img != null) {
                            img.Restore(m_canvas);
                            m_imgPitchDragRestoreAcc = null;
                        }
                    }
                    m_imgPitchDragRestore.Restore(m_canvas);
                    m_imgPitchDragRestore = null;
                    if (fGraphicsCreated) {
                        PageMgr.Dispose(m_canvas);
                        m_canvas = null;
                    }
                }
                m_xvPitchDragPrev = -1;
            }
        }

        /// <summary>
        /// Clears the per-clef x positions and stem direction used while laying out notes on that
        /// clef.
        /// </summary>
        void ClefInit(ref clefAttr clef)
        {
            clef.xvNoteNext = 0;
            clef.xvNotePrev = 0;
            clef.xvNoteEndPrev = 0;
            clef.fPrevUp = false;
        }

        /// <summary>
        /// Ends a sample-reference drag and returns false if none was active. The event is moved
        /// only if it is still a sequencer-specific event of kind 31, the mouse travelled more than
        /// 3 view units, and the target tick differs. Cleanup and repaint happen whenever a drag
        /// was active.
        /// </summary>
        bool SampleRefMouseUp(float xv)
        {
            int iSample = m_iEvSampleRefSelected;
            if (iSample >= 0)
            {
                MidiEvent pev = null;
                {
                    int hr = TrkUtil.HrEventOfIndex(m_trk, iSample, ref pev);
                    if (hr >= 0 && TrkUtil.IsSeqSpecificEvent(pev, 31) &&
                    Math.Abs(m_xvMouseDown - xv) > 3 &&
                    ((IMidiEvent)pev).GetTicks(out hr) != m_ticksSampDragPrev) {
                        // The string parameter is read before the delete, because the move is done
                        // by deleting the event and inserting a new meta event with the same text
                        // at the dragged tick.
                        string strParm = TrkUtil.EvStringParm(pev);
                        TrkUtil.EventDelete(pev);
                        TrkUtil.InsertMetaEvent1(m_trk, m_ticksSampDragPrev,
                            0xFF7F,
                            strParm);
                    }
                }
                m_iEvSampleRefSelected = -1;
                m_pformTrkStaff.ShowNoteDragTime(-1, null); // Hide visual cue.
                m_pform.Cursor = System.Windows.Forms.Cursors.Default;
                PageMgr.InvalidateWinIfVisible(m_pformTrkStaff);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Note numbers of 256 and above stand for sample references, with index iNote - 256; for
        /// example 258 is sample 2. The box spans the sample's duration in ticks, padded by 5 units
        /// on each side and 12 units tall, starting 12 below m_yv2StaffAdj. Its left edge is
        /// clamped to m_xvPast1stSig, and the zoomed form maps it through m_rcView and the zoom
        /// factors. Ordinary notes return false with an empty rectangle.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        bool GetSampleRefRect(int ina, out int iSample, out Rectangle rcSample,
            bool fZoomed)
        {
            int xSampleLeft;
            float xvP;
            int yvPImgTop;
            int cxvImg;
            int cyvImg;
            int ticksAt;
            StaffTime st;
            int ticksEnd;

            int iNote = m_rgNoteAttr[ina].iNote;
            if (iNote < 256)
            {
                rcSample = new Rectangle();
                iSample = 0;
                return false;
            }
            int iSamp = iNote - 256;
            iSample = iSamp;
            ticksAt = m_rgNoteAttr[ina].ticksQ;
            ticksEnd = SampleMgr.SampleDurTicks(iSamp) + ticksAt;
            st = m_stShared;
            xvP = st.XvOfTicks(ticksAt);
            if (xvP < m_xvPast1stSig)
            {
                xvP = m_xvPast1stSig;
            }
            if (fZoomed)
            {
                xSampleLeft = (int)((m_rcView.Left + m_zoomX * (float)xvP) - 5);
                float yTmp = m_yv2StaffAdj + 12;
                int yPImgTopZoomed = (int)(m_rcView.Top + m_zoomY * yTmp);
                float xvRight = m_stShared.XvOfTicks(ticksEnd);
                int xvPImgWidthZoomed = (int)(m_rcView.Left + m_zoomX * (xvRight + 5)) - xSampleLeft;
                cyvImg = (int)(m_zoomY * (12));
                rcSample = new Rectangle(
                    xSampleLeft, yPImgTopZoomed, xvPImgWidthZoomed, cyvImg
                );
            }
            else {
                xSampleLeft = (int)(xvP - 5);
                yvPImgTop = (int)(m_yv2StaffAdj + 12);
                cxvImg = (int)(st.XvOfTicks(ticksEnd) + 5) - xSampleLeft;
                cyvImg = 12;
                rcSample = new Rectangle(
                    xSampleLeft, yvPImgTop, cxvImg, cyvImg
                );
            }
            return true;
        }

        /// <summary>
        /// Refreshes the note-properties form only while it is visible and this view has focus. An
        /// empty range is first collapsed to an insertion point.
        /// </summary>
        void UpdateNotePropsSelection(bool fForce)
        {
            if (m_pformTrkStaff != null && NoteProps.IsEditFormVisible() &&
                m_pformTrkStaff.ViewHasFocus(this))
            {
                int ina = INoteAttrSelected();
                int ticksSel = m_ticksSelStart;
                if (ticksSel == m_ticksSelEnd) {
                    m_ticksSelEnd = -1;
                }
                // Skips a refresh when a note was shown, the caret is now off any note, and it has
                // moved no more than m_ticksMinNote2 since the last refresh. This keeps the last
                // note's properties visible during small caret moves unless fForce is set.
                if (m_ticksSelEnd == -1 && m_inaNoteProps >= 0 && ina < 0 &&
                    Math.Abs(ticksSel - m_ticksSelNotePropsPrev) <= m_ticksMinNote2 &&
                    !fForce)
                {
                    return;
                }
                InitNoteProps(ina);
            }
        }

        /// <summary>
        /// Fills pNoteProps for attribute ina. Use -2 for the flags-68 mode and any other negative
        /// value for no note (flags 4 with -1 values). A real note needs a note-on event with state
        /// bit 16 set and a matching note-off, which is returned through evOff. Otherwise it
        /// returns false without calling Init.
        /// </summary>
        bool InitNoteProps(NoteProps pNoteProps, int ina, MidiEvent evOn, ref MidiEvent evOff)
        {
            evOff = null;
            int flagsProps = 4;
            int ticksOn = -1;
            int vol = -1;
            int ticksDurNote = -1;
            int flagsNote = 0;
            int iNote = 0;
            bool fAttrFlag = false;
            m_otrkNoteProps = -1;

            if (ina == -2) {
                flagsProps = 68;
            }
            else if (ina >= 0)
            {
                if (evOn == null) {
                    return false;
                }
                if ((((IMidiEvent)evOn).State & 16) == 0) {
                    return false;
                }
                // The track offset is kept for the note being edited and is reset to -1 on any
                // later failure, so a failed init leaves no stale offset.
                m_otrkNoteProps = ((IMidiEvent)evOn).TrackOffset;
                flagsProps = 32;
                int iIndex;
                ticksOn = ((IMidiEvent)evOn).GetTicks(out iIndex);
                iNote = TrkUtil.NoteOfEvent(evOn);
                vol = TrkUtil.NoteVol(evOn);
                MidiEvent evMatch = TrkUtil.EvMatchingNoteOff(evOn);
                evOff = evMatch;
                if (evMatch == null) {
                    m_otrkNoteProps = -1;
                    ErrMgr.DebugAssertFalseUlc(12295);
                    return false;
                }
                ((IMidiEvent)evMatch).GetTicks(out iIndex);
                ((IMidiEvent)evOff).GetIndex(out iIndex);
                var stateOff = ((IMidiEvent)evOff).State;
                // A sequencer-specific event of kind 13 on either end of the note replaces flags
                // 32 with 61.
                if (TrkUtil.IsSeqSpecificEvent(evOn, 13) || TrkUtil.IsSeqSpecificEvent(evOff, 13)) {
                    flagsProps = 61;
                }
                fAttrFlag = ((m_rgNoteAttr[ina].flagsAttr & 8) >> 3) != 0;
                flagsNote = TrkUtil.GetNoteFlagsEv(evOn);
                int ticksDur = TrkUtil.NoteDuration(evOn);
                // Under swing, the start and duration are converted back from swing time before
                // being shown.
                if (m_fSwing8thNotes) {
                    TrkUtil.ConvertTimeFromSwing(ref ticksOn, ref ticksDur);
                }
                ticksDurNote = ticksDur;
            }
            // A percussion map adds 130 and a single clef adds 256; these are ORed on top of the
            // base value.
            if (m_percMap != null) {
                flagsProps |= 130;
            }
            if (m_cClefs == 1) {
                flagsProps |= 256;
            }
            int nlen;
            if (ina >= 0) {
                nlen = m_rgNoteAttr[ina].nlen;
            }
            else {
                nlen = 0;
            }
            pNoteProps.Init(m_trk, m_iTrackSave, flagsProps, m_quant, iNote, vol,
                ticksOn, ticksDurNote, fAttrFlag, flagsNote, nlen);
            return true;
        }

        /// <summary>
        /// Records the event and tick state that UpdateNotePropsSelection later compares against,
        /// then fills the active form. A note whose event cannot be found is treated as no note
        /// (ina -1), and the reference tick then falls back to the selection start.
        /// </summary>
        bool InitNoteProps(int ina)
        {
            NoteProps.Active();
            m_evNoteOnProps = null;
            m_evNoteOffProps = null;
            if (ina >= 0)
            {
                MidiEvent evOn = EvNoteAttr(ina, false);
                m_evNoteOnProps = evOn;
                if (evOn == null) {
                    ina = -1;
                }
                else {
                    m_ticksSelNotePropsPrev = m_rgNoteAttr[ina].ticksDrawn;
                }
            }
            if (ina < 0) {
                m_ticksSelNotePropsPrev = m_ticksSelStart;
            }
            m_inaNoteProps = ina;
            m_ticksStartNoteProps = m_ticksStart;
            return InitNoteProps(NoteProps.Active(), ina, m_evNoteOnProps, ref m_evNoteOffProps);
        }
        #endregion Staff

        #region Calculate staff height and line spacing for DrawStaff.

        /// <summary>
        /// Applies staff style iStaffStyle. Styles 25 and 26 load a percussion map from the track,
        /// and it is passed to the MIDI keyboard when this track or loop is visible and focused.
        /// The method derives the clef count, the drawn note range, the middle line and every
        /// vertical staff position. Callers that draw must call it after changing style, type flags
        /// or key.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        void SetStaffStyle(int iStaffStyle)
        {
            m_iStaffStyle = iStaffStyle;
            switch (iStaffStyle)
            {
            case 25:
            case 26:
                if (m_percMap == null) {
                    m_percMap = new PercMap();
                }
                m_percMap.LoadFromTrack(m_iTrackSave);
                break;
            default:
                m_percMap = null;
                break;
            }

            if (m_pformTrkStaff != null)
            {
                int iTrackToCheck;
                // For a loop view, visibility is checked on the loop's own track or loop index
                // rather than on m_iTrackSave.
                if (m_iLoop != -1) {
                    iTrackToCheck = LoopMgr.ITrackOrLoopOfLoop(m_iLoop);
                }
                else  {
                    iTrackToCheck = m_iTrackSave;
                }
                if (m_pformTrkStaff.IsTrackOrLoopVisible(iTrackToCheck) &&
                    m_pformTrkStaff.ViewHasFocus(this))
                {   // Set midi input device's event translator to reflect current track.
                    Kybd.SetPercMap(m_percMap);
                }
            }
            // Styles 2 to 6 get two clefs; every other style gets one.
            m_cClefs = 2;
            int iStyle = m_iStaffStyle;
            if (iStyle < 2 || iStyle >= 7) {
                m_cClefs = 1;
            }
            int flagsType = m_flagsType;
            m_fDrawLyrics = ((flagsType >> 12) & 1) != 0;

            // Defaults are 21 to 49, then style-specific overrides follow, and a later match wins.
            // Example: style 8 gives 33 to 47.
            m_iStaffLowNote = 21;
            m_iStaffHighNote = 49;
            if (iStyle == 0) {
                m_iStaffLowNote = 35;
            }
            if (iStyle == 1 || iStyle == 14) {
                m_iStaffHighNote = 35;
            }
            if (iStyle == 13) {
                m_iStaffLowNote = 35;
            }
            if (iStyle == 6) {
                m_iStaffHighNote = 42;
                m_iStaffLowNote = 14;
            }
            if (iStyle == 5) {
                m_iStaffHighNote = 56;
                m_iStaffLowNote = 28;
            }
            switch (iStyle)
            {
            case 7:
            case 15:
            case 16:
            case 22:
                m_iStaffHighNote = 42;
                m_iStaffLowNote = 28;
                break;
            }
            if (iStyle == 23 || iStyle == 24)
            {
                m_iStaffHighNote = 28;
                m_iStaffLowNote = 14;
            }

            switch (iStyle)
            {
            case 8:
            case 17:
                m_iStaffHighNote = 47;
                m_iStaffLowNote = 33;
                break;
            case 9:
            case 18:
                m_iStaffHighNote = 45;
                m_iStaffLowNote = 31;
                break;
            case 10:
            case 19:
                m_iStaffHighNote = 43;
                m_iStaffLowNote = 29;
                break;
            case 11:
            case 20:
                m_iStaffHighNote = 41;
                m_iStaffLowNote = 27;
                break;
            case 12:
            case 21:
                m_iStaffHighNote = 39;
                m_iStaffLowNote = 25;
                break;
            }

            m_iStaffHighLine = m_iStaffHighNote - 4;
            int iStaffMidStaff = m_iStaffHighLine - 10;
            m_iStaffMidStaff = iStaffMidStaff;
            m_iNoteMidStaff = ChordUtil.NoteOfIStaff(iStaffMidStaff, m_iKey);

            // These styles, and any single-clef view in multi-style mode, get an extra octave
            // above and below plus 32 units of top margin. Type flag 0x80 turns this off.
            bool fTwoFactor = m_iStaffStyle <= 1 || m_iStaffStyle == 15 ||
                m_iStaffStyle == 23 || m_iStaffStyle == 25 ||
                (m_iStaffStyle >= 7 && m_iStaffStyle < 13);
            if (m_fMultipleStyles && m_cClefs == 1) {
                fTwoFactor = true;
            }
            if (fTwoFactor)
            {
                if ((flagsType & 0x80) == 0) {
                    m_iStaffLowNote -= 7; // plus 1 octave below note.
                    m_iStaffHighNote += 7; // plus 1 octave above note.
                }
                else {
                    fTwoFactor = false;
                }
            }

            m_yv1Staff = 35;
            m_yv2Staff = ChordUtil.gc_y2Staff;
            // In multi-style mode these styles sit 8 units lower. The same styles' adjusted
            // positions below are moved up 8, and styles 3 and 5 move their second clef down 8.
            if (m_fMultipleStyles)
            {
                switch (m_iStaffStyle)
                {
                case 1:
                case 4:
                case 6:
                case 14:
                case 23:
                case 24:
                    m_yv1Staff += 8;
                    m_yv2Staff += 8;
                    break;
                }
            }
            float yvStaffHeight = m_yv2Staff;

            // Second-clef positions are computed only for two-clef styles; otherwise m_yv3Staff
            // and m_yv4Staff keep earlier values. The 32-unit shift below is applied after this
            // and does not move them.
            if (m_cClefs > 1)
            {
                m_yv3Staff = YMyStaff1(m_iStaffHighLine - 12, 0);
                float yv = YMyStaff1(m_iStaffHighLine - 20, 0);
                m_yv4Staff = yv;
                yvStaffHeight = yv;
            }
            if (fTwoFactor)
            {
                m_yv1Staff += 32;
                m_yv2Staff += 32;
            }
            m_yv1StaffAdj = m_yv1Staff;
            m_yv2StaffAdj = m_yv2Staff;
            m_yv3StaffAdj = m_yv3Staff;
            m_yv4StaffAdj = m_yv4Staff;
            switch (m_iStaffStyle)
            {
            case 1:
            case 4:
            case 6:
            case 14:
            case 23:
            case 24:
                m_yv1StaffAdj -= 8;
                m_yv2StaffAdj -= 8;
                break;
            case 3:
            case 5:
                m_yv3StaffAdj += 8;
                m_yv4StaffAdj += 8;
                break;
            }
            // If the second clef's bottom came back as -10000, the height falls back to the first
            // clef's bottom.
            if (yvStaffHeight == -10000f)
            {
                yvStaffHeight = m_yv2Staff;
            }
            m_yvLyricTop = m_yv2Staff + 23;

            // When printing a single-clef staff with lyrics, lyrics are pushed down by as much as
            // the lowest laid-out note extends below the staff's low note. If that would place
            // them above the staff bottom, the default of m_yv2Staff + 23 is used instead.
            if (m_cClefs == 1 && m_fDrawLyrics && m_fToPrinter)
            {
                int iLowNote = m_iStaffLowNote;
                float yOutlet = YMyStaff1(iLowNote, 0);
                if (m_yvLayoutBottomNote > yOutlet)
                {
                    int iStaffLowNote = m_iStaffLowNote;
                    float ymystaffOutlet = YMyStaff1(iStaffLowNote, 0);
                    float ySlidingOutlet = m_yvLayoutBottomNote - ymystaffOutlet;
                    float yLyricTop = ySlidingOutlet + m_yvLyricTop;
                    m_yvLyricTop = yLyricTop;
                    if (yLyricTop < m_yv2Staff)
                    {
                        m_yvLyricTop = m_yv2Staff + 23;
                    }
                }
            }

            // The total height adds 29 units below the lowest staff line.
            m_yvStaffHeight = yvStaffHeight + 29;
        }
        #endregion

        /// <summary>
        /// Returns the highest scan tick across this view and every chained alternate view. A view
        /// at end of notes holds -1, so the result is never below 0.
        /// </summary>
        int TicksMaxScannedAllViews()
        {
            int ticksMax = 0;
            ViewStaff ps = m_viewAlt;
            if (ps != null) {
                ticksMax = ps.TicksMaxScannedAllViews();
            }
            {
                int t = m_ticksEvScan;
                if (t > ticksMax) {
                    ticksMax = t;
                }
            }
            return ticksMax;
        }

        /// <summary>
        /// Prepares this view and every chained alternate view for a shared drawing pass, using the
        /// given canvas, justification and StaffTime. The view is marked non-primary, and
        /// DrawPreamble runs before the justification values are stored. The scan is positioned at
        /// the first event at or after ticksStart. Returns true if this view or any later view has
        /// something to scan.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        bool ScanAltViewInit(int ticksStart, int ticksStopAt, int flagsDrawStaff,
            float xvJustifyLeft, float xScaleJustify, StaffTime stShared, Graphics canvasShared)
        {
            m_fPrimaryView = false;
            m_canvas = canvasShared;
            DrawPreamble(ticksStart, ticksStopAt, flagsDrawStaff, stShared);
            m_xvJustifyLeft = xvJustifyLeft;
            m_xScaleJustify = xScaleJustify;

            ITrack trkSave = m_trk;
            MidiEvent pev;
            if (trkSave != null)
            {
                if (ticksStart == 0) {
                    pev = TrkUtil.TrackFirstEvent1(trkSave);
                }
                else {
                    pev = TrkUtil.TrackFirstEventAtOrAfter1(trkSave, ticksStart);
                }
            }
            else {
                pev = null;
            }

            m_evScan = pev;
            // With no event, the view is marked EndOfNotes and given tick -1 and kind 0xFFFF, so
            // max-tick and kind checks treat it as finished.
            if (pev == null)
            {
                m_flagsDrawStaff |= (int)STAFFFLAG.EndOfNotes;
                m_ticksEvScan = -1;
                m_evkindScan = 0xFFFF;
            }
            else
            {
                int ticks;
                int kind = ((IMidiEvent)pev).GetKind(out ticks);
                m_evkindScan = kind;
                // The scan tick is updated only for events whose kind is not 0xFFFF.
                if (kind != 0xFFFF) {
                    m_ticksEvScan = ((IMidiEvent)m_evScan).GetTicks(out ticks);
                }
            }

            ViewStaff ps = m_viewAlt;
            if (ps != null)
            {
                // Recurses with the same arguments, so all views in the chain are set up with one
                // call.
                m_fDrawViewAlt = ps.ScanAltViewInit(ticksStart, ticksStopAt, flagsDrawStaff,
                    xvJustifyLeft, xScaleJustify, stShared, canvasShared);
            }
            bool f = m_evScan != null || m_fDrawViewAlt;
            return f;
        }
    }
}
