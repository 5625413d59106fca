/*
 * Renders the mixer panel and handles the editing that operates on its note area. MixrPictDraw
 * paints a header row and one row per visible track, with a cell per mixer column, and hands
 * column 11 to the track-notes drawing. DrawMixrFader draws the volume and pan faders; it repaints
 * only the strip a dial has left, so it relies on each row's cached previous dial position and on
 * the fader column edges that MixrPictDraw records. The selection fields m_iTrackSelTrkNotes,
 * m_ticksSelStartTrkNotes and m_ticksSelEndTrkNotes are set by TrkNotesSelSet and read by the
 * highlight, menu-state, copy, paste, delete and clear routines. Cue handlers add named bookmarks
 * and remove them by looking up their events by name.
 */
namespace astudio
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class Core : IAddins.IAsEditForm, AsNative.IAsNativeEventHandler
    {
        #region "Track Notes - Hilite selection"

        /// <summary>
        /// Maps a pixel x inside column 11 to song ticks by taking the offset from the column's
        /// left edge and dividing by pixels per tick. For example, with the column left at 400, x =
        /// 500 and 0.5 pixels per tick, this gives 200, added to the tick shown at the left edge.
        /// </summary>
        private int TrkNotesTicksOfX(int x)
        {
            // A scale of zero or less would divide by zero or flip direction, so it is forced to 1
            // and kept in the field for later calls.
            if (m_dPixelsPerTickTrkNotes <= 0)
            {
                m_dPixelsPerTickTrkNotes = 1;
            }

            int ticks;
            double xPixelsOffset = x - m_rgColMixr[11].left;
            // The cast truncates toward zero, so an x left of the column edge gives a negative
            // offset that is rounded up toward zero, not down.
            ticks = (int)(xPixelsOffset / m_dPixelsPerTickTrkNotes);
            return (m_ticksLeftTrkNotes + ticks);
        }

        /// <summary>
        /// Converts ticks to a sample index by going through pixels and milliseconds. At 44100
        /// samples per second, 500 ms gives 44100 * 500 * 0.001 = 22050. Because it passes through
        /// a pixel, the result is only as exact as one pixel's worth of ticks.
        /// </summary>
        private int TrkNotesSampleOfTicks(int ticks)
        {
            double msec = TrkNotesMsecOfX(TrkNotesXofTicks(ticks));
            return (int)(Wvm.SamplesPerSec() * msec * 1.0E-3);
        }

        /// <summary>
        /// Snaps x down to a measure boundary counted from the left-edge tick, not from the song
        /// start. With the left tick at 0 and 960 ticks per measure, x mapping to 2500 ticks gives
        /// 2500 / 960 = 2 whole measures, so the result is 1920.
        /// </summary>
        private int TrkNotesTicksMeasureOfX(int x)
        {
            int ticksWithinMeasure;
            // Integer division drops the partial measure. Offsets left of the edge truncate toward
            // zero.
            int measures = (TrkNotesTicksOfX(x) - m_ticksLeftTrkNotes) / TrkNotesTicksPerMeasure();
            ticksWithinMeasure = TrkNotesTicksPerMeasure() * measures;
            return (m_ticksLeftTrkNotes + ticksWithinMeasure);
        }

        /// <summary>
        /// Returns the cached measure length and fills the cache lazily. The song's 4/4 value is
        /// tried first, then a fixed 960, so the result is always positive and callers can divide
        /// by it.
        /// </summary>
        private int TrkNotesTicksPerMeasure()
        {
            if (m_ticksPerMeasureTrkNotes <= 0)
            {
                m_ticksPerMeasureTrkNotes = SeqMgr.g_iTicksPerMeasure4_4;
            }

            if (m_ticksPerMeasureTrkNotes <= 0)
            {
                m_ticksPerMeasureTrkNotes = 960;
            }

            return m_ticksPerMeasureTrkNotes;
        }

        /// <summary>
        /// Sets a selection from a click or an edit. A row above the top visible track, which is
        /// the header row, only moves the song position, and only while nothing is playing or
        /// recording. A track row stores and highlights the range when the edit menu is enabled.
        /// The old highlight and the cursor are removed first so the inverted drawing does not
        /// stack.
        /// </summary>
        private void TrkNotesSelSet(int iTrack, int ticksStart, int ticksEnd)
        {
            TrkNotesSelClear();
            TrkNotesShowCursor(null, false);
            if (iTrack < m_iTrackTopMixr)
            {
                if (!RecPlay.IsPlayingOrRecording())
                {
                    PosMgr.SetPosTicks(ticksStart);
                    TrkNotesShowCursor(null, true);
                }
            }
            else if (m_fTrkNotesEditMenuEnabled)
            {
                // An end of -1 means there is no end, so only a real end smaller than the start is
                // swapped. For example, start 1920 and end 960 become 960 to 1920, while start
                // 1920 and end -1 stay as they are.
                if (ticksEnd >= 0 && ticksEnd < ticksStart)
                {
                    int lSwap = ticksStart;

                    ticksStart = ticksEnd;
                    ticksEnd = lSwap;
                }

                // Draw the selection

                m_ticksSelStartTrkNotes = ticksStart;
                m_ticksSelEndTrkNotes = ticksEnd;
                m_iTrackSelTrkNotes = iTrack;
                TrkNotesSelHilite(null, true);
            }

            if (m_fTrkNotesEditMenuEnabled)
            {
                // Menu flags depend on the fields just written, so they are refreshed after the
                // selection is stored.
                SetEditFocus();
            }
        }

        /// <summary>
        /// Turns the selection highlight on or off. With a null Graphics it draws straight onto
        /// MixrPict, and otherwise onto the given canvas while painting. m_fSelHilitedTrkNotes
        /// records the current state, and nothing is drawn unless the requested state differs, so
        /// the inversion is never applied twice in a row.
        /// </summary>
        private void TrkNotesSelHilite(Graphics canvasMixrPict,
            bool fHilite)
        {
            int y = 0;
            int top = 0;

            if (fHilite != m_fSelHilitedTrkNotes)
            {
                // MixrTrackVisible returns the row's top and bottom through top and y. If the
                // track is scrolled out of view, nothing is drawn, but the state flag is still
                // updated below.
                if (MixrTrackVisible(m_iTrackSelTrkNotes, ref top, ref y))
                {
                    // A highlight is only drawn when the whole range lies inside the visible
                    // ticks. A range that runs off either edge is dropped by the else branch.
                    if (m_ticksSelStartTrkNotes >= m_ticksLeftTrkNotes
                        && m_ticksSelEndTrkNotes <= m_ticksRightTrkNotes)
                    {
                        int l;
                        int x;

                        // Extends the inverted area two pixels below the value returned for the
                        // row.
                        y += 2;
                        // A point selection (end -1) or an empty range has nothing to invert. The
                        // flag is still set afterwards so the off call matches.
                        if (m_ticksSelEndTrkNotes != -1
                            && m_ticksSelStartTrkNotes !=
                                m_ticksSelEndTrkNotes)
                        {
                            l = TrkNotesXofTicks(m_ticksSelStartTrkNotes);
                            x = TrkNotesXofTicks(m_ticksSelEndTrkNotes);
                            // Two different tick values can land on the same pixel when zoomed
                            // out. That case goes to a debug assertion and draws nothing.
                            if (l != x)
                            {
                                if (canvasMixrPict == null)
                                {
                                    UiDraw.InvertRect(
                                        MixrPict, l, top, x, y);
                                }
                                else
                                {
                                    UiDraw.InvertRect(
                                        canvasMixrPict, l, top, x, y);
                                }
                            }
                            else
                            {
                                ErrMgr.DebugAssertFalseUlc(1438);
                            }
                        }
                    }
                    else
                    {
                        // The state is recorded before clearing so that a hilite-off issued while
                        // the selection is cleared sees it as already off and does not invert
                        // again.
                        m_fSelHilitedTrkNotes = fHilite;
                        TrkNotesSelClear();
                        return;
                    }
                }

                m_fSelHilitedTrkNotes = fHilite;
            }
        }

        /// <summary>
        /// Returns the column-11 rectangle for one track row, for invalidating it. A track of -1
        /// gives the full height of the control below row 0. The width is the column's width, so
        /// the rectangle covers only the notes area.
        /// </summary>
        private Rectangle TrkNotesRectOfTrack(int iTrack)
        {
            int top = 0;
            int height = MixrPict.Height - 1;

            if (iTrack != -1)
            {
                top = YofTrack(iTrack);
                height = m_cyPerRowMixr;
            }

            Rectangle rcInval = new Rectangle(
                m_rgColMixr[11].left,
                top,
                (int)m_rgColMixr[11].width,
                height);

            return rcInval;
        }

        #endregion



        /// <summary>
        /// Paints the mixer for the rcUpdate region. Rows and cells outside it are skipped, but
        /// each visited cell still advances the running x position so later columns land in the
        /// right place. The first pass is the header row of column names; the rest are track rows.
        /// Track notes and the cursor are drawn last, over the grid. Profile.FuncEnter and FuncExit
        /// must stay paired, which is why the early return also calls FuncExit.
        /// </summary>
        private void MixrPictDraw(Graphics canvasMixrPict, Rectangle rcUpdate)
        {
            string sz;
            int iTrack;
            int left;
            int right;
            int iCol;
            int top;
            Pen PenVertBar;
            int ox;
            int xa;
            Brush br;
            Brush brBg;
            int width;
            Profile.FuncEnter(81);

            // Draws only in states up to running and when the song has no format error. A format
            // error instead gets the message branch at the end.
            if (g.State() <= g.GSTATE_Running
                && !ErrMgr.FileFormatErr())
            {
                // The cursor is hidden before painting and shown again at the end, so it is never
                // drawn onto a stale background.
                TrkNotesShowCursor(canvasMixrPict, false);

                right = AsBase.UiCtrl.GetCtrlWidth(MixrPict);
                // Two nested 3D frames, white/black and then light/dark gray, form the border. The
                // header band under them starts at (2,2), inside both frames.
                UiDraw.RectFrame3D(canvasMixrPict, 0, 0,
                    right - 1, MixrPict.Height - 1,
                    false, 1, Pens.White, Pens.Black);

                width = right - 2;
                UiDraw.RectFrame3D(canvasMixrPict, 1, 1,
                    width, MixrPict.Height - 2,
                    false, 1, Pens.LightGray, Pens.DarkGray);

                canvasMixrPict.FillRectangle(Brushes.LightGray, 2, 2,
                    width, m_cyPerRowMixr - 1);

                // Make sure m_iTrackTopMixr is legal; it and
                // m_cTracksInMixrPict might need changing.

                if (m_iTrackTopMixr < SeqMgr.g_fHideTrack1 + 1
                    || g.Tracks.Count() < m_cTracksInMixrPict + m_iTrackTopMixr - 1)
                {
                    // Resets to the first shown track when the top index is below it or the window
                    // would run past the last track. The visible count is then shrunk to the
                    // remaining tracks so the row loop never asks for tracks that do not exist.
                    m_iTrackTopMixr = SeqMgr.g_fHideTrack1 + 1;
                    if (g.Tracks.Count() < m_cTracksInMixrPict + m_iTrackTopMixr - 1)
                    {
                        m_cTracksInMixrPict = g.Tracks.Count() - SeqMgr.g_fHideTrack1;
                    }
                }

                // Draw the track rows.

                for (iTrack = m_iTrackTopMixr - 1;
                    iTrack < m_iTrackTopMixr + m_cTracksInMixrPict; iTrack++)
                {
                    // Each row restarts x at 2, inside the two-pixel frame. The loop starts one
                    // before the top track so that row 0 is the header.
                    right = 2;

                    // The header is row 0 and the top track is row 1. With a row height of 20, the
                    // top track's row starts at y = 20.
                    int iRowCur = iTrack - m_iTrackTopMixr + 1;
                    top = m_cyPerRowMixr * iRowCur;
                    // A row is painted only if its span [top, top + row height] touches the update
                    // rectangle vertically.
                    if (rcUpdate.Top <= m_cyPerRowMixr + top &&
                        rcUpdate.Bottom >= top)
                {
                    // Draw a track row.

                    for (iCol = 0; iCol < m_cColsMixr; iCol++)
                    {
                        // Layout for a column: it starts at the running x, grows by its width plus
                        // 3, plus 5 more for every column except the first, then 2 more for the
                        // separator. With column 0 of width 16 that gives 2 to 21, and the next
                        // column starts at 23.
                        left = right;
                        if (iCol == 7)
                        {
                            // The left edges of the fader columns are recorded here for
                            // DrawMixrFader, which does not recompute the layout. They are updated
                            // only when MixrPictDraw reaches those columns.
                            m_xLeftVolFaderCol = right;
                        }

                        if (iCol == 8)
                        {
                            m_xLeftPanFaderCol = right;
                        }

                        // ox is the cell's text x. It starts at the cell's left edge and may be
                        // nudged by a pixel for the solo/mute/on labels.
                        ox = right;
                        right += m_rgColMixr[iCol].width + 3;
                        if (iCol > 0)
                            right += 5;                         // space

                        // The last column is stretched to the panel's inner right edge regardless
                        // of its stored width.
                        if (iCol == m_cColsMixr - 1)
                            right = width - 2;                 // end

                        // Horizontal overlap test with the update rectangle. Cells outside it draw
                        // nothing but still take part in the x advance above.
                        if (rcUpdate.Left <= right && rcUpdate.Right >= left)
                        {
                            if (iTrack == m_iTrackTopMixr - 1) // -1 for the header
                            {
                                // Unless registry bit 26 is set, the column-6 header shows "Audio
                                // Level" instead of its name while audio is being recorded,
                                // monitored or played.
                                if (iCol == 6 && !RegUtilAs.TestRegBit(26))
                                    if (RecPlay.IsRecordingWave() ||
                                        RecPlay.IsRecordingVu() ||
                                        RecPlay.IsPlayingWave() ||
                                        RecPlay.IsPlayingAudioMix())
                                    {
                                        sz = "Audio Level";
                                    }
                                    else sz = m_rgColMixrNames[iCol];
                                else sz = m_rgColMixrNames[iCol];

                                // A narrow pan column, 60 scaled pixels or less, gets the short
                                // header "L/R".
                                if (iCol == 8 && m_rgColMixr[8].width <= MDI.ScaleX(60))
                                {
                                    sz = "L/R";
                                }

                                int iPageActive = PageMgr.PageActive();

                                // Column 0's header gets a small sunken frame and no text. Column
                                // 11's header text is shown only when the active page is not page
                                // 0.
                                if (iCol == 0)
                                {
                                    // Draw a small frame in the first column.

                                    UiDraw.RectFrame3D(canvasMixrPict,
                                        4, 4, 12, 12, true, 2, Pens.Gray, Pens.DarkGray);
                                }
                                else if (iCol != 11 || iPageActive != 0)
                                {
                                    // A column forced to exactly 10 scaled pixels keeps only the
                                    // first letter of its header.
                                    if (m_rgColMixr[iCol].width == MDI.ScaleX(10) && !String.IsNullOrEmpty(sz))
                                    {
                                        sz = AsBase.StrUtl.Left(sz, 1);
                                    }

                                    canvasMixrPict.DrawString(sz, g.Fa.Font, Brushes.Black, left + 2, 2);
                                }
                            }
                            else if (m_iTrackTopMixr != -1
                                     && m_iColMixrResize == -1
                                     && m_rgColMixr[iCol].width > 0) // in case size is forced to zero (hidden column)
                            {
                                br = Brushes.Black;
                                // The active track's row uses the active background brush, and
                                // other rows use the inactive one.
                                if (iTrack == m_iTrackActive)
                                {
                                    brBg = m_brBgActiveTrack;
                                }
                                else
                                {
                                    brBg = m_brBgInactiveTrack;
                                }

                                sz = "";
                                int trackType = TrkUtil.TrackKind(iTrack);

                                // TrackKind can raise a format error. Painting stops at once, with
                                // FuncExit keeping the profiling pair balanced.
                                if (ErrMgr.FileFormatErr())
                                {
                                    Profile.FuncExit(81);
                                    return;
                                }

                                int iSynth = -1;
                                int iDrumChan = -1;
                                bool fRegisteredApp = false;
                                bool fHasDevNames = false;
                                string szRewireDevice = "";
                                string szInDev = "";
                                string szChanNums = "";
                                string szDestination = "";

                                // Routing is read once per cell. MIDI tracks may be bound to a
                                // ReWire device, channel list and destination, and otherwise use a
                                // synth with a drum channel. Other tracks may carry device and
                                // input names.
                                if (TrkUtil.IsTrkKindMidi(trackType))
                                {
                                    fRegisteredApp = RewireUtil.GetTrackRewireDevMidiChan(iTrack, ref szRewireDevice, ref szChanNums, ref szDestination);
                                    iSynth = TrkUtil.TrackSynth(iTrack);
                                    iDrumChan = SynthMgr.SynthDrumChan(iSynth);
                                }
                                else
                                {
                                    fHasDevNames = RewireUtil.GetTrackRewireDevAudioChan(iTrack, ref szRewireDevice, ref szInDev);
                                }

                                if (iCol == 0)
                                {
                                    if (TrkUtil.IsTrackRecordEnabled(iTrack))
                                    {
                                        canvasMixrPict.FillRectangle(brBg, left, top, right - left, m_cyPerRowMixr);
                                        ImgUtil.ImageDraw(canvasMixrPict, 53, 3, top + 3, 1.0F);
                                        // The background has already been filled under the record
                                        // image, so brBg is cleared to stop the common fill below
                                        // from painting over the image.
                                        brBg = null;
                                    }
                                }
                                else if (iCol == 1)
                                {
                                    sz = TrkUtil.TrackName(iTrack);
                                }
                                else if (iCol == 2)
                                {
                                    // Track kinds as this column shows them: 0 is an instrument, 2
                                    // audio with its bit depth (16 shows "Audio 16 bit"), 3
                                    // ReWire, and any other kind is labelled "Rhythm".
                                    if (trackType == 0)
                                    {
                                        sz = "Instrument";
                                    }
                                    else if (trackType == 2)
                                    {
                                        // Audio
                                        sz = System.Convert.ToString(TrkUtil.TrackAudioBitsPerSample(iTrack));

                                        sz = "Audio " + sz + " bit";
                                    }
                                    else if (trackType == 3)
                                    {
                                        // ReWire
                                        sz = "ReWire";
                                    }
                                    else
                                    {
                                        sz = "Rhythm";
                                    }
                                }
                                else if (iCol == 3)
                                {
                                    // Solo takes priority over mute (flag 1). Each shows white
                                    // text on a colored cell. The one-pixel ox shifts line up
                                    // labels of different widths.
                                    if (TrkUtil.TrackUiSolo(iTrack))
                                    {
                                        sz = SZ_solo;
                                        brBg = Brushes.DarkBlue;
                                        br = Brushes.White;
                                    }
                                    else if (TrkUtil.TrackFlag(iTrack, 1))
                                    {
                                        sz = SZ_mute;
                                        ox--;
                                        brBg = Brushes.DarkRed;
                                        br = Brushes.White;
                                    }
                                    else
                                    {
                                        ox++;
                                        sz = SZ_on;
                                    }
                                }
                                else if (iCol == 4)
                                {
                                    if (trackType == 2)
                                    {
                                        // When the text needs the device column too, the cell is
                                        // widened across column 5 and iCol jumps to 5, so the loop
                                        // skips column 5 for this row. The extra 10 pixels is
                                        // column 5's own 3 + 5 padding plus its 2-pixel separator.
                                        if (fHasDevNames)
                                        {
                                            sz = szRewireDevice + " - " + szInDev;
                                            right = m_rgColMixr[5].width + right + 10;
                                            iCol = 5;
                                        }
                                        else
                                        {
                                            sz = Wvm.WaveNameIn(TrkUtil.TrackWaveDevIn(iTrack));
                                        }
                                    }
                                    else if (trackType == 3)
                                    {
                                        // Rewire names
                                        sz = szRewireDevice + " - " + szInDev;
                                        // With both names empty the concatenation is still " - ",
                                        // never empty, so this replacement is not reached from
                                        // that case.
                                        if (String.IsNullOrEmpty(sz))
                                        {
                                            sz = PageMgr.g_szNone;
                                        }

                                        right = m_rgColMixr[5].width + right + 10;
                                        iCol = 5;

                                    }
                                    else if (fRegisteredApp)
                                    {
                                        const string sep = " - ";
                                        sz = szRewireDevice + sep + szChanNums + sep + szDestination;
                                        right = m_rgColMixr[5].width + right + 10;
                                        iCol = 5;
                                    }
                                    else
                                    {
                                        // Plain MIDI tracks show the synth name, with "(fx) " in
                                        // front when the synth is an effect type.
                                        sz = SynthMgr.GetSynthName(iSynth);
                                        if (DXUtil.SynthIsVstiFX(iSynth))
                                        {
                                            sz = "(fx) " + sz;
                                        }
                                    }
                                }
                                else if (iCol == 5)
                                {
                                    if (trackType == 2)
                                    {
                                        if (!fHasDevNames)
                                            sz = TrkUtil.ChanName(TrkUtil.TrackWaveChan(iTrack));
                                    }
                                    else if (trackType == 3)
                                    {
                                        // Rewire names
                                    }
                                    else
                                    {
                                        // For effect-type synths channel 0 shows nothing.
                                        // Otherwise -1 shows dashes, -2 shows "<mult>", and other
                                        // channels show 1-based. Channel 9 shows "10", plus "
                                        // drums" when it is the synth's drum channel.
                                        int chan = TrkUtil.TrackChan(iTrack);
                                        if (!DXUtil.SynthIsVstiFX(TrkUtil.TrackSynth(iTrack))
                                            || chan != 0)
                                        {
                                            if (fRegisteredApp)
                                            {
                                                // do nothing
                                            }
                                            else if (chan == -1)
                                            {
                                                sz = "-----";
                                            }
                                            else if (chan == -2)
                                            {
                                                sz = "<mult>";
                                            }
                                            else
                                            {
                                                sz = System.Convert.ToString(chan + 1).Trim();
                                                if (chan == iDrumChan)
                                                {
                                                    sz = sz + " drums";
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (iCol == 6)
                                {
                                    if (trackType == 2)
                                    {
                                        // Audio tracks show the input label except while a
                                        // record-enabled track is being recorded or monitored,
                                        // when the cell is left blank.
                                        if (!(RecPlay.IsRecordingWave()
                                            || RecPlay.IsRecordingVu())
                                            || !TrkUtil.IsTrackRecordEnabled(iTrack))
                                        {
                                            sz = "mic / line-in";
                                        }
                                    }
                                    else if (trackType == 3)
                                    {
                                        // Rewire
                                    }
                                    else if (fRegisteredApp)
                                    {
                                        // do nothing
                                    }
                                    else
                                    {
                                        // The patch is looked up at the current song position. If
                                        // the track has none (-1) and has a synth and a real
                                        // channel, the synth's current bank/program for that
                                        // channel is used.
                                        int iPatch = TrkUtil.TrackBankProg(iTrack, false, PosMgr.GetPosTicks());

                                        if (iPatch == -1)
                                        {
                                            int chanTmp = TrkUtil.TrackChan(iTrack);
                                            if (iSynth != -1 && chanTmp > -1)
                                            {
                                                iPatch = SynthMgr.GetSynthChanBankProg(iSynth, chanTmp);
                                            }
                                        }

                                        // Rhythm tracks (kind 1) whose synth has a drum channel
                                        // and whose patch is 0 are labelled plainly "Drums".
                                        if (trackType == 1
                                             && iDrumChan != -1 && iPatch == 0)
                                        {
                                            sz = "Drums";
                                        }
                                        else if (iDrumChan == TrkUtil.TrackChan(iTrack))
                                        {
                                            // drums is showing

                                            if (SynthMgr.SynthIsSfont(iSynth))
                                            {
                                                sz = SynthMgr.SynthOfIndex(iSynth).GetPercBankProgName(iPatch);
                                            }
                                            else if (SynthMgr.SynthProgIsDrum(iSynth, iPatch))
                                            {
                                                sz = SynthMgr.GetBankProgName(iSynth, iPatch);
                                            }
                                            else
                                            {
                                                sz = "Drums";
                                            }
                                        }
                                        else if (iSynth == -1)
                                        {
                                            if (iPatch >= 0)
                                            {
                                                sz = "<Random>";
                                            }
                                            else
                                            {
                                                sz = "";
                                            }
                                        }
                                        else if (iPatch >= 0)
                                        {
                                            sz = SynthMgr.GetBankProgName(iSynth, iPatch);
                                        }
                                        else
                                        {
                                            sz = "";
                                        }
                                    }
                                }
                                else if (iCol == 7)
                                {
                                    // A fader is drawn only when the cell is at least 60 pixels
                                    // wide; otherwise the value is shown as text. The flag is
                                    // stored for code that checks whether faders are showing.
                                    m_fShowingTrackFaders = ((right - left) >= 60);
                                    if (m_fShowingTrackFaders)
                                    {
                                        // -100 is stored as the previous dial x so DrawMixrFader
                                        // sees no usable earlier position and repaints the whole
                                        // fader after the background is redrawn.
                                        m_rgMixrRowAttr[iTrack - m_iTrackTopMixr + 1].xLeftVolDialPrevPaint = -100;
                                        DrawMixrFader(canvasMixrPict,
                                            iTrack - m_iTrackTopMixr + 1, 7,
                                            TrkUtil.TrackVol(iTrack), false);

                                        brBg = null;
                                    }
                                    else
                                    {
                                        sz = System.Convert.ToString(PageMgr.VolUserOfVol127(
                                            TrkUtil.TrackVol(iTrack)));
                                    }
                                }
                                else if (iCol == 8)
                                {
                                    m_fShowingTrackPanFaders = ((right - left) >= 60);
                                    if (m_fShowingTrackPanFaders)
                                    {
                                        m_rgMixrRowAttr[iTrack - m_iTrackTopMixr + 1].xLeftPanDialPrevPaint = -100;
                                        DrawMixrFader(canvasMixrPict,
                                            iTrack - m_iTrackTopMixr + 1, 8,
                                            TrkUtil.TrackPan(iTrack), false);

                                        brBg = null;
                                    }
                                    else
                                    {
                                        sz = System.Convert.ToString(TrkUtil.TrackPanUser(iTrack));
                                    }
                                }
                                else if (iCol == 10)
                                {
                                    // Column 10 shows the millisecond shift only for audio tracks.
                                    if (trackType == 2)
                                    {
                                        sz = System.Convert.ToString(TrkUtil.TrackMsecShift(iTrack));
                                    }
                                }
                                else if (iCol == 9)
                                {
                                    sz = "fx";
                                    // A nonzero effect scan switches the label to "FX" and colors
                                    // the cell to show effects are present.
                                    if (DXUtil.EffScanTrack(iTrack) != 0)
                                    {
                                        sz = "FX";
                                        br = Brushes.DarkBlue;
                                        brBg = Brushes.LightGreen;
                                    }
                                }
                                else if (iCol == 11)
                                {
                                    // Column 11 belongs to the track-notes drawing done after the
                                    // grid, so no background is filled here.
                                    brBg = null;
                                }

                                // A single background fill comes before the text. Branches that
                                // already painted the cell set brBg to null to skip it.
                                if (brBg != null)
                                {
                                    canvasMixrPict.FillRectangle(brBg, left, top, right - left, m_cyPerRowMixr);
                                }

                                if (!String.IsNullOrEmpty(sz))
                                {
                                    canvasMixrPict.DrawString(sz, g.Fa.Font, br, ox, top + 2);
                                }
                            }

                            // Draw all but the last vertical separator.
                            // DrawLine is inclusive...

                            if (iCol < m_cColsMixr - 1)
                            {
                                // Each separator is two lines, silver and then slate gray, one
                                // pixel apart. Both lines include their end points, so they cover
                                // the full row height plus one.
                                for (xa = 0; xa < 2; xa++)
                                {
                                    if (xa == 0)
                                        PenVertBar = Pens.Silver;
                                    else
                                        PenVertBar = Pens.LightSlateGray;
                                    canvasMixrPict.DrawLine(PenVertBar,
                                        right + xa, top,
                                        right + xa, m_cyPerRowMixr + top);
                                }
                            }
                        }

                        // The 2-pixel separator gap is added for every column, including skipped
                        // and off-screen ones, so the x positions stay the same.
                        right += 2; // sep
                    }
                }
                }
                // The notes area is drawn over the grid unless registry bit 10 is set or the notes
                // drawing is frozen, meaning m_cTrkNotesFrozen is nonzero.
                if (!RegUtilAs.TestRegBit(10) && m_cTrkNotesFrozen == 0)
                {
                    TrkNotesDraw(canvasMixrPict, rcUpdate);
                    TrkNotesShowCursor(canvasMixrPict, true);
                }
            }
            else if (ErrMgr.FileFormatErr())
            {
                // While a repair is running, the format-error text is not shown.
                if (!RepairSong.IsActive())
                {
                    canvasMixrPict.DrawString("This song has format errors. Please email it to support@songhelp.example",
                        g.Fa.Font, Brushes.Black, 5, 5);
                }
            }

            Profile.FuncExit(81);
        }

        /// <summary>
        /// Draws a volume (column 7) or pan (column 8) fader for a 1-based mixer row. The value
        /// range is 0–127. The dial's x is left + (width + 7 − dial width) * value / 127. With
        /// width 80, a 12-pixel dial and value 64, that is 75 * 64 / 127 = 37 pixels in. Nothing is
        /// drawn if the dial has not moved since the last paint of that row.
        /// </summary>
        private void DrawMixrFader(Graphics canvasMixrPict,
            int iRowMixr, // 1-based
            int iColMixr, int iValue,
            bool fShowInTextTmp)
        {
            int left;
            int right;
            int dxFader;
            int width;
            int y;
            int top;
            int xLeftValPrev;
            int x;
            int left2;
            int leftCol;

            if (iColMixr == 7)
            {
                left = m_xLeftVolFaderCol;
                width = m_rgColMixr[7].width;
                // The volume branch reads xLeftVolDialPrevPaint as its previous dial position,
                // the same field the store further down writes the volume position to.
                xLeftValPrev = m_rgMixrRowAttr[iRowMixr].xLeftVolDialPrevPaint;
            }
            else if (iColMixr == 8)
            {
                left = m_xLeftPanFaderCol;
                width = m_rgColMixr[8].width;
                xLeftValPrev = m_rgMixrRowAttr[iRowMixr].xLeftPanDialPrevPaint;
            }
            else
            {
                // Any other column is a caller error. It goes to a debug assertion and nothing is
                // drawn.
                ErrMgr.DebugAssertFalseUlc(1470);
                return;
            }

            // The fader spans the column's 3 + 5 padding, minus 1, as well as its width.
            width += 7;

            right = left + width;

            dxFader = width - m_widthFaderDial;
            x = dxFader * iValue / 127 + left;

            // Returning here also skips the text box update below, so TextTmp keeps its current
            // visibility for an unmoved dial.
            if (x == xLeftValPrev)
            {
                return;
            }

            int iTrack = iRowMixr + m_iTrackTopMixr - 1;

            top = YofTrack(iTrack);

            const int y_offset = 2;

            // A move larger than the dial's width leaves no overlap between the old and new dial,
            // so the whole slot is repainted, just as when the previous position is -100.
            if (Math.Abs(x - xLeftValPrev) > m_widthFaderDial)
            {
                // Erase all
                xLeftValPrev = -100;
            }

            leftCol = left;
            if (xLeftValPrev >= 0)
            {
                // For a small move only the uncovered strip is erased. Moving left, that runs from
                // just past the new dial to the fader's right end. Moving right, it runs from the
                // fader's left end to just before the new dial.
                if (x < xLeftValPrev)
                {
                    left = m_widthFaderDial + x;
                }
                else
                {
                    right = x - 1;
                }
            }

            // The slot line sits one pixel above the row's vertical middle. The background is
            // filled above it, a black and a white line form the groove, and the area below is
            // filled down to two pixels short of the row's bottom.
            y = top + m_cyPerRowMixr / 2 - 1;
            left2 = right - left + 1;

            // Draw a backdrop and the slot for the fader

            canvasMixrPict.FillRectangle(
                BrushBackground(),
                left, top, left2, y - top);

            canvasMixrPict.DrawLine(
                Pens.Black,
                left, y, right, y);

            canvasMixrPict.DrawLine(
                Pens.White,
                left, y + 1, right, y + 1);

            canvasMixrPict.FillRectangle(
                BrushBackground(),
                left,     // x
                y + 2,    // y
                left2,    // dx
                top - y + m_cyPerRowMixr - 2// dy
                );

            canvasMixrPict.DrawImage(
                ImgUtil.ImageRsrc(16),
                x,
                top + y_offset);

            // The new x is remembered per row and per column so the next call can repaint only the
            // difference.
            if (iColMixr == 7)
            {
                m_rgMixrRowAttr[iRowMixr].xLeftVolDialPrevPaint = x;
            }
            else
            {
                // iColMixr == 8

                m_rgMixrRowAttr[iRowMixr].xLeftPanDialPrevPaint = x;
            }

            if (fShowInTextTmp)
            {
                // The floating text box shows the value in user units. For pan, unless registry
                // bit 53 is set, 50 is subtracted so that 75 reads as 25.
                int iValueText = PageMgr.VolUserOfVol127(iValue);
                if (iColMixr == 8 && !RegUtilAs.TestRegBit(53))
                {
                    iValueText = iValueText - 50;
                }

                TextTmp.Text = System.Convert.ToString(iValueText);

                TextTmp.Top = MDI.ScaleY(84) + top;
                // The box sits 3 pixels left of the fader column's original left edge. leftCol is
                // kept because left may have been moved for a partial repaint.
                int xLeftText = leftCol - AsBase.UiCtrl.GetCtrlWidth(TextTmp) - 3;
                TextTmp.Left = MixrPict.Left + xLeftText;
            }
            TextTmp.Visible = fShowInTextTmp;

            if (fShowInTextTmp)
            {
                TextTmp.BringToFront();
            }

        }

        #region "Track Notes - Get and set NotesEdit menu states"

        /// <summary>
        /// Row top in pixels for a track, counting the header as row 0. Tracks above the top one
        /// give negative values.
        /// </summary>
        private int YofTrack(int iTrack)
        {
            int iRow = iTrack - m_iTrackTopMixr + 1;
            return m_cyPerRowMixr * iRow;
        }

        /// <summary>
        /// Works out which Edit menu commands apply to the current track-notes selection and passes
        /// them to the main window, but only while page 0 is active. Audio tracks (kind 2) and
        /// non-ReWire MIDI tracks get different paste sets. Cut, copy, delete and silent are added
        /// only when the selection has an end and lies on a shown track within the track count.
        /// </summary>
        private void SetEditFocus()
        {
            long flagsMidiMenu;
            long flagsWaveMenu;
            int trackType;
            int tracksMax;
            int iPage;

            flagsWaveMenu = 0;
            flagsMidiMenu = 0;
            trackType = TrkUtil.TrackKind(m_iTrackSelTrkNotes);
            if (trackType == 2)
            {
                flagsMidiMenu = MDI.EDMASK_PasteMix |
                    (MDI.EDMASK_PasteInsert | MDI.EDMASK_PasteOver);
                // For audio tracks, paste commands go into the second mask only when the wave
                // clipboard holds at least one byte.
                if (ClipUtl.WaveClipCb(
                        Wvm.g_rgWave[Wvm.g_iwaveTmp0]) > 0)
                {
                    flagsWaveMenu = MDI.EDMASK_PasteMix |
                        (MDI.EDMASK_PasteInsert | MDI.EDMASK_PasteOver);
                }
            }
            else if (trackType != 3)
            {
                flagsMidiMenu = MDI.EDMASK_PasteMix |
                    (MDI.EDMASK_PasteInsert | MDI.EDMASK_Undo);

                // MIDI paste commands are enabled only when the clipboard has MIDI data and the
                // selection has an end.
                if (ClipUtl.ClipboardHasMidiData(true)
                    && m_ticksSelEndTrkNotes != -1)
                {
                    flagsWaveMenu = MDI.EDMASK_PasteMix |
                        (MDI.EDMASK_PasteInsert | MDI.EDMASK_PasteSpecial);
                }
            }

            if (m_iTrackSelTrkNotes > SeqMgr.g_fHideTrack1)
            {
                tracksMax = g.Tracks.Count();
                if (m_iTrackSelTrkNotes <= tracksMax)
                {
                    if (m_ticksSelEndTrkNotes != -1)
                    {
                        flagsWaveMenu = MDI.EDMASK_Cut | MDI.EDMASK_Copy |
                            (MDI.EDMASK_Delete | MDI.EDMASK_Silent | flagsWaveMenu);
                    }
                }
            }

            iPage = PageMgr.PageActive();
            if (iPage == 0)
            {
                g.MDI.SetFocusCutCopy(5, flagsWaveMenu,
                    MDI.EDMASK_StartEndTimes | flagsMidiMenu);
            }
        }

        /// <summary>
        /// Copies the notes in the selected tick range of the selected track into track 1 of the
        /// clipboard sequence, clearing the clipboard first. The arguments 0, 0, 127 and the flags
        /// are passed to MergeTrack as given. The result is always true.
        /// </summary>
        private bool MidiEditCopy()
        {
            ClipUtl.ClearClipboard(m_iTrackSelTrkNotes);
            TrkUtil.MergeTrack(g.Seq,
                m_iTrackSelTrkNotes,
                ClipUtl.Seq(),
                1,
                m_ticksSelStartTrkNotes,
                m_ticksSelEndTrkNotes,
                0,
                0,
                127,
                TrkUtil.MERGETRACK_DEFAULT_Copy | TrkUtil.MT_Notes);

            return true;
        }
        #endregion

        #region "Paste, Delete and Clear wave"

        /// <summary>
        /// Pastes MIDI at the selection start and then selects one measure from there. For example,
        /// a start of 1920 with 960 ticks per measure leaves 1920 to 2880 selected. The start is
        /// read first, and is passed as both position arguments.
        /// </summary>
        private void MyMidiEditPaste1(int lFlags)
        {
            int ticks;

            ticks = m_ticksSelStartTrkNotes;
            TrkNotesSelClear();
            TrkUtil.MidiEditPaste(m_iTrackSelTrkNotes, g.Core, ticks, ticks, lFlags);
            TrkNotesSelSet(m_iTrackSelTrkNotes, ticks, TrkNotesTicksPerMeasure() + ticks);
        }

        /// <summary>
        /// Deletes the selected range, and also removes the time when fDeleteTime is set, then
        /// restores the song position and clears the selection.
        /// </summary>
        private void MyTrkDelSel1(bool fDeleteTime)
        {
            int ptSongPosOrig;
            int ticksEnd;
            Sel sel;

            ptSongPosOrig = PosMgr.GetPosTicks();

            ticksEnd = m_ticksSelEndTrkNotes;

            sel = new Sel();
            sel.SetTicks(m_ticksSelStartTrkNotes, ticksEnd);
            TrkUtil.TrkDelSel(m_iTrackSelTrkNotes, sel, fDeleteTime,
                this, null, 0, 127, true);

            // NOTE: User may have used music menu "cut" command,
            // and cut zero ticks, so the startSel and endSel will
            // both equal the original song position.
            //
            // This bug will occur when the user cuts at a
            // point past the end of the end of the song, so
            // that there is a zero-tick selection at the end of
            // the song.
            //
            // In this case, we have to recalculate the ptSongPos ourselves.

            if (ptSongPosOrig == ticksEnd
                && ptSongPosOrig > m_ticksSelStartTrkNotes
                && fDeleteTime
                )
            {
                // The position was at the selection end, and deleting time pulled everything after
                // the start back by the range length. Because the position equals ticksEnd, this
                // reduces to the start. For example, a range of 100 to 500 with the position at
                // 500 moves it to 100. The clamp keeps it from going negative.
                ptSongPosOrig = m_ticksSelStartTrkNotes - ticksEnd + ptSongPosOrig;
                if (ptSongPosOrig < 0)
                {
                    ptSongPosOrig = 0;
                }
            }
            PosMgr.SetPosTicks(ptSongPosOrig);
            TrkNotesSelClear();
        }
        #endregion
        #region "Clipboard routines"

        /// <summary>
        /// Copies the selected wave bytes to the clipboard. It returns false if there is no wave
        /// selection, the selection is empty or larger than the clipboard maximum (after showing
        /// warning 400), or the track has no wave. The clipboard is cleared before the size check.
        /// </summary>
        private bool WaveEditCopy()
        {
            int cbSel = 0;
            int cbRelStart;
            int ob = 0;
            int dw = 0;
            int sw = 0;
            AsNative.Wave wave = null;

            if (!TrkNotesGetWaveSel(ref wave, ref ob, ref cbSel,
                ref dw, ref sw))
            {
                return false;
            }

            if (cbSel <= 0)
            {
                return false;
            }

            ClipUtl.ClearClipboard(m_iTrackSelTrkNotes);

            if (cbSel > ClipUtl.WaveCbCopyMax())
            {
                ErrMgr.MsgWarning(400);
                return false;
            }

            cbRelStart = ob;
            return WaveCopyToClipboard(cbRelStart, cbSel);
        }

        /// <summary>
        /// ob and cbSel are a byte offset and a byte count within the selected track's wave. The
        /// result is false only when that track has no wave.
        /// </summary>
        private bool WaveCopyToClipboard(int ob, int cbSel)
        {
            AsNative.Wave wave;

            wave = Wvm.GetWaveOfTrack(m_iTrackSelTrkNotes);
            if (wave != null)
            {
                ClipUtl.WaveClipCopy(wave, ob, cbSel);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Pastes clipboard audio into the selected wave, only when SongFileNeedsAName is true and
        /// there is a wave selection. The hourglass is shown around the work. If bit 1 of flags is
        /// set and the paste succeeds, later controller data is shifted by the pasted length in
        /// samples: 8820 bytes at 4 bytes per sample shifts it by 2205. The track and wave view are
        /// repainted even if the paste fails.
        /// </summary>
        private void WaveEditPaste(int flags)
        {
            AsNative.Wave waveSel = null;
            long cbMaxAudioTrack;
            int sw = 0;
            int ob1 = 0;
            int dw = 0;
            int ob = 0;

            if (SeqMgr.SongFileNeedsAName()
                && TrkNotesGetWaveSel(ref waveSel, ref ob, ref dw, ref ob1, ref sw))
            {
                PageMgr.HourGlass(true);
                cbMaxAudioTrack = Wvm.CbMaxAudioTrack(
                    Wvm.g_rgWave[Wvm.g_iwaveTmp0]);
                if (ClipUtl.WaveClipPaste(waveSel, ob, cbMaxAudioTrack, flags))
                {
                    if ((flags & 1) != 0)
                    {
                        CtrlUtl.InsertDelete(m_iTrackSelTrkNotes, ob1,
                            ClipUtl.WaveClipCb(waveSel) / Wvm.BytesPerSample(waveSel));
                    }
                }
                TrkNotesInvalidateTrack(m_iTrackSelTrkNotes);
                Wvm.InvalidateWaveView(waveSel);
                PageMgr.HourGlass(false);
            }
        }

        /// <summary>
        /// Removes the selected bytes from the wave. Only if that succeeds does it shift following
        /// controller data back by dw, repaint the track and clear the selection.
        /// </summary>
        private void WaveEditDelete()
        {
            int ob = 0;
            int cbSel = 0;
            int ob1 = 0;
            int dw = 0;
            AsNative.Wave wave = null;

            if (TrkNotesGetWaveSel(ref wave, ref ob, ref cbSel, ref ob1, ref dw
                    ))
            {
                if (Wvm.WaveDeleteBytes(wave, ob, cbSel))
                {
                    CtrlUtl.InsertDelete(m_iTrackSelTrkNotes, ob1, -dw);
                    TrkNotesInvalidateTrack(m_iTrackSelTrkNotes);
                    SelectionClear();
                }
            }
        }

        /// <summary>
        /// Clears the selected samples in place, so the length does not change and no data is
        /// shifted. Nothing happens when the byte count is zero.
        /// </summary>
        private void WaveEditClear()
        {
            int ob = 0;
            int cbSel = 0;
            int ob1 = 0;
            int dw = 0;
            AsNative.Wave wave = null;

            if (TrkNotesGetWaveSel(ref wave, ref ob, ref cbSel, ref ob1, ref dw))
            {
                if (cbSel > 0)
                {
                    Wvm.ClearSamples(wave, ob1, dw);
                    TrkNotesInvalidateTrack(m_iTrackSelTrkNotes);
                    Wvm.InvalidateWaveView(wave);
                }
            }
        }

        #endregion
        #region "Event handlers - Cues"

        /// <summary>
        /// Asks for a cue name and inserts a cue at the current position. An empty or cancelled
        /// name does nothing.
        /// </summary>
        private void NewCue_Click(Object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(NewCue);
            String strCue;

            strCue = DlgMsg.InputBox("Enter a name to bookmark this position");
            if (!String.IsNullOrEmpty(strCue))
            {
                InsertCue(strCue);
            }
        }

        /// <summary>
        /// Deletes the selected cue's event, if one with that name exists, and removes its entry
        /// from the combo box. The combo item is removed even if no event was found.
        /// </summary>
        private void DeleteCue_Click(Object sender, System.EventArgs e)
        {
            int iItem;
            AsNative.MidiEvent evCue;

            iItem = ComboCueList.SelectedIndex;
            if (iItem >= 0 && iItem < ComboCueList.Items.Count)
            {
                evCue = EventOfCueName(ComboCueList.Items[iItem].ToString());
                if (evCue != null)
                {
                    TrkUtil.EventDeleteKeepPtr(ref evCue, false);
                }
                // The flag is set around the list changes, so handlers that check it can ignore
                // the selection changes these steps cause.
                m_fIgnoreCueClick = true;
                ComboCueList.Items.RemoveAt(iItem);
                if (ComboCueList.Items.Count > 0)
                {
                    AsBase.UiCtrl.SetCtrlListIndex(ComboCueList, 0);
                }
                else
                {
                    InvalidateCueList();
                }
                m_fIgnoreCueClick = false;
            }
        }

        /// <summary>
        /// Searches tracks 1 through the track count, in order, for an event of kind 65286 whose
        /// parameter bytes, decoded through SeqMgr.CodepageGetString, equal the name. The first
        /// match is returned, so duplicate names always resolve to the earliest track and event. If
        /// nothing matches, the result is null.
        /// </summary>
        private AsNative.MidiEvent EventOfCueName(String strCue)
        {
            AsNative.MidiEvent evTmp;
            int iTrack;
            int kind;

            evTmp = null;
            for (iTrack = 1; iTrack <= g.Tracks.Count(); iTrack++)
            {
                evTmp = TrkUtil.TrackFirstEventOf(iTrack, 65286, 0);
                if (evTmp != null && evTmp.GetKind(out kind) == 65286)
                {
                    do
                    {
                        if (SeqMgr.CodepageGetString(TrkUtil.RgbParmOfEvent(evTmp)) == strCue)
                        {
                            return evTmp;
                        }

                        // Moves to the next event of the same kind on this track. The loop stops
                        // once the current event is no longer of that kind.
                        TrkUtil.EvAdvanceToNext(ref evTmp, 65286);
                    }
                    while (evTmp.GetKind(out kind) == 65286);
                }
            }

            return null;
        }

        #endregion
    }
}
