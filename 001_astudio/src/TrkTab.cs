/*
 * Hosts a single ViewTab that draws one track, with a viewer selector and a zoom selector placed
 * just under the drawn staff. CreateEditForm makes the static active instance, and page code
 * drives it through ShowHide flags, SetTrackOrLoop and position updates. A position update
 * compares the current tick with the range drawn by the last paint. It then either moves the
 * insertion point or sets a new start tick and invalidates, and OnPaint draws from that start and
 * records the last tick reached. The zoom factor is stored under TabZ and applied by
 * SetViewExtent, which also sizes the form to the staff height plus the combo row.
 */
namespace astudio
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using IAddins;

    public class TrkTab : IAsEditForm
    {
        public static int CVIEW_MAX_TAB = 0;
        public static string SZ_TabZ = "TabZ";
        private static string SZ_MVS = "MVS";
        /// <summary>
        /// Set by CreateEditForm and cleared when ShowHide receives flag 64; Active and
        /// IsEditFormVisible read it.
        /// </summary>
        private static TrkTab m_pformActive = null;
        /// <summary>
        /// Static re-entrancy guard: set while OnPaint is drawing, so a paint raised during drawing
        /// returns without drawing.
        /// </summary>
        private static bool m_fPaintOnStack = false;
        private ComboBox ComboViewer;
        private ComboBox ComboZoom;
        private ToolTip ToolTip1;
        private Container components;

        /// <summary>
        /// These parallel arrays are created with one element in AfterConstructed, so slot 0 is the
        /// only view; loops over them stop after index 0.
        /// </summary>
        private ViewTab[] m_rgView;
        /// <summary>
        /// Track shown in each view slot; -1 means no track, and SetViewExtent turns a 0 into -1.
        /// </summary>
        private int[] m_rgiTrack;
        private int[] m_rgyHeight;
        private StaffTime m_st;
        /// <summary>
        /// Tick of the insertion point, taken from PosMgr or a scroll request and compared with the
        /// drawn range in UpdatePos.
        /// </summary>
        private int m_ticksPos;
        private int m_iViewFocus;
        /// <summary>
        /// Ticks of the first and last positions drawn by the last paint; Draw1 writes the maximum,
        /// or 0x7fffffff when it reached no end.
        /// </summary>
        private int m_posMinVisible;
        private int m_posMaxVisible;
        /// <summary>
        /// Start tick for the next paint; UpdatePos and SetTrackShow set it, and OnPaint copies it
        /// into m_posMinVisible once drawn.
        /// </summary>
        private int m_posMinVisibleNext;
        private int m_cDelayScroll;
        private bool m_fIgnoreEvents;
        private int m_iCountDown;
        private int m_iImgMetPrev;
        private int m_nlenGrid;
        /// <summary>
        /// Client width minus one, recomputed on each SetViewExtent and used for the width of the
        /// view rectangle.
        /// </summary>
        private int m_x2;
        /// <summary>
        /// Zoom factor: registry percent times 0.01, e.g. 150 gives 1.5.
        /// </summary>
        private float m_zoom;

        /// <summary>
        /// If InitializeComponent or AfterConstructed throws, the finally block disposes the partly
        /// built form.
        /// </summary>
        public TrkTab()
        {
            bool fConstructed = false;
            try {
                this.InitializeComponent();
                this.AfterConstructed();
                fConstructed = true;
            } finally {
                if (!fConstructed) {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents() {
            Container container = this.components;
            if (!(container == null)) {
                container.Dispose();
            }
        }

        private void InitializeComponent() {
            this.components = new Container();
            this.ComboViewer = new ComboBox();
            this.ComboZoom = new ComboBox();
            this.ToolTip1 = new ToolTip(this.components);
            this.SuspendLayout();
            this.ComboViewer.Name = "ComboViewer";
            this.ComboViewer.TabStop = false;
            this.ComboViewer.TabIndex = 1;
            this.ComboViewer.Location = new System.Drawing.Point(0, 136);
            this.ComboViewer.Size = new System.Drawing.Size(61, 21);
            this.ComboViewer.Text = "";
            this.ComboViewer.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboViewer.SelectedIndexChanged += this.ComboViewer_SelectedIndexChanged;
            this.ComboZoom.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboZoom.Location = new System.Drawing.Point(61, 136);
            this.ComboZoom.Name = "ComboZoom";
            this.ComboZoom.Size = new System.Drawing.Size(90, 21);
            this.ComboZoom.TabIndex = 6;
            this.ComboZoom.SelectedIndexChanged += this.ComboZoom_SelectedIndexChanged;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ControlBox = false;
            this.Controls.Add(this.ComboViewer);
            this.Controls.Add(this.ComboZoom);
            this.Name = "TrkTab";
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = System.Drawing.Color.White;
            this.Text = "";
            this.ClientSize = new System.Drawing.Size(633, 157);
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Before passing the click on, clears the selection in the old focused view when the click
        /// lands in a different view, then makes the clicked view the focus.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            int iView;
            ViewTab viewFocus;
            // IrgViewOfY returns 0, so every mouse event goes to view 0.
            iView = this.IrgViewOfY(e.Y);
            if (!(this.m_rgView[iView] == null)) {
                viewFocus = this.m_rgView[this.m_iViewFocus];
                if (iView != this.m_iViewFocus) {
                    viewFocus.SelectionClear();
                }
                this.m_iViewFocus = iView;
                this.m_rgView[iView].MouseDown(e);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            int iView;
            iView = this.IrgViewOfY(e.Y);
            if (!(this.m_rgView[iView] == null)) {
                this.m_rgView[iView].MouseUp(e);
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            int iView;
            ViewTab[] rgView = this.m_rgView;
            iView = this.IrgViewOfY(e.Y);
            if (!(rgView[iView] == null)) {
                rgView[iView].MouseMove(e);
            }
            // Form 19 is cast to Autom; moving over the staff hides any controller value it is
            // showing.
            if (PageMgr.IsFormLoaded(19)) {
                ((Autom)PageMgr.FormOf(19)).HideControllerValue();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e) {
            // Passes -1 to report that the mouse has left the view.
            g.Core.MousePosMsec(-1);
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs epaint) {
            int ticks = 0;
            int posNext;
            Autom form;
            Graphics gr;
            int nFlags;
            Rectangle rect;
            Exception ex;
            base.OnPaint(epaint);
            // The do-while(false) block lets each early check leave painting with break.
            do {
                // Draws nothing when the global state is above GSTATE_Running or the view has not
                // been created.
                if (!(g.State() <= g.GSTATE_Running)) {
                    break;
                }
                if (this.m_rgView[0] == null) {
                    break;
                }
                gr = epaint.Graphics;
                // For a song with file format errors, clears the form and draws a message in place
                // of the staff; the message is skipped while RepairSong is active.
                if (ErrMgr.FileFormatErr()) {
                    Color backColor = this.BackColor;
                    gr.Clear(backColor);
                    if (!(RepairSong.IsActive())) {
                        gr.DrawString("This song has file format errors.  Please select New Song from the File menu.", this.Font, System.Drawing.Brushes.Black, 5f, 25f);
                    }
                    break;
                }
                if (TrkTab.m_fPaintOnStack) {
                    break;
                }
                try {
                    RectangleF visible = gr.VisibleClipBounds;
                    do {
                        // Redraws only when the clip region starts above the combo row, so a paint
                        // that touches only the combos draws no staff.
                        if (!(visible.Top < this.ComboViewer.Top)) {
                            break;
                        }
                        // The guard is set before drawing and reset after the try block, so it is
                        // also reset when drawing throws.
                        TrkTab.m_fPaintOnStack = true;
                        Core.UpdatesFreeze();
                        form = null;
                        if (PageMgr.IsFormLoaded(19)) {
                            form = (Autom)PageMgr.FormOf(19);
                            // The automation form's time scale is set with -1 bounds while drawing
                            // and given the real bounds after Draw1 has finished.
                            form.SetTimeScale(0, -1, -1);
                        }
                        nFlags = 0;
                        // Flag 4096 is passed to the view when registry bit 218 is clear;
                        // SetViewExtent makes the same choice.
                        if (!(RegUtilAs.TestRegBit(218))) {
                            nFlags = 4096;
                        }
                        this.m_rgView[0].SetType(nFlags);
                        rect = epaint.ClipRectangle;
                        // Draws from m_posMinVisibleNext with no end limit; Draw1 returns the last
                        // tick drawn in m_posMaxVisible.
                        this.m_rgView[0].Draw1(gr, rect, this.m_posMinVisibleNext, 0x7fffffff, 0, ref this.m_posMaxVisible, ref ticks);
                        this.m_rgView[0].ShowInsertionPoint(this.m_ticksPos);
                        this.m_posMinVisible = this.m_posMinVisibleNext;
                        posNext = this.m_posMaxVisible;
                        // When Draw1 reached no end (0x7fffffff), the automation scale ends at the
                        // song length, or at 50 ticks for an empty song so the range is never zero
                        // wide.
                        if (posNext == 0x7fffffff) {
                            posNext = SeqMgr.TicksDuration();
                            if (posNext == 0) {
                                posNext = 50;
                            }
                        }
                        if (!(form == null)) {
                            form.SetTimeScale(0, this.m_posMinVisible, posNext);
                        }
                        Core.UpdatesThawNoRecurse();
                    } while (false);
                } catch (Exception exCaught) {
                    ex = exCaught;
                    // Drawing exceptions are logged under code 7262 and not rethrown, so painting
                    // continues on later paints.
                    LogUtil.LogExceptionUlc(7262, ex);
                }
                TrkTab.m_fPaintOnStack = false;
            } while (false);
        }

        /// <summary>
        /// Clears the shown track and drops the view before reporting page 20 as unloaded.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e) {
            this.SetViewTrack(-1, -1);
            this.m_rgView[0] = null;
            PageMgr.FormIsUnloaded(20);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Flags are tested separately, so one call can combine them: 0x2 shows and refreshes, 0x20
        /// lays out without resizing and hides the step display, and 64 hides the form and clears
        /// the active instance. The toolbar is updated in every case, and the result is always
        /// true.
        /// </summary>
        public override bool ShowHide(int flags) {
            if ((flags & 0x2) != 0) {
                Kybd.SetPercMap(null);
                Color backcolor;
                int n;
                bool visible;
                backcolor = RegUtilAs1.GetRegColor(2);
                this.BackColor = backcolor;
                this.m_iViewFocus = 0;
                // Filling the viewer combo raises SelectedIndexChanged; the flag stops that from
                // switching viewers.
                this.m_fIgnoreEvents = true;
                PageMgr.InstrumentViewerFillCombo(this.ComboViewer, this.ToolTip1);
                this.m_fIgnoreEvents = false;
                // Both combos are hidden while a temporary sequence is playing, unless the Copy-Me
                // page is active or initializing.
                if (SeqMgr.InTempSequence() && !(CopyMePage.IsActiveOrInitializing())) {
                    n = 0;
                } else {
                    n = 1;
                }
                visible = (n != 0);
                this.ComboViewer.Visible = visible;
                this.ComboZoom.Visible = visible;
                this.SetViewExtent(false);
                this.SetTrackOrLoop(Core.TrackActive());
                Core.SetStepVisible(true);
                // Index 2 is the entry for this viewer; ComboViewer_SelectedIndexChanged ignores
                // it.
                AsBase.UiCtrl.SetCtrlListIndex(this.ComboViewer, 2);
                // Selects the zoom entry whose item data equals the stored percent, e.g. 1.5
                // selects the 150 entry.
                AsBase.UiCtrl.SetListIndexOfItemData(this.ComboZoom, (int)(this.m_zoom * 100f));
                this.Show();
                this.Refresh();
                this.UpdatePos(false);
            }
            if ((flags & 0x20) != 0) {
                this.SetViewExtent(true);
                Core.SetStepVisible(false);
                g.MDI.SetFocusCutCopy(1, 0L, 0L);
            }
            if ((flags & 64) != 0) {
                this.Hide();
                TrkTab.m_pformActive = null;
                PageMgr.FormIsUnloaded(20);
            }
            Core.UpdateToolbar();
            return true;
        }

        public override void SetTrackOrLoop(int iTrackOrLoop) {
            this.SetTrackShow(iTrackOrLoop, true);
        }

        /// <summary>
        /// Uses the given tick in place of the playback position, then redraws or moves the
        /// insertion point as UpdatePos decides.
        /// </summary>
        public override void UpdatePosScroll(int ticksScroll) {
            this.m_ticksPos = ticksScroll;
            this.UpdatePos(false);
        }

        /// <summary>
        /// With fForceTop, UpdatePos always restarts the drawing at the current tick, even when
        /// that tick is already on screen.
        /// </summary>
        public override void UpdatePosition(bool fForceTop) {
            int ticks;
            ticks = PosMgr.GetPosTicks();
            this.m_ticksPos = ticks;
            if (fForceTop) {
                this.m_ticksPos = ticks;
            }
            this.UpdatePos(fForceTop);
        }

        public override void DelayScroll() {
        }

        public override void ResumeScroll() {
        }

        public override void SelectionClear() {
        }

        public override void Resized() {
            this.SetViewExtent(false);
            PageMgr.InvalidateWinIfVisible(this);
        }

        /// <summary>
        /// Returns false when no instance has been created or the active one was hidden through
        /// ShowHide flag 64.
        /// </summary>
        public static bool IsEditFormVisible() {
            do {
                if ((object)TrkTab.m_pformActive == null) {
                    break;
                }
                return TrkTab.m_pformActive.Visible;
            } while (false);
            return false;
        }

        public static TrkTab Active() {
            return TrkTab.m_pformActive;
        }

        public static TrkTab CreateEditForm() {
            TrkTab.m_pformActive = new TrkTab();
            return TrkTab.m_pformActive;
        }

        /// <summary>
        /// If the focused slot has no view, raises debug assert 1484 and falls back to view 0.
        /// </summary>
        public ViewTab ViewMain() {
            if (this.m_rgView[this.m_iViewFocus] == null) {
                ErrMgr.DebugAssertFalseUlc(1484);
                this.m_iViewFocus = 0;
            }
            return this.m_rgView[this.m_iViewFocus];
        }

        public void UpdateTrackProps() {
            if (!(this.m_rgView[0] == null)) {
                this.m_rgView[0].SetTrackOrLoop(this.m_rgiTrack[0]);
            }
            this.Refresh();
        }

        /// <summary>
        /// Three cases. Showing a track whose viewer kind is 1 raises debug assert 1485 and reshows
        /// the mixer page instead. A track that is not shown replaces the current one. A track that
        /// is already shown either gets the focus, or its view is reloaded and laid out again.
        /// </summary>
        public void SetTrackShow(int iTrack, bool fShow) {
            int iView;
            if (fShow && TrkUtil.TrackKindViewer(iTrack) == 1) {
                ErrMgr.DebugAssertFalseUlc(1485);
                PageMgr.ReshowPageIfMixerVisible();
            } else if (!(this.IsTrackVisible(iTrack))) {
                iView = 0;
                this.SetViewTrack(-1, -1);
                this.SetViewTrack(iView, iTrack);
                // For -1, the next start tick is moved to 1000000; for a track above 0, drawing
                // restarts at the current position and the form is laid out, and it is shown only
                // when fShow is set.
                if (iTrack == -1) {
                    this.m_posMinVisibleNext = 1000000;
                } else if (iTrack > 0) {
                    this.m_posMinVisibleNext = PosMgr.GetPosTicks();
                    this.SetViewExtent(false);
                    if (fShow) {
                        this.Show();
                    }
                }
                // When the automation form is visible and a track is shown, it is hidden with
                // flags 96, given the new track's controllers and shown again.
                if (PageMgr.IsFormVisible(19)) {
                    if (this.m_rgiTrack[0] != -1) {
                        Autom autom = (Autom)PageMgr.FormOf(19);
                        autom.ShowHide(96);
                        autom.AddCtrl(iTrack);
                        autom.ShowHide(2);
                    }
                }
                PageMgr.InvalidateWinIfVisible(this);
            } else {
                int iViewFocus = this.m_iViewFocus;
                if (iTrack != this.m_rgiTrack[iViewFocus] && iTrack != -1) {
                    this.SetViewFocus(iTrack);
                } else {
                    this.m_rgView[iViewFocus].SetTrackOrLoop(iTrack);
                    this.SetViewExtent(false);
                }
            }
        }

        public void FretPropsChanged() {
            this.m_rgView[0].FretPropsChanged();
            MDI.LayoutForms();
        }

        public void TrackListChanged() {
            // When tracks are removed so that the shown index is past the track count, the view is
            // emptied and the current page is shown again.
            if (this.m_rgiTrack[0] > g.Tracks.Count()) {
                this.SetViewTrack(0, -1);
                PageMgr.ReshowCurPage();
            }
        }

        /// <summary>
        /// Only tracks above 0 take a key change at ticksPos; the compose form is refreshed when
        /// visible, so both show the same key.
        /// </summary>
        public void UpdateKey(int iKey, int ticksPos) {
            int iTrack = this.m_rgiTrack[this.m_iViewFocus];
            if (iTrack > 0) {
                TrkUtil.SetTrackKey(iTrack, ticksPos, iKey);
                if (TrkCompose.IsEditFormVisible()) {
                    TrkCompose.Active().UpdateKey();
                }
                PageMgr.InvalidateWinIfVisible(this);
            }
        }

        public void SetNlenMinNote(int nlenMinNote) {
            int iView;
            ViewTab[] rgView = this.m_rgView;
            iView = this.m_iViewFocus;
            if (!(rgView[iView] == null)) {
                rgView[iView].SetNlenMinNote(nlenMinNote);
            }
            PageMgr.InvalidateWinIfVisible(this);
        }

        /// <summary>
        /// Saves under MVS0. The track number is kept only when a second view slot exists and holds
        /// a track; otherwise an empty string is stored.
        /// </summary>
        public void SaveInitMViewTracks() {
            int iTrack;
            string sz;
            iTrack = this.m_rgiTrack[0];
            sz = "";
            if (iTrack != -1) {
                sz = System.Convert.ToString(iTrack);
            }
            if (this.m_rgiTrack.Length < 2 || this.m_rgiTrack[1] == -1) {
                sz = "";
            }
            RegUtilAs.SetRegSetting(SZ_MVS + System.Convert.ToString(0), sz);
        }

        /// <summary>
        /// Reads MVS plus the slot index, with -1 as default. The loop runs only for i = 0, and
        /// that pass only compares the stored value with the shown track. A mismatch stops the
        /// loop, fAnyLoaded stays false, and no layout is requested.
        /// </summary>
        public void LoadInitMViewTracks() {
            int i;
            int iTrack;
            bool fAnyLoaded;
            fAnyLoaded = false;
            i = 0;
            do {
                iTrack = RegUtilAs.GetRegSettingLong(SZ_MVS + System.Convert.ToString(i), -1);
                if (i == 0) {
                    if (iTrack != this.m_rgiTrack[0]) {
                        break;
                    }
                } else if (iTrack != -1 && iTrack <= g.Tracks.Count()) {
                    this.SetViewTrack(i, iTrack);
                    fAnyLoaded = true;
                }
                i++;
            } while (!(i > 0));
            if (fAnyLoaded) {
                MDI.LayoutForms();
            }
        }

        /// <summary>
        /// The methods from here to RecordXvOfTicks pass through to m_st, which converts between
        /// ticks and x positions at the client width and a scale of 1.
        /// </summary>
        public void RecordInit() {
            Rectangle r = this.ClientRectangle;
            this.m_st.RecordInit(this, r.Width, 1f, true);
        }

        public void RecordRollback(bool fRecord) {
            this.m_st.RecordRollback(fRecord);
        }

        public int TicksOfXv(int xv) {
            return this.m_st.TicksOfXv(xv);
        }

        public int XvOfTicks(int ticks) {
            return this.m_st.XvOfTicks(ticks);
        }

        public int XvOfTicks1(int ticks) {
            return this.m_st.XvOfTicks1(ticks);
        }

        public void RecordXvOfTicks(int xNote, int ticksNote) {
            this.m_st.RecordXvOfTicks(xNote, ticksNote);
        }

        /// <summary>
        /// -1 is never reported as visible; the search checks slot 0 only.
        /// </summary>
        public bool IsTrackVisible(int iTrack) {
            if (iTrack != -1) {
                int i = 0;
                do {
                    if (iTrack == this.m_rgiTrack[i]) {
                        return true;
                    }
                    i++;
                } while (!(i > 0));
            }
            return false;
        }

        /// <summary>
        /// Returns 1 when slot 0 holds a track, else 0.
        /// </summary>
        public int ViewCount() {
            int n = 0;
            if (this.m_rgiTrack[0] != -1) {
                n = 1;
            }
            return n;
        }

        public void RemoveBottomView() {
        }

        /// <summary>
        /// Moves the focus to the active track only when there is more than one view; with one view
        /// it just compares v with the focused view.
        /// </summary>
        public bool ViewHasFocus(ViewTab v) {
            int iTrack;
            if (this.ViewCount() > 1) {
                iTrack = Core.TrackActive();
                if (this.m_rgiTrack[this.m_iViewFocus] != iTrack && iTrack != -1) {
                    this.SetViewFocus(iTrack);
                }
            }
            return this.m_rgView[this.m_iViewFocus] == v;
        }

        private void AfterConstructed() {
            LocalizeGen.LocalizeForm(this);
            // Builds the single view slot before SetTrackOrLoop(-1), because SetTrackShow and
            // SetViewExtent index these arrays.
            this.m_rgView = new ViewTab[1];
            this.m_rgiTrack = new int[1];
            this.m_rgyHeight = new int[1];
            this.m_st = new StaffTime();
            this.m_rgView[0] = new ViewTab();
            this.m_iViewFocus = 0;
            this.SetTrackOrLoop(-1);
            this.ComboZoom.Items.Clear();
            AsBase.UiCtrl.CtrlAddItem(this.ComboZoom, "Zoom 100%", 100);
            AsBase.UiCtrl.CtrlAddItem(this.ComboZoom, "Zoom 150%", 150);
            AsBase.UiCtrl.CtrlAddItem(this.ComboZoom, "Zoom 200%", 200);
            // A missing registry value gives 100, i.e. a factor of 1.0.
            this.m_zoom = RegUtilAs.GetRegSettingLong(SZ_TabZ, 100) * 0.01f;
        }

        /// <summary>
        /// A negative iView clears slot 0 and ignores iTrack.
        /// </summary>
        private void SetViewTrack(int iView, int iTrack) {
            if (iView < 0) {
                this.m_rgiTrack[0] = -1;
            } else {
                this.m_rgiTrack[iView] = iTrack;
            }
        }

        /// <summary>
        /// Lays the view out 12 pixels from the left across the client width at the current zoom,
        /// then places both combos at the staff height. Unless fHide is set, the form height
        /// becomes staff height plus combo height, e.g. 120 + 21 = 141, and it is changed only when
        /// it differs.
        /// </summary>
        private void SetViewExtent(bool fHide) {
            int y;
            this.m_x2 = AsBase.UiCtrl.ClientWidth(this) - 1;
            if (this.m_rgiTrack[0] == 0) {
                this.m_rgiTrack[0] = -1;
            }
            if (this.m_rgView[0] == null) {
                this.m_rgView[0] = new ViewTab();
            }
            int flags = 0;
            if (!(RegUtilAs.TestRegBit(218))) {
                flags = 4096;
            }
            this.m_rgView[0].SetType(flags);
            this.m_rgView[0].SetTrackOrLoop(this.m_rgiTrack[0]);
            RectangleF rectView = new RectangleF(12f, 0f, this.m_x2 - 12, 0f);
            float y1 = 0f;
            float dyBot = 0f;
            this.m_rgView[0].SetView1(this, null, this.m_zoom, rectView, 0, 7, 0f, 50, 0f, ref dyBot, ref y1);
            this.m_rgyHeight[0] = (int)this.m_rgView[0].StaffHeight();
            y = this.m_rgyHeight[0];
            this.ComboViewer.Location = new System.Drawing.Point(0, y);
            Point ptZoom = new Point(this.ComboViewer.Right, y);
            this.ComboZoom.Location = ptZoom;
            y = this.ComboZoom.Height + y;
            if (!(fHide)) {
                if (y != this.Height) {
                    AsBase.UiCtrl.SetCtrlHeight(this, y);
                }
            }
        }

        private int IrgViewOfY(int y) {
            return 0;
        }

        /// <summary>
        /// If the insertion tick lies within the drawn range, e.g. 2000 with range 0 to 3840, only
        /// the insertion point moves. Otherwise, e.g. at 4000, the next paint starts at 4000 and
        /// the window is invalidated. A hidden form does neither.
        /// </summary>
        private void UpdatePos(bool fForceTop) {
            do {
                if (!(this.Visible)) {
                    break;
                }
                if (!(fForceTop)) {
                    int ticks = this.m_ticksPos;
                    if (ticks >= this.m_posMinVisible && ticks <= this.m_posMaxVisible) {
                        this.ShowInsertionPoint();
                        break;
                    }
                }
                this.m_posMinVisibleNext = this.m_ticksPos;
                PageMgr.InvalidateWinIfVisible(this);
            } while (false);
        }

        private void ShowInsertionPoint() {
            if (!(this.m_rgView[0] == null)) {
                this.m_rgView[0].ShowInsertionPoint(this.m_ticksPos);
            }
        }

        private void ComboViewer_SelectedIndexChanged(object sender, EventArgs e) {
            if (!(this.m_fIgnoreEvents)) {
                // Index 2 is this viewer, so only other entries switch the instrument viewer.
                if (this.ComboViewer.SelectedIndex != 2) {
                    PageMgr.InstrumentViewerClick(this.ComboViewer.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Item data holds the percent, so 200 gives a factor of 2.0. An unchanged zoom does
        /// nothing; a new one is saved under TabZ, and all forms are laid out again so
        /// SetViewExtent uses it.
        /// </summary>
        private void ComboZoom_SelectedIndexChanged(object sender, EventArgs e) {
            int iItemData;
            float zoom;
            iItemData = AsBase.UiCtrl.ItemDataOfSelectedIndex(this.ComboZoom);
            zoom = iItemData * 0.01f;
            if (zoom != this.m_zoom) {
                RegUtilAs.SetRegSettingLong(SZ_TabZ, iItemData);
                this.m_zoom = zoom;
                MDI.LayoutForms();
            }
        }

        /// <summary>
        /// Checks slot 0 only; the focus changes only when that slot shows iTrack and has a view.
        /// </summary>
        private void SetViewFocus(int iTrack) {
            int i = 0;
            do {
                if (this.m_rgiTrack[i] == iTrack && !(this.m_rgView[i] == null)) {
                    this.m_iViewFocus = i;
                    break;
                }
                i++;
            } while (!(i > 0));
        }

        protected override void Dispose(bool b) {
            if (b) {
                try {
                    this.DisposeComponents();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
