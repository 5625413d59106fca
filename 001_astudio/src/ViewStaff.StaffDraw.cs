/*
 * Draws the opening parts of a music staff view and manages the buffer of note attributes behind
 * it. Clefs, key and time signatures, staff lines, rests and dots are laid out from left to right.
 * Each drawing step reads and then advances a running x position for each clef (m_Treb.xvNoteNext
 * and m_Bass.xvNoteNext). Rest placement also reads the shared tick-to-x table in m_stShared, so
 * that both clefs line up at the same time positions. The margin tests set m_fAtRightMargin once
 * the next position plus the end padding passes the view width. m_rgNoteAttr holds a sorted prefix
 * followed by appended entries; it grows in chunks, and its stored event indices shift when events
 * are inserted into the track.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PAGEID = astudio.PageMgr.PageId;
using AsBase;
using AsNative;
using SJ = AsBase.StrJustify;
namespace astudio
{
    public partial class ViewStaff : IAddins.IViewStaffPrint
    {
        /// <summary>
        /// Shifts the stored track-event indices after cEvInserted events were inserted following
        /// position iEv. Only indices strictly greater than iEv move. Example: with iEv 10 and
        /// cEvInserted 2, an entry pointing at 12 becomes 14, while one pointing at 10 stays. Only
        /// the sorted prefix (the first m_cNoteAttrSorted entries) is adjusted. Both the event
        /// index and the matching note-on index are shifted.
        /// </summary>
        private void UpdateRgNoteAttr(int iEv, int cEvInserted)
        {
            int verNew = m_trk.Version;

            for (int i = 0; i < m_cNoteAttrSorted; i++)
            {
                if (m_rgNoteAttr[i].iTrkEv > iEv)
                {
                    m_rgNoteAttr[i].iTrkEv += cEvInserted;
                }
                int iEvNoteOn = m_rgNoteAttr[i].iTrkEvNoteOn;
                if (iEvNoteOn > iEv)
                {
                    m_rgNoteAttr[i].iTrkEvNoteOn = iEvNoteOn + cEvInserted;
                }
            }
            // Stamping m_verNoteAttr with the track's current version marks the adjusted indices
            // as matching the edited track.
            m_verNoteAttr = m_trk.Version;
        }


        /// <summary>
        /// Asks for a destination track and pitch range, then merges the selected span of the
        /// current track into that track. A ticksSelEnd of -1 means there is no range selection:
        /// the dialog gets -1 pitch limits, the span becomes one tick long starting at
        /// ticksSelStart, and the caller's note limits are kept. With a range selected, the pitch
        /// limits chosen in the dialog replace iNoteLow and iNoteHigh. Nothing happens if the
        /// dialog returns false.
        /// </summary>
        private void MoveNotesToAnotherTrack(int ticksSelStart, int ticksSelEnd, int iNoteLow, int iNoteHigh)
        {
            int iTrackDst = 0;
            int iStaffLow = iNoteLow;
            int iStaffHigh = iNoteHigh;
            if (ticksSelEnd == -1)
            {
                iStaffLow = -1;
                iStaffHigh = -1;
            }
            DlgMoveTrk dlg = new DlgMoveTrk();
            if (dlg.ShowDlg(ref iTrackDst, ref iStaffLow, ref iStaffHigh))
            {
                // A negative destination from the dialog means a new track is created, placed at
                // the index right after the current track.
                if (iTrackDst < 0)
                {
                    iTrackDst = TrkUtil.TrackCreate(0, this.m_iTrackSave + 1);
                }
                if (ticksSelEnd == -1)
                {
                    ticksSelEnd = ticksSelStart + 1;
                }
                else
                {
                    iNoteLow = iStaffLow;
                    iNoteHigh = iStaffHigh;
                }
                PageMgr.HourGlass(true);
                // one undo step restores both tracks
                Undo.BeginMultitrackUndoRecord();
                // Both the source and the destination track are captured before the merge, so the
                // one undo record holds their prior contents.
                MyCaptureUndo("Move to another track");
                Undo.CaptureUndoTrack(iTrackDst, "Move to another track");
                Undo.EndMultitrackUndoRecord();
                // The source and destination share the same sequence. The selection bounds and the
                // pitch limits settled above are passed to the merge, together with a fixed flag
                // value.
                TrkUtil.MergeTrack(g.Seq, this.m_iTrackSave, g.Seq, iTrackDst,
                    ticksSelStart, ticksSelEnd, ticksSelStart, iNoteLow, iNoteHigh, 32802);
                PageMgr.HourGlass(false);
                // Runs after the hourglass is cleared, and only on the path where the dialog was
                // accepted.
                g.Core.FileContentChanged();
            }
        }


        /// <summary>
        /// Edits the verse text around index iStrLyric. Shifting left joins the text before
        /// iStrLyric-1 with the text after iStrLyric, dropping the one character between them.
        /// Shifting right inserts an "=" at iStrLyric.
        /// </summary>
        private void ShiftLyrics(ref string strVerse, int iStrLyric, bool fShiftLeft)
        {
            if (fShiftLeft)
            {
                int pos1 = iStrLyric - 1;
                bool bEquals = (StrUtl.Mid(strVerse, pos1, 1) == "=");
                strVerse = StrUtl.Left(strVerse, pos1) + StrUtl.Skip(strVerse, iStrLyric);
            }
            else
            {
                strVerse = StrUtl.Left(strVerse, iStrLyric) + "=" + StrUtl.Skip(strVerse, iStrLyric);
            }
        }
        /// <summary>
        /// Scans the current track from ticks onward for the first event whose kind is 0xff01 or
        /// 0xff05; on success it returns true with ev on that event. When ticks is 0, the scan
        /// starts at the track's first event rather than searching by time. It returns false with
        /// ev null if there is no track, the track runs out, or a note-on later than ticks comes
        /// first. So a match must lie at or after ticks and before the next note-on strictly after
        /// ticks.
        /// </summary>
        private bool FindLyric(int ticks, ref AsNative.MidiEvent ev)
        {
            ev = null;
            ITrack trk = this.m_trk;
            if (trk != null)
            {
                if (ticks == 0)
                {
                    ev = TrkUtil.TrackFirstEvent1(trk);
                }
                else
                {
                    ev = TrkUtil.TrackFirstEventAtOrAfter1(trk, ticks);
                }
            }
            if (ev != null)
            {
                do
                {
                    int ticksEv;
                    // A note-on at exactly ticks does not stop the scan, so a matching event at
                    // the same time that comes after that note in the list is still found.
                    if (ev.GetTicks(out ticksEv) > ticks && TrkUtil.IsNoteOn(ev))
                    {
                        break;
                    }
                    int kind = ev.GetKind(out ticksEv);
                    switch (kind)
                    {
                        case 0xff01:
                        case 0xff05:
                            return true;
                    }
                    if (!TrkUtil.EvAdvanceToNextEvent(ref ev))
                    {
                        break;
                    }
                }
                while (ev != null);
            }
            // ev is reset so that a failed search leaves no partial position for the caller.
            ev = null;
            return false;
        }
        /// <summary>
        /// Draws the clef when the staff style differs from the one last drawn; styles 25 and 26
        /// draw two bars instead. It then moves both clef positions past what it drew. A pending
        /// style in m_iStaffStyleNextDraw is applied first.
        /// </summary>
        private void DrawStaffStyle()
        {
            if (m_iStaffStyleNextDraw != -1)
            {
                // Pending beam lines are drawn before SetStaffStyle changes the style. Resetting
                // the request to -1 makes it run once.
                BeamDrawLines();
                SetStaffStyle(m_iStaffStyleNextDraw);
                m_iStaffStyleNextDraw = -1;
            }
            if (m_iStaffStyleLastDrawn != m_iStaffStyle)
            {
                int imgClef = IMGF.Treble;
                int imgBass = IMGF.Bass;
                float yvClefOffset = -7f;
                // xvNext stays in layout units and tracks the advance, while xvClef is the
                // justified x where the images are drawn.
                float xvNext = this.XVNoteNextStaff() + this.m_pixelsAfterSig;
                float xvClef = this.XJustify(xvNext);
                // Styles 25 and 26 draw two 3-unit-wide vertical bars, from 8 to 24 below the
                // adjusted top line, at xvNext+6 and xvNext+12. No clef image is drawn, and the
                // next position becomes the second bar's x.
                if (this.m_iStaffStyle == 25 || this.m_iStaffStyle == 26)
                {
                    float yvBarBottom = this.m_yv1StaffAdj + 24f;
                    float yvBarTop = this.m_yv1StaffAdj + 8f;
                    this.LineDrawWide(xvNext + 6f, yvBarTop, xvNext + 6f, yvBarBottom, 3f, 2);
                    float xvBar = xvNext + 12f;
                    this.LineDrawWide(xvBar, yvBarTop, xvBar, yvBarBottom, 3f, 2);
                    xvNext = xvBar;
                }
                else
                {
                    // Chooses the clef image and its vertical offset; styles not listed keep the
                    // treble image with offset -7. Styles 7, 15, 16 and 22 also draw the n8 image
                    // at m_yv2Staff+7, shifted 5 right. Styles 23 and 24 draw it at m_yv2Staff-17.
                    switch (this.m_iStaffStyle)
                    {
                        case 12:
                        case 21:
                            {
                                imgClef = IMGF.Bass;
                                yvClefOffset = 8f;
                                break;
                            }
                        case 11:
                        case 20:
                            {
                                imgClef = IMGF.n1Alto;
                                yvClefOffset = -8f;
                                break;
                            }
                        case 7:
                        case 15:
                        case 16:
                        case 22:
                            {
                                int img8 = IMGF.n8;
                                float yv8 = this.m_yv2Staff + 7f;
                                this.MyImageDrawZoomed(img8, xvClef + 5f, yv8, 1f);
                                imgClef = IMGF.Treble;
                                yvClefOffset = -8f;
                                break;
                            }
                        case 23:
                        case 24:
                            {
                                int img8 = IMGF.n8;
                                float yv8 = this.m_yv2Staff - 17f;
                                this.MyImageDrawZoomed(img8, xvClef, yv8, 1f);
                                imgClef = IMGF.Bass;
                                yvClefOffset = -8f;
                                break;
                            }
                        case 10:
                        case 19:
                            {
                                imgClef = IMGF.n1Alto;
                                yvClefOffset = 0f;
                                break;
                            }
                        case 9:
                        case 18:
                            {
                                imgClef = IMGF.n1Alto;
                                yvClefOffset = 8f;
                                break;
                            }
                        case 8:
                        case 17:
                            {
                                imgClef = IMGF.n1Alto;
                                yvClefOffset = 16f;
                                break;
                            }
                    }
                    // Styles 1, 4, 6 and 14 draw the bass image in the upper position whatever
                    // imgClef holds, one unit lower than the offset. Those styles keep offset -7,
                    // so the image lands at m_yv1Staff-6.
                    switch (this.m_iStaffStyle)
                    {
                        case 1:
                        case 4:
                        case 6:
                        case 14:
                            {
                                float yv = ((this.m_yv1Staff + yvClefOffset) + 1f);
                                this.MyImageDrawZoomed(imgBass, xvClef, yv, 1f);
                                break;
                            }
                        default:
                            {
                                float yv = this.m_yv1Staff + yvClefOffset;
                                this.MyImageDrawZoomed(imgClef, xvClef, yv, 1f);
                                break;
                            }
                    }
                    // With two clefs, the lower staff gets a second image. Styles 3 and 5 repeat
                    // imgClef at m_yv3Staff+2; every other style draws the bass image at
                    // m_yv3Staff+1.
                    if (this.m_cClefs == 2)
                    {
                        switch (this.m_iStaffStyle)
                        {
                            case 3:
                            case 5:
                                {
                                    float yv = this.m_yv3Staff + 2f;
                                    this.MyImageDrawZoomed(imgClef, xvClef, yv, 1f);
                                    break;
                                }
                            default:
                                {
                                    float yv = this.m_yv3Staff + 1f;
                                    this.MyImageDrawZoomed(imgBass, xvClef, yv, 1f);
                                    break;
                                }
                        }
                    }
                    // The advance uses imgClef's width, including in styles where the bass image
                    // was drawn in its place.
                    xvNext = ((ImgUtil.ImageWidth(imgClef) + this.m_pixelsAfterSig) + xvNext);
                }
                // Both clefs get the same next x, so the notes on the two staves start aligned
                // after the clef.
                this.m_Treb.xvNoteNext = xvNext;
                this.m_Bass.xvNoteNext = xvNext;
                // Recording the drawn style makes later calls skip the clef until the style
                // changes.
                this.m_iStaffStyleLastDrawn = this.m_iStaffStyle;
            }
        }

        /// <summary>
        /// Draws the key signature, then the time signature at the treble position that results.
        /// When the staff form exists and the music page is loaded, note placement is pushed to at
        /// least x 69. Finally the position is handed to the staff table and stored as the previous
        /// measure start.
        /// </summary>
        private void DrawSignatures()
        {
            this.DrawKeySignature(this.m_iKey);
            this.m_xvTimeSig = this.m_Treb.xvNoteNext;
            this.DrawTimeSig();
            if ((this.m_pformTrkStaff != null) && (PageMgr.IsFormLoaded(PAGEID.Music) && (this.m_Treb.xvNoteNext < 69f)))
            {
                this.m_Treb.xvNoteNext = 69f;
                this.m_Bass.xvNoteNext = 69f;
            }
            this.SetStaffXvNoteNext(this.m_Treb.xvNoteNext);
            this.m_xvMeasurePrev = this.m_Treb.xvNoteNext;
        }

        /// <summary>
        /// iKey is a signed count of accidentals: negative draws flats and positive draws sharps.
        /// Values above 7 are first converted through RelativeMajor. Nothing is drawn when this key
        /// equals m_iKeyLastDrawn. The loop runs iAcc from 1 to 7, drawing one accidental per step
        /// and advancing both clefs by m_pixelsAfterSig each time.
        /// </summary>
        private void DrawKeySignature(int iKey)
        {
            if (iKey > 7)
            {
                iKey = ChordUtil.RelativeMajor(iKey);
            }
            if (this.m_iKeyLastDrawn != iKey)
            {
                int sign;
                int imgAccidental;
                float xvStart = (this.m_Treb.xvNoteNext + this.m_pixelsAfterSig);
                this.m_Treb.xvNoteNext = xvStart;
                this.m_Bass.xvNoteNext = xvStart;
                if (iKey < 0)
                {
                    imgAccidental = IMGF.Flat;
                    sign = -1;
                }
                else
                {
                    imgAccidental = IMGF.Sharp;
                    sign = 1;
                }
                // iStaffBase sets the top staff step of the accidental pattern. It is 4 by
                // default. Flats in styles 8 and 17 use 5. Sharps use 3 in styles 9, 10, 18 and
                // 19, and 0 in styles 12 and 21.
                int iStaffBase = 4;
                if (iKey < 0)
                {
                    switch (this.m_iStaffStyle)
                    {
                        case 8:
                        case 0x11:
                            {
                                iStaffBase = 5;
                                break;
                            }
                    }
                }
                else
                {
                    switch (this.m_iStaffStyle)
                    {
                        case 10:
                        case 9:
                        case 0x13:
                        case 0x12:
                            {
                                iStaffBase = 3;
                                break;
                            }
                        case 12:
                        case 0x15:
                            {
                                iStaffBase = 0;
                                break;
                            }
                    }
                }
                int iAcc = 1;
                do
                {
                    int iFlatSharp = iAcc * sign;
                    // Past the new key's count, naturals cancel the rest of the previously drawn
                    // key, but only when the old key had the same sign or was 0. Example: going
                    // from 4 sharps to 2, steps 1 and 2 draw sharps, steps 3 and 4 draw naturals,
                    // and step 5 stops. Going from 3 flats to 2 sharps, the product is negative,
                    // so no naturals are drawn.
                    if (iAcc > Math.Abs(iKey))
                    {
                        if ((this.m_iKeyLastDrawn * iKey) < 0)
                        {
                            break;
                        }
                        imgAccidental = IMGF.Natural;
                        if (iAcc > Math.Abs(this.m_iKeyLastDrawn))
                        {
                            break;
                        }
                    }
                    int iNote = ChordUtil.NoteFlatSharp(iFlatSharp);
                    // Target step = base - iAcc + m_iStaffHighLine. Flats sit one step lower, and
                    // the sixth sharp one step higher. The first flat drops one more step in
                    // styles 10 and 19.
                    int iStaffTarget = ((iStaffBase - iAcc) + this.m_iStaffHighLine);
                    if (iKey < 0)
                    {
                        iStaffTarget--;
                    }
                    if (((iKey > 0) && (iAcc == 6)))
                    {
                        iStaffTarget++;
                    }
                    if (iFlatSharp == -1)
                    {
                        switch (this.m_iStaffStyle)
                        {
                            case 10:
                            case 0x13:
                                {
                                    iStaffTarget--;
                                    break;
                                }
                        }
                    }
                    // Moves the note by octaves until its staff step lies from target-6 up to
                    // target, so each accidental falls in the band just below its target line.
                    while (true)
                    {
                        int iStaff = ChordUtil.IStaffOfNote(iNote, iKey);
                        if (iStaff > iStaffTarget)
                        {
                            iNote -= 12;
                        }
                        else
                        {
                            if (iStaff >= (iStaffTarget - 6))
                            {
                                break;
                            }
                            iNote += 12;
                        }
                    }
                    this.AccidentalDraw(iNote, imgAccidental);
                    // With two clefs, the same accidental is repeated 24 semitones lower for the
                    // bass staff.
                    if (this.m_cClefs == 2)
                    {
                        this.AccidentalDraw(iNote - 24, imgAccidental);
                    }
                    float xvNext = ((this.m_Treb.xvNoteNext + this.m_pixelsAfterSig));
                    this.m_Treb.xvNoteNext = xvNext;
                    this.m_Bass.xvNoteNext = xvNext;
                    iAcc++;
                }
                while (iAcc <= 7);
                float xvEnd = this.m_Treb.xvNoteNext + this.m_pixelsAfterSig - 3f; //3 for gracetime at 128in32bp
                this.m_Treb.xvNoteNext = xvEnd;
            }
            // The key is recorded even when nothing was drawn. The bass position is then synced to
            // the treble one.
            this.m_iKeyLastDrawn = iKey;
            float xvTreb = this.m_Treb.xvNoteNext;
            this.m_Bass.xvNoteNext = xvTreb;
        }

        /// <summary>
        /// Notes below m_iNoteMidStaff are drawn at the bass clef's next x, and the others at the
        /// treble clef's. The staff step is computed with key 0, so the y depends only on the
        /// pitch. The image sits 12 units left of the justified position.
        /// </summary>
        private void AccidentalDraw(int iNote, int iImg)
        {
            float yv;
            float xv = this.m_Bass.xvNoteNext;
            int fTreble = (iNote < this.m_iNoteMidStaff) ? 0 : 1;
            if ((((byte)fTreble) != 0))
            {
                xv = this.m_Treb.xvNoteNext;
            }
            int iStaff = ChordUtil.IStaffOfNote(iNote, 0);
            yv = this.YMyStaff1(iStaff, 0);
            float xp = this.XJustify(xv) - 12f;
            this.MyImageDrawZoomed(iImg, xp, yv, 1f);
        }

        /// <summary>
        /// Draws the frame of the staff area, then the five staff lines. cyLine takes the values 0,
        /// 8, 16, 24 and 32, offset from m_yv1StaffAdj, and from m_yv3StaffAdj too when there are
        /// two clefs. Above zoom 1, the line width is the rounded zoom: 2.6 gives 3. A width of 1
        /// draws pixel lines directly; wider lines go through LineDrawWide.
        /// </summary>
        private void StaffLines(float xv1, float yv1, float xv2, float yv2)
        {
            double yPixel;
            int cyLine;
            float yTop;
            float yBottom;
            float yOffset;
            double zoomRound;
            if (this.m_zoom > 1f)
            {
                zoomRound = Math.Round((double)this.m_zoom);
            }
            else
            {
                zoomRound = 1.0;
            }
            int lineWidth = (int)zoomRound;
            float inLeft = (float)(this.m_rcView.Left + (this.m_zoomX * xv1));
            float inBottom = (float)(this.m_rcView.Top + (this.m_zoomY * yv1));
            float inRight = (float)(this.m_rcView.Left + (this.m_zoomX * xv2));
            float inBottomEdge = (float)(this.m_rcView.Top + (this.m_zoomY * yv2));
            // The frame spans xv1,yv1 to xv2,yv2 converted to pixels, with its bottom extended by
            // the line width minus one. The staff lines themselves ignore yv1 and yv2.
            UiDraw.RectFrame3D(this.m_canvas, inLeft, inBottom, inRight, ((float)(lineWidth + inBottomEdge)) - 1f, lineWidth, Pens.Black, Pens.Black);
            cyLine = 0;
            do
            {
                yOffset = cyLine;
                yTop = this.m_yv1StaffAdj + yOffset;
                yBottom = this.m_yv3StaffAdj + yOffset;
                if (lineWidth == 1)
                {
                    yPixel = (float)(this.m_rcView.Top + (this.m_zoomY * yTop));
                    this.m_canvas.DrawLine(Pens.Black, inLeft, (float)yPixel, inRight, (float)yPixel);
                    if (this.m_cClefs == 2)
                    {
                        yPixel = (float)(this.m_rcView.Top + (this.m_zoomY * yBottom));
                        this.m_canvas.DrawLine(Pens.Black, inLeft, (float)yPixel, inRight, (float)yPixel);
                    }
                    cyLine += 8;
                    continue;
                }
                this.LineDrawWide(xv1, yTop, xv2, yTop, 1f, 1);
                if (this.m_cClefs == 2)
                {
                    this.LineDrawWide(xv1, yBottom, xv2, yBottom, 1f, 1);
                }
                cyLine += 8;
                continue;
            }
            while (cyLine <= 0x20);
        }

        /// <summary>
        /// Starts a new measure at ticks. Both clefs' note ends move to the measure start, and
        /// their previous-note ticks become -1, meaning no note yet. The per-measure accidental
        /// state is reset through ChordUtil.AccidentalReset.
        /// </summary>
        private void SetMeasureTime(int ticks)
        {
            this.m_ticksMeasureDrawn = ticks;
            this.m_Treb.ticksOfEndOfNote = ticks;
            this.m_Bass.ticksOfEndOfNote = ticks;
            this.m_Treb.ticksNotePrev = -1;
            this.m_Bass.ticksNotePrev = -1;
            this.m_ticksLastMeasure = ticks;
            ChordUtil.AccidentalReset(this.m_rgStaffMeasureState);
        }

        private bool TestForRightMargin()
        {
            return this.TestForRightMargin1(this.XVNoteNextStaff());
        }

        /// <summary>
        /// Sets m_fAtRightMargin when three things hold. Flag bit 0x20000000 must be clear, and xv
        /// plus m_pixelsAtEnd must exceed m_xvWidth. Then, if type bit 0x80 is set, the measure
        /// drawn must also be past m_ticksStart. Example: width 600, end padding 40 and xv 570 give
        /// 610 &gt; 600. This method never clears the flag, so once set it stays set.
        /// </summary>
        private bool TestForRightMargin1(float xv)
        {
            if (((this.m_flagsDrawStaff & 0x20000000) == 0) && (((this.m_pixelsAtEnd + xv) > this.m_xvWidth) && (((this.m_flagsType & 0x80) == 0) || (this.m_ticksMeasureDrawn > this.m_ticksStart))))
            {
                this.m_fAtRightMargin = true;
            }
            return this.m_fAtRightMargin;
        }

        /// <summary>
        /// Records the state to roll back to. The rollback tick is the current measure start, or
        /// the stop tick when that falls exactly one measure later. That choice and the decoration
        /// flush for flag bit 8 happen only when the shared table reports a maximum tick. Both
        /// staff tables then record their rollback, and the image count is saved with them.
        /// </summary>
        private void SetRollback()
        {
            int ticksStopAt;
            int ticksMeasure = this.m_ticksMeasureDrawn;
            this.m_ticksRollback = ticksMeasure;
            int ticksMax = 0;
            if (this.m_stShared.GetTicksMax(ref ticksMax))
            {
                ticksStopAt = this.m_ticksStopAt;
                if (ticksStopAt == (this.m_ticksPerMeasureDrawn + ticksMeasure))
                {
                    this.m_ticksRollback = ticksStopAt;
                }
                if ((this.m_flagsDrawStaff & 8) != 0)
                {
                    this.DecorFlush(ticksMax, false);
                }
            }
            this.m_stShared.RecordRollback(false);
            this.m_st.RecordRollback(false);
            this.m_cImgRollback = this.m_cImgSave;
        }

        /// <summary>
        /// Draws a dot after the last note of one clef. Its x is the justified position minus the
        /// after-note gap, plus a quarter of m_pixelsAfterDot; flag bit 2 adds 7 more. Unless flag
        /// bit 1 is set, the clef advances by m_pixelsAfterDot+5, which is 13 for a gap of 8. That
        /// advance also becomes the previous note's end.
        /// </summary>
        private void DotDraw(int flags, bool fUpperClef, float yv)
        {
            float xv;
            if (fUpperClef)
            {
                xv = this.XJustify(this.m_Treb.xvNoteNext - this.m_pixelsAfterNote) + (this.m_pixelsAfterDot * 0.25f);
                if ((flags & 2) != 0)
                {
                    xv += 7f;
                }
                int img = IMGF.Dot;
                this.MyImageDrawZoomed(img, xv, yv, 1f);
                ImgUtil.ImageWidth(IMGF.Dot);
                if ((flags & 1) == 0)
                {
                    float xvNext = ((this.m_Treb.xvNoteNext + this.m_pixelsAfterDot) + 5f);
                    this.m_Treb.xvNoteNext = xvNext;
                    this.m_Treb.xvNoteEndPrev = this.m_Treb.xvNoteNext;
                }
            }
            else
            {
                xv = this.XJustify(this.m_Bass.xvNoteNext - this.m_pixelsAfterNote) + (this.m_pixelsAfterDot * 0.25f);
                if ((flags & 2) != 0)
                {
                    xv += 7f;
                }
                int img = IMGF.Dot;
                this.MyImageDrawZoomed(img, xv, yv, 1f);
                ImgUtil.ImageWidth(IMGF.Dot);
                if ((flags & 1) == 0)
                {
                    float xvNext = (this.m_Bass.xvNoteNext + this.m_pixelsAfterDot) + 5f;
                    this.m_Bass.xvNoteNext = xvNext;
                    this.m_Bass.xvNoteEndPrev = this.m_Bass.xvNoteNext;
                }
            }
        }

        /// <summary>
        /// Fills the gap from this clef's last note end to ticksStop with rests. It does nothing
        /// when type bit 0x10 is set, or for a bass call on a single-clef staff. Gaps shorter than
        /// m_ticksMinNote draw nothing, but the margin test still runs.
        /// </summary>
        private void RestDraw(int ticksStop, bool fUpperClef)
        {
            int ticksEnd;
            if (fUpperClef)
            {
                ticksEnd = this.m_Treb.ticksOfEndOfNote;
            }
            else
            {
                ticksEnd = this.m_Bass.ticksOfEndOfNote;
            }
            if ((this.m_flagsType & 0x10) == 0)
            {
                if (fUpperClef || (this.m_cClefs != 1))
                {
                    if ((ticksStop - ticksEnd) >= this.m_ticksMinNote)
                    {
                        this.SetGridXvOfTicks(ticksEnd);
                        float xvSaved = -1f;
                        // In free layout (m_nlenGrid 0), the rest's start x is first pulled back
                        // so it aligns with earlier material. The first case that applies wins:
                        // the measure's first x when the gap starts the measure, or the other
                        // clef's note at the same tick when that lies right of this clef's end.
                        // Otherwise the clef's own previous end is used, moved right to the shared
                        // x for that tick when that lies further.
                        if (this.m_nlenGrid == 0)
                        {
                            if (fUpperClef)
                            {
                                if (this.m_ticksMeasureDrawn == ticksEnd)
                                {
                                    xvSaved = this.XVNoteNextStaff();
                                    float xvMeasure = this.m_xvMeasurePrev;
                                    this.m_Treb.xvNoteNext = xvMeasure;
                                }
                                else if ((ticksEnd == this.m_Bass.ticksNotePrev) && (this.m_Bass.xvNotePrev >= this.m_Treb.xvNoteEndPrev))
                                {
                                    xvSaved = this.m_Treb.xvNoteNext;
                                    float xvOther = this.m_Bass.xvNotePrev;
                                    this.m_Treb.xvNoteNext = xvOther;
                                }
                                else if (ticksEnd <= this.m_Treb.ticksOfEndOfNote)
                                {
                                    xvSaved = this.m_Treb.xvNoteNext;
                                    float xvEndPrev = this.m_Treb.xvNoteEndPrev;
                                    this.m_Treb.xvNoteNext = xvEndPrev;
                                    float xvShared = this.m_stShared.XvOfTicks(ticksEnd);
                                    if (xvShared > this.m_Treb.xvNoteNext)
                                    {
                                        this.m_Treb.xvNoteNext = xvShared;
                                    }
                                }
                                else if ((ticksEnd <= this.m_Bass.ticksOfEndOfNote) && (this.m_Bass.xvNoteEndPrev >= this.m_Treb.xvNoteEndPrev))
                                {
                                    xvSaved = this.m_Treb.xvNoteNext;
                                    float xvOther = this.m_Bass.xvNoteEndPrev;
                                    this.m_Treb.xvNoteNext = xvOther;
                                }
                            }
                            else
                            {
                                if (this.m_ticksMeasureDrawn == ticksEnd)
                                {
                                    xvSaved = this.XVNoteNextStaff();
                                    float xvMeasure = this.m_xvMeasurePrev;
                                    this.m_Bass.xvNoteNext = xvMeasure;
                                }
                                else if ((ticksEnd == this.m_Treb.ticksNotePrev) && (this.m_Treb.xvNotePrev >= this.m_Bass.xvNoteEndPrev))
                                {
                                    xvSaved = this.m_Bass.xvNoteNext;
                                    float xvOther = this.m_Treb.xvNotePrev;
                                    this.m_Bass.xvNoteNext = xvOther;
                                }
                                else if (ticksEnd <= this.m_Bass.ticksOfEndOfNote)
                                {
                                    xvSaved = this.m_Bass.xvNoteNext;
                                    float xvEndPrev = this.m_Bass.xvNoteEndPrev;
                                    this.m_Bass.xvNoteNext = xvEndPrev;
                                    float xvShared = this.m_stShared.XvOfTicks(ticksEnd);
                                    if (xvShared > this.m_Bass.xvNoteNext)
                                    {
                                        this.m_Bass.xvNoteNext = xvShared;
                                    }
                                }
                                else if ((ticksEnd <= this.m_Treb.ticksOfEndOfNote) && (this.m_Treb.xvNoteEndPrev >= this.m_Bass.xvNoteEndPrev))
                                {
                                    xvSaved = this.m_Bass.xvNoteNext;
                                    float xvOther = this.m_Treb.xvNoteEndPrev;
                                    this.m_Bass.xvNoteNext = xvOther;
                                }
                            }
                        }
                        this.RestDraw1(ticksEnd, ticksStop, fUpperClef);
                        // Only a positive saved x is restored, and only when it is further right.
                        // Pulling the position back for alignment therefore never leaves it behind
                        // where it was before the rest.
                        if (xvSaved > 0f)
                        {
                            if (fUpperClef)
                            {
                                if (xvSaved > this.m_Treb.xvNoteNext)
                                {
                                    this.m_Treb.xvNoteNext = xvSaved;
                                }
                            }
                            else
                            {
                                if (xvSaved > this.m_Bass.xvNoteNext)
                                {
                                    this.m_Bass.xvNoteNext = xvSaved;
                                }
                            }
                        }
                    }
                    this.TestForRightMargin1(this.XVNoteNextStaff());
                }
            }
        }

        /// <summary>
        /// Splits ticksStart..ticksStop into rests. NoteLen gives a length code plus a leftover
        /// tick count, which is negative when the rest would overshoot. In free layout, the loop
        /// draws rests until the leftover drops below m_ticksMinNote. A grid layout draws one rest,
        /// and a negative m_nlenGrid draws none.
        /// </summary>
        private void RestDraw1(int ticksStart, int ticksStop, bool fUpperClef)
        {
            int ticksRemain = 0;
            bool fDotted = false;
            if (this.m_nlenGrid >= 0)
            {
                do
                {
                    if (fUpperClef)
                    {
                        // If the clef already ends past ticksStop, a debug assertion fires and the
                        // stop is extended to that end, so the span length is not negative.
                        if (this.m_Treb.ticksOfEndOfNote > ticksStop)
                        {
                            ErrMgr.DebugAssertFalseUlc(0x4d0);
                            ticksStop = this.m_Treb.ticksOfEndOfNote;
                        }
                    }
                    else
                    {
                        if (this.m_Bass.ticksOfEndOfNote > ticksStop)
                        {
                            ErrMgr.DebugAssertFalseUlc(0x4d1);
                            ticksStop = this.m_Bass.ticksOfEndOfNote;
                        }
                    }
                    int ticksLen = ticksStop - ticksStart;
                    // ticksEnd equals ticksStop, so every rest drawn marks the clef's end at the
                    // stop tick.
                    int ticksEnd = ticksLen + ticksStart;
                    int flags = this.m_flagsNlenForTrack | 0x21;
                    int nlen = this.m_quant.NoteLen(ticksLen, flags, ref fDotted, ref ticksRemain);
                    // With register bit 0x33 set, dotted rests are refused: the dot is dropped and
                    // the leftover becomes (2*leftover+length)/3.
                    if ((fDotted && RegUtilAs.TestRegBit(0x33)))
                    {
                        fDotted = false;
                        ticksRemain = (((ticksRemain * 2) + ticksLen) / 3);
                    }
                    // When the chosen rest overshoots by more than the minimum, the length is cut
                    // and looked up again. It becomes (length-leftover)/2, or two thirds of that
                    // for a dotted rest. Example: length 100 and leftover -30 give 65 when not
                    // dotted.
                    if (ticksRemain < -this.m_ticksMinNote)
                    {
                        if (fDotted)
                        {
                            ticksLen = (((ticksLen - ticksRemain) << 1) / 3);
                        }
                        else
                        {
                            ticksLen = (ticksLen - ticksRemain) / 2;
                        }
                        nlen = this.m_quant.NoteLen(ticksLen, flags, ref fDotted, ref ticksRemain);
                        if ((fDotted && RegUtilAs.TestRegBit(0x33)))
                        {
                            ErrMgr.DebugAssertFalseUlc(0x4d2);
                        }
                        // The leftover becomes the span minus this rest minus the new leftover.
                        // Continuing the example with a new leftover of 5: 100-65-5 = 30.
                        ticksRemain = (((ticksStop - ticksRemain) - ticksLen) - ticksStart);
                    }
                    // The length code is reduced by 26, 20 and 14 in turn wherever it reaches each
                    // bound (17 gives 3; 30 gives 4), then capped at 6. Code 6 uses the n32Rest
                    // image; lower codes use WRest+nlen.
                    if (nlen >= 0x1a)
                    {
                        nlen -= 26;
                    }
                    if (nlen >= 20)
                    {
                        nlen -= 20;
                    }
                    if (nlen >= 14)
                    {
                        nlen -= 14;
                    }
                    if (nlen > 6)
                    {
                        nlen = 6;
                    }
                    int imgRest = IMGF.WRest + nlen;
                    if (nlen == 6)
                    {
                        imgRest = IMGF.n32Rest;
                    }
                    float yv = this.YofRest(nlen, fUpperClef);
                    float xvPad = 0f;
                    // Free layout pads the rest by half the after-note gap minus 5, never below 0.
                    // A gap of 16 gives 3.
                    if (this.m_nlenGrid == 0)
                    {
                        xvPad = (this.m_pixelsAfterNote * 0.5f) - 5f;
                        if (xvPad < 0f)
                        {
                            xvPad = 0f;
                        }
                    }
                    if (fUpperClef)
                    {
                        float xvStart = (this.m_Treb.xvNoteNext + xvPad);
                        // Here only the clef's stored position is moved right to the controller
                        // window edge; xv keeps the original start.
                        if (xvStart < this.m_xvLeftControllerWin)
                        {
                            float xvLeft = this.m_xvLeftControllerWin - xvPad;
                            this.m_Treb.xvNoteNext = xvLeft;
                        }
                        float xv = xvStart;
                        // While the bass still has a note sounding at ticksStart, the rest moves
                        // right to the shared x for that tick, so it aligns with the other staff.
                        if (ticksStart < this.m_Bass.ticksOfEndOfNote)
                        {
                            float xvShared = this.m_stShared.XvOfTicks(ticksStart);
                            if (xvShared > xv)
                            {
                                xv = xvShared;
                            }
                        }
                        // A code-0 rest is centred between xv and the staff's next position.
                        // Example: next 200, xv 100 and width 20 give 140.
                        if (nlen == 0)
                        {
                            float xvSum = this.XVNoteNextStaff() + xv;
                            xv = (xvSum - ImgUtil.ImageWidth(imgRest)) * 0.5f;
                        }
                        float xvJustified = this.XJustify(xv);
                        this.MyImageDrawZoomed(imgRest, xvJustified, yv, 1f);
                        float xvRecord;
                        // Negative x values are stored as 0 in the shared table, but the rest is
                        // still drawn at the raw x.
                        if (xv < 0f)
                        {
                            xvRecord = 0f;
                        }
                        else
                        {
                            xvRecord = xv;
                        }
                        if (this.m_nlenGrid == 0)
                        {
                            this.RecordXvOfTicks(xvRecord, ticksStart);
                        }
                        this.m_Treb.xvNotePrev = this.m_Treb.xvNoteNext;
                        // The next position is the rest's x plus its width, the after-note gap and
                        // 2.
                        float xvNext = ((((ImgUtil.ImageWidth(imgRest) + this.m_pixelsAfterNote) + xv) + 2f));
                        this.m_Treb.xvNoteNext = xvNext;
                        this.m_Treb.xvNoteEndPrev = this.m_Treb.xvNoteNext;
                        this.m_Treb.ticksOfEndOfNote = ticksEnd;
                    }
                    else
                    {
                        float xvStart = (this.m_Bass.xvNoteNext + xvPad);
                        if (xvStart < this.m_xvLeftControllerWin)
                        {
                            float xvLeft = this.m_xvLeftControllerWin - xvPad;
                            this.m_Bass.xvNoteNext = xvLeft;
                        }
                        float xv = xvStart;
                        // Same alignment as the treble branch, checked against the treble's note
                        // end.
                        if (ticksStart < this.m_Treb.ticksOfEndOfNote)
                        {
                            float xvShared = this.m_stShared.XvOfTicks(ticksStart);
                            if (xvShared > xv)
                            {
                                xv = xvShared;
                            }
                        }
                        if (nlen == 0)
                        {
                            float xvSum = this.XVNoteNextStaff() + xv;
                            xv = (xvSum - ImgUtil.ImageWidth(imgRest)) * 0.5f;
                        }
                        float xvJustified = this.XJustify(xv);
                        this.MyImageDrawZoomed(imgRest, xvJustified, yv, 1f);
                        float xvRecord;
                        if (xv < 0f)
                        {
                            xvRecord = 0f;
                        }
                        else
                        {
                            xvRecord = xv;
                        }
                        if (this.m_nlenGrid == 0)
                        {
                            this.RecordXvOfTicks(xvRecord, ticksStart);
                        }
                        this.m_Bass.xvNotePrev = this.m_Bass.xvNoteNext;
                        float xvNext = ((((ImgUtil.ImageWidth(imgRest) + this.m_pixelsAfterNote) + xv) + 2f));
                        this.m_Bass.xvNoteNext = xvNext;
                        this.m_Bass.xvNoteEndPrev = this.m_Bass.xvNoteNext;
                        this.m_Bass.ticksOfEndOfNote = ticksEnd;
                    }
                    // The dot goes gc_yStaffKey2+1 above the rest's y. DotDraw also advances the
                    // clef position.
                    if (fDotted)
                    {
                        RegUtilAs.TestRegBit(0x33);
                        this.DotDraw(0, fUpperClef, ((yv - ChordUtil.gc_yStaffKey2) - 1f));
                    }
                    if (ticksRemain < this.m_ticksMinNote)
                    {
                        break;
                    }
                    // The next rest starts where the leftover begins, measured back from the stop.
                    ticksStart = ticksStop - ticksRemain;
                } while (this.m_nlenGrid == 0);
            }
        }

        /// <summary>
        /// Returns true only when the span's length code is 14 or more and at least one beam has a
        /// nonzero duplet, triplet, quintuplet or septuplet mask. With no beams it returns false.
        /// </summary>
        private bool IsTupletRestReasonable(int ticksStart, int ticksEnd)
        {
            bool fDotted = false;
            int ticksRemain = 0;
            int nlen = this.m_quant.NoteLen(ticksEnd - ticksStart, this.m_flagsNlenForTrack | 0x21, ref fDotted, ref ticksRemain);
            if (nlen >= 14)
            {
                for (int iBeam = 0; iBeam < this.m_cBeams; iBeam++)
                {
                    if ((((this.m_rgBeam[iBeam].maskDuplets != 0) || (this.m_rgBeam[iBeam].maskTriplets != 0)) || (this.m_rgBeam[iBeam].maskQuintuplets != 0)) || (this.m_rgBeam[iBeam].maskSeptuplets != 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The upper clef uses the adjusted top line and the lower clef uses the unadjusted
        /// m_yv3Staff, each plus 16. A code-0 rest sits 8 higher. At an x zoom of exactly 1, both
        /// move up 1 more.
        /// </summary>
        private float YofRest(int nlen, bool fUpperClef)
        {
            float yv;
            if (fUpperClef)
            {
                yv = this.m_yv1StaffAdj + 16f;
            }
            else
            {
                yv = this.m_yv3Staff + 16f;
            }
            if (nlen == 0)
            {
                yv -= 8f;
            }
            if (this.m_zoomX == 1f)
            {
                yv -= 1f;
            }
            return yv;
        }

        /// <summary>
        /// Only grid layouts (m_nlenGrid &gt; 0) snap both clefs to the shared table's x for ticks;
        /// free layout leaves the positions as they are.
        /// </summary>
        private void SetGridXvOfTicks(int ticks)
        {
            if (this.m_nlenGrid > 0)
            {
                float xv = this.m_stShared.XvOfTicks(ticks);
                this.m_Treb.xvNoteNext = xv;
                this.m_Bass.xvNoteNext = xv;
            }
        }

        private int MyIStaffOfNote(int iNote)
        {
            return ChordUtil.IStaffOfNote(iNote, this.m_iKey);
        }

        /// <summary>
        /// Offsets yv by gc_yStaffKey2, then scans the staff steps from low to high and returns the
        /// first step whose y lies above that point. It returns -10000 when none does.
        /// </summary>
        private int MyIStaffOfY(float yv)
        {
            yv = ChordUtil.gc_yStaffKey2 + yv;
            for (int i = this.m_iStaffLowNote; i <= this.m_iStaffHighNote; i++)
            {
                if (yv > this.YMyStaff1(i, 0))
                {
                    return i;
                }
            }
            return -10000;
        }

        /// <summary>
        /// With a percussion map, the staff step is turned into a note and passed through the map's
        /// staff-note-to-drum and drum-to-MIDI lookups. The result goes back to a staff step, with
        /// a negative MIDI result replaced by 60. Without a map, iStaff is returned unchanged.
        /// </summary>
        private int IStaffOfPercNote(int iStaff)
        {
            if (this.m_percMap != null)
            {
                int iNote = ChordUtil.NoteOfIStaff(iStaff, this.m_iKey);
                int midi = iNote;
                PercMap map = this.m_percMap;
                if (map != null)
                {
                    midi = map.MidiNoteOfDrum(map.DrumOfStaffNote(iNote));
                }
                int midiClamped = midi;
                if (midi < 0)
                {
                    midiClamped = 60;
                }
                iStaff = ChordUtil.IStaffOfNote(midiClamped, this.m_iKey);
            }
            return iStaff;
        }

        /// <summary>
        /// Code 0 means no accidental and returns -1. Codes 1 to 4 return the sharp, flat,
        /// double-sharp and double-flat images. Any other value returns the natural.
        /// </summary>
        private int ImgOfAccidental(int accidental)
        {
            switch (accidental)
            {
                case 0:
                    {
                        return -1;
                    }
                case 1:
                    {
                        return IMGF.Sharp;
                    }
                case 2:
                    {
                        return IMGF.Flat;
                    }
                case 3:
                    {
                        return IMGF.Sharp2;
                    }
                case 4:
                    {
                        return IMGF.Flat2;
                    }
            }
            return IMGF.Natural;
        }

        /// <summary>
        /// A time-signature numerator of 0 is taken to mean the staff is not divided into measures.
        /// </summary>
        private bool HasNoMeasures()
        {
            return this.m_tsNumerator == 0;
        }

        /// <summary>
        /// Stores the key in the accidental field of the measure entry returned by BufMeasure. A
        /// negative index stores nothing.
        /// </summary>
        private void BufMeasureKeySig(int ticksMeasure, int iKey)
        {
            int iNoteAttr = this.BufMeasure(ticksMeasure);
            if (iNoteAttr >= 0)
            {
                this.m_rgNoteAttr[iNoteAttr].accidental = (short)iKey;
            }
        }

        /// <summary>
        /// Measure entries reuse the iStaff field for the numerator and iStaffOShifted for the
        /// denominator, each narrowed to short.
        /// </summary>
        private void BufMeasureTimeSig(int ticksMeasure, int tsNumerator, int tsDenominator)
        {
            int iNoteAttr = this.BufMeasure(ticksMeasure);
            if (iNoteAttr >= 0)
            {
                this.m_rgNoteAttr[iNoteAttr].iStaff = (short)tsNumerator;
                this.m_rgNoteAttr[iNoteAttr].iStaffOShifted = (short)tsDenominator;
            }
        }

        /// <summary>
        /// Buffers a note that is still sounding at m_ticksStart, drawing it from the view's start.
        /// The unsigned cast rejects negative values, so only 0 to 128 pass. The drawn length runs
        /// from the view start to the note-off, capped at one scanned measure: start 1920, off 2400
        /// and measure 1920 give 480. m_sn gets the real on and off ticks.
        /// </summary>
        private void BufNoteAtLeftMargin(int iNoteRaw, int ticksNoteOn, int ticksNoteOff)
        {
            if (((uint)iNoteRaw) <= 0x80)
            {
                int midiNote = this.MapPercNoteRawToStaff(iNoteRaw);
                if (midiNote < 0)
                {
                    midiNote = 60;
                }
                int ticksStart = this.m_ticksStart;
                int ticksLen = ticksNoteOff - ticksStart;
                int ticksPerMeasure = this.m_ticksPerMeasureScan;
                if (ticksLen > ticksPerMeasure)
                {
                    ticksLen = ticksPerMeasure;
                }
                this.BufNote(iNoteRaw, midiNote, ticksStart, ticksLen, 0, -1, true, true);
                this.m_sn.NoteOn(iNoteRaw, ticksNoteOn, ticksNoteOff, true);
            }
        }

        /// <summary>
        /// Returns the index of a new m_rgNoteAttr slot. When the array is full, the highest index
        /// grows to the total plus 20, and the length becomes that plus 1. Unsorted entries are
        /// appended. A sorted entry goes at the end of the sorted prefix, with later entries
        /// shifted up one slot.
        /// </summary>
        private int BufAlloc(bool fSortedRange)
        {
            int cNoteAttrTotal = this.m_cNoteAttrTotal;
            if (cNoteAttrTotal >= this.m_ubRgNoteAttr)
            {
                this.m_ubRgNoteAttr = cNoteAttrTotal + 20;
                Array.Resize(ref this.m_rgNoteAttr, this.m_ubRgNoteAttr + 1);
            }
            int iNoteAttr = this.m_cNoteAttrTotal;
            this.m_cNoteAttrTotal = this.m_cNoteAttrTotal + 1;
            if (fSortedRange)
            {
                int cSorted = this.m_cNoteAttrSorted;
                iNoteAttr = cSorted;
                this.m_cNoteAttrSorted = cSorted + 1;
                // Example: with 5 entries, 3 of them sorted, the total becomes 6 and the new index
                // is 3. cMove is 6-3-1 = 2, so entry 4 moves to 5 and entry 3 moves to 4.
                int cMove = this.m_cNoteAttrTotal - iNoteAttr - 1;
                int iDst = this.m_cNoteAttrTotal - 1;
                if (cMove > 0)
                {
                    int iSrc = iDst - 1;
                    // Copies from the top down so no entry is overwritten before it moves. Tie
                    // links and m_sn's stored indices are updated for each entry that moves.
                    do
                    {
                        cMove--;
                        this.m_rgNoteAttr[iDst] = this.m_rgNoteAttr[iSrc];
                        this.ChangeInaTiePrev(iSrc, iDst);
                        this.m_sn.UpdateIna(iSrc, iDst);
                        iDst--;
                        iSrc--;
                    }
                    while (cMove > 0);

                }
            }
            return iNoteAttr;
        }
    }
}
