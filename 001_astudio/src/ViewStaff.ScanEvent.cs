/*
 * Drives the event scan behind one drawn line of a staff. DrawPreamble resets every per-line field
 * from the start tick, reads the key, time signature and measure start in effect there, prescans
 * notes and lyrics that began before the left margin, and then calls StaffDraw. ScanEvent consumes
 * the current event in m_evScan and dispatches on its kind to ScanEvent1, BufNote, AddLyric,
 * measure and signature handling, then moves m_evScan on to the next event it cares about.
 * ScanEvent and DrewLastEvent share m_evScan, m_evkindScan and m_ticksEvScan, and treat kind 65535
 * as "no more events". The other methods edit or search the note-attribute array m_rgNoteAttr,
 * whose entries beams and ties refer to by index ("ina").
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsNative;
using AsBase;
using IAddins;



// **********************************************************************
// ViewStaff: viewing a staff = rendering one VIEW of a staff
// In the original A-style, the "view" itself was actually referred to as 
// the "staff". But now we have both A- and B- styles, and lots of things
// get rendered as part of the staff, so it makes sense to call the "staff"
// the "staff", and the "staff as a view" the "staff view": hence ViewStaff.
// This routine is repsonsible primarily for rendering - drawing the staff
// itself, and the notes, stems, ties, etc. on it.

namespace astudio
{
    public partial class ViewStaff : IViewStaffPrint
    {
        /// <summary>
        /// Swaps note-attribute entries ina1 and ina2 while keeping ties and beams pointing at the
        /// same notes. The order is m_sn, then the tie links, then the array itself, then any beam
        /// whose first or last index is one of the two. For example, a beam spanning 5..7 with 7
        /// swapped for 9 ends up spanning 5..9.
        /// </summary>
        private void SwapEntries(int ina1, int ina2)
        {
            m_sn.SwapIna(ina1, ina2);
            // Only entries that have not been drawn yet (from m_inaNextDraw up) have their tie
            // links retargeted.
            for(int ina = m_inaNextDraw; ina < m_cNoteAttrTotal; ina++)
            {
                NOTEATTR[] hpNoteAttrLoc = m_rgNoteAttr;
                int inaTmp = hpNoteAttrLoc[ina].inaTiedToPrev;
                if(inaTmp == ina1)
                    hpNoteAttrLoc[ina].inaTiedToPrev = (short)ina2;
                else if(inaTmp == ina2)
                    hpNoteAttrLoc[ina].inaTiedToPrev = (short)ina1;
            }
            NOTEATTR[] hpNoteAttrLoc2 = m_rgNoteAttr;
            NOTEATTR hpNoteAttr2 = hpNoteAttrLoc2[ina1];
            hpNoteAttrLoc2[ina1] = hpNoteAttrLoc2[ina2];
            hpNoteAttrLoc2[ina2] = hpNoteAttr2;
            for(int iBeam = 0; iBeam < m_cBeams; iBeam++)
            {
                if(m_rgBeam[iBeam].ina1st < 0)  // empty beam
                    continue;
                BEAM_ATTR[] ph = m_rgBeam;
                short ina1St = ph[iBeam].ina1st;
                // A beam is touched only when one of the swapped indices is its first or last
                // entry; indices inside its span do not count.
                if(ina1St != ina1 && ina1St != ina2 &&
                   ph[iBeam].inaLast != ina1 && ph[iBeam].inaLast != ina2)
                    continue;
                // The following checks only ever widen the beam: ina1st can only move down and
                // inaLast can only move up. Each check reads the value the previous check may
                // already have changed. With ina1st 7, ina1 9 and ina2 3, the first test fails and
                // the second sets ina1st to 3.
                if(ina1St > ina1)
                {
                    ph[iBeam].ina1st = (short)ina1;
                }
                if(m_rgBeam[iBeam].ina1st > ina2)
                {
                    ph = m_rgBeam;
                    ph[iBeam].ina1st = (short)ina2;
                }
                if(m_rgBeam[iBeam].inaLast < ina1)
                {
                    ph = m_rgBeam;
                    ph[iBeam].inaLast = (short)ina1;
                }
                if(m_rgBeam[iBeam].inaLast < ina2)
                {
                    ph = m_rgBeam;
                    ph[iBeam].inaLast = (short)ina2;
                }
                // The beam is widened to cover both indices before BeamSet1stLast is called on it.
                BeamSet1stLast(iBeam);
            }
        }
        /// <summary>
        /// Points every undrawn entry that is tied to inaTiePrev at inaNew instead. The new index
        /// is stored as a short.
        /// </summary>
        private void ChangeInaTiePrev(int inaTiePrev, int inaNew)
        {
            for(int ina = m_inaNextDraw; ina < m_cNoteAttrTotal; ina++)
            {
                NOTEATTR[] hpNoteAttrLoc = m_rgNoteAttr;
                if(hpNoteAttrLoc[ina].inaTiedToPrev == inaTiePrev)
                    hpNoteAttrLoc[ina].inaTiedToPrev = (short)inaNew;
            }
        }
        /// <summary>
        /// Resets all per-line drawing and scanning state so a staff line can be drawn starting at
        /// ticksStart, and then draws it with StaffDraw. The resets must come first, because
        /// StaffDraw and the prescan read the key, time signature, measure start and min-note sizes
        /// computed here.
        /// </summary>
        private void DrawPreamble(int ticksStart, int ticksStopAt, int flagsDrawStaff, StaffTime stShared)
        {
            m_xvJustifyLeft = 0.0f;
            m_xScaleJustify = 1.0f;
            m_ticksStart = ticksStart;
            m_ticksLastNoteDrawn = ticksStart;
            m_flagsDrawStaff = flagsDrawStaff;
            m_sigScanned = 0;
            m_evScan = null;
            m_ticksEvScan = -1;
            m_ticksEndOfRest = 0;
            // 65535 is the event kind ScanEvent and DrewLastEvent treat as "no event / end of
            // track".
            m_evkindScan = 65535;
            m_iMeasureKindNext = 1;
            m_ticksEndOfTrack = 0;
            m_tsNumeratorLastDrawn = 0;
            m_iStaffStyleNextBuf = -1;
            m_iStaffStyleNextDraw = -1;
            m_iStaffStyleLastDrawn = -1;
            m_fCommonOrCutTime = false;
            m_fCommonOrCutTimeLastDrawn = false;
            m_iKeyLastDrawn = 0;
            m_xvEndPrevChord = 0.0f;
            m_widthHyphen = 0.0f;
            m_heightLyricText = 0.0f;
            m_xvStartPrevLyric = 0.0f;
            m_xvEndPrevLyric = 0.0f;
            m_xvWidthPrevLyric = 0.0f;
            // Hyphen flags are cleared for the eight lyric lines, 0 through 7.
            for(int lineLyric = 0; lineLyric <= 7; lineLyric++)
                m_rgLyricLine[lineLyric].fHyphenBetweenLyrics = false;
            m_fHyphenBetweenLyrics = false;
            m_inaNextDraw = 0;
            m_inaLastBeam = -1;
            m_fDrewBeyondRightMargin = false;
            float heightLyricTextNom = 18.75f;
            // The nominal lyric height is scaled by the lyric font scale and rounded. A scale of
            // 1.0 gives 19 and a scale of 2.0 gives 38.
            float heightLyricTextRounded = (float)Math.Round((double)(m_scaleLyricFont * heightLyricTextNom));
            m_yvHeightLyricsMaxInit = heightLyricTextRounded;
            m_yvHeightLyricsMax = m_yvHeightLyricsMaxInit;
            // The staff style is looked up at the line start only when m_iLoop is -1; otherwise it
            // is taken from tick 0.
            int ticksMeasureStartVC = ((m_iLoop == -1) ? m_ticksStart : 0);
            SetStaffStyle(TrkUtil.TrackStaffStyleAt(m_iTrackSave, ticksMeasureStartVC));
            int key = TrkUtil.TrackKey1(m_trk, ticksStart);
            m_iKey = key;
            m_iNoteMidStaff = ChordUtil.NoteOfIStaff(m_iStaffMidStaff, key);
            // bDummy only receives an output of TrackTimeSig1 that is not used here.
            int bDummy = 0;
            TrkUtil.TrackTimeSig1(m_trk, ticksStart, ref m_tsNumerator, 
                ref m_tsDenominator, ref m_ticksPerMeasureScan, 
                ref m_ticksMeasurePrev, ref bDummy, ref m_fCommonOrCutTime);
            int nlenGrid = m_nlenGrid;
            // With a grid length set, the measure start is snapped down to a multiple of the grid.
            // For example, a grid of 480 ticks and a start of 1000 give 960.
            if(nlenGrid != 0)
            {
                int ticksGrid = Quantize.TicksOfNlen(nlenGrid);
                m_ticksMeasurePrev = ticksStart - (ticksStart % ticksGrid);
            }
            m_ticksPerMeasureDrawn = m_ticksPerMeasureScan;
            if(m_tsNumerator == 0)      // openEnd: nom beats per measure not set.
                m_ticksMeasurePrev = ticksStart; 
            m_Treb.xvNoteNext = 0.0f;
            m_Treb.xvNotePrev = 0.0f;
            m_Treb.xvNoteEndPrev = 0.0f;
            m_Treb.fPrevUp = false;
            m_Bass.xvNoteNext = 0.0f;
            m_Bass.xvNotePrev = 0.0f;
            m_Bass.xvNoteEndPrev = 0.0f;
            m_Bass.fPrevUp = false;
            // The measure time is set before the per-voice note positions are used.
            SetMeasureTime(m_ticksMeasurePrev);                      
            
            int ticksMeasureRead = m_ticksMeasurePrev;
            m_ticksMeasureRead = ticksMeasureRead;
            // When the line starts in the middle of a measure, both voices treat the line start as
            // the end of their previous note.
            if(ticksMeasureRead != ticksStart)
            {
                m_Treb.ticksOfEndOfNote = ticksStart;
                m_Bass.ticksOfEndOfNote = ticksStart;
            }
            int ticksScanLastMeasureBar = 0;
            // For a line after tick 0, the signature in effect one tick earlier is read into the
            // "last drawn" fields. ticksScanLastMeasureBar is passed in the measure-start slot, so
            // after this call it holds the measure bar before the line rather than ticksStart - 1.
            if(ticksStart > 0)
            {
                ticksScanLastMeasureBar = ticksStart - 1;
                int ticksPerMeasureDummy = 0;
                TrkUtil.TrackTimeSig1(m_trk, ticksScanLastMeasureBar,
                    ref m_tsNumeratorLastDrawn, ref m_tsDenominatorLastDrawn, 
                    ref ticksPerMeasureDummy, ref ticksScanLastMeasureBar, 
                    ref bDummy, ref m_fCommonOrCutTimeLastDrawn);                
            }
            if(m_quant == null)
                m_quant = new Quantize();
            int tq = m_nlenMinNote;
            // The quantizer starts at that earlier measure bar, so quantization lines up with the
            // measure that straddles the left margin. Both of its note-size arguments are the
            // minimum note length.
            m_quant.Init(ticksScanLastMeasureBar, tq, tq, 100/*divPickup*/, 0, 0);
            // There is no stop tick by default. Only the m_flagsType bit 128 path below, when the
            // layout flag is clear, sets a real one.
            m_ticksStopAt = int.MaxValue;
            m_stShared = stShared;			
            // Decorations are reset only when drawing to a visible target and this line does not
            // continue from where the previous line ended.
            if(!m_fToHidden && ticksStart != m_ticksEndPrev)
            {
                m_cDecor = 0;
               if (m_rgEvDecor != null)
                  Array.Clear(m_rgEvDecor, 0, 0);
               m_ubRgDecor = 0;
            }
            m_cImgSave = -1;
            m_ticksPlayNotesPrev = int.MaxValue;
            m_fGotOneWholeMeasure = false;
            {
                // When bit 0x10000000 of the draw flags is set, the layout extents start from the
                // y positions of the highest and lowest staff lines.
                if ((m_flagsDrawStaff & 268435456) != 0)
                {
                    m_yvHeightChordLabels = 0;
                    int line = m_iStaffHighNote;
                    float yvY = YMyStaff1(line, 0);
                    m_yvLayoutTop = yvY;
                    line = m_iStaffLowNote;
                    float yvYY = YMyStaff1(line, 0);
                    m_yvLayoutBottom = yvYY;
                    m_yvLayoutBottomNote = yvYY;
                    m_yvLayoutTempoTop = m_yvLayoutTop;
                }
                else if((m_flagsType & 128) != 0)
                    m_ticksStopAt = ticksStopAt;
            }
            // m_sn is told that a new line is starting before any notes are buffered into it.
            m_sn.StartLine();
            // With m_flagsType bit 128, image saving starts at 0 instead of the -1 set above, and
            // rollback counters are cleared.
            if((m_flagsType & 128) != 0)
            {
                m_cImgSave = 0;
                m_ticksRollback = 0;
                m_cImgRollback = 0;
            }
            if(m_pformTrkStaff != null)
                m_canvas.FillRectangle(m_brushBg, m_rcView);
            // m_nlenMinNote must be a valid NLEN() ...
            int ticksMinNote = SeqMgr.TicksPerQNote() / (1 << (m_nlenMinNote - 2));
            // The shift turns the NLEN into a tick length. With 480 ticks per quarter, an NLEN of
            // 2 gives 480 and an NLEN of 4 gives 480 / 4 = 120; the half value is kept alongside.
            m_ticksMinNote = ticksMinNote;
            m_ticksMinNote2 = ticksMinNote / 2;
            // This is the smallest tuplet length. With 480 ticks per quarter and an NLEN of 4, it
            // is 480 * 16 / 16 / 5 = 96. It is clamped to at least 1 so the later comparisons and
            // divisions have a positive floor.
            int ticksMinNoteTuplets = SeqMgr.TicksPerQNote() * 16 / 
                (1 << m_nlenMinNote) / 5;
            m_ticksMinNoteTuplets = ticksMinNoteTuplets;
            if(ticksMinNoteTuplets <= 0)
                m_ticksMinNoteTuplets = 1;
            // Both recorders are initialized with the view width and horizontal zoom before
            // drawing. The shared one is set up only by the primary view.
            m_st.RecordInit(m_pform, (int)m_xvWidth, m_zoomX, false);
            if(m_fPrimaryView)
                m_stShared.RecordInit(m_pform, (int)m_xvWidth, m_zoomX, (m_pformTrkStaff != null));
            
            // StaffDraw runs only after all of the state above is in place.
            StaffDraw();
            // When form 19 is loaded, the first note position is pushed to at least 11 units past
            // that form's left extent, and the controller window starts 10 units before the first
            // note. For example, an extent of 50 with xvNoteNext 40 moves xvNoteNext to 61, so the
            // window starts at 51.
            if(m_pformTrkStaff != null && PageMgr.IsFormLoaded(19))
            {
                Autom autom = (Autom)PageMgr.FormOf(19);
                float xvLeft = autom.MinLeftExtent();
                if(xvLeft > m_Treb.xvNoteNext - 10)
                    SetStaffXvNoteNext(xvLeft + 11);
                
                m_xvLeftControllerWin = m_Treb.xvNoteNext - 10;
                autom.SetDataExtent((int)m_xvLeftControllerWin, (int)(m_rcView.Left + m_rcView.Width));
            }
            else
                m_xvLeftControllerWin = 0.0f;
            // For a view tied to a track, note, lyric and beam counts are zeroed, because beams
            // index into m_rgNoteAttr. Notes held over the margin are then prescanned and the
            // buffer flushed from 0.
            if(m_iTrackSave > 0)
            {
                // page refresh & no animation, clean off old piano roll image.
                if(m_imgPitchDragRestore != null)
                    m_imgPitchDragRestore = null;
                if(m_imgPitchDragRestoreAcc != null)
                    m_imgPitchDragRestoreAcc = null;
                m_xvTicksLastDrawn =  -1.0f;
                // beams depend on this array, so we must initialize it.
                m_cNoteAttrTotal = 0;
                m_cNoteAttrSorted = 0;
                m_cLyrics = 0;
                m_iLyricConsume = 0;
                if(m_cBeams != 0)
                {
                    ErrMgr.DebugAssertFalseUlc(1600);
                    m_cBeams = 0;
                }
                if(m_cNoteAttrTotal != 0)
                {
                    ErrMgr.DebugAssertFalseUlc(1601);
                    m_cNoteAttrTotal = 0;
                }
                PreScanForQuantitization();
                m_fAtRightMargin = false;
                BufFlush(0, false);

            }
        }
        /// <summary>
        /// Seeds the line with notes that started before ticksStart and are still sounding, and
        /// with the lyrics just before it. The scan window opens three quarters of a minimum note
        /// before the line. For example, a start of 960 with a 120-tick minimum note begins at 870;
        /// a start of 0 gives a negative tick, so nothing is prescanned.
        /// </summary>
        private void PreScanForQuantitization()
        {
            int ticksx = m_ticksStart;
            int ticksMinus = ticksx - m_ticksMinNote * 3 / 4;
            if(ticksMinus < 0 || ticksx == 1000000)
                return;
            // PRESCAN TO QUANTITIZE.
            int iScanNote = -1;
            MidiEvent ev;
            if(m_trk != null)
                ev = (ticksMinus == 0) ? TrkUtil.TrackFirstEvent1(m_trk) : TrkUtil.TrackFirstEventAtOrAfter1(m_trk, ticksMinus);
            else
                ev = null;
            MidiEvent evStateScan = ev;
            if(ev == null)
                return;
            // If the first event in the window is a note off, or a kind-13 sequencer-specific
            // event, and it falls at least one minimum note after the line start, that pitch is
            // buffered at the left margin from one minimum note before the line up to the event.
            // The loop below then skips that pitch.
            if(ev.GetKind(out int _) == 32768 || TrkUtil.IsSeqSpecificEvent(ev, 13))
            {
                if(ev.GetTicks(out int _) >= m_ticksMinNote + m_ticksStart)
                {
                    iScanNote = TrkUtil.NoteOfEvent(ev);
                    BufNoteAtLeftMargin(iScanNote, m_ticksStart - m_ticksMinNote, 
                        ev.GetTicks(out int _));
                }
            }
            // Each of the 128 pitches that went down before the line start is checked for its
            // matching note off. Only notes lasting at least one minimum note into the line are
            // buffered at the margin.
            for(int iNote = 0; iNote < 128; iNote++)
            {
                int ticks1 = ev.TicksNoteDown((short)iNote);
                if(ticks1 < 0 || ticks1 >= m_ticksStart || iNote == iScanNote)
                    continue;
                MidiEvent evOff = TrkUtil.EvMatchingNoteOff1(ev, iNote);
                if((evOff == null) || evOff.GetTicks(out int _) < m_ticksMinNote + m_ticksStart)
                    continue;
                BufNoteAtLeftMargin(iNote, ticks1, evOff.GetTicks(out int _));
            }
            // Events from the window start up to the line start are replayed. Note-ons with a
            // nonzero second parameter are reported to m_sn, and lyrics are collected. A continue
            // inside this do-while still runs the while condition, so the event is advanced.
            do
            {
                int kind = evStateScan.GetKind(out int _);
                if(kind == 65535 || evStateScan.GetTicks(out int _) >= m_ticksStart)
                    break;
                if(kind == 36864)
                {
                    if(evStateScan.GetP2(out int _) > 0)
                    {
                        int iNote = evStateScan.GetP1(out int _);
                        m_sn.NoteOnJustBeforeCurrentLine(iNote, evStateScan.GetTicks(out int _));
                    }
                }
                else
                {
                    // Types 0xff01 and 0xff05 are the MIDI text and lyric meta events. A lone CR
                    // or LF is skipped.
                    if(m_fDrawLyrics)
                    {
                        if((kind == 0xff01) || (kind == 0xff05))
                        {
                            string lyric = TrkUtil.LyricOfEvent(evStateScan);
                            // Some devices send LF; some send CR for a line feed.
                            if(lyric.Length == 1 &&
                                (lyric == AsBase.StrUtl.Str(13) ||
                                lyric == AsBase.StrUtl.Str(10)))
                                continue;
                            AddLyric(true, lyric, evStateScan.GetTicks(out int _));
                            continue;
                        }
                    }
                    // Sequencer-specific kind 22 carries lyric text after a three-character
                    // prefix. It is added with false, unlike the meta lyrics above.
                    if(kind == 0xff7f)
                    {
                        MidiEvent ev0 = evStateScan;
                        if(ev0 != null && ev0.SeqSpecificKind() == 22)
                        {
                            string lyric = evStateScan.GetStringParam(out int _).Substring(3);                            
                            AddLyric(false, lyric, evStateScan.GetTicks(out int _));
                        }
                    }
                }
            }
            while(TrkUtil.EvAdvanceToNextEvent(ref evStateScan) && evStateScan != null);
        }
        
        /// <summary>
        /// Reports true when there is no current scan event. Otherwise it reports true only if the
        /// scan has reached kind 65535 and every undrawn sorted entry has iMeasureKind 1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool DrewLastEvent()
        {
            if(m_evScan != null)
            {
                if(m_evkindScan != 65535)
                    return false;
                for(int ina = m_inaNextDraw; ina < m_cNoteAttrSorted; ina++)
                {
                    NOTEATTR[] hpNoteAttrLoc = m_rgNoteAttr;
                    if(hpNoteAttrLoc[ina].iMeasureKind != 1)
                        return false;
                }
            }
            return true;
        }
        // Draw arcs that start before this line but end on the
        // end of this line, for each visible note.
        private void DrawTiesAtRightMargin()
        {
            // Returns unless m_inaNextDraw points just past at least one drawn entry that lies
            // inside both the allocated and the sorted range.
            if((m_inaNextDraw <= 0) || (m_inaNextDraw > m_ubRgNoteAttr) ||
                (m_inaNextDraw > m_cNoteAttrSorted))
                return;
            // A tie is drawn to the margin for each pitch m_sn reports as on that started no later
            // than the last drawn entry.
            for(int pitch = 0; pitch < 128; pitch++)
            {
                StaffNotes sn = m_sn;
                if(sn.IsNoteOn(pitch) && sn.TicksNoteStarted(pitch) <= 
                    m_rgNoteAttr[m_inaNextDraw - 1].ticksDrawn)
                    DrawTieAtRightMargin(pitch);
            }
        }
        /// <summary>
        /// Draws a tie to the right margin for one pitch. It looks backward from the last drawn
        /// entry for the most recent entry with that pitch, and does nothing if m_sn has no index
        /// for it or no such entry exists.
        /// </summary>
        private void DrawTieAtRightMargin(int iNote)
        {
            if(m_sn.Ina(iNote) >= 0)
            {
                int ina = m_inaNextDraw - 1;
                if(ina >= 0)
                {
                    NOTEATTR[] hpNoteAttrLoc = m_rgNoteAttr;
                    while(ina >= 0 && hpNoteAttrLoc[ina].iNote != iNote)
                        ina--;
                    if(ina >= 0)
                        ArcWide(ina, -1, 0);
                }
            }
        }
        /// <summary>
        /// Fills the render tick array, passing the array together with its allocated size and
        /// count so they can be updated.
        /// </summary>
        private void FillRgTicks()
        {
            FillRgTicks1(ref m_rgTicksRender, ref m_ubRgTicksRender, ref m_cRgTicksRender);
        }
        /// <summary>
        /// Handles the current scan event and then leaves m_evScan on the next event of interest.
        /// When there is no event or its kind is 65535, it sets bit 1 of m_flagsDrawStaff to mark
        /// the track as finished and returns.
        /// </summary>
        private void ScanEvent()
        {
            MidiEvent ev0;
            ev0 = m_evScan;
            if(ev0 == null || m_evkindScan == 65535 )
            {
                m_flagsDrawStaff |= 1;
                return;
            }
            int ticksEv0 = ev0.GetTicks(out int _);
            int evkindScan0 = m_evkindScan; // local hp variable accesses.
            int iTrkEv0 = m_evScan.GetIndex(out int _);
            // false when the scanned event has already been consumed.
            bool fAdvance = true;
            
            // Sequencer-specific events are dispatched on their own sub-kind. Their parameters
            // come from the string parameter, starting after a three-character prefix.
            if(evkindScan0 == 0xff7f)
            {
                switch(m_evScan.SeqSpecificKind())
                {
                // A kit note is first ended as a note off at its own tick, so a still-sounding
                // copy of that pitch does not overlap the new one. The method stops if that sets
                // the end flag.
                case 13:  // kit note
                    int iNoteRaw = AsBase.StrUtl.IffIn(m_evScan.GetStringParam(out int _), 3);
                    int iNoteStaff = MapPercNoteRawToStaff(iNoteRaw);
                    if((m_flagsDrawStaff & 2) == 0)
                        m_xvMeasurePrev = XVNoteNextStaff();
                    ScanEvent1(iNoteStaff, iNoteRaw, ticksEv0, -2, -1, 0, true);
                    if((m_flagsDrawStaff & 1) != 0)
                        return;
                    // The duration, note flags and any lyrics attached to the note are read before
                    // the scan position is refreshed.
                    int durNote1 = TrkUtil.NoteDuration(m_evScan);
                    _ = m_evScan.State;
                    string pszPrereadLyric1 = null;
                    string pszPrereadLyricLy1 = null;
                    int iNote0 = TrkUtil.GetNoteFlagsAndLyricEv(0, m_evScan, 
                        ref pszPrereadLyric1, 
                        ref pszPrereadLyricLy1);
                    // The scan kind and tick are re-read here, and fAdvance is cleared below, so
                    // this branch does not take the general advance step.
                    ev0 = m_evScan;
                    if(ev0 == null)
                    {
                        m_ticksEvScan = -1;
                        m_evkindScan = 65535;
                    }
                    else
                    {
                        int t0 = ev0.GetKind(out int _);
                        m_evkindScan = t0;
                        if(t0 != 65535)
                            m_ticksEvScan = m_evScan.GetTicks(out int _);
                    }
                    // The note is handled as a tie break. Its lyrics are added after it at the
                    // note's tick.
                    ScanEvent1(iNoteStaff, iNoteRaw, ticksEv0, durNote1, iTrkEv0, iNote0, true);
                    if(!string.IsNullOrEmpty(pszPrereadLyric1))
                    {
                        AddLyric(true, pszPrereadLyric1, ticksEv0);
                    }
                    if(!string.IsNullOrEmpty(pszPrereadLyricLy1))
                    {
                        AddLyric(false, pszPrereadLyricLy1, ticksEv0);
                    }
                    fAdvance = false;
                    break;
                    
                // Nothing is drawn for hidden or printer targets. Otherwise a quarter-note-long
                // entry is buffered whose pitch value is offset by 256, which puts it above the
                // 0..127 range ScanEvent1 accepts.
                case 31:
                    if(m_fToHidden || m_fToPrinter)
                        break;
                    int y9ffx = AsBase.StrUtl.I3fffIn(TrkUtil.EvStringParm(m_evScan), 3);
                    int ticksPerQNote = SeqMgr.TicksPerQNote();
                    BufNote(y9ffx + 256, y9ffx + 256, ticksEv0, ticksPerQNote, 0, iTrkEv0, false, false);
                    break;
                case 10: // SPRest
                    m_ticksEndOfRest = ticksEv0;
                    break;
                // The parameter picks a measure-kind bit: 0 gives 2, 1 gives 4, 21 gives 32 (only
                // after the line start), 31 gives 8 and 19 gives 16. Any other value is kept as a
                // decoration instead.
                case 23:
                case 26:
                    int ix = AsBase.StrUtl.IffIn(m_evScan.GetStringParam(out int _), 3);
                    int iMeasureKind;
                    if(ix == 0)
                        iMeasureKind = 2;
                    else if(ix == 1)
                        iMeasureKind = 4;
                    else if(ix == 21)
                    {
                        if(ticksEv0 <= m_ticksStart)
                            break;
                        iMeasureKind = 32;
                    }
                    else if(ix == 31)
                        iMeasureKind = 8;
                    else if(ix == 19)
                        iMeasureKind = 16;
                    else
                    {
                        DecorAppendEv();
                        break;
                    }
                    int ticksStart1 = m_ticksStart;
                    // On a line that does not start at 0, markers at or before the start are
                    // ignored, except for kind 2.
                    if(ticksStart1 != 0 && ticksEv0 <= ticksStart1 && iMeasureKind != 2)
                        break;
                    // 38 is the mask of kinds 2, 4 and 32. A kind outside it clears bits 2 and 4
                    // first. The kind is then merged, keeping only the masked bits. For example,
                    // from the initial value 1, kind 8 gives 8 and kind 4 gives 4, so bit 1 is
                    // dropped either way.
                    if((iMeasureKind & ~38) != 0)
                        m_iMeasureKindNext &= ~6;
                    m_iMeasureKindNext = (m_iMeasureKindNext & 38) | iMeasureKind;
                    if(0 == m_tsNumerator) // Openend notation.
                    {
                        m_ticksMeasureRead = ticksEv0;
                        m_ticksMeasurePrev = ticksEv0;
                        m_flagsDrawStaff |= 64;
                    }
                    // The measure is buffered immediately only when the marker sits exactly at the
                    // line start.
                    if(ticksEv0 != ticksStart1)
                        break;
                    BufMeasure(ticksEv0);
                    break;
                // A kind-24 marker resets the measure start and sets flag 64 when its tick is
                // below one measure length and differs from the current measure start.
                case 24:
                    if(ticksEv0 < m_ticksPerMeasureScan &&
                        ticksEv0 != m_ticksMeasureRead)
                    {
                        m_flagsDrawStaff |= 64;
                        m_ticksMeasureRead = ticksEv0;
                        m_ticksMeasurePrev = ticksEv0;
                    }
                    break;
                // The staff style found here applies to the next buffered material.
                case 49:
                    m_iStaffStyleNextBuf = AsBase.StrUtl.IffIn(
                        m_evScan.GetStringParam(out int _), 3);
                    break;
                case 22:
                    string lyricSeqSpecific = m_evScan.GetStringParam(out int _).Substring(3);                    
                    AddLyric(false, lyricSeqSpecific, m_ticksEvScan);
                    break;
                }
            }
            else if(evkindScan0 == 36864)
            {
                // A note on reads its duration, flags and lyrics the same way the kit note does,
                // but without the preceding note off and with tie break false.
                MidiEvent ev1 = m_evScan;
                int iNoteRaw1 = ev1.GetP1(out int _);
                int iNoteStaff1 = MapPercNoteRawToStaff(iNoteRaw1);
                if((m_flagsDrawStaff & 2) == 0)
                    m_xvMeasurePrev = XVNoteNextStaff();
                int durNote3 = TrkUtil.NoteDuration(m_evScan);
                _ = m_evScan.State;
                string pszPrereadLyric2 = null;
                string pszPrereadLyricLy3 = null;
                int iNote2 = TrkUtil.GetNoteFlagsAndLyricEv(0/*note*/, m_evScan, 
                    ref pszPrereadLyric2, 
                    ref pszPrereadLyricLy3);
                ev1 = m_evScan;
                if(ev1 == null)
                {
                    m_ticksEvScan = -1;
                    m_evkindScan = 65535;
                }
                else
                {
                    int note = ev1.GetKind(out int _);
                    m_evkindScan = note;
                    if(note != 65535)
                        m_ticksEvScan = m_evScan.GetTicks(out int _);
                }
                ScanEvent1(iNoteStaff1, iNoteRaw1, ticksEv0, durNote3, 
                    iTrkEv0, iNote2, false);
                
                if(!string.IsNullOrEmpty(pszPrereadLyric2))
                {
                    AddLyric(true, pszPrereadLyric2, ticksEv0);
                }
                if(!string.IsNullOrEmpty(pszPrereadLyricLy3))
                {
                    AddLyric(false, pszPrereadLyricLy3, ticksEv0);
                }
                fAdvance = false;
            }
            else if(evkindScan0 == 32768)
            {
                // A note off is passed to ScanEvent1 with duration -2.
                int iNoteRaw2 = ev0.GetP1(out int _);
                ScanEvent1(MapPercNoteRawToStaff(iNoteRaw2), iNoteRaw2, ticksEv0, 
                    -2, -1, 0, false);
            }
            else
            {
                // Only the text and lyric meta types are treated as lyrics, and only when lyrics
                // are drawn. A lone CR or LF is not a lyric.
                if(m_fDrawLyrics && ((evkindScan0 == 0xff01) || (evkindScan0 == 0xff05)))
                {
                    string pszEvent = TrkUtil.LyricOfEvent(m_evScan);
                    // Some send CR; some send LF for a line feed.
                    if(!(pszEvent.Length == 1 &&
                        (pszEvent == AsBase.StrUtl.Str(13) ||
                        pszEvent == AsBase.StrUtl.Str(10))))
                        AddLyric(true, pszEvent, m_ticksEvScan);
                }
                else if(evkindScan0 == 0xff58)
                {
                    // A time signature counts only if it falls a whole number of measures after
                    // the measure start. Byte 0 holds the numerator and byte 1 the power-of-two
                    // denominator. For example, 3/4 packs as (3 << 8) | 4 = 772.
                    if((ticksEv0 - m_ticksMeasurePrev) % m_ticksPerMeasureScan == 0)
                    {
                        var timeSigEvStr = m_evScan.GetStringParam(out int _);
                        int iNumtr = AsBase.StrUtl.IffIn(timeSigEvStr, 0);
                        int denoStr = 1 << AsBase.StrUtl.IffIn(timeSigEvStr, 1);
                        
                        m_sigScanned |= (iNumtr << 8) | denoStr ;
                        if(ticksEv0 == m_ticksStart)
                            BufScannedSigAllViews(ticksEv0);
                    }
                }
                else if(evkindScan0 == 0xff59)
                {
                    if((ticksEv0 - m_ticksMeasurePrev) % m_ticksPerMeasureScan == 0)
                    {
                        int keyBits = TrkUtil.KeyOfKeySigEvent(m_evScan);
                        // A key signature is recorded only when it differs from the current key,
                        // stored as key + 8 from bit 16 up. For example, key 2 gives 10 << 16.
                        if(keyBits != m_iKey)
                            m_sigScanned |= (keyBits + 8) << 16;
                        if(ticksEv0 == m_ticksStart)
                            BufScannedSigAllViews(ticksEv0);
                    }
                }
            }
            // The event is advanced only when the branch did not already move past it and the end
            // flag is not set.
            if(fAdvance)
            {
                if((m_flagsDrawStaff & 1) != 0)
                    return;
                TrkUtil.EvAdvanceToNextEvent(ref m_evScan);
            }
            // skip channel events other than notes.
            do
            {
                MidiEvent ev = m_evScan;
                if(ev == null)
                {
                    m_ticksEvScan = -1;
                    m_evkindScan = 65535;
                    return;
                }
                int evkind = ev.GetKind(out int _);            
                m_evkindScan = evkind;
                if(evkind == 65535)
                    return;
                m_ticksEvScan = m_evScan.GetTicks(out int _);
                int t1 = m_evkindScan;
                // Kinds from 40960 to 61439 (0xA000-0xEFFF) are channel events other than note on
                // (36864) and note off (32768), so they are skipped. Any other kind stops the scan
                // and becomes the next event.
                if(t1 < 40960 || t1 >= 61440)
                    return;
                TrkUtil.EvAdvanceToNextEvent(ref m_evScan);
            }
            while(true);
        }
        /// <summary>
        /// Maps a raw MIDI note to its staff position through the percussion map, if there is one.
        /// A note the map cannot place comes back negative and is drawn at 60. Without a map, the
        /// note is returned unchanged.
        /// </summary>
        private int MapPercNoteRawToStaff(int iNoteRaw)
        {
            int iNoteStaff = iNoteRaw;
            PercMap percMap = m_percMap;
            if(percMap != null)
            {
                byte drum = 0;
                iNoteStaff = percMap.StaffNoteOfMidiNote(iNoteRaw, ref drum);
                if(iNoteStaff < 0)
                    iNoteStaff = 60;
            }
            return iNoteStaff;
        }
        /// <summary>
        /// The reverse mapping goes from staff position to drum and then to that drum's MIDI note.
        /// Without a map, the note is returned unchanged.
        /// </summary>
        private int MapPercNoteStaffToRaw(int iNoteStaff)
        {
            int iNoteRaw = iNoteStaff;
            PercMap percMap = m_percMap;
            if(percMap != null)
            {
                iNoteRaw = percMap.MidiNoteOfDrum(percMap.DrumOfStaffNote(iNoteStaff));
            }
            return iNoteRaw;
        }
        private void ScanEndOfRest(int ticksNote)    {}

        /// <summary>
        /// Registers a note on or off with m_sn and buffers its drawable part. A duration of -2
        /// means a note off, and pitches outside 0..127 are ignored.
        /// </summary>
        private void ScanEvent1(int iNote, int iNoteRaw, int ticksEv, int durNote, 
                                       int iTrkEv, int flagsEv, [MarshalAs(UnmanagedType.U1)]bool fTieBreak)
        {
            if(durNote != -2)   // -2 marks a note off.
            {
                // The unsigned cast rejects negative values and values above 127 in a single
                // comparison.
                if((uint)(iNote) <= 127 )
                {
                    int ticksThenStart = m_ticksMeasureRead;
                    int ticksLim = ticksThenStart + m_ticksPerMeasureScan;
                    int ticksEnd = ticksEv + durNote;
                    // A note that runs past the end of the current measure is split there, unless
                    // the staff has no measures. W is the part inside the measure and E is the
                    // part after the bar.
                    if(ticksEnd > ticksLim && !HasNoMeasures())
                    {
                        // the note crosses the end of the measure: split it.
                        int ticksW = ticksLim - ticksEv;
                        int ticksE = ticksEnd - ticksLim;
                        int minNote = m_ticksMinNoteTuplets;
                        // If both parts are shorter than the tuplet minimum but the whole note is
                        // not, the full length goes to the larger part. For example, with a
                        // minimum of 96 and a bar at 1920, a 100-tick note at 1860 gives W 60 and
                        // E 40, so W becomes 100 and E 0.
                        if(ticksE < minNote && ticksW < minNote && durNote >= minNote)
                        {
                            if(ticksE > ticksW)
                            {
                                ticksE = ticksW + ticksE;
                                ticksW = 0;
                            }
                            else
                            {
                                ticksW = ticksE + ticksW;
                                ticksE = 0;
                            }
                        }
                        // The note is kept sounding past the bar only when the carried-over part
                        // is long enough to draw.
                        if(ticksE >= minNote)
                            m_sn.NoteOn(iNote, ticksEv, ticksEnd, fTieBreak);
                        // When too little of the note lies inside this measure, it is recorded as
                        // starting before the measure and nothing is buffered now. Otherwise only
                        // the in-measure part is buffered.
                        if(ticksW < m_ticksMinNoteTuplets)
                        {
                            m_sn.NoteStartedBeforeMeasure(iNote, iTrkEv, fTieBreak);
                            return;
                        }
                        durNote = ticksW;
                    }
                    else
                        m_sn.NoteOn(iNote, ticksEv, ticksEnd, fTieBreak);
                    // Very short notes are lengthened to the tuplet minimum so they can be drawn.
                    if(durNote > 0)
                    {
                        int ticksMinNoteTuplets = m_ticksMinNoteTuplets;
                        if(durNote < ticksMinNoteTuplets)
                            durNote = ticksMinNoteTuplets;
                        BufNote(iNoteRaw, iNote, ticksEv, durNote, flagsEv, iTrkEv, fTieBreak, true);
                        // With m_flagsType bit 8, a second copy of the note is buffered one octave
                        // lower.
                        if((m_flagsType & 8) != 0)
                            BufNote(iNoteRaw, iNote - 12, ticksEv, durNote, flagsEv, iTrkEv, fTieBreak, true);
                    }
                }
            }
            else
            {
                // note off
                if((uint)(iNote) <= 127)
                    m_sn.NoteOff(iNote, ticksEv, fTieBreak);
            }
        }
        /// <summary>
        /// Finds the single note entry inside the selected tick range. It returns -1 when none is
        /// found and -2 when more than one is. An empty range (start equal to end) is turned into a
        /// point selection by setting m_ticksSelEnd to -1.
        /// </summary>
        private int INoteAttrSelected()
        {
            int ina, tickSmall, tickBig;
            NOTEATTR[] hpNoteAttrLoc;
            int inaSel = -1;
            int ticksSelStart = m_ticksSelStart;
            if(ticksSelStart == m_ticksSelEnd)
                m_ticksSelEnd = -1;
            int ticksSelEnd = m_ticksSelEnd;
            if(ticksSelEnd == -1)
            {
                tickSmall = ticksSelStart;
                tickBig = ticksSelStart;
            }
            else if(ticksSelStart > ticksSelEnd)
            {
                tickSmall = ticksSelEnd;
                tickBig = ticksSelStart;
            }
            else
            {
                tickSmall = ticksSelStart;
                tickBig = ticksSelEnd;
            }
            // Only entries with iMeasureKind 0 are considered. The scan stops at the first entry
            // drawn after the range end, and only entries whose event is the note-on event itself
            // are counted.
            for(ina = 0; ina < m_cNoteAttrSorted; ina++)
            {
                hpNoteAttrLoc = m_rgNoteAttr;
                if(hpNoteAttrLoc[ina].iMeasureKind != 0)
                    continue;
                int tickv;
                if((tickv = hpNoteAttrLoc[ina].ticksDrawn) > tickBig)
                    break;
                if(tickv < tickSmall || hpNoteAttrLoc[ina].iTrkEv != hpNoteAttrLoc[ina].iTrkEvNoteOn)
                    continue;
                if(inaSel != -1)
                {
                    inaSel = -2; // ambiguous - more than one selected.
                    break;
                }
                inaSel = ina;
            }
            return inaSel;
        }
        /// <summary>
        /// Hit-tests a point against note heads within 10 units on both axes and picks the closest
        /// one by whole-number distance. When lyrics are drawn and y falls in the band 18 to 43
        /// units below m_yv2Staff, it also tracks the note nearest in x.
        /// </summary>
        private unsafe int INoteAttrOfXY(float xv, float yv, bool* fLyricOnly)
        {
            *fLyricOnly = false;
            int ina;
            float foo, bar;
            int inaSel = -1;
            int distMinHit = 10000;
            int distMinyLy = 10000;
            int inaSelLy = -1;
            for(ina = 0; ina < m_cNoteAttrSorted; ina++)
            {
                NOTEATTR[] hpNoteAttrLoc = m_rgNoteAttr;
                if(hpNoteAttrLoc[ina].iMeasureKind != 0)
                    continue;
                foo = Math.Abs(xv - hpNoteAttrLoc[ina].xvNotehead);
                bar = Math.Abs(yv - m_rgNoteAttr[ina].yvNotehead);
                if(m_fDrawLyrics && yv >= m_yv2Staff + 18 && yv <= m_yv2Staff + 43)
                    if(foo < distMinyLy)
                    {
                        distMinyLy = (int)foo;
                        inaSelLy = ina;
                    }
                if(foo < 10.0f)
                {
                    if(bar < 10.0f)
                    {
                        int distanceSq = (int)Math.Sqrt((double)(bar * bar + foo * foo));
                        if(distanceSq < distMinHit)
                        {
                            inaSel = ina;
                            distMinHit = distanceSq;
                        }
                    }
                }
            }
            // The lyric candidate is used only when no note head was hit and the selection range
            // is not empty. In that case fLyricOnly tells the caller that only the lyric matched.
            if(inaSel == -1 && m_ticksSelEnd != m_ticksSelStart)
            {
                inaSel = inaSelLy;
                if(inaSelLy != -1)
                    *fLyricOnly = true;
            }
            return inaSel;
        }
        /// <summary>
        /// Searches the sorted entries in order for the one whose note-on index matches the event's
        /// index. If none matches, it raises debug assert 1245 and returns -1.
        /// </summary>
        private int INoteAttrOfEvent(MidiEvent ev)
        {
            // m_cNoteAttrTotal can have non-note events, where iTrkEvNoteOn is NEG1.
            _ = ev.State;
            _ = m_trk.Version;
            int iTrkEv = ev.GetIndex(out int _);
            for(int ina = 0; ina < m_cNoteAttrSorted; ina++)
            {
                NOTEATTR[] hpNoteAttrLoc = m_rgNoteAttr;
                if(hpNoteAttrLoc[ina].iTrkEvNoteOn == iTrkEv)
                    return ina;
            }
            ErrMgr.DebugAssertFalseUlc(1245);
            return -1;
        }
        /// <summary>
        /// Walks backward to the last entry whose quantized tick is not after ticks. It returns -1
        /// if there is none; for example, quantized ticks 0, 240 and 480 with ticks 300 give 1.
        /// With fExamineRawTimesToo, an entry that was quantized later but whose raw tick is not
        /// after ticks also stops the search.
        /// </summary>
        private int INoteAttrOfTicksHigh(int ticks, [MarshalAs(UnmanagedType.U1)]bool fExamineRawTimesToo)
        {
            int ina;
            for(ina = m_cNoteAttrSorted - 1; ina >= 0; ina--)
            {
                NOTEATTR[] hpNoteAttrLoc = m_rgNoteAttr;
                int ticksThisNote = hpNoteAttrLoc[ina].ticksQ;
                if(ticksThisNote > ticks)
                {
                    if(fExamineRawTimesToo)
                        if(hpNoteAttrLoc[ina].ticksNoteRaw <= ticks)
                            break;
                    continue; // else keep
                }
                break;
            }
            return ina;
        }
        /// <summary>
        /// Returns the first note entry whose quantized or raw tick is at or after ticks. Non-note
        /// entries are skipped, and m_cNoteAttrSorted is returned when no entry qualifies.
        /// </summary>
        private int INoteAttrOfTicksLow(int ticks)
        {
            int ina;
            int cna = m_cNoteAttrSorted;
            for(ina = 0; ina < cna; ina++)
            {
                NOTEATTR[] hpNoteAttrLoc = m_rgNoteAttr;
                if(hpNoteAttrLoc[ina].iMeasureKind != 0)
                    continue;
                if(hpNoteAttrLoc[ina].ticksQ >= ticks ||
                    hpNoteAttrLoc[ina].ticksNoteRaw >= ticks)
                    break;
            }
            return ina;
        }
    }
}
