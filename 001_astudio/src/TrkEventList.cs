/*
 * Shows one track's MIDI events as text rows under a strip of buttons, with a vertical scroll bar
 * that chooses which event sits in the top row. All list state lives in static fields, so every
 * instance and the static KeyEvent share it: the track index (-1 when detached), top event index,
 * cursor row, row height, rows per screen and scroll factor. Clicks and Up/Down keys turn a row
 * into an event index and pass that event to PosMgr.SetPosEvent. UpdatePosition reads the position
 * event back, then moves the cursor row or the top row and syncs the scroll bar. OnPaint walks
 * events from the top index and draws each one's symbolic string. ShowInsertionPoint then draws
 * the cursor marker and saves the pixels beneath it, so the old marker can be restored when the
 * cursor moves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace astudio {
    /// <summary>
    /// Event-list subwindow
    /// </summary>
    /// <remarks>
    /// Restore stuff:
    /// imgRestore
    /// </remarks>
    public partial class TrkEventList : IAddins.IAsEditForm {
        /// <summary>
        /// AfterConstructed sets PosScroll.Maximum, so it has to run after InitializeComponent has
        /// created the scroll bar.
        /// </summary>
        public TrkEventList() : base() {
            InitializeComponent();
            AfterConstructed();
        }

        #region inst vars

        Button FilterEvents;

        Button Save;

        VScrollBar PosScroll;

        Label      LabelHint;
        /// <summary>
        /// Client y of row 0, just below the 25-pixel button and label strip. Hit tests subtract it
        /// from the mouse y, and painting starts there.
        /// </summary>
        const int PIXEL_TOP_LINE = 30;

        private System.ComponentModel.Container components = null;
        #endregion

        #region inst vars restore

        /// <summary>
        /// Restore
        /// </summary>
        ImgRestore m_imgRestore;
        #endregion

        #region class vars

        /// <summary>
        /// Kth track in component (nominally, {0, 1, ..})
        /// </summary>
        /// <remarks>
        /// Nominally -1 (SetTrackOrLoop())
        /// </remarks>
        static int m_iTrack;

        /// <summary>
        /// First visible EVENT at top of event-list view
        /// </summary>
        static int m_iEventTopLine;

        /// <summary>
        /// EVENT CURSOR
        /// </summary>
        static int m_iLineCursor;

        /// <summary>
        /// Last m_iLineCursor (for restore)
        /// </summary>
        static int m_iLineCursorPrev;

        /// <summary>
        /// Total touchable lines in this pane (each with an event)
        /// </summary>
        static int m_cEvents;
        /// <summary>
        /// Set on mouse-up and read by OnDoubleClick, whose EventArgs carry no coordinates.
        /// </summary>
        static int m_yMouse;

        /// <summary>
        /// Window-coordinate height (in client pixels) of each event div in this pane 
        /// </summary>
        static float m_cPixelsPerLine;

        /// <summary>
        /// How many events/divs we show per event-button window
        /// </summary>
        /// <remarks>
        /// Used in {UpdatePosition(), OnPaint()}
        /// </remarks>
        static int m_cLinesPerScreen;

        /// <summary>
        /// Timeunits setting at last invalidate
        /// </summary>
        static int m_timeunitsPrev;

        /// <summary>
        /// {srcTrackControl scroll val} --> {m_iEventTopLine}
        /// </summary>
        static double m_dScrollFactor;                                                                           
        #endregion

        #region GUI-event handlers

        /// <summary>
        /// Show edit dialog
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDoubleClick(System.EventArgs e) {
            AsNative.MidiEvent   ev = null;

            // Stops the row division below from running with a zero or negative row height.
            if(m_cPixelsPerLine <= 0) {
                return;
            }

            int            iLineEvPos;
            float y = m_yMouse - PIXEL_TOP_LINE;
            // Example: mouse y 75, row height 15 gives (75-30)/15 = row 3, so the event index is
            // m_iEventTopLine + 3. Truncation toward zero maps a y up to one row above row 0 onto
            // row 0 as well.
            iLineEvPos = (int)((double)y / m_cPixelsPerLine);
            if(m_iTrack > 0) {
                // Saved before the dialog so that afterwards the position can be reset to whatever
                // event then sits at the original top index.
                int iLineEvTopOrig = m_iEventTopLine;
                ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_iTrack, (m_iEventTopLine + iLineEvPos), 0, ref ev));
                int evKind;
                if ((ev != null) && (ev.GetKind(out evKind) != M_EventKind.kindNil)) {
                    new DlgEvEdit().ShowDlg(ev);
                    // Recounted after the dialog so the row total matches the track as it now
                    // stands.
                    m_cEvents = g.Tracks[m_iTrack].EventCount + 2;
                    ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_iTrack, iLineEvTopOrig, 0, ref ev));
                    if (ev != null) {
                        PosMgr.SetPosEvent(ev, true);
                    }
                }
            }
            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Upcall from Form because IAsEditForm. (Create)
        /// </summary>
        protected override void OnLoad(System.EventArgs e) {

            // localize text for "controls reference by name in the designer"
            LocalizeGen.LocalizeForm(this);
            base.OnLoad(e);
        }

        /// <summary>
        /// Click on event row
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
            AsNative.MidiEvent          ev = null;

            // WinForms raises DoubleClick before the second click's mouse-up, so OnDoubleClick
            // sees the y of the first click.
            m_yMouse = e.Y;
            int            iLineEvPos;
            float y = m_yMouse - PIXEL_TOP_LINE;
            iLineEvPos = (int)((double)y / m_cPixelsPerLine);
            // Same row mapping as OnDoubleClick, but without the track check; the position moves
            // only when the lookup yields an event.
            ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_iTrack, (m_iEventTopLine + iLineEvPos), 0, ref ev));
            if (ev != null) {
                PosMgr.SetPosEvent(ev, false);
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e) {
            int tmp;

            double t = (double)e.Delta;
            // Example: delta -120 with scroll factor 10 gives f = -0.3 and x = Value + 0.3, which
            // truncates back to Value; the nudge below then moves it one step down.
            double f = t / m_dScrollFactor * 0.025;
            double x = PosScroll.Value - f;

            // Clamped before the cast, so the bar never gets an out-of-range value.
            if(x > PosScroll.Maximum) {
                tmp = PosScroll.Maximum;
            } else if(x < PosScroll.Minimum) {
                tmp = PosScroll.Minimum;
            } else {
                tmp = (int)x;
            }

            // When a small delta rounds to no movement, the value is forced one step in the
            // wheel's direction so each notch still scrolls. The step is kept within Minimum and
            // Maximum.
            if (tmp == PosScroll.Value) {
                if (f > 0) {
                    tmp--;
                } else {
                    tmp++;
                }
                if (tmp < PosScroll.Minimum) {
                    tmp = PosScroll.Minimum;
                } else if (tmp > PosScroll.Maximum) {
                    tmp = PosScroll.Maximum;
                }
            }
            // Assigning Value raises ValueChanged, whose handler recomputes m_iEventTopLine and
            // repaints.
            PosScroll.Value = tmp;


            base.OnMouseWheel(e);
        }

        #endregion // #region GUI-event handlers

        #region display utils

        /// <summary>
        /// Paint the visible events
        /// </summary>
        /// <param name="epaint"></param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs epaint) {
            bool isMetaEvent = false;

            AsNative.MidiEvent ev= null;

            base.OnPaint(epaint);
            int iPWidth;
            Graphics   canvas;
            int j;
            string       strEvSym;
            Brush threadBrush;
            Rectangle paintTo;
            Rectangle rectWinPixels;
            float f;

            // Stretches the hint label to end at the scroll bar's left edge. It is resized only
            // when the width differs, not on every paint.
            iPWidth = PosScroll.Left - LabelHint.Left;
            if(LabelHint.Width != iPWidth) {
                AsBase.UiCtrl.SetCtrlWidth(LabelHint, PosScroll.Left - LabelHint.Left);
            }

            f = (float)m_cLinesPerScreen;
            // List area: from x 0 to the scroll bar, starting at PIXEL_TOP_LINE and
            // m_cLinesPerScreen rows tall, e.g. 20 rows × 14 px = 280 px.
            Rectangle r = new Rectangle(0, PIXEL_TOP_LINE, PosScroll.Left, (int)(m_cPixelsPerLine * f));

            rectWinPixels = r;
            paintTo = rectWinPixels;

            if(PageMgr.DoesPaintUpdateInclude(epaint, paintTo)) {
                canvas = epaint.Graphics;
                if(m_iTrack > 0) {
                    j = 0;
                    ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_iTrack, m_iEventTopLine, 0, ref ev));
                    // Clearing the saved image makes ShowInsertionPoint below redraw the marker
                    // even when the cursor row is unchanged. It also stops it from restoring
                    // pixels saved before this repaint.
                    m_imgRestore = null;
                    if(ev != null) {
                        float iLineY;
                        iLineY = PIXEL_TOP_LINE;
                        int evKind;
                        if(ev.GetKind(out evKind) != M_EventKind.kindNil) {
                            do {
                                j++;
                                // j counts drawn rows. The walk ends after m_cLinesPerScreen rows,
                                // at the first kindNil event, or on a failed advance.
                                if(j > m_cLinesPerScreen) {
                                    break;
                                }
                                strEvSym = TrkUtil.EvSymbolic(ev, ref isMetaEvent);
                                // Meta events are drawn in light salmon and all others in black.
                                if(isMetaEvent) {
                                    threadBrush = Brushes.LightSalmon;
                                } else {
                                    threadBrush = Brushes.Black;
                                }

                                canvas.DrawString(strEvSym, this.Font, threadBrush, 2, iLineY);

                                iLineY = m_cPixelsPerLine + iLineY;
                                // On a failed advance, ev is dropped and break skips the loop
                                // condition, which would otherwise call GetKind on it.
                                if(ErrMgr.MsgIfHresult(ev.AdvanceToNextEvent())) {
                                    ev = null;
                                    break;
                                }
                            } while(ev.GetKind(out evKind) != M_EventKind.kindNil);
                        }
                    }
                    // Drawn after the text, using the paint canvas, so the marker sits on top of
                    // the rows.
                    ShowInsertionPoint(canvas);
                }
            }
        }

        #region IAsEditForm Members

        protected override void OnClick(System.EventArgs e) {
            // Takes focus on click so keyboard input reaches this form.
            this.Focus();
            base.OnClick(e);
        }

        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e) {
            PageMgr.FormIsUnloaded(13);
            base.OnFormClosed(e);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool ShowHide(int flags) {
            // Bit 2 activates the list. SetScroll runs before UpdatePosition, which positions rows
            // using m_dScrollFactor and m_cLinesPerScreen.
            if((flags & 2) != 0) {
                LoopMgr.LoopsRenderToTracks(false);

                SetTrackOrLoop(Core.TrackActive());
                SetScroll();
                UpdatePosition(false);
                g.MDI.SetFocusCutCopy(6, MDI.EDMASK_InsertMidiEvent, MDI.EDMASK_InsertMidiEvent | MDI.EDMASK_Undo);
                PageMgr.SetKeyHandler(5);
                this.Focus();
                this.Show();
            }

            // Bit 32 detaches the list. Example: if track 1 was shown, g_fHideTrack1 is 1 and
            // there are 3 tracks, track 2 becomes active. The edit-menu focus and key handler are
            // then reset.
            if((flags & 32) != 0) {
                if(m_iTrack == 1) {
                    if(SeqMgr.g_fHideTrack1 == 1 && g.Tracks.Count() > SeqMgr.g_fHideTrack1) {
                        g.Core.SetTrackActive(SeqMgr.g_fHideTrack1 + 1);
                    }
                }
                m_iTrack = -1;
                g.MDI.SetFocusCutCopy(1, 0, 0);
                PageMgr.SetKeyHandler(0);
            }

            // Bits are tested in the order 2, 32, 64, so one call can detach and hide; every call
            // returns true.
            if((flags & 64) != 0) {
                this.Hide();
            }

            return true;
        }
        #endregion //IAsEditForm 
        
        public override void SetTrackOrLoop(int iTrackOrLoop) {
            LabelHint.Text = " To edit an event, double-click it. Song's MIDI ticks per beat=" + SeqMgr.TicksPerQNote();

            // Compared before assignment, so the repaint below happens only when the track
            // actually changes.
            bool fChanged = (m_iTrack == iTrackOrLoop) ? false : true;
            m_iTrack = iTrackOrLoop;
            // A negative index falls back to track 1 while the form is visible, the hide-track-1
            // flag is nonzero and at least one track exists.
            if(m_iTrack < 0 && this.Visible && SeqMgr.g_fHideTrack1 != 0 && g.Tracks != null && g.Tracks.Count() >= 1) {
                m_iTrack = 1;
            }
            if(m_iTrack < 0) {
                ShowHide(0);
            } else if(m_iTrack > 0) {
                SetScroll();
                UpdatePosition(false);
            }
            if(fChanged) {
                PageMgr.InvalidateWinIfVisible(this);
            }
        }

        /// <summary>
        /// Set position in current track
        /// </summary>
        public override void UpdatePosition(bool fForceTop) {
            int n = default;
            AsNative.MidiEvent evPosPrev;
            AsNative.MidiEvent evNow = null;

            evPosPrev = PosMgr.GetPosEvent();
            if(evPosPrev != null) {
                // When bit 1 of State is set, a clone replaces the event, and the steps below work
                // on the copy.
                if((evPosPrev.State & 1) != 0) {
                    evPosPrev.Clone1(out evPosPrev, 0);
                }
                // A forced-top request at tick 0 uses the track's first event in place of the
                // position event.
                if(fForceTop && PosMgr.GetPosTicks() == 0) {
                    evPosPrev = TrkUtil.TrackFirstEvent(m_iTrack, false);
                }
            }
            if(this.Visible && m_iTrack > 0) {

                int iOffTicksBarBeatEvpos = 0;
                if(evPosPrev != null) {
                    iOffTicksBarBeatEvpos = evPosPrev.TrackOffset;
                }
                if((iOffTicksBarBeatEvpos != 0)
                || (PosMgr.GetPosTicks() <= TrkUtil.TrackDur(m_iTrack))) {                                                            // avoid showing events beyond end
                    m_iLineCursor = 0;
                    int hr = TrkUtil.HrEventOfIndex(m_iTrack, m_iEventTopLine, 0, ref evNow);
                    if(hr == M_AsNative.NOERROR && evNow != null && evPosPrev != null) {
                        // If the top event is already later than the position, the position is
                        // above the view, so the view must move to it.
                        if(evNow.TrackOffset > iOffTicksBarBeatEvpos) {
                            fForceTop = true;
                        } else {
                            bool fFound = false;
                            // Walks forward from the top event, counting rows until the offsets
                            // match. Example: offsets 0, 96, 192 with position 192 end at cursor
                            // row 2. Going past m_cLinesPerScreen rows counts as found, leaving
                            // the cursor off-screen for the check below.
                            while(true) {
                                if(evNow.TrackOffset == iOffTicksBarBeatEvpos) {
                                    fFound = true;
                                    break;
                                }
                                TrkUtil.EvAdvanceToNextEvent(ref evNow);
                                if(evNow == null) {
                                    break;
                                }
                                m_iLineCursor++;
                                if(m_iLineCursor > m_cLinesPerScreen) {
                                    fFound = true;
                                    break;
                                }
                            }
                            if(!fFound) {
                                ErrMgr.DebugAssertFalseUlc(1490);
                            }
                        }
                    } else {
                        // A failed lookup or a missing position event also forces the view to the
                        // position event.
                        fForceTop = true;
                    }

                    if(evPosPrev != null) {
                        // Off-screen or forced: the position event becomes the top row, and the
                        // scroll value becomes its index divided by the factor, e.g. index 500
                        // with factor 2 gives 250.
                        if(evNow == null || fForceTop || (m_iLineCursor >= m_cLinesPerScreen)) {
                            m_iEventTopLine = evPosPrev.GetIndex(out n);
                            m_iLineCursor = 0;
                            PageMgr.InvalidateWinIfVisible(this);

                            double f = m_iEventTopLine;
                            f /= m_dScrollFactor;
                           
                            // Matches PosScroll.Maximum from AfterConstructed and keeps the int
                            // cast in range.
                            if(f > 1073741823d) {
                                f = 1073741823d;
                            }
                            int val = (int)f;
                            AsBase.UiCtrl.SetCtrlValue(PosScroll, val);
                            PosMgr.SetCorePosScroll(val);
                        }
                    }
                }
                // With no canvas passed, ShowInsertionPoint makes and disposes its own Graphics.
                ShowInsertionPoint(null);
            }
            // A change in SeqMgr.TimeUnits since the last call also forces a repaint, and the new
            // value is remembered.
            if(SeqMgr.TimeUnits() != m_timeunitsPrev) {
                m_timeunitsPrev                                                                                          = SeqMgr.TimeUnits();
                PageMgr.InvalidateWinIfVisible(this);
            }
        }

        public override void Resized() {
            // The scroll settings are recomputed before the repaint so the new size draws with the
            // new values.
            SetScroll();
            PageMgr.InvalidateWinIfVisible(this);
        }

        /// <summary>
        /// keyboard nav
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool KeyEvent(int keyCode, int iShiftAltCtrl) {
            int iLineCursor;

            AsNative.MidiEvent          ev = null;

                // Absolute event index of the cursor, e.g. top 40 + row 3 = 43.
                iLineCursor = (m_iLineCursor) + m_iEventTopLine;

            // Only calls carrying the KMASK.KeyUp bit are handled; other calls and other keys
            // return false.
            if(0 == ((int)AsBase.KMASK.KeyUp & iShiftAltCtrl)) {
                   return false;
            } else 
            if((int)System.Windows.Forms.Keys.Up == keyCode) {
                iLineCursor = (iLineCursor - 1);
            } else 
            if((int)System.Windows.Forms.Keys.Down == keyCode) {
                iLineCursor = (iLineCursor + 1);
            } else {
                return false;
            }
            // Clamped at 0 only. An index past the end yields no usable event, so the position
            // stays put, yet the key still counts as handled.
            if(iLineCursor < 0) {
                iLineCursor = 0;
            }
            int hr2 = TrkUtil.HrEventOfIndex(m_iTrack, iLineCursor, 0, ref ev);
            int evKind;
            if((hr2 == M_AsNative.NOERROR) && (ev != null)
            && (ev.GetKind(out evKind) != M_EventKind.kindNil)) {
                PosMgr.SetPosEvent(ev, false);
            }
            return true;
        }
        #region thread cursor cl

        /// <summary>
        /// Paint EVENT CURSOR divot
        /// </summary>
        /// <param name="canvas"></param>
        public void ShowInsertionPoint(Graphics canvas) {
            // Redraws only when nothing is saved or the cursor row has changed since the last
            // draw.
            if (m_imgRestore == null  
            || (m_iLineCursor != m_iLineCursorPrev)) {
                bool fReleaseCanvas = false;
                if(canvas == null) {
                    canvas = this.CreateGraphics();
                    fReleaseCanvas = true;
                }
                if(m_imgRestore != null) {               
                    // Puts back the pixels under the old marker before the new one is drawn.
                    m_imgRestore.Restore(canvas);
                }                                       
                float iLineX = m_iLineCursor+ 2;
                // The fourth argument is the row height times (cursor row + 2), e.g. 15 × (3 + 2)
                // = 75.
                m_imgRestore = ImgUtil.ImageDrawRestore(canvas, 1, 0, (int)(m_cPixelsPerLine * iLineX), 1f, this);
                m_iLineCursorPrev = m_iLineCursor;             
                if((fReleaseCanvas) && (canvas != null)) {
                    canvas.Dispose();
                }
            }
        }

        #endregion //thread cursor cl

        #region Edit menu utils
        public void DispatchEdit(ToolStripItem mi) {
            // Tag must hold a boxed int; any other value makes this cast throw.
            int tag = (int)mi.Tag;
            if ((0 == tag))
            {
                Undo.UndoDispatch();
            } else
            if ((1 == tag))
            {
                Undo.RedoDispatch();
            } else
            if ((21 == tag))
            {
                // Undo is captured before the new-event dialog, so Undo holds the track as it was
                // before any insertion.
                Undo.CaptureUndoTrack(m_iTrack, mi.Text);
                new DlgEvNew().ShowDlg(g.Tracks[m_iTrack], PosMgr.GetPosTicks());
            } else
            if ((24 == tag))
            {
                g.Core.EditStartEndTimes(-1, -1, false);
            } else {
                ErrMgr.DebugAssertFalseUlc(1491);
            }
            // Edit-menu state is restored after every tag, with the same masks ShowHide sets when
            // activating.
            g.MDI.SetFocusCutCopy(6, MDI.EDMASK_InsertMidiEvent, MDI.EDMASK_InsertMidiEvent | MDI.EDMASK_Undo);
        }
        #endregion //Edit menu utils

        /// <summary>
        /// Scroll window position.
        /// </summary>
        /// <param name="iValNew"></param>
        public void PosScrollChanging(int iValNew) {
            // Inverse of the mapping in UpdatePosition, truncated: factor 2.5 with value 7 gives
            // top row 17. No repaint while detached.
            m_iEventTopLine = (int)(m_dScrollFactor * iValNew);
            if(m_iTrack != -1) {
                PageMgr.InvalidateWinIfVisible(this);
            }
        }

        #endregion //PosScroll 

        void AfterConstructed() {
            m_iTrack = -1;
            // Same cap that UpdatePosition applies before setting the scroll value.
            PosScroll.Maximum = 1073741823;
        }

        void FilterEvents_Click(object sender, System.EventArgs e) {
            new DlgFilterEvents().ShowDlg(m_iTrack);
            // The scroll settings are recalculated after the filter dialog closes.
            SetScroll();
        }

        void PosScroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e) 
        {
            // Scroll and ValueChanged both route here; when both fire for the same value, the top
            // row is simply computed twice.
            PosScrollChanging(e.NewValue);
        }


        void Save_Click(object sender, System.EventArgs e) {
            System.IO.StreamWriter   fs;

            int    hr;
            int    evKind;
            bool   isMetaEvent = false;
            
            System.SystemException errMaybeCantOpen;

            string pathSeqRec = null;

            fs = null;
            errMaybeCantOpen = null;

            // Needs a real track and a path accepted by the prompt.
            if((m_iTrack > 0)
             && (PageMgr.PromptPathSong(ref pathSeqRec, 516))) {
                // Repaints before the hourglass and the long write.
                this.Refresh();
                PageMgr.HourGlass(true);
                AsNative.MidiEvent evCur = TrkUtil.TrackFirstEvent(m_iTrack, false);
                fs = null;
                try {
                    fs = System.IO.File.CreateText(pathSeqRec);
                    if(evCur != null) {
                        // Writes one symbolic line per event up to the first kindNil. A failed
                        // advance writes an "ERROR: " line and stops.
                        while(evCur.GetKind(out evKind) != M_EventKind.kindNil) {
                            fs.WriteLine(TrkUtil.EvSymbolic(evCur, ref isMetaEvent));
                            hr = evCur.AdvanceToNextEvent();
                            if ((hr != M_AsNative.NOERROR))
                            {
                                fs.WriteLine("ERROR: " + ErrMgr.MsgIfHresult(hr));
                                break;
                            }
                        }
                    }

                } catch(System.SystemException e3in) {
                    errMaybeCantOpen = e3in;
                    ErrMgr.MsgWarningEx(errMaybeCantOpen, pathSeqRec);
                }  
                if(fs != null) {
                    fs.Close();
                }
                PageMgr.HourGlass(false);
            }
        }

        void PosScroll_ValueChanged(object sender, System.EventArgs e) {
            PosScrollChanging(PosScroll.Value);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The buttons and label take y 0 to 25, and the label ends at x 518, where the scroll bar
        /// starts. With SmallChange and LargeChange at 1, each click moves one scroll unit.
        /// </summary>
        void InitializeComponent() {
            this.FilterEvents = new System.Windows.Forms.Button();
            this.Save = new System.Windows.Forms.Button();
            this.PosScroll = new System.Windows.Forms.VScrollBar();
            this.LabelHint = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // FilterEvents
            // 
            this.FilterEvents.Location = new System.Drawing.Point(105, 0);
            this.FilterEvents.Name = "FilterEvents";
            this.FilterEvents.Size = new System.Drawing.Size(106, 25);
            this.FilterEvents.TabIndex = 2;
            this.FilterEvents.Text = "Filter Events...";
            this.FilterEvents.Click += new System.EventHandler(this.FilterEvents_Click);
            // 
            // Save
            // 
            this.Save.Location = new System.Drawing.Point(0, 0);
            this.Save.Name = "Save";
            this.Save.Size = new System.Drawing.Size(106, 25);
            this.Save.TabIndex = 1;
            this.Save.Text = "Save Symbolic...";
            this.Save.Click += new System.EventHandler(this.Save_Click);
            // 
            // PosScroll
            // 
            this.PosScroll.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.PosScroll.LargeChange = 1;
            this.PosScroll.Location = new System.Drawing.Point(518, 0);
            this.PosScroll.Minimum = 0;
            this.PosScroll.Name = "PosScroll";
            this.PosScroll.Size = new System.Drawing.Size(17, 317);
            this.PosScroll.SmallChange = 1;
            this.PosScroll.TabIndex = 0;
            this.PosScroll.TabStop = false;
            this.PosScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.PosScroll_Scroll);
            this.PosScroll.ValueChanged += new System.EventHandler(this.PosScroll_ValueChanged);
            // 
            // LabelHint
            // 
            this.LabelHint.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.LabelHint.Location = new System.Drawing.Point(210, 0);
            this.LabelHint.Name = "LabelHint";
            this.LabelHint.Size = new System.Drawing.Size(308, 25);
            this.LabelHint.TabIndex = 3;
            this.LabelHint.Text = "";
            // 
            // TrkEventList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(534, 323);
            this.Controls.Add(this.FilterEvents);
            this.Controls.Add(this.Save);
            this.Controls.Add(this.PosScroll);
            this.Controls.Add(this.LabelHint);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrkEventList";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.LabelHint.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool b) {
            if(b) {
                // The finally block makes base.Dispose run even if disposing the components
                // throws.
                try {
                    if(components != null) {
                        components.Dispose();
                    }
                } finally {
                    base.Dispose(b);
                }
            } else {
                base.Dispose(b);
            }
        }
        #endregion //Windows Form Designer generated code
    }
}
