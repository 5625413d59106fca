/*
 * Runs the audio wave editor form. It shows up to eight audio tracks, one per view slot, stacked
 * vertically, plus a modal mode that edits a single sample wave. Two arrays live in parallel: the
 * static m_rgiTrack maps view slots to track indexes, and each instance's m_rgView holds the
 * ViewWav object for each slot. SetViewExtent builds or drops views to match those slots and gives
 * each one its rectangle. The zoom and position scroll bars drive m_lSampleLeft and
 * m_dScrollFactor, which SampleOfXY and DrawViews use to map pixels to samples. Mouse, edit,
 * playback and filter requests go to the focused view, m_iViewFocus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
{
    /// <summary>
    /// Editor form that owns the view slots, the shared zoom and scroll state, and the left-hand
    /// buttons. Most public methods forward to the focused ViewWav when m_iViewFocus is a valid
    /// slot that holds a view, and otherwise do nothing.
    /// </summary>
    public class TrkWave : IAddins.IAsEditForm
    {
        public System.Windows.Forms.HScrollBar YZoomScroll;
        public System.Windows.Forms.Button FilterBtn;
        public System.Windows.Forms.HScrollBar XZoomScroll;
        public System.Windows.Forms.HScrollBar PosScroll;
        private System.Windows.Forms.MenuStrip MainMenu1;
        private System.Windows.Forms.Button LouderBtn;
        private System.Windows.Forms.VScrollBar MviewScroll;
        private System.Windows.Forms.CheckBox CheckAutoScale;
        private System.Windows.Forms.Button PlayBtn;
        private System.Windows.Forms.Button MixerBtn;
        private System.Windows.Forms.Button CloseBtn;
        private System.Windows.Forms.Button HelpBtn;
        private System.Windows.Forms.HScrollBar VolRightScroll;
        private System.Windows.Forms.HScrollBar VolLeftScroll;
        private System.Windows.Forms.Label ViewWindow;
        private System.Windows.Forms.Label VolRightLabel;
        private System.Windows.Forms.Label VolLeftLabel;
        private System.Windows.Forms.Label PosLabel;
        private System.Windows.Forms.Label LabelScaleZoom;
        private System.Windows.Forms.Label XZoomLabel;

        private System.Windows.Forms.ToolTip ToolTip1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Track index used in view slot 0 while ShowDlg edits a standalone sample, so the slot
        /// holds a value distinct from TRACK_NONE.
        /// </summary>
        public const int WAVE_MODAL_TRACK = -2;
        /// <summary>
        /// Divisor that DoZoomChange uses to turn a sample count into an approximate pixel count
        /// when it caps the zoom level.
        /// </summary>
        public static int g_cPixelsInWaveDisplay;

        private const int CPIXELS_BELOW_XZoomScroll = 8;
        private const int CPIXELS_BELOW_PosScroll = 6;
        private const int PROGRESS_HEIGHT = 100;
        private const int CX_ViewBorder = 2;
        private const int CY_ViewBorder = 2;
        private const int TRKWAVE_HEIGHT_MIN = 150;
        private const int TRKWAVE_WIDTH_MIN = 430;

        /// <summary>
        /// Number of view slots, and the length of both m_rgiTrack and m_rgView. The slot loops
        /// below run from 0 to MAX_TRACKS - 1.
        /// </summary>
        private const int MAX_TRACKS = 8;
        private const int MIN_VIEW = 0;
        private const int MAX_VIEW = 7;
        /// <summary>
        /// Marks no focused view or no mouse-down view. Passing it to SetViewTrack clears every
        /// slot.
        /// </summary>
        private const int EDITVIEW_UNDEFINED = -1;
        private const int TRACK_NONE = -1;
        private const int DRAGDROP_TEST = 0;
        private const int DRAGDROP_DROP = 1;
        private const int NUPDATE_DELETE_TRACK = 1;
        /// <summary>
        /// ShowHide flag bits. They can be combined, for example NO_VISIBLE + NO_CUTCOPY, and each
        /// set bit runs its own block in ShowHide.
        /// </summary>
        private const int YES_VISIBLE = 2;
        private const int YES_TIP = 8;
        private const int NO_CUTCOPY = 32;
        private const int NO_VISIBLE = 64;
        /// <summary>
        /// Value of PosScroll.Maximum when zoomed in. LargeChange is this divided by the zoom
        /// factor, so the thumb width matches the visible fraction of the wave.
        /// </summary>
        private const int SCROLL_BIGLARGECHANGE = 1073741823;

        /// <summary>
        /// The instance currently shown, or null. Static members such as NotifyTrackIndexChange use
        /// it to reach that instance's views.
        /// </summary>
        private static TrkWave m_ptrkwaveVisible = null;
        /// <summary>
        /// Converts a PosScroll value into a left-edge sample: left = m_dScrollFactor * maxSamples
        /// * value. It is 1.0 when zoom is 0, and DoZoomChange recomputes it whenever the zoom
        /// changes.
        /// </summary>
        private static double m_dScrollFactor;
        /// <summary>
        /// Single filter dialog shared by all instances. It is created on the first Filter click
        /// and cleared by DlgFilterClosed or HideAllViews.
        /// </summary>
        private static DlgFilter m_pdlgFilter = null;
        /// <summary>
        /// Track index shown in each view slot, or Tracks.TRACK_NONE. It is static, so it survives
        /// between showings of the form, and NewSong resets it.
        /// </summary>
        private static int[] m_rgiTrack = new int[MAX_TRACKS];

        /// <summary>
        /// True when the vertical scroll bar is used to page through more audio tracks than fit on
        /// screen. It is recomputed by ComputeOurIdealHeight and SetViewExtent.
        /// </summary>
        private static bool m_fMviewScrollVisible;
        private static int m_cAudioTracksForMvScroll;
        /// <summary>
        /// The ViewWav for each slot, parallel to m_rgiTrack. ViewCount and CSamplesMaxView stop at
        /// the first null, so the views are expected to fill slots from 0 without gaps.
        /// </summary>
        private ViewWav[] m_rgView;
        private IAddins.IFontAttrs m_faSmall;
        /// <summary>
        /// Static reentrancy guard. While set, nested SetViewExtent calls return at once.
        /// </summary>
        private static bool m_fSetViewExtentOnStack = false;

        /// <summary>
        /// Combined rectangle of all stacked views in client coordinates. Its height is the number
        /// of views times m_cyView.
        /// </summary>
        private Rectangle m_rcViews;
        /// <summary>
        /// Height of one view slot. ComputeViewSize sets it to 67 for compact multi-track layout
        /// and 140 otherwise.
        /// </summary>
        private int m_cyView;
        private bool m_fModal;
        /// <summary>
        /// Current playback or cursor position, in samples.
        /// </summary>
        private int m_lSamplePos;
        /// <summary>
        /// Sample index at the left edge of every view. It is derived from PosScroll.Value and
        /// m_dScrollFactor.
        /// </summary>
        private int m_lSampleLeft;
        private int m_iViewFocus;
        private string m_strCaptionProgress;
        private int m_widthProgress;
        private int m_heightProgress;
        /// <summary>
        /// Slot that received the last mouse-down inside the views. Move and up events are
        /// forwarded only to this slot, so a drag that strays into another view does not reach it.
        /// </summary>
        private int m_iViewMouseDownPrev;

        private int m_cSkip;
        /// <summary>
        /// Set while code changes scroll bars itself, so the ValueChanged handlers skip their
        /// redraw or track scrolling.
        /// </summary>
        private bool m_fIgnoreEvents;
        /// <summary>
        /// While true, OnPaint erases the background but skips drawing views and frames. It is used
        /// to avoid flicker during multi-step updates.
        /// </summary>
        private bool m_fIgnorePaint;
        /// <summary>
        /// Set by DrawViews for the whole paint. DoZoomChange checks it so a zoom resync started
        /// from inside painting does not invalidate again.
        /// </summary>
        private bool m_fPaintActive;
        private bool m_fPlaying;

        /// <summary>
        /// Longest wave length at the previous paint. When it changes with more than one view,
        /// DrawViews re-clamps the scroll position.
        /// </summary>
        private int m_cSamplesMaxPrevPaint;
        private int m_timeunitsPrev;

        /// <summary>
        /// If InitializeComponent or AfterConstructed throws, the finally block disposes the partly
        /// built form before the exception propagates.
        /// </summary>
        public TrkWave()
        {
            bool fInitialized = false;
            try
            {
                this.InitializeComponent();
                this.AfterConstructed();
                fInitialized = true;
            }
            finally
            {
                if( ! fInitialized )
                    base.Dispose( true );
            }
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.LouderBtn = new System.Windows.Forms.Button();
            this.MviewScroll = new System.Windows.Forms.VScrollBar();
            this.YZoomScroll = new System.Windows.Forms.HScrollBar();
            this.CheckAutoScale = new System.Windows.Forms.CheckBox();
            this.FilterBtn = new System.Windows.Forms.Button();
            this.PlayBtn = new System.Windows.Forms.Button();
            this.MixerBtn = new System.Windows.Forms.Button();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.HelpBtn = new System.Windows.Forms.Button();
            this.VolRightScroll = new System.Windows.Forms.HScrollBar();
            this.VolLeftScroll = new System.Windows.Forms.HScrollBar();
            this.XZoomScroll = new System.Windows.Forms.HScrollBar();
            this.PosScroll = new System.Windows.Forms.HScrollBar();
            this.ViewWindow = new System.Windows.Forms.Label();
            this.VolRightLabel = new System.Windows.Forms.Label();
            this.VolLeftLabel = new System.Windows.Forms.Label();
            this.PosLabel = new System.Windows.Forms.Label();
            this.LabelScaleZoom = new System.Windows.Forms.Label();
            this.XZoomLabel = new System.Windows.Forms.Label();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // PlayBtn
            // 
            this.PlayBtn.Location = new System.Drawing.Point(4, 5);
            this.PlayBtn.Name = "PlayBtn";
            this.PlayBtn.Size = new System.Drawing.Size(70, 21);
            this.PlayBtn.TabIndex = 0;
            this.PlayBtn.Text = "Play track";
            this.PlayBtn.UseVisualStyleBackColor = true;
            this.PlayBtn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PlayBtn_MouseMove);
            this.PlayBtn.Click += new System.EventHandler(this.PlayBtn_Click);
            // 
            // LouderBtn
            // 
            this.LouderBtn.Location = new System.Drawing.Point(4, 32);
            this.LouderBtn.Name = "LouderBtn";
            this.LouderBtn.Size = new System.Drawing.Size(70, 21);
            this.LouderBtn.TabIndex = 1;
            this.LouderBtn.Text = "Louder";
            this.ToolTip1.SetToolTip(this.LouderBtn, "Double volume of selection, or entire track");
            this.LouderBtn.UseVisualStyleBackColor = true;
            this.LouderBtn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LouderBtn_MouseMove);
            this.LouderBtn.Click += new System.EventHandler(this.LouderBtn_Click);
            // 
            // MviewScroll
            // 
            this.MviewScroll.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.MviewScroll.LargeChange = 1;
            this.MviewScroll.Location = new System.Drawing.Point(558, 89);
            this.MviewScroll.Name = "MviewScroll";
            this.MviewScroll.Size = new System.Drawing.Size(17, 130);
            this.MviewScroll.TabIndex = 11;
            this.MviewScroll.Visible = false;
            this.MviewScroll.ValueChanged += new System.EventHandler(this.MviewScroll_ValueChanged);
            // 
            // YZoomScroll
            // 
            this.YZoomScroll.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.YZoomScroll.LargeChange = 1;
            this.YZoomScroll.Location = new System.Drawing.Point(299, 227);
            this.YZoomScroll.Maximum = 10;
            this.YZoomScroll.Name = "YZoomScroll";
            this.YZoomScroll.Size = new System.Drawing.Size(106, 17);
            this.YZoomScroll.TabIndex = 10;
            this.YZoomScroll.ValueChanged += new System.EventHandler(this.YZoomScroll_ValueChanged);
            // 
            // CheckAutoScale
            // 
            this.CheckAutoScale.Location = new System.Drawing.Point(218, 227);
            this.CheckAutoScale.Name = "CheckAutoScale";
            this.CheckAutoScale.Size = new System.Drawing.Size(78, 17);
            this.CheckAutoScale.TabIndex = 6;
            this.CheckAutoScale.Text = "Auto Scale";
            this.ToolTip1.SetToolTip(this.CheckAutoScale, "When checked, signal is zoomed in so weak signals are visible");
            this.CheckAutoScale.Click += new System.EventHandler(this.CheckAutoScale_Click);
            // 
            // FilterBtn
            // 
            this.FilterBtn.Location = new System.Drawing.Point(4, 57);
            this.FilterBtn.Name = "FilterBtn";
            this.FilterBtn.Size = new System.Drawing.Size(70, 21);
            this.FilterBtn.TabIndex = 2;
            this.FilterBtn.Text = "Filter...";
            this.ToolTip1.SetToolTip(this.FilterBtn, "Filter out high and/or low frequencies, or change the volume or pitch");
            this.FilterBtn.UseVisualStyleBackColor = true;
            this.FilterBtn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FilterBtn_MouseMove);
            this.FilterBtn.Click += new System.EventHandler(this.FilterBtn_Click);
            // 
            // MixerBtn
            // 
            this.MixerBtn.Location = new System.Drawing.Point(4, 84);
            this.MixerBtn.Name = "MixerBtn";
            this.MixerBtn.Size = new System.Drawing.Size(70, 21);
            this.MixerBtn.TabIndex = 3;
            this.MixerBtn.Text = "Mixer";
            this.ToolTip1.SetToolTip(this.MixerBtn, "Show the Mixer screen");
            this.MixerBtn.UseVisualStyleBackColor = true;
            this.MixerBtn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MixerBtn_MouseMove);
            this.MixerBtn.Click += new System.EventHandler(this.MixerBtn_Click);
            // 
            // CloseBtn
            // 
            this.CloseBtn.BackColor = System.Drawing.Color.Cyan;
            this.CloseBtn.Location = new System.Drawing.Point(4, 138);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(70, 21);
            this.CloseBtn.TabIndex = 5;
            this.CloseBtn.Text = "Close";
            this.ToolTip1.SetToolTip(this.CloseBtn, "Close this audio wave editor and return to the Samples dialog");
            this.CloseBtn.Visible = false;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // HelpBtn
            // 
            this.HelpBtn.Location = new System.Drawing.Point(4, 111);
            this.HelpBtn.Name = "HelpBtn";
            this.HelpBtn.Size = new System.Drawing.Size(70, 21);
            this.HelpBtn.TabIndex = 4;
            this.HelpBtn.Text = "Help";
            this.ToolTip1.SetToolTip(this.HelpBtn, "Show how to use this Sample Wave Editor");
            this.HelpBtn.UseVisualStyleBackColor = true;
            this.HelpBtn.Visible = false;
            this.HelpBtn.Click += new System.EventHandler(this.HelpBtn_Click);
            // 
            // VolRightScroll
            // 
            this.VolRightScroll.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.VolRightScroll.LargeChange = 1;
            this.VolRightScroll.Location = new System.Drawing.Point(421, 320);
            this.VolRightScroll.Name = "VolRightScroll";
            this.VolRightScroll.Size = new System.Drawing.Size(90, 13);
            this.VolRightScroll.TabIndex = 16;
            this.VolRightScroll.TabStop = true;
            this.VolRightScroll.Visible = false;
            // 
            // VolLeftScroll
            // 
            this.VolLeftScroll.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.VolLeftScroll.LargeChange = 1;
            this.VolLeftScroll.Location = new System.Drawing.Point(178, 320);
            this.VolLeftScroll.Name = "VolLeftScroll";
            this.VolLeftScroll.Size = new System.Drawing.Size(90, 13);
            this.VolLeftScroll.TabIndex = 12;
            this.VolLeftScroll.TabStop = true;
            this.VolLeftScroll.Visible = false;
            // 
            // XZoomScroll
            // 
            this.XZoomScroll.LargeChange = 1;
            this.XZoomScroll.Location = new System.Drawing.Point(75, 227);
            this.XZoomScroll.Maximum = 10;
            this.XZoomScroll.Name = "XZoomScroll";
            this.XZoomScroll.Size = new System.Drawing.Size(130, 17);
            this.XZoomScroll.TabIndex = 7;
            this.XZoomScroll.ValueChanged += new System.EventHandler(this.XZoomScroll_ValueChanged);
            // 
            // PosScroll
            // 
            this.PosScroll.LargeChange = 1;
            this.PosScroll.Location = new System.Drawing.Point(75, 210);
            this.PosScroll.Name = "PosScroll";
            this.PosScroll.Size = new System.Drawing.Size(155, 17);
            this.PosScroll.TabIndex = 6;
            this.PosScroll.ValueChanged += new System.EventHandler(this.PosScroll_ValueChanged);
            this.PosScroll.Scroll += new ScrollEventHandler( PosScroll_Scroll );
            // 
            // ViewWindow
            // 
            this.ViewWindow.Location = new System.Drawing.Point(32, 291);
            this.ViewWindow.Name = "ViewWindow";
            this.ViewWindow.Size = new System.Drawing.Size(162, 17);
            this.ViewWindow.TabIndex = 18;
            // 
            // VolRightLabel
            // 
            this.VolRightLabel.Location = new System.Drawing.Point(291, 316);
            this.VolRightLabel.Name = "VolRightLabel";
            this.VolRightLabel.Size = new System.Drawing.Size(74, 17);
            this.VolRightLabel.TabIndex = 17;
            this.VolRightLabel.Text = "Right Volume:";
            this.VolRightLabel.Visible = false;
            // 
            // VolLeftLabel
            // 
            this.VolLeftLabel.Location = new System.Drawing.Point(113, 316);
            this.VolLeftLabel.Name = "VolLeftLabel";
            this.VolLeftLabel.Size = new System.Drawing.Size(66, 17);
            this.VolLeftLabel.TabIndex = 15;
            this.VolLeftLabel.Text = "Left Volume:";
            this.VolLeftLabel.Visible = false;
            // 
            // PosLabel
            // 
            this.PosLabel.Location = new System.Drawing.Point(24, 210);
            this.PosLabel.Name = "PosLabel";
            this.PosLabel.Size = new System.Drawing.Size(33, 17);
            this.PosLabel.TabIndex = 13;
            this.PosLabel.Text = "Time:";
            this.PosLabel.Visible = false;
            // 
            // LabelScaleZoom
            // 
            this.LabelScaleZoom.AutoSize = true;
            this.LabelScaleZoom.Location = new System.Drawing.Point(410, 227);
            this.LabelScaleZoom.Name = "LabelScaleZoom";
            this.LabelScaleZoom.Size = new System.Drawing.Size(0, 13);
            this.LabelScaleZoom.TabIndex = 9;
            this.ToolTip1.SetToolTip(this.LabelScaleZoom, "Zoom in on signal's dynamic range, ");
            // 
            // XZoomLabel
            // 
            this.XZoomLabel.Location = new System.Drawing.Point(24, 227);
            this.XZoomLabel.Name = "XZoomLabel";
            this.XZoomLabel.Size = new System.Drawing.Size(41, 17);
            this.XZoomLabel.TabIndex = 14;
            this.XZoomLabel.Text = "Zoom:";
            this.ToolTip1.SetToolTip(this.XZoomLabel, "Slide right to magnify time");
            // 
            // TrkWave
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(587, 355);
            this.ControlBox = false;
            this.Controls.Add(this.LouderBtn);
            this.Controls.Add(this.MviewScroll);
            this.Controls.Add(this.YZoomScroll);
            this.Controls.Add(this.CheckAutoScale);
            this.Controls.Add(this.FilterBtn);
            this.Controls.Add(this.PlayBtn);
            this.Controls.Add(this.MixerBtn);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.HelpBtn);
            this.Controls.Add(this.VolRightScroll);
            this.Controls.Add(this.VolLeftScroll);
            this.Controls.Add(this.XZoomScroll);
            this.Controls.Add(this.PosScroll);
            this.Controls.Add(this.ViewWindow);
            this.Controls.Add(this.VolRightLabel);
            this.Controls.Add(this.VolLeftLabel);
            this.Controls.Add(this.PosLabel);
            this.Controls.Add(this.LabelScaleZoom);
            this.Controls.Add(this.XZoomLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrkWave";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Only the non-modal editor is registered with PageMgr as a page form, so only it reports
        /// being unloaded.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (!m_fModal)
                PageMgr.FormIsUnloaded(FormT.TrkWave);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Removes the selection highlight from the focused view when keyboard focus leaves the
        /// form. OnEnter restores it.
        /// </summary>
        protected override void OnLeave(System.EventArgs e)
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= MIN_VIEW)
                if (m_rgView[iViewFocus] != null)
                    m_rgView[iViewFocus].SelectionHilite(false, null);
            base.OnLeave( e );
        }

        protected override void OnEnter(System.EventArgs e)
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= MIN_VIEW)
                if (m_rgView[iViewFocus] != null)
                    m_rgView[iViewFocus].SelectionHilite(true, null);
            base.OnEnter( e );
        }

        /// <summary>
        /// A click first stops this editor's own playback and pauses any recorder playback, so the
        /// view handles the click with audio idle. Afterwards it resumes whichever of the two was
        /// running.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            int iView;
            bool fTimerOn;
            bool fRecPaused = false;
            fTimerOn = false;

            // Returns EDITVIEW_UNDEFINED when the point is outside every existing view, so clicks
            // on the button column or empty space are only passed to the base class.
            iView = IrgViewOfY(e.Y);
            if( iView >= MIN_VIEW )
            {
                // Cleared first so a click that lands on a slot without a view, or outside the
                // horizontal range, does not let later moves reach a stale slot.
                m_iViewMouseDownPrev = EDITVIEW_UNDEFINED;
                if (m_rgView[iView] != null)
                {
                    if (m_fPlaying)
                    {
                        StopPlay();
                        fTimerOn = true;
                    }
                    // DynPause returns whether it actually paused. That result decides below
                    // whether to unpause.
                    if (RecPlay.IsPlaying())
                    {
                        fRecPaused = RecPlay.DynPause(true);
                        // Lets pending messages run so the pause takes effect before the click is
                        // processed.
                        PageMgr.MyDoEvents();
                    }
                    // When a multi-view handler is installed, clicking a different view also makes
                    // its track the active track in the core. Painting is suppressed during that
                    // switch, and the previous suppression state is restored afterwards.
                    if (AddinMgr.g_handlerMultiView != null)
                    {
                        if (iView != m_iViewFocus)
                        {
                            bool fIgnorePaintPrev = m_fIgnorePaint;
                            this.SetIgnorePaint(true);
                            g.Core.SetTrackActive(m_rgiTrack[iView]);
                            this.SetIgnorePaint(fIgnorePaintPrev);
                        }
                    }
                    this.SetViewFocus(iView);

                    // Only clicks within the horizontal extent of the views count as wave clicks.
                    // A click in the same row but beside the views only moves focus.
                    if( e.X >= m_rcViews.Left && e.X <= m_rcViews.Right )
                    {
                        m_iViewMouseDownPrev = iView;
                        // With several views, each view's own reaction to the click can trigger
                        // repaints of all of them. Painting is held off until MouseDown returns,
                        // then re-enabled.
                        if (ViewCount() > 1)
                            this.SetIgnorePaint(true);
                        m_rgView[iView].MouseDown(e);
                        this.SetIgnorePaint(false);
                    }

                    // Recorder pause takes priority. Otherwise, if this editor was playing, a null
                    // sender restarts it without logging a button click.
                    if (fRecPaused)
                        RecPlay.DynPause(false);
                    else if (fTimerOn)
                        this.PlayBtn_Click(null, null);
                }
            }
            base.OnMouseDown( e );
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {

            int iView = IrgViewOfY(e.Y);
            // Drag motion reaches a view only if the cursor is still in the same slot that got the
            // mouse-down and that slot is focused.
            if (iView == m_iViewFocus && iView == m_iViewMouseDownPrev && iView >= MIN_VIEW)
            {
                if (m_rgView[iView] != null)
                    m_rgView[iView].MouseMove(e);
            }

            if (e.X >= m_rcViews.Left && e.X <= m_rcViews.Right)
            {
                // Reports the hovered position to the core in song samples. The view-relative
                // sample is shifted by the track's millisecond offset, converted to samples. For
                // example, a 500 ms shift at 44100 samples per second adds 22050.
                int sample = this.SampleOfXY(e.X, e.Y, false);
                if (iView >= MIN_VIEW && m_rgiTrack[iView] >= 0)
                    sample = SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(m_rgiTrack[iView])) + sample;
                g.Core.MousePosSamples(sample);
            }

            // Outside the views the cursor is reset to the default, unless it is currently the
            // vertical-resize cursor.
            if (iView < MIN_VIEW || e.X < m_rcViews.Left || e.X > m_rcViews.Right)
                if (this.Cursor != Cursors.SizeNS)
                    this.Cursor = Cursors.Default;
            if (PageMgr.IsFormLoaded(FormT.Autom))
                ((astudio.Autom)PageMgr.FormOf(FormT.Autom)).HideControllerValue();

            base.OnMouseMove( e );
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            int iView = IrgViewOfY(e.Y);
            if (iView >= MIN_VIEW && iView == m_iViewMouseDownPrev)
                if (m_rgView[iView] != null)
                    m_rgView[iView].MouseUp(e);
            // The filter dialog is re-pointed at the focused view after each click, because the
            // click may have changed focus or selection.
            if (m_pdlgFilter != null)
            {
                int iViewFocus = m_iViewFocus;
                if (iViewFocus >= MIN_VIEW)
                    if (m_rgView[iViewFocus] != null)
                        m_pdlgFilter.SetViewWave(m_rgView[iViewFocus]);
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            // Minus one tells the core the mouse is no longer over a timeline position.
            g.Core.MousePosMsec(-1);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// The form uses UserPaint, AllPaintingInWmPaint and Opaque styles, so OnPaint erases the
        /// area around the views itself on every paint.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs epaint)
        {
            System.Drawing.Graphics canvas = epaint.Graphics;
            this.EraseBackground(canvas);
            base.OnPaint( epaint );

            // m_fPaintActive stops a nested paint while DrawViews is already running. Views are
            // redrawn only when the update area includes the views rectangle, but frames are
            // always redrawn.
            if (!m_fIgnorePaint && !m_fPaintActive)
            {
                if (PageMgr.DoesPaintUpdateInclude(epaint, m_rcViews))
                    this.DrawViews(epaint, canvas);
                this.DrawViewFrames(canvas);
                
                // DrawViews sets m_fPaintActive, and it is cleared here after both drawing steps
                // finish.
                m_fPaintActive = false;
            }
        }

        protected override void OnDragOver(System.Windows.Forms.DragEventArgs e)
        {
            // Drops are accepted only when the pointer is over an existing view, the data holds
            // exactly one file, and that view's DragDrop test call returns true. Anything else
            // shows the no-drop cursor.
            DragDropEffects de = DragDropEffects.None;
            System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
            // Drag event coordinates are in screen space, so they are converted before the slot
            // and horizontal position are computed.
            System.Drawing.Point ptClient = this.PointToClient(pt);
            int iView = IrgViewOfY(ptClient.Y);
            if ((iView >= MIN_VIEW)
             && e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop, false))
            {
                if (((string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop)).Length == 1)
                    if (m_rgView[iView] != null)
                        if (m_rgView[iView].DragDrop(DRAGDROP_TEST, null, ptClient.X))
                            de = DragDropEffects.Copy;
            }
            e.Effect = de;
            base.OnDragOver(e);
        }

        protected override void OnDragDrop(System.Windows.Forms.DragEventArgs e)
        {
            System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
            System.Drawing.Point ptClient = this.PointToClient(pt);
            int iView = IrgViewOfY(ptClient.Y);
            if ((iView >= MIN_VIEW)
             && e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop, false))
            {
                // Only the first file is passed on. OnDragOver has already limited accepted drags
                // to a single file.
                string strFile = ((string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop))[0];
                if (m_rgView[iView] != null)
                    m_rgView[iView].DragDrop(DRAGDROP_DROP, strFile, ptClient.X);
            }
            base.OnDragDrop(e);
        }

        protected override void  OnDragLeave(System.EventArgs e)
        {
            base.OnDragLeave(e);
        }

        public static TrkWave Active() { return m_ptrkwaveVisible; }

        /// <summary>
        /// Handles the page manager's show and hide requests. Each set flag bit runs its block in
        /// order: show, tip, drop edit focus, hide.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public override bool ShowHide(int flags)
        {
            if ((flags & YES_VISIBLE) != 0)
            {
                // On show, the Auto Scale box mirrors the inverse of the NoAutoVCRange registry
                // bit, and the core's active track is loaded into a view first.
                this.LayoutVerticalControls();
                AsBase.UiCtrl.SetCheckBox(this.CheckAutoScale, ! RegUtilAs.TestRegBit((int)HKLM.NoAutoVCRange) );
                SynthMgr.SetMidiHandlerDefault();

                int iTrack = Core.TrackActive();
                SetTrackShow(iTrack, true, m_cAudioTracksForMvScroll);

                int iView = m_iViewFocus;
                // If the focused view still shows a different track after SetTrackShow, the editor
                // is not shown. The mixer reshow is delayed, and false tells the caller the form
                // did not become visible.
                if (iView >= 0 && iTrack != m_rgiTrack[iView] && iTrack != Tracks.TRACK_NONE)
                {
                    PageMgr.DelayReshowMixer(true);
                    return false; // Not visible
                }


                this.Show();

                // Clears the client area once right away, before later focus and position updates
                // trigger the normal paint.
                System.Drawing.Graphics canvas = this.CreateGraphics();
                System.Drawing.Color colBackground = this.BackColor;
                canvas.Clear(colBackground);
                if (canvas != null)
                    canvas.Dispose();

                this.SetEditFocus();
                UpdatePosition(true);
                SelectionClear();

                // Marks this instance as the visible editor only after the show steps above
                // complete.
                m_ptrkwaveVisible = this;
            }

            if ((flags & YES_TIP) != 0)
                if (AddinMgr.g_handlerMultiView != null)
                {
                    System.Drawing.Size sizeMax = MDI.ScaleSize(320, 70);
                    astudio.DlgShowTip.ShowTip("Press this to edit several tracks at the same time.", "",
                        MixerBtn, DlgShowTip.POS_RIGHT + DlgShowTip.NOTIP_ONCE, sizeMax, true);
                }

            // Losing cut/copy focus stops playback, releases the edit focus in the MDI frame,
            // forgets the visible instance, and destroys every view. m_rgiTrack keeps its slots,
            // so SetViewExtent can rebuild the views later.
            if ((flags & NO_CUTCOPY) != 0)
            {
                if (m_fPlaying)
                    StopPlay();
                g.MDI.SetFocusCutCopy(FocusT.EditTrackWave, 0, 0);
                m_ptrkwaveVisible = null;
                HideAllViews();
                m_iViewFocus = EDITVIEW_UNDEFINED;
            }

            if ((flags & NO_VISIBLE) != 0)
            {
                this.Hide();
                m_ptrkwaveVisible = null;
                SynthMgr.SetMidiHandlerDefault();
            }
            // Every path except the mismatch case above returns true, including hide-only calls.
            return true;
        }

        public override void SetTrackOrLoop(int iTrackOrLoop)
        {
            bool fShow = true;
            this.SetTrackShow(iTrackOrLoop, fShow, m_cAudioTracksForMvScroll);
        }

        public override void SelectionClear()
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >=0 )
                if (m_rgView[iViewFocus] != null)
                    m_rgView[iViewFocus].SelectionClear();
        }

        /// <summary>
        /// Recomputes everything that depends on form size, in order: ideal height, view
        /// rectangles, the zoom and position rows, then the button column. Ends with a repaint.
        /// </summary>
        public override void Resized()
        {
            m_rcViews.X = this.PlayBtn.Right + 3;
            
            ComputeOurIdealHeight();
            SetViewExtent();
            LayoutHorizontalControls();
            LayoutVerticalControls();
            PageMgr.InvalidateWinIfVisible(this);
        }

        /// <summary>
        /// While this editor is playing, TimerHook moves the cursor from the wave output position,
        /// so external position updates are ignored.
        /// </summary>
        public override void UpdatePosition([MarshalAs(UnmanagedType.U1)] bool fForceTop)
        {
            if ( ! m_fPlaying )
            {
                m_lSamplePos = PosMgr.GetPosSample();
                // Forces the cursor view to scroll to the position while the position scroll bar
                // is being dragged on the stack.
                if (PosMgr.IsPosScrollChangingIsOnStack())
                    fForceTop = true;
                UpdatePos(fForceTop);
                // A change of time units, for example between time display formats, changes the
                // grid labels, so the whole form is repainted.
                if (SeqMgr.TimeUnits() != m_timeunitsPrev)
                {
                    m_timeunitsPrev = SeqMgr.TimeUnits();
                    if ( ! m_fModal )
                        PageMgr.InvalidateWinIfVisible(this);
                }
            }
        }

        // CLASS METHODS

        public static double ScrollFactor()
        { return m_dScrollFactor; }

        /// <summary>
        /// Clears every slot mapping. The views of the visible instance are released only if a song
        /// has reached the loaded state.
        /// </summary>
        public static void NewSong()
        {
            int ii = 0;
            do{
                m_rgiTrack[ii] = Tracks.TRACK_NONE;
            } while(++ii < MAX_TRACKS);
            if (g.State() >= State.SONG_LOADED && Active() != null)
                Active().SetViewTrack(EDITVIEW_UNDEFINED, Tracks.TRACK_NONE);
        }

        /// <summary>
        /// Keeps slot-to-track indexes correct when tracks are inserted, moved or deleted. Slots
        /// with a track index at or above the changed one are updated through
        /// TrkUtil.TrackIndexUpdate, and their views are notified.
        /// </summary>
        public static void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
        {
            int ii;
            int iTrackFirst = EDITVIEW_UNDEFINED;

            ii = 0;
            do
            {
                if (m_rgiTrack[ii] >= iTrack)
                {
                    // Delete View Track first
                    if (flags == NUPDATE_DELETE_TRACK && m_rgiTrack[ii] == iTrack)
                    {
                        if (null != m_ptrkwaveVisible)
                            m_ptrkwaveVisible.m_rgView[ii] = null;
                        iTrackFirst = ii;
                    }
                    TrkUtil.TrackIndexUpdate(flags, iTrack, iTrackNew, ref m_rgiTrack[ii]);
                    if (null != m_ptrkwaveVisible)
                        if (m_ptrkwaveVisible.m_rgView[ii] != null)
                            m_ptrkwaveVisible.m_rgView[ii].NotifyTrackIndexChange(flags, iTrack, iTrackNew);
                }
            } while (++ii < MAX_TRACKS);

            // Compacts the arrays over the deleted slot. For example, with slots [3,5,7] and track
            // 5 deleted, the slot holding 5 is dropped, the old 7 (already renumbered) moves into
            // slot 1, and the last slot becomes TRACK_NONE.
            if (iTrackFirst >= 0)
            {
                int iDel = iTrackFirst;
                while (iDel < MAX_TRACKS - 1)
                {
                    if (null != m_ptrkwaveVisible)
                        m_ptrkwaveVisible.m_rgView[iDel] = m_ptrkwaveVisible.m_rgView[iDel + 1];
                    m_rgiTrack[iDel] = m_rgiTrack[iDel + 1];
                    ++iDel;
                }
                if (null != m_ptrkwaveVisible)
                    m_ptrkwaveVisible.m_rgView[MAX_TRACKS - 1] = null;
                m_rgiTrack[MAX_TRACKS - 1] = Tracks.TRACK_NONE;
            }
        }

        /// <summary>
        /// Drops the filter dialog's TopMost flag so another dialog can appear above it.
        /// FilterBtn_Click sets it again when needed.
        /// </summary>
        public static void  HideTopMostWindows()
        {
            if (m_pdlgFilter != null)
                 m_pdlgFilter.TopMost = false;
        }

        // INSTANCE METHODS

        [return:MarshalAs(UnmanagedType.U1)]
        public bool IsTrackVisible(int iTrack)
        { return IViewOfTrack(iTrack, true) >= 0; }

        [return:MarshalAs(UnmanagedType.U1)]
        public bool IsModal() { return m_fModal; }
        public int SamplePos() { return m_lSamplePos; }

        [return:MarshalAs(UnmanagedType.U1)]
        public bool IsPlaying() { return m_fPlaying; }

        /// <summary>
        /// Returns the first slot showing iTrack. With fWithView true, the slot must also have a
        /// ViewWav. Returns -1 for TRACK_NONE or when no slot matches.
        /// </summary>
        public int IViewOfTrack(int iTrack, [MarshalAs(UnmanagedType.U1)]bool fWithView)
        {
            if (iTrack != Tracks.TRACK_NONE)
            {
                for (int ii = 0; ii < MAX_TRACKS; ++ii)
                    if (m_rgiTrack[ii] == iTrack && (m_rgView[ii] != null || ! fWithView))
                        return ii;
            }
            return -1;
        }

        /// <summary>
        /// Runs the editor as a modal dialog over one Wave. It returns without showing anything if
        /// no audio output is available.
        /// </summary>
        public void ShowDlg(Wave waveSample, string strCaption)
        {
            if (Wvm.WarnIfNoAudioOut(true))
                return;

            // Modal mode never pages tracks, so the multi-view scroll bar is turned off before any
            // layout runs.
            m_fModal = true;
            m_fMviewScrollVisible = false;

            bool fMDImodalPrev = MDI.InModalDialog;
            MDI.InModalDialog = true;

            this.PlayBtn.Text = "Play";
            // Clears all slots, then puts the sample in slot 0 under WAVE_MODAL_TRACK, so
            // slot-based code works unchanged in modal mode.
            this.SetViewTrack(EDITVIEW_UNDEFINED, TRACK_NONE);
            m_rgiTrack[0] = WAVE_MODAL_TRACK;
            for (int ii=1; ii<MAX_TRACKS; ++ii)
                m_rgiTrack[ii] = TRACK_NONE;
            m_rgView[0] = new ViewWav(this);
            m_rgView[0].SetTrack(WAVE_MODAL_TRACK);
            m_rgView[0].SetWave(waveSample);

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ControlBox = true;
            this.Text = "Sample: " + strCaption;

            // Moves the shared Edit menu from the MDI main menu into this dialog's own menu strip.
            // After ShowDialog returns, it is taken back and reinserted at position 1 of the main
            // menu.
            this.MainMenu1 = new System.Windows.Forms.MenuStrip();
            g.MDI.EditMenuBar.Visible = true;
            g.MDI.EditMenuBar.Enabled = true;
            g.MDI.MainMenu.Items.Remove(g.MDI.EditMenuBar);
            this.MainMenu1.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[] { g.MDI.EditMenuBar });
            this.MainMenu1.Dock = DockStyle.Top;
            this.MainMenuStrip = this.MainMenu1;

            // The MDI frame's classic Menu is removed for the dialog's lifetime and restored after
            // ShowDialog returns.
            System.Windows.Forms.MainMenu menuOld = g.MDI.Menu;
            g.MDI.Menu = null;
            SetViewFocus(0);

            // The dialog spans the MDI client width less 10 pixels, with a floor of 820, so the
            // wave has room even in a narrow frame.
            int width = MDI.GetClientWidth() - 10;
            if ( width < 820 )
                width = 820;
            UiCtrl.SetCtrlWidth(this, width);
            SetMyHeight(220);
            LayoutVerticalControls();
            MDI.SetTopLeftWithinMDI(this);
            DefaultZoom();
            SetViewWindowCaption();
            SetViewExtent();

            m_lSamplePos = 0;
            m_ptrkwaveVisible = this;
            // Blocks until the dialog closes. The restore steps below undo the menu changes and
            // stop any playback still running.
            this.ShowDialog();
            MDI.InModalDialog = fMDImodalPrev;
            g.MDI.Menu = menuOld;
            base.Menu = null;
            m_ptrkwaveVisible = null;
            if (m_fPlaying)
                this.StopPlay();
            this.MainMenu1.Items.RemoveAt(0);
            g.MDI.MainMenu.Items.Insert(1, g.MDI.EditMenuBar);
        }

        /// <summary>
        /// Counts views from slot 0 up to the first empty slot. With views in slots 0, 1 and 3, it
        /// returns 2.
        /// </summary>
        public int ViewCount()
        {
            int ii, cView = 0;
            for (ii = 0; ii < MAX_TRACKS; ++ii)
            {
                if (null == m_rgView[ii])
                    break;
                ++cView;
            }
            return cView;
        }

        public void InvalidateWaveTrack()
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0)
                if (m_rgView[iViewFocus] != null)
                    m_rgView[iViewFocus].InvalidateWaveTrack();
        }

        /// <summary>
        /// Asks every view to redraw if it shows the given wave. Each view decides whether the wave
        /// is its own.
        /// </summary>
        public void InvalidateWaveView(AsNative.Wave wave)
        {
            int ii = 0;
            do
            {
                if (m_rgView[ii] != null)
                    m_rgView[ii].InvalidateWaveView(wave);
            } while (++ii < MAX_TRACKS);
        }

        public void InvalidateMyView()
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0)
                if (m_rgView[iViewFocus] != null)
                    m_rgView[iViewFocus].InvalidateMyView();
        }

        /// <summary>
        /// Moves the stored position to the clock position at the end of playback and updates the
        /// focused view's cursor, then resets play state and the button.
        /// </summary>
        public void HandleDonePlaying()
        {
            if (m_fPlaying)
            {
                m_lSamplePos = PosMgr.ClkPosSamples();
                {
                    int iViewFocus = m_iViewFocus;
                    if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
                        m_rgView[iViewFocus].ShowMyCursor(true, false);
                }
            }
            StopPlay();
        }

        /// <summary>
        /// Drops any slot whose track index now exceeds the track count. When a slot was dropped
        /// and the non-modal editor is visible, the MDI forms are laid out again.
        /// </summary>
        public void TrackListChanged()
        {
            int ii;
            bool fLayout = false;
            ii = 0;
            do
            {
                int cTrack = ((ITracks)g.Tracks).Count();
                if (m_rgiTrack[ii] > cTrack)
                {
                    SetViewTrack(ii, EDITVIEW_UNDEFINED);
                    fLayout = true;
                }
            } while (++ii < MAX_TRACKS);
            if (fLayout && ! m_fModal && PageMgr.IsFormVisible(FormT.TrkWave))
                MDI.LayoutForms();
        }

        public void SetPlayTooltip(string s)
        {
            ToolTip1.SetToolTip(PlayBtn, s);
        }

        /// <summary>
        /// Loads iTrack into the editor when it is an audio track. Other track kinds are ignored.
        /// Layout is recomputed first, because the number of paged tracks affects view height.
        /// </summary>
        public void SetTrackShow(int iTrack, [MarshalAs(UnmanagedType.U1)]bool fShow, int cAudioTracksForMvScroll)
        {
            int iKind = TrkUtil.TrackKind(iTrack);
            if (Tracks.KIND_AUDIO == iKind)
            {
                m_cAudioTracksForMvScroll = cAudioTracksForMvScroll;
                
                // Without the MultipleTrackView registry bit, only slot 0 may show a track. Any
                // extra slots are cleared as soon as slot 1 is found occupied.
                if ( ! RegUtilAs.TestRegBit((int)HKLM.MultipleTrackView)
                  && m_rgiTrack[1] != TRACK_NONE)
                {
                    int ii = 1;
                    do{
                        HideView(ii);
                        m_rgiTrack[ii] = TRACK_NONE;
                    } while(++ii < MAX_TRACKS);
                }
                ComputeOurIdealHeight();
                LayoutVerticalControls();
                SetViewExtent();

                if (!IsTrackVisible(iTrack))
                {
                    // Moves the paging scroll bar to the track's position among audio tracks.
                    // m_fIgnoreEvents stops its ValueChanged handler from paging again.
                    if (m_fMviewScrollVisible)
                    {
                        m_fIgnoreEvents = true;
                        int iiTrack = TrkUtil.IndexOfTrackOfKind(iTrack, Tracks.KIND_AUDIO);
                        AsBase.UiCtrl.SetCtrlValue(MviewScroll, iiTrack);
                        m_fIgnoreEvents = false;
                    }
                    int iView = IViewOfTrack(iTrack, false);
                    // A track not assigned to any slot replaces the whole set. All slots are
                    // cleared, which may also clear the MultipleTrackView bit, and the track goes
                    // into slot 0. The view extent is redone if that bit changed.
                    if (iView < MIN_VIEW)
                    {
                        bool fMultipleTrack = RegUtilAs.TestRegBit((int)HKLM.MultipleTrackView);
                        SetViewTrack(EDITVIEW_UNDEFINED, TRACK_NONE);
                        iView = 0;
                        SetViewTrack(0/*iView*/, iTrack);
                        if (fMultipleTrack != RegUtilAs.TestRegBit((int)HKLM.MultipleTrackView))
                            SetViewExtent();
                    }

                    if (m_rgView[iView] == null)
                    {
                        m_rgView[iView] = new ViewWav(this);
                        m_rgView[iView].SetTrack(iTrack);
                    }

                    SetTrackFocus(iTrack);
                }
                if (fShow)
                {
                    // When an automation window is active and slot 0 holds a track, it is rebuilt
                    // for this track. It is hidden, the controller is added, its horizontal extent
                    // is aligned with the views, it is shown, and its time scale is set to the
                    // visible sample range.
                    Autom pautom = Autom.Active();
                    if ( null != pautom && m_rgiTrack[0] != TRACK_NONE)
                    {
                        pautom.ShowHide(NO_VISIBLE + NO_CUTCOPY);
                        pautom.AddCtrl(iTrack);
                        if ( ! m_fModal )
                            pautom.SetDataExtent(m_rcViews.Left, m_rcViews.Right);
                        pautom.ShowHide(YES_VISIBLE);
                        int iSampleHi = this.SampleOfXY(m_rcViews.Right - 1, m_rcViews.Top,
                            false); // don't clip
                        pautom.SetTimeScale( 1, m_lSampleLeft, iSampleHi);
                    }

                    if ( ! m_fModal )
                        PageMgr.InvalidateWinIfVisible(this);
                }

                int iiView = m_iViewFocus;
                if (iiView >= 0)
                {
                    if (iTrack != m_rgiTrack[iiView] && iTrack != Tracks.TRACK_NONE)
                        SetTrackFocus(iTrack);
                }
                else
                    SetTrackFocus(iTrack);

                if (fShow)
                    SetViewExtent();

                // If the stored left sample no longer matches the scroll bar, zoom is reset to its
                // default. When the default equals the current nonzero zoom, DoZoomChange still
                // runs so the scroll factor and position are rebuilt.
                double posScroll = PosScroll.Value;
                double cSampleMax = this.CSamplesMaxView() * posScroll;
                if (m_lSampleLeft != (int)(m_dScrollFactor*cSampleMax))
                {
                    int valuePrev = XZoomScroll.Value;
                    DefaultZoom();
                    if (XZoomScroll.Value > 0 && valuePrev == XZoomScroll.Value)
                        this.DoZoomChange(valuePrev);
                }
            }
        }

        [return:MarshalAs(UnmanagedType.U1)]
        public bool ViewHasFocus(ViewWav v)
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0)
                return m_rgView[iViewFocus] == v;
            return false;
        }

        /// <summary>
        /// Changing the height always goes through Resized, so views and controls are laid out
        /// again for the new height.
        /// </summary>
        public void SetMyHeight(int heightPixels)
        {
            AsBase.UiCtrl.SetCtrlHeight(this, heightPixels);
            Resized();
        }

        /// <summary>
        /// The float overload truncates toward zero before mapping.
        /// </summary>
        public int SampleOfXY( float x, float y, [MarshalAs(UnmanagedType.U1)]bool fClip)
        {
            return SampleOfXY( (int) x, (int) y, fClip);
        }
        /// <summary>
        /// Maps a client point to a sample index in the views. Returns -1 outside m_rcViews. With
        /// fClip, x is first pinned into the horizontal range, so only y can put the point out of
        /// range.
        /// </summary>
        public int SampleOfXY( int x, int y, [MarshalAs(UnmanagedType.U1)]bool fClip)
        {
            if (fClip)
            {
                if (x < m_rcViews.Left)
                    x = m_rcViews.Left;
                if (x >= m_rcViews.Right)
                    x = m_rcViews.Right - 1;
            }
            if (!m_rcViews.Contains(x, y))
                return -1;

            int sample, cSamplesVisible;
            int cSamplesMax = CSamplesMaxView();

            double posScroll = PosScroll.Value;
            double posFactor = m_dScrollFactor * cSamplesMax * posScroll;
            int posLeft = (int)posFactor;

            // Each zoom step halves the visible span, but never below one sample per pixel. For
            // example, 441000 samples at zoom 3 shows 55125 samples. At zoom 10 with a 500-pixel
            // width, 430 would be raised to 500.
            cSamplesVisible = cSamplesMax >> XZoomScroll.Value;
            if (cSamplesVisible < m_rcViews.Width)
                cSamplesVisible = m_rcViews.Width;

            sample = 0;
            if (m_rcViews.Width > 1)
            {
                // Linear map across the width, where the last pixel column is the last visible
                // sample. With 55125 visible, a width of 500 and x 250 pixels from the left, the
                // result is 27617 plus the left sample.
                double dxpix = (double)(x - m_rcViews.Left) * cSamplesVisible;
                sample = (int)(dxpix / (m_rcViews.Width-1)) + posLeft;
                if (sample < 0)
                    sample = 0;
            }
            return sample;
        }

        /// <summary>
        /// Same visible-span rule as SampleOfXY, returned together with the longest wave length.
        /// </summary>
        public void GetCSamplesVisible(ref int cSamplesVisible, ref int cSamplesMax)
        {
            cSamplesMax = CSamplesMaxView();
            cSamplesVisible = (int) (cSamplesMax / (1 << XZoomScroll.Value));
            if (cSamplesVisible < m_rcViews.Width)
                cSamplesVisible = m_rcViews.Width;
        }

        public void SetSamplePos(int iSamplePos)
        {
            m_lSamplePos = iSamplePos;
            UpdatePos(false);
        }

        public void ShowMyCursor([MarshalAs(UnmanagedType.U1)]bool fScrollIfNecessary)
        {
            int ii = 0;
            do
            {
                if (m_rgView[ii] != null)
                    m_rgView[ii].ShowMyCursor(true, fScrollIfNecessary);
            } while (++ii < MAX_TRACKS);
        }

        /// <summary>
        /// Called periodically. The playing branch runs only while wave output is still open.
        /// Otherwise it follows the recorder's recording or playback position.
        /// </summary>
        public void TimerHook()
        {
            if (!m_fPlaying || WOut.IsOpen())
            {
                double posMsec;
                if (m_fPlaying && m_iViewFocus >= 0)
                {
                    // While this editor is playing, the position comes straight from the wave
                    // output device, in samples.
                    m_lSamplePos = WOut.PlayWave().Position;

                    int iViewFocus = m_iViewFocus;
                    if (m_rgView[iViewFocus] != null)
                        m_rgView[iViewFocus].ShowMyCursor(true, false);
                }
                else if (RecPlay.IsRecording())
                {
                    int msecSinceRecStarted;
                    // Environment.TickCount wraps around, so the elapsed time is computed in
                    // unchecked arithmetic. The wrapped difference still gives the right elapsed
                    // milliseconds.
                    unchecked
                    {
                        msecSinceRecStarted = Environment.TickCount
                            - PosMgr.MsecRecStarted();
                    }
                    posMsec = RecPlay.MsecPosRecordingStarted() + msecSinceRecStarted;
                    if (posMsec >= 0.0)
                    {
                        this.m_lSamplePos = SeqMgr.SamplesOfMsec(posMsec);
                        this.UpdatePos(false);
                    }
                }
                else if (RecPlay.IsPlaying())
                {
                    posMsec = PosMgr.GetPosMsec();
                    // During recorder playback, the wave output position is used when it is ahead
                    // of the position manager, so the cursor does not jump backward.
                    if (m_fPlaying)
                    {
                        double posMsecWaveOut = SeqMgr.MsecOfSamples(WOut.PlayWave().Position);
                        if (posMsecWaveOut > posMsec)
                            posMsec = posMsecWaveOut;
                    }
                    if (posMsec >= 0.0)
                    {
                        this.m_lSamplePos = SeqMgr.SamplesOfMsec(posMsec);
                        this.UpdatePos(false);
                    }
                }
            }
        }

        /// <summary>
        /// Update() first flushes any pending paint under the old setting. When painting is
        /// re-enabled on a visible form, the area around the views is erased immediately.
        /// </summary>
        public void SetIgnorePaint([MarshalAs(UnmanagedType.U1)]bool fIgnore)
        {
            this.Update();
            m_fIgnorePaint = fIgnore;
            if ( ! fIgnore && this.Visible )
            {
                Graphics canvas = CreateGraphics();
                EraseBackground(canvas);
                if (canvas != null)
                    canvas.Dispose();
            }
        }

        public void InvalidateAllViews() { this.Invalidate(m_rcViews); }

        /// <summary>
        /// TimerHook runs while m_fPlaying is still true, so its playing branch is the one it
        /// considers, and only then is the flag cleared. The button caption is reset whenever the
        /// form is loaded or modal, even if nothing was playing.
        /// </summary>
        public void StopPlay()
        {
            if (m_fPlaying)
            {
                Wvm.WaveCloseOut();
                TimerHook();
                m_fPlaying = false;
            }
            if (PageMgr.IsFormLoaded(FormT.TrkWave) || m_fModal)
            {
                string strShow;
                if (m_fModal)
                    strShow = "Play";
                else
                    strShow = "Play track";
                PlayBtn.Text = strShow;
                PlayBtn.UseVisualStyleBackColor = true;
            }
        }

        /// <summary>
        /// The track is redrawn only when the last open was not a level-meter-only session. Zoom
        /// then returns to the default for the new length.
        /// </summary>
        public void RecordingStopped()
        {
            StopPlay();
            if ( ! Wvm.LastOpenWasVuOnly())
                this.InvalidateWaveTrack();
            DefaultZoom();
        }

        /// <summary>
        /// Applies zoom level iValue. It caps the level by the wave length, stores a registry
        /// preference for long material, shows or hides the position row, and recenters the visible
        /// window.
        /// </summary>
        public void DoZoomChange(int iValue)
        {
            m_fIgnoreEvents = true;

            int cSample = this.CSamplesMaxView();
            // The cap is the bit length of samples divided by g_cPixelsInWaveDisplay, so the zoom
            // cannot pass roughly one sample per display pixel. For example, if that quotient were
            // 441, it has 9 bits and the cap is min(9, XZoomScroll.Maximum).
            int cPixWave = cSample / g_cPixelsInWaveDisplay;
            int ctickShift;
            ctickShift = 0;
            if (cPixWave < 0)
            {
                cPixWave = -cPixWave;
                if (cPixWave > 0)
                {
                    do
                    {
                        cPixWave = cPixWave >> 1;
                        --ctickShift;
                    } while (cPixWave > 0);
                }
            }
            else if (cPixWave > 0)
            {
                do
                {
                    cPixWave = cPixWave >> 1;
                    ++ctickShift;
                } while (cPixWave > 0);
            }
            int maxAllowedValue = ctickShift;
            if (ctickShift > XZoomScroll.Maximum)
                maxAllowedValue = XZoomScroll.Maximum;
            if (iValue > maxAllowedValue)
                iValue = maxAllowedValue;

            // For waves over 15 seconds, choosing zoom 0 sets NoZoomDefaultForLargeChunk and any
            // other level clears it. DefaultZoom reads that bit to decide whether to start zoomed
            // in.
            if (SeqMgr.MsecOfSamples(cSample) > 15000.0)
            {    // If 15 seconds or larger
                if (iValue == 0)
                    RegUtilAs.SetRegBit((int)HKLM.NoZoomDefaultForLargeChunk);
                else
                    RegUtilAs.ClearRegBit((int)HKLM.NoZoomDefaultForLargeChunk);
            }

            // Set zoom:
            AsBase.UiCtrl.SetCtrlValue(XZoomScroll, iValue);

            // At zoom 0 the whole wave fits, so the position row is hidden and its scroll state is
            // reset to the left edge.
            if (iValue <= 0)
            {
                PosLabel.Visible = false;
                PosScroll.Visible = false;
                AsBase.UiCtrl.SetCtrlValue(PosScroll, 0);

                m_dScrollFactor = 1.0;
                m_lSampleLeft = 0;
            }
            else
            {
                int cZoom = 1 << iValue;
                PosLabel.Visible = true;
                PosScroll.Visible = true;
                // The thumb spans 1/cZoom of the range. The factor is chosen so the largest
                // reachable value, Maximum - LargeChange, puts the right edge of the window at the
                // end of the wave. For example, with cZoom 4 and 400000 samples, far right gives a
                // left edge of 300000.
                PosScroll.LargeChange = SCROLL_BIGLARGECHANGE / cZoom;
                PosScroll.SmallChange = PosScroll.LargeChange / 10;
                m_dScrollFactor = (cZoom - 1) / ((double)(SCROLL_BIGLARGECHANGE - PosScroll.LargeChange) * cZoom);

                int cSamplesVisible = (int)((double)cSample / cZoom);
                if (cSamplesVisible < m_rcViews.Width)
                    cSamplesVisible = m_rcViews.Width;

                int iSampleSel = 0, cSampleSel = 0;
                int sampleLeftNew;
                // The new window centres the selection when there is one, otherwise the cursor.
                // The cursor case is clamped inside the wave here, and MySetScrollPos clamps again
                // either way.
                if (SelectionCur(ref iSampleSel, ref cSampleSel))
                    sampleLeftNew = iSampleSel - (cSamplesVisible - cSampleSel) / 2;
                else
                {
                    sampleLeftNew = CursorPos() - cSamplesVisible / 2;
                    if (sampleLeftNew + cSamplesVisible > cSample)
                        sampleLeftNew = cSample - cSamplesVisible;
                    if (sampleLeftNew < 0)
                        sampleLeftNew = 0;
                }
                this.MySetScrollPos(ref sampleLeftNew, cSample);
            }
            SetViewWindowCaption();
            // Inside painting, DrawViews redraws itself, so the summary reload and invalidate are
            // skipped.
            if (!m_fPaintActive)
            {
                ForceReadSummary();
                InvalidateAllViews();
            }
            m_fIgnoreEvents = false;
        }

        public void ForceReadSummary()
        {
            int ii = 0;
            do
            {
                if (m_rgView[ii] != null)
                    m_rgView[ii].ForceReadSummary();
            } while (++ii < MAX_TRACKS);
        }

        /// <summary>
        /// Zeroes both outputs first, so callers get 0 and 0 when no view is focused and the method
        /// returns false.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public bool SelectionCur(ref int iSample1st, ref int cSamples)
        {
            iSample1st = 0;
            cSamples = 0;
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
                return m_rgView[iViewFocus].SelectionCur(ref iSample1st, ref cSamples);
            return false;
        }
        public int CursorPos()
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
                return m_rgView[iViewFocus].CursorPos();
            return 0;
        }

        /// <summary>
        /// Turns a desired left sample into a PosScroll value, the inverse of left =
        /// m_dScrollFactor * cSamples * value. The left sample is clamped to [0, cSamples -
        /// visible], and the clamped value is written back through the ref parameter.
        /// </summary>
        public void MySetScrollPos( ref int lSampleLeft, int cSamples)
        {
            if (lSampleLeft < 0)
                lSampleLeft = 0;

            int cSamplesVisible, posValue = 0;
            if (cSamples != 0)
            {
                double factorScroll = m_dScrollFactor * cSamples;

                cSamplesVisible = (int)(cSamples / (1 << XZoomScroll.Value));
                if (cSamplesVisible < m_rcViews.Width)
                    cSamplesVisible = m_rcViews.Width;

                // Don't let us pan too far to right
                if ((lSampleLeft + cSamplesVisible) > cSamples)
                    lSampleLeft = cSamples - cSamplesVisible;
                if (lSampleLeft < 0)
                    lSampleLeft = 0;

                // At zoom 0 the factor times a nonzero length is positive. The guard only matters
                // when m_dScrollFactor is zero or negative.
                if (factorScroll <= 0)
                    factorScroll = 1.0;
                posValue = (int)(lSampleLeft / factorScroll);
            }
            if (posValue > PosScroll.Maximum)
                posValue = PosScroll.Maximum;
            AsBase.UiCtrl.SetCtrlValue(PosScroll, posValue);
        }

        public void DispatchEdit(int iMenuItem)
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
                m_rgView[iViewFocus].DispatchEdit(iMenuItem);
        }

        /// <summary>
        /// Context menu commands require a focused view. Any other case is reported through the
        /// debug assertion.
        /// </summary>
        public void WaveContextMenuHandler(int iMenuItem)
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
                m_rgView[iViewFocus].WaveContextMenuHandler(iMenuItem);
            else
                ErrMgr.DebugAssertFalseUlc(2287);
        }

        public void SetEditFocus()
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >=0 )
                if (m_rgView[iViewFocus] != null)
                    m_rgView[iViewFocus].SetEditFocus();
        }
            
        public void EditSplitIntoWavFiles()
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
                m_rgView[iViewFocus].EditSplitIntoWavFiles();
        }

        /// <summary>
        /// With no focused view, a visible sample-properties dialog still allows copying from slot
        /// 0.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public bool CopyToClipboard(int ob, int cbSel)
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0)
            {
                if (m_rgView[iViewFocus] != null)
                    return m_rgView[iViewFocus].CopyToClipboard(ob, cbSel);
            }
            else if (PageMgr.IsFormVisible(FormT.DlgSampleProps) && m_rgView[0] != null)
                return m_rgView[0].CopyToClipboard(ob, cbSel);
            return false;
        }

        public void GetSelectedBytes(ref int ob, ref int cbSel)
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
                m_rgView[iViewFocus].GetSelectedBytes(ref ob, ref cbSel);
        }

        public void DoChangeVolume(int iMult, int iDiv)
        {
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
                m_rgView[iViewFocus].DoChangeVolume(iMult, iDiv);
        }


        /// <summary>
        /// Draws small scale text. Right justification moves x left by the text width, and the
        /// optional yellow box is padded 3 pixels left and sized from the measured width.
        /// </summary>
        public void DrawText(System.Drawing.Graphics g, string strText, Brush brText,
            float x, float y,
            [MarshalAs(UnmanagedType.U1)]bool fYellowBackground,
            [MarshalAs(UnmanagedType.U1)]bool fRightJustify)
        {
            if (fYellowBackground || fRightJustify)
            {
                float width = UiText.TextWidth(strText, m_faSmall, g);
                if (fRightJustify)
                    x -= width;
                if (fYellowBackground)
                    g.FillRectangle(System.Drawing.Brushes.Yellow, x - 3, y - 2, width + 13, 12);
            }
            g.DrawString(strText, m_faSmall.Font, brText, x, y-2);
        }

        /// <summary>
        /// Shows about 6 dB per bit, so 16 bits reads as 96 dB.
        /// </summary>
        public void UpdateDynamicRangeDisplay(int cBitsDynRange)
        {
            LabelScaleZoom.Text = "Displayed dynamic range:" + cBitsDynRange + " bits, " +
                (cBitsDynRange * 6) + " dB";
        }

        /// <summary>
        /// Called when the filter dialog closes, so the next Filter click creates a new one.
        /// </summary>
        public void DlgFilterClosed()
        {
            m_pdlgFilter = null;
        }

        /// <summary>
        /// One-time setup after the designer code. It turns on owner-drawn opaque painting,
        /// allocates the slot array, clears focus, and caps the scale font at 7 points.
        /// </summary>
        private void AfterConstructed()
        {
            System.Drawing.Color colAll = ((System.Windows.Forms.Form)g.Core).BackColor;
            this.BackColor = colAll;

            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.Opaque, true);
            m_rgView = new ViewWav[MAX_TRACKS];
            m_iViewFocus = EDITVIEW_UNDEFINED;
            m_rcViews.X = this.PlayBtn.Right + 5;

            m_faSmall = new AsBase.FontAttrs();
            RegUtilAs1.GetRegFontAttrs((int)FAOFF.ScaleNumbers, ref m_faSmall);
            if (m_faSmall.Size > 7.0f)
                m_faSmall.Size = 7.0f;

            AsBase.UiCtrl.SetCtrlValue(this.YZoomScroll, 0);
            AsBase.UiCtrl.SetCtrlValue(this.XZoomScroll, 0);
            SetViewWindowCaption();

            // The position bar gets its large range up front. DoZoomChange later derives
            // LargeChange and m_dScrollFactor from it.
            PosScroll.Maximum = SCROLL_BIGLARGECHANGE;
            VolRightScroll.Maximum = SCROLL_BIGLARGECHANGE;
            VolLeftScroll.Maximum = SCROLL_BIGLARGECHANGE;
            MviewScroll.Maximum = 1;
            PosScroll.Visible = false;
            PosScroll.Maximum = SCROLL_BIGLARGECHANGE;
            m_dScrollFactor = 1.0;

            if (AddinMgr.g_handlerMultiView != null)
            {
                Localize1.SetCtrlCaptionIds(this.MixerBtn, 477);
                this.ToolTip1.SetToolTip(this.MixerBtn, "Select audio tracks to edit");
            }
        }

        /// <summary>
        /// Integer division of the offset from the top of the views by the slot height gives the
        /// slot. The unsigned cast turns points above the views into huge values, so the range
        /// check rejects them along with slots past MAX_VIEW.
        /// </summary>
        private int IrgViewOfY(int y)
        {
            int iView = (y - m_rcViews.Top) / m_cyView;
            if ((uint)iView <= (uint)MAX_VIEW)
            {
                if (m_rgView[iView] == null)
                    iView = EDITVIEW_UNDEFINED;
            }
            else
                iView = EDITVIEW_UNDEFINED;
            return iView;
        }

        /// <summary>
        /// A negative iView clears every slot and view. It also clears the MultipleTrackView bit
        /// unless MouseDownOnWindowActivates is set. Otherwise it only records the track for that
        /// slot, and SetViewExtent creates the view later.
        /// </summary>
        private void SetViewTrack(int iView, int iTrack)
        {
            if (iView < 0)
            {  // Hide all views
                iView = MIN_VIEW;
                do
                {
                    HideView(iView);
                    m_rgiTrack[iView] = Tracks.TRACK_NONE;
                } while (++iView < MAX_TRACKS);
                if ( ! RegUtilAs.TestRegBit((int)HKLM.MouseDownOnWindowActivates) )
                    RegUtilAs.ClearRegBit((int)HKLM.MultipleTrackView);
            }
            else
                m_rgiTrack[iView] = iTrack;
        }

        /// <summary>
        /// Detaches the wave from the view and from the filter dialog before the view is dropped.
        /// The slot's track index is left for the caller to change.
        /// </summary>
        private void HideView(int iView)
        {
            if (iView != EDITVIEW_UNDEFINED)
            {
                if (null != m_rgView[iView])
                {
                    m_rgView[iView].SetWave(null);
                    if (m_pdlgFilter != null)
                        m_pdlgFilter.SetViewWave(null);
                    m_rgView[iView] = null;
                }
            }
        }

        /// <summary>
        /// The filter dialog is closed first, because it may be bound to one of the views being
        /// dropped.
        /// </summary>
        private void HideAllViews()
        {
            if (m_pdlgFilter != null)
            {
                m_pdlgFilter.Close();
                m_pdlgFilter = null;
            }
            int ii = MIN_VIEW;
            do{
                this.HideView(ii);
            } while(++ii < MAX_TRACKS);
        }

        /// <summary>
        /// Lets the user pick which tracks fill the slots, using a copy of the current mapping.
        /// Only slots whose track changes are rebuilt.
        /// </summary>
        private void ShowTracksDialog()
        {
            int[] rgiTrack = new int[MAX_TRACKS];
            int ii = 0;
            do
            {
                rgiTrack[ii] = m_rgiTrack[ii];
            } while (++ii < MAX_TRACKS);

            DlgViewTracks dlg = new DlgViewTracks();
            astudio.MDI.SetTopLeftWithinMDI(dlg, MixerBtn);
            // Lowers the filter dialog first so it cannot cover the track picker.
            HideTopMostWindows();   //next call might show DlgFilter on top of DlgViewTracks
            if (dlg.ShowDlg(ref rgiTrack, true, MAX_VIEW+1))
            {
                // Keeps focus on the track that was focused, or on slot 0's track when nothing was
                // focused. If that track is gone, slot 0 gets focus and becomes the core's active
                // track.
                int iViewFocus = EDITVIEW_UNDEFINED;
                int iTrack = m_rgiTrack[MIN_VIEW];

                int iView = m_iViewFocus;
                if (iView >= MIN_VIEW)
                    iTrack = m_rgiTrack[iView];

                m_fMviewScrollVisible = PageMgr.UpdateMviewScroll(Tracks.KIND_AUDIO, MviewScroll);
                ii = 0;
                do
                {
                    int iTrackNew;
                    iTrackNew = rgiTrack[ii];
                    // When the paging scroll bar is in use, the slots follow its position among
                    // audio tracks, not the dialog's picks.
                    if (m_fMviewScrollVisible)
                        iTrackNew = TrkUtil.ITrackOfKindIndex(MviewScroll.Value + ii, Tracks.KIND_AUDIO);
                    if (m_rgiTrack[ii] != iTrackNew)
                    {
                        if (m_rgiTrack[ii] != Tracks.TRACK_NONE)
                        {
                            HideView(ii);
                            m_rgiTrack[ii] = Tracks.TRACK_NONE;
                        }
                        SetViewTrack(ii, iTrackNew);
                    }
                    if (iTrackNew == iTrack)
                        iViewFocus = ii;
                } while (++ii < MAX_TRACKS);

                if (iViewFocus < MIN_VIEW)
                {
                    iViewFocus = 0;
                    iTrack = m_rgiTrack[0];
                    g.Core.SetTrackActive(iTrack);
                }
                SetViewFocus(iViewFocus);

                // A non-paged result with an empty first slot asks the page manager for a delayed
                // mixer reshow.
                if ( ! m_fMviewScrollVisible && rgiTrack[0] == Tracks.TRACK_NONE )
                    PageMgr.DelayReshowMixer(false);

                // With automation visible, the whole page is reshown. Otherwise only this form's
                // views and the MDI layout are redone.
                if (Autom.Active() != null)
                    PageMgr.ReshowCurPage();
                else
                {
                    SetViewExtent();
                    astudio.MDI.LayoutForms();
                }
            }
        }

        private void SetTrackFocus(int iTrack)
        { 
            int iView = IViewOfTrack(iTrack, true);
            if (iView != Tracks.TRACK_NONE)
                SetViewFocus(iView);
        }

        /// <summary>
        /// Moves focus between slots. The old view is unfocused, the buttons are laid out again
        /// because multi-track mode aligns them with the focused slot, the new view is focused and
        /// given to the filter dialog, and the frames are redrawn when visible.
        /// </summary>
        private void SetViewFocus( int iView)
        {
            int iViewFocusPrev = m_iViewFocus;
            if (iView != iViewFocusPrev)
            {
                if (iViewFocusPrev >= MIN_VIEW)
                    if (m_rgView[iViewFocusPrev] != null)
                        m_rgView[iViewFocusPrev].SetViewFocus(false);
                m_iViewFocus = iView;
                LayoutVerticalControls();
                
                {
                    int iViewFocus = m_iViewFocus;
                    if (iViewFocus >= MIN_VIEW)
                    {
                        if (m_rgView[iViewFocus] != null)
                        {
                            m_rgView[iViewFocus].SetViewFocus(true);
                            if (m_pdlgFilter != null)
                                m_pdlgFilter.SetViewWave(m_rgView[m_iViewFocus]);
                        }
                        if (this.Visible)
                        {
                            Graphics canvas;
                            canvas = this.CreateGraphics();
                            this.DrawViewFrames(canvas);
                            if (canvas != null)
                                canvas.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moving the position only repositions the cursor in every view.
        /// </summary>
        private void UpdatePos([MarshalAs(UnmanagedType.U1)]bool fForceTop)
        {
            ShowMyCursor(fForceTop);
        }

        /// <summary>
        /// Frames each existing view with a light gray outline and a one-pixel 3D bevel inside it,
        /// stepping down one slot height per drawn view.
        /// </summary>
        private void DrawViewFrames(System.Drawing.Graphics canvas)
        {
            if (ViewCount() > 0)
            {
                int y0 = m_rcViews.Top; // top of first bounding rect
                int ii = 0;
                do
                {
                    if (m_rgView[ii] != null)
                    {
                        UiDraw.RectFrame(canvas,
                            m_rcViews.Left, y0, m_rcViews.Right - 1, y0 + m_cyView - 1,
                            Pens.LightGray);
                        UiDraw.RectFrame3D(canvas,
                            m_rcViews.Left + 1, y0 + 1, m_rcViews.Right - 2, y0 + m_cyView - 2,
                            1, Pens.Black, Pens.White);
        
                        y0 = m_cyView + y0;
                    }
                } while (++ii < MAX_TRACKS);
            }
        }

        /// <summary>
        /// The longest wave among the views, counted up to the first empty slot. All views share
        /// this length for scrolling, so a short track is drawn against the longest one.
        /// </summary>
        private int CSamplesMaxView()
        {
            int ii, cSamplesMax = 0;
            ii = 0;
            do
            {
                if (null == m_rgView[ii])
                    break;
                int cSamples = m_rgView[ii].CSamplesInMyWave();
                if (cSamples > cSamplesMax)
                    cSamplesMax = cSamples;
            } while (++ii < MAX_TRACKS);
            return cSamplesMax;
        }
        
        /// <summary>
        /// Chooses the form height from the number of views to show plus the zoom and position
        /// rows. It shrinks one view at a time until the height fits the space left after the help
        /// pane, and never goes below the scaled minimum.
        /// </summary>
        private void ComputeOurIdealHeight()
        {
            int heightWave = XZoomScroll.Height + PosScroll.Height + 14;
            double screenFractionWanted;
            if (PageMgr.UpdateMviewScroll(Tracks.KIND_AUDIO, MviewScroll) && ! m_fModal)
                m_fMviewScrollVisible = true;
            else
                m_fMviewScrollVisible = false;
            this.ComputeViewSize();
            m_rcViews.Y = 2;
            // Leaves 10 pixels above the views in multi-track mode when the automation form is
            // visible.
            if (!m_fModal && RegUtilAs.TestRegBit((int)HKLM.MultipleTrackView) && PageMgr.IsFormVisible(FormT.Autom) )
                m_rcViews.Y = 10;
            heightWave += m_rcViews.Y;
            if (m_fMviewScrollVisible)
                screenFractionWanted = PageMgr.SCREEN_FRACTION_FOR_HELP_VIEW_MVIEW_SCROLL;
            else
                screenFractionWanted = PageMgr.SCREEN_FRACTION_FOR_HELP_VIEW_COMPOSER;
            int cyAvailable = PageMgr.YPixelsLeftAfterHelp(screenFractionWanted) - 3;
            int cAudioTrackViews = 0;
            // The number of view rows is the paged audio-track count capped at MAX_TRACKS. In
            // multi-track mode it is the current view count, at least 1. Otherwise it is 1. Modal
            // mode computes its own height below.
            if ( ! m_fModal )
            {
                if (m_cAudioTracksForMvScroll > 1)
                {
                    cAudioTrackViews = m_cAudioTracksForMvScroll;
                    if (cAudioTrackViews > MAX_TRACKS)
                        cAudioTrackViews = MAX_TRACKS;
                }
                else if (RegUtilAs.TestRegBit((int)HKLM.MultipleTrackView))
                {
                    cAudioTrackViews = this.ViewCount();
                    if (cAudioTrackViews == 0)
                        cAudioTrackViews = 1;
                }
                else
                    cAudioTrackViews = 1;
            }
            int cyViewBoth = m_cyView;
            int cYAudioTrackViews = cyViewBoth * cAudioTrackViews;
            if (m_fModal)
                cYAudioTrackViews = cyViewBoth + heightWave;
            int heightIdeal = cYAudioTrackViews + heightWave;
            // For example, with 140-pixel views, 4 views and 60 pixels of controls, 620 is wanted.
            // With 400 available it drops to 480 and then 340.
            if (heightIdeal > cyAvailable)
                do
                {
                    heightIdeal = heightIdeal - cyViewBoth;
                } while (heightIdeal > cyAvailable);
            if (heightIdeal < MDI.ScaleY(TRKWAVE_HEIGHT_MIN))
                heightIdeal = MDI.ScaleY(TRKWAVE_HEIGHT_MIN);

            if (heightIdeal != this.Height)
                SetMyHeight(heightIdeal);
        }

        /// <summary>
        /// Rebuilds slot contents and view rectangles. It is guarded against reentry, runs with
        /// painting suppressed, and restores the paint flag and repaints even after an exception.
        /// </summary>
        private void SetViewExtent()
        {
            if( ! m_fSetViewExtentOnStack )
            {
                int yView = 0;
                bool fIgnorePaintPrev = m_fIgnorePaint;
                try
                {
                    m_fSetViewExtentOnStack = true;

                    Profile.FuncEnter(Profile.FE_SETVIEWEXTENT);
                    SetIgnorePaint(true);

                    // Past the song-loaded state, all slots are cleared and no views are laid out.
                    if (g.State() > State.SONG_LOADED)
                    {
                        SetViewTrack(EDITVIEW_UNDEFINED, Tracks.TRACK_NONE);
                    }
                    else
                    {
                        // The space left for views once the two scroll rows and their margins are
                        // taken off the client height.
                        int heightScrolls = this.XZoomScroll.Height + this.PosScroll.Height + 14;
                        int cTracksFit = AsBase.UiCtrl.ClientHeight(this) - heightScrolls;
                        int iTrack;

                        if (PageMgr.UpdateMviewScroll(Tracks.KIND_AUDIO, MviewScroll) && ! m_fModal)
                            m_fMviewScrollVisible = true;
                        else
                            m_fMviewScrollVisible = false;

                        // Reuses existing views when paging by one track, so only the newly
                        // exposed view has to be created.
                        if (m_fMviewScrollVisible)
                            MoveViewsIfNecessary();

                        for (int iView = 0; iView < MAX_TRACKS; ++iView)
                        {
                            if (m_fMviewScrollVisible)
                            {
                                // Each slot shows the audio track at the scroll position plus the
                                // slot offset. A changed track drops the old view. Slots after the
                                // first are emptied once the next view would not fit above the
                                // control rows.
                                iTrack = TrkUtil.ITrackOfKindIndex(MviewScroll.Value+iView, Tracks.KIND_AUDIO);
                                if (iTrack != m_rgiTrack[iView])
                                {
                                    HideView(iView);
                                    m_rgiTrack[iView] = iTrack;
                                }
                                // Stop adding tracks if they don't fit
                                if (iView > 0)
                                    if (m_rcViews.Top + m_cyView + yView > cTracksFit)
                                    {
                                        HideView(iView);
                                        m_rgiTrack[iView] = Tracks.TRACK_NONE;
                                    }
                            }

                            // Creates views on demand for any slot that names a track.
                            if (m_rgiTrack[iView] != Tracks.TRACK_NONE && null == m_rgView[iView])
                            {
                                m_rgView[iView] = new ViewWav(this);
                                m_rgView[iView].SetTrack(m_rgiTrack[iView]);
                            }

                            if (null != m_rgView[iView])
                            {
                                // Each view is inset by the border on every side inside its slot.
                                // Only existing views take space, so later views move up past any
                                // gaps.
                                System.Drawing.Rectangle rcView =
                                    new System.Drawing.Rectangle(
                                        m_rcViews.Left + CY_ViewBorder, yView + m_rcViews.Top + CY_ViewBorder,
                                        m_rcViews.Width - CX_ViewBorder * 2, m_cyView - CY_ViewBorder * 2);
                                m_rgView[iView].SetExtent(rcView);
                                yView = m_cyView + yView;
                            }
                        }
                        m_rcViews.Height = yView;

                        LayoutHorizontalControls();
                    }
                }
                catch (System.Exception e)
                {
                    LogUtil.LogExceptionUlc(7324, e);
                }
                m_fSetViewExtentOnStack = false;
                SetIgnorePaint(fIgnorePaintPrev);
                InvalidateAllViews();
                Profile.FuncExit(Profile.FE_SETVIEWEXTENT);
            }
        }

        /// <summary>
        /// Places the bottom control rows from the client height and enforces the scaled minimum
        /// form size. Does nothing while minimized.
        /// </summary>
        private void LayoutHorizontalControls()
        {
            if (FormWindowState.Minimized != WindowState)
            {
                if (AsBase.UiCtrl.GetCtrlWidth(this) < MDI.ScaleX(TRKWAVE_WIDTH_MIN))
                    AsBase.UiCtrl.SetCtrlWidth(this, MDI.ScaleX(TRKWAVE_WIDTH_MIN));
                if (AsBase.UiCtrl.GetCtrlHeight(this) < MDI.ScaleY(TRKWAVE_HEIGHT_MIN))
                    this.SetMyHeight(MDI.ScaleY(TRKWAVE_HEIGHT_MIN));
                
                this.ComputeViewSize();
                
                // MviewScroll:
                int width = AsBase.UiCtrl.ClientWidth(this) - MviewScroll.Width;
                MviewScroll.Left = width;
                MviewScroll.Top = m_rcViews.Top;

                const int cyControlClear = 8;
                int heightControlClear = -cyControlClear - ViewWindow.Height;
                int top = AsBase.UiCtrl.ClientHeight(this) + heightControlClear;
                AsBase.UiCtrl.SetCtrlHeight(MviewScroll, top);
                int bottom = top + 2;

                // XZoomScroll:
                XZoomLabel.Top = bottom;
                XZoomScroll.Top = top;
                ViewWindow.Top = top + 1;
                LabelScaleZoom.Top = bottom;
                YZoomScroll.Top = top;
                CheckAutoScale.Top = top;
                AsBase.UiCtrl.SetCtrlWidth(XZoomScroll, 150);
                AsBase.UiCtrl.SetCtrlWidth(ViewWindow, 200);
                ViewWindow.Left = m_rcViews.Left + XZoomScroll.Width + 6;
                CheckAutoScale.Left = ViewWindow.Right + 10;
                YZoomScroll.Left = CheckAutoScale.Right + 6;
                // The vertical zoom bar is shown only when Auto Scale is off. The range label
                // moves left into its place when the bar is hidden.
                bool fYZoomEnabled = ( ! AsBase.UiCtrl.TestCheckBox(CheckAutoScale) );
                YZoomScroll.Visible = fYZoomEnabled;
                int leftScaleZoom;
                if (fYZoomEnabled)
                    leftScaleZoom = YZoomScroll.Right + 5;
                else
                    leftScaleZoom = YZoomScroll.Left;
                LabelScaleZoom.Left = leftScaleZoom;

                // PosScroll:
                int posRowAbove = -CPIXELS_BELOW_PosScroll - PosScroll.Height;
                PosLabel.Top = XZoomScroll.Top + posRowAbove;
                PosScroll.Top = PosLabel.Top;
                AsBase.UiCtrl.SetCtrlWidth(PosScroll, m_rcViews.Right - PosScroll.Left);

                // Resize Autom window
                if (!m_fModal && PageMgr.IsFormLoaded(FormT.Autom))
                    ((astudio.Autom)PageMgr.FormOf(FormT.Autom)).SetDataExtent(m_rcViews.Left, m_rcViews.Right);
            }
        } // LayoutHorizontalControls

        /// <summary>
        /// Arranges the left button column. In non-modal multi-track mode, Play, Filter and Mixer
        /// follow the focused view's row and Louder is hidden. Otherwise they form a fixed column
        /// from the top.
        /// </summary>
        private void LayoutVerticalControls()
        {
            this.ComputeViewSize();

            bool fNotModal = ! m_fModal;
            this.MixerBtn.Visible = fNotModal;
            this.HelpBtn.Visible = m_fModal;
            this.CloseBtn.Visible = m_fModal;

            Point pt;
            if (fNotModal && RegUtilAs.TestRegBit((int)HKLM.MultipleTrackView))
            {
                int top = m_rcViews.Top;
                int iViewFocus = m_iViewFocus;
                if (iViewFocus >= 0)
                    top = m_cyView * iViewFocus + top;
                this.PlayBtn.Top = top;
                this.FilterBtn.Top = this.PlayBtn.Bottom;
                this.MixerBtn.Top = this.FilterBtn.Bottom;
                this.LouderBtn.Visible = false;
            }
            else
            {
                // Vertically arrange controls on left side of dlg
                // Slightly different in Multiple-track VS single-track MODE

                // handle PlayBtn margin
                int left = 4 - this.PlayBtn.Margin.Left;
                pt = new Point(left, 2);
                this.PlayBtn.Location = pt;

                pt = new Point(left, this.PlayBtn.Bottom);
                this.LouderBtn.Location = pt;

                pt = new Point(left, this.LouderBtn.Bottom);
                this.FilterBtn.Location = pt;

                pt = new Point(left, this.FilterBtn.Bottom);
                this.MixerBtn.Location = pt;

                // Help takes Mixer's place. The visibility set above shows Help only in modal mode
                // and Mixer only outside it.
                pt = new Point(left, this.MixerBtn.Top);
                this.HelpBtn.Location = pt;

                pt = new Point(left, this.MixerBtn.Bottom);
                this.CloseBtn.Location = pt;

                this.LouderBtn.Visible = true;
            }
        }

        /// <summary>
        /// When paging moves by one audio track, existing views shift one slot instead of being
        /// rebuilt. Slot 1 already holding the new top track means the page moved down, so views
        /// move up. Slot 0 holding the track now second means the page moved up, so views move
        /// down.
        /// </summary>
        private void MoveViewsIfNecessary()
        {
            int iView;
            if (m_rgiTrack[1]
             == TrkUtil.ITrackOfKindIndex(MviewScroll.Value, Tracks.KIND_AUDIO))
            {   // Move tracks up visibly to show new bottom track
                iView = 1;
                do{
                    int iViewNew = iView - 1;
                    int iTrackNew = TrkUtil.ITrackOfKindIndex(MviewScroll.Value+iViewNew, Tracks.KIND_AUDIO);
                    if (m_rgiTrack[iView] == iTrackNew && iTrackNew != Tracks.TRACK_NONE)
                    {
                        if (null != m_rgView[iView])
                        {
                            m_rgView[iViewNew] = m_rgView[iView];
                            m_rgView[iView] = null;
                        }
                        m_rgiTrack[iViewNew] = iTrackNew;
                        m_rgiTrack[iView] = TRACK_NONE;
                    }
                } while (++iView-1 < MAX_TRACKS-1);
            }
            else if (m_rgiTrack[0]
                  == TrkUtil.ITrackOfKindIndex(MviewScroll.Value+1, Tracks.KIND_AUDIO))
            {   // Move tracks down visibly to show new top track
                int iViewTo = MAX_TRACKS-2;
                do{
                    int iViewFrom = iViewTo + 1;
                    int iTrackNew = TrkUtil.ITrackOfKindIndex(MviewScroll.Value+iViewFrom, Tracks.KIND_AUDIO);
                    if (m_rgiTrack[iViewTo] == iTrackNew && iTrackNew != Tracks.TRACK_NONE)
                    {
                        if (null != m_rgView[iViewTo])
                        {
                            m_rgView[iViewFrom] = m_rgView[iViewTo];
                            m_rgView[iViewTo] = null;
                        }
                        m_rgiTrack[iViewFrom] = iTrackNew;
                        m_rgiTrack[iViewTo] = TRACK_NONE;
                    }
                } while (--iViewTo >= 0);
            }
        }

        /// <summary>
        /// View width is the client width minus the paging scroll bar and the left offset. Views
        /// are compact only in non-modal multi-track mode with at least two views or paged tracks.
        /// </summary>
        private void ComputeViewSize()
        {
            int width = AsBase.UiCtrl.ClientWidth(this) - MviewScroll.Width;
            m_rcViews.Width = width - m_rcViews.X;
            if ( ! m_fModal &&
                (RegUtilAs.TestRegBit((int)HKLM.MultipleTrackView)
                 && ( this.ViewCount() >= 2 || m_cAudioTracksForMvScroll >= 2)))
                m_cyView = 67;
            else
                m_cyView = 140;
        }

        /// <summary>
        /// Starts zoomed in for long waves unless the user chose full view for long material. The
        /// level is MathUtl.Log2 of the length counted in 15-second units, capped at the bar's
        /// maximum.
        /// </summary>
        private void DefaultZoom()
        {
            int cSamples = CSamplesMaxView();
            int msec = (int) SeqMgr.MsecOfSamples(cSamples);
            int valueStart = 0;
            if ( ! RegUtilAs.TestRegBit((int)HKLM.NoZoomDefaultForLargeChunk) )
                valueStart = MathUtl.Log2(msec/15000);

            if (valueStart > XZoomScroll.Maximum)
                valueStart = XZoomScroll.Maximum;
            AsBase.UiCtrl.SetCtrlValue(XZoomScroll, valueStart);
        }

        /// <summary>
        /// The caption gives the visible fraction, for example "1/8 of track" at zoom 3, or "Entire
        /// sample" at zoom 0 in modal mode.
        /// </summary>
        private void SetViewWindowCaption()
        {
            string str = "track";
            if (m_fModal)
                str = "sample";
            if (XZoomScroll.Value == 0)
                str = "Entire " + str;
            else
                str = "1/" + 
                    System.Convert.ToString(1 << XZoomScroll.Value).Trim() +
                    " of " + str;
            AsBase.UiCtrl.SetCtrlCaption(ViewWindow, RsrcUtl.StringRsrc1(480, str));
        }

        /// <summary>
        /// Runs when the paging bar moves. It acts only if the top slot's track changes to a real
        /// track. After the rebuild, focus moves back to the nearest earlier slot that still has a
        /// view.
        /// </summary>
        private void UpdateTrackScroll()
        {
            int iTrack = TrkUtil.ITrackOfKindIndex(MviewScroll.Value, Tracks.KIND_AUDIO);
            if (m_rgiTrack[0] != iTrack && iTrack != Tracks.TRACK_NONE)
            {
                SetViewExtent();
                int iViewFocus = m_iViewFocus;
                int iViewFocusDest = iViewFocus;
                if (m_rgView[iViewFocusDest] == null)
                    while (iViewFocusDest > 0)
                    {
                        --iViewFocusDest;
                        if (m_rgView[iViewFocusDest] != null)
                            break;
                    }
                if (iViewFocusDest != iViewFocus)
                    SetViewFocus(iViewFocusDest);
                
                // Keeps the core's active track among the visible ones, falling back to the top
                // slot's track.
                if ( ! IsTrackVisible(Core.TrackActive()) )
                    g.Core.SetTrackActive(m_rgiTrack[MIN_VIEW]);
                SetTrackFocus( Core.TrackActive() );

                PageMgr.InvalidateWinIfVisible(this);
                LayoutVerticalControls();
            }
        }

        /// <summary>
        /// Fills the client area except the views rectangle, so views that paint themselves are not
        /// overdrawn.
        /// </summary>
        private void EraseBackground(Graphics canvas)
        {
            Region clip = new Region(this.ClientRectangle);
            Rectangle rcSubtract = m_rcViews;
            clip.Exclude(rcSubtract);
            canvas.FillRegion(g.Core.BrushBackground(), clip);
            if (clip != null)
                clip.Dispose();
        }
        
        /// <summary>
        /// Draws every view for the current window, sets the automation time scale, and then
        /// overlays a beat grid. The grid density follows how many quarter notes are visible.
        /// </summary>
        private void DrawViews(System.Windows.Forms.PaintEventArgs epaint, Graphics canvas)
        {
            Pen penBlack = null;

            System.Drawing.Rectangle rcv = new System.Drawing.Rectangle(0,0,m_rcViews.X,ClientSize.Height);
            canvas.FillRectangle(g.Core.BrushBackground(), rcv);

            m_fPaintActive = true;
            try
            {
                System.Drawing.Color colBackground = RegUtilAs1.GetRegColor((int)HKLM.AppBackgroundColor);
                penBlack = new Pen(colBackground);
                
                int cSamplesMax = CSamplesMaxView();
                if (cSamplesMax != m_cSamplesMaxPrevPaint && ViewCount() > 1)
                {
                    // If view changed, need to recalc m_lSampleLeft, else it hangs at far right
                    bool fIgnoreEventsPrev = m_fIgnoreEvents;
                    m_fIgnoreEvents = true;
                    // If the bar was already at its maximum, it is put back there after
                    // re-clamping, so the window stays on the end of the wave.
                    bool fScrolledRightAlready = (PosScroll.Value == PosScroll.Maximum);
                    MySetScrollPos(ref m_lSampleLeft, cSamplesMax);
                    if (fScrolledRightAlready)
                        AsBase.UiCtrl.SetCtrlValue(PosScroll, PosScroll.Maximum);
                    this.ForceReadSummary();
                    m_fIgnoreEvents = fIgnoreEventsPrev;
                    m_cSamplesMaxPrevPaint = cSamplesMax;
                }
                double posScroll = PosScroll.Value;
                // A stored left sample that no longer matches the bar means the zoom state is
                // stale. DoZoomChange rebuilds it, and the left sample is recomputed from the bar.
                if (m_lSampleLeft != (int)(m_dScrollFactor*cSamplesMax*posScroll))
                {
                    this.DoZoomChange(XZoomScroll.Value);
                    posScroll = PosScroll.Value;
                    double cSampleMax = CSamplesMaxView() * posScroll;
                    m_lSampleLeft =(int)(m_dScrollFactor * cSampleMax);
                }

                int sampleRight = SampleOfXY(m_rcViews.Right - 1, m_rcViews.Top,
                    false); // don't clip
                int ii;
                // Timing for the grid comes from the first non-audio track after the hidden-track
                // offset. When all tracks are audio, the first candidate is used.
                int iTrack0 = SeqMgr.g_fHideTrack1 + 1;
                for(ii = iTrack0; ii <= ((ITracks)g.Tracks).Count(); ++ii)
                    if (TrkUtil.TrackKind(ii) != Tracks.KIND_AUDIO)
                        break;
                if (ii > ((ITracks)g.Tracks).Count())
                    ii = iTrack0;
                int dTicksPerClick = 0, iMsbTimeSig = 0, nDenomTimesig = 0, ictNum = 0, ictDL = 0;
                TrkUtil.TrackTimeSig(ii, 0,
                    ref dTicksPerClick, ref iMsbTimeSig, ref nDenomTimesig,
                    ref ictNum, ref ictDL);
                                
                int cSampleDuration = (int) (cSamplesMax / (double)(1 << XZoomScroll.Value));
                double factorX = 1.0;
                if (cSampleDuration > 0)
                {
                    // Pixels per sample across the visible span. For example, 500 pixels over
                    // 55125 samples gives about 0.00907.
                    factorX = m_rcViews.Width / (double) cSampleDuration;
                    if (factorX <= 0.0) factorX = 1.0;
                }
                int sampleLeft = m_lSampleLeft;
                int sampleRight2 = (int) (m_rcViews.Width / factorX + sampleLeft);
                double msLeft = SeqMgr.MsecOfSamples( sampleLeft );
                // round up to the next 16th note
                int ctickLeft = SeqMgr.TicksOfMsec( msLeft );
                // Rounds the left edge up to the next sixteenth note. For example, with 480 ticks
                // per quarter a sixteenth is 120 ticks, so tick 1000 becomes 1080.
                int cNUv = ctickLeft % (SeqMgr.TicksPerQNote() / 4);
                if (cNUv > 0)
                    ctickLeft = SeqMgr.TicksPerQNote() / 4 - cNUv + ctickLeft;
                double ctickRight = ((double)SeqMgr.TicksOfSamplesMap( sampleRight2 ) - ctickLeft) ;
                int cqNotesVisible = (int) (ctickRight / SeqMgr.TicksPerQNote());

                if ( ! m_fModal && Autom.Active() != null )
                {
                    // With no audio, automation gets a one-sample dummy range.
                    if (cSamplesMax == 0)
                        Autom.Active().SetTimeScale(1, 0, 1);
                    else
                        Autom.Active().SetTimeScale(1, m_lSampleLeft, sampleRight);
                }
                
                ii = 0;
                do
                {
                    if (null != m_rgView[ii])
                    {
                        System.Drawing.Rectangle rcClip = epaint.ClipRectangle;
                        sampleLeft = m_lSampleLeft;
                        m_rgView[ii].Draw(canvas, rcClip, sampleLeft, 
                            sampleRight - sampleLeft + 1, cSamplesMax, penBlack);
                    }
                } while (++ii < MAX_TRACKS);
                
                // With more than 100 quarter notes visible, no grid is drawn.
                if (cqNotesVisible > 100)
                {
                    return;
                }
                bool fEveryClick, fSparseGrid;
                // Up to 18 quarters shows every beat. Up to 4 also adds black sixteenth lines.
                // Otherwise lines step by quarter notes, or by whole clicks when beats are hidden.
                fEveryClick = ( cqNotesVisible <= 18 );
                fSparseGrid = ( cqNotesVisible <= 4 );
                
                int ictVertLineStep = SeqMgr.TicksPerQNote() / 4; // 16th note
                if (!fSparseGrid) {
                    int cqNoteStart = ctickLeft / SeqMgr.TicksPerQNote();
                    ctickLeft = SeqMgr.TicksPerQNote() * cqNoteStart;
                    ictVertLineStep = ictVertLineStep * 4; // quarter
                }
                if (!fEveryClick && dTicksPerClick > 0)
                {
                    // A non-positive denominator is replaced by 960 ticks before it is used as the
                    // measure length for aligning and labelling.
                    if (nDenomTimesig <= 0) nDenomTimesig = 960;
                    ctickLeft = ctickLeft / nDenomTimesig * nDenomTimesig;
                    ictVertLineStep = ictVertLineStep * dTicksPerClick;
                }
                sampleRight2 = (int) (m_rcViews.Width / factorX + m_lSampleLeft);
                int ySubClickTicks = m_rcViews.Top + ViewCount() * m_cyView;
                int xLimit = 0;
                // Walks tick positions left to right until a sample reaches the right edge.
                // Measure starts are white and may carry a time label. Other beats are blue when
                // every beat is shown. Sub-beat lines are black in sparse mode.
                while (true)
                {
                    int sample = SeqMgr.SamplesOfTicksMap(ctickLeft);
                    if (sample >= sampleRight2) break;
                    if (sample >= m_lSampleLeft)
                    {
                        int x = (int) (m_rcViews.Left + (sample - m_lSampleLeft) * factorX);
                        if (ctickLeft % SeqMgr.TicksPerQNote() == 0)
                        {
                            System.Drawing.Pen penStyle = System.Drawing.Pens.Blue;
                            if (ctickLeft % nDenomTimesig == 0)
                            {
                                penStyle = System.Drawing.Pens.White;
                                // show only every measure, assume enough space
                                if (x - xLimit > 60 && m_rcViews.Right - x > 60
                                        && cqNotesVisible < 75) {
                                    canvas.DrawString(SeqMgr.FormatTimeOfTicks(ctickLeft),
                                        g.Fa.Font, System.Drawing.Brushes.White, x+1, m_rcViews.Top + 3);
                                    xLimit = x;
                                }
                            }
                            else if (!fEveryClick) penStyle = null;

                            if (penStyle != null && x < m_rcViews.Right)
                                canvas.DrawLine(penStyle, x, m_rcViews.Top, x, ySubClickTicks);
                        }
                        else if (fSparseGrid)
                            canvas.DrawLine(Pens.Black, x, m_rcViews.Top, x, ySubClickTicks);
                    }
                    ctickLeft = ictVertLineStep + ctickLeft;
                }
            }
			catch (System.Exception e)
			{
				// Drawing errors are logged rather than thrown out of the paint handler. The pen
				// is still disposed.
				LogUtil.LogExceptionUlc( 1632, e);
			}
            finally
            {
                if (penBlack != null)
                    penBlack.Dispose();
            }
        }

        /// <summary>
        /// Auto Scale unchecked shows the vertical zoom bar and sets NoAutoVCRange. Views reload
        /// their summaries, and the core's audio note tracks are redrawn with the new scaling.
        /// </summary>
        private void CheckAutoScale_Click(object sender, System.EventArgs e)
        {
            bool fShow = ( ! AsBase.UiCtrl.TestCheckBox(this.CheckAutoScale) );
            this.YZoomScroll.Visible = fShow;
            int left;
            if (fShow)
                left = YZoomScroll.Right + 5;
            else 
                left = YZoomScroll.Left;
            this.LabelScaleZoom.Left = left;
            
            RegUtilAs.SetRegBitTo((int)HKLM.NoAutoVCRange, fShow);
            ForceReadSummary();
            InvalidateAllViews();
            g.Core.TrkNotesInvalidateAudioTracks();
        }

        private void MixerBtn_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Toggles playback. A second click while playing goes to the recorder's stop button. A new
        /// start needs no recording or recorder playback in progress and a focused view that starts
        /// successfully. A null sender skips the click log.
        /// </summary>
        private void PlayBtn_Click(object sender, System.EventArgs e)
        {
            if (sender != null)
                LogUtil1.LogControlClick(this.PlayBtn);
            if ( ! RecPlay.IsRecording() )
            {
                if ( m_fPlaying )
                    RecPlay.StopButton();
                else  if ( ! RecPlay.IsPlaying() )
                {
                    int iViewFocus = m_iViewFocus;
                    if (iViewFocus >= 0 && m_rgView[iViewFocus] != null
                        && m_rgView[iViewFocus].StartPlaying())
                    {
                        m_fPlaying = true;
                        Localize1.SetCtrlCaptionIds(PlayBtn, 478);
                        PlayBtn.BackColor = System.Drawing.Color.Cyan;
                    }
                }
            }
        }

        private void PlayBtn_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// While the position bar is dragged, the core sees the sample at the new left edge.
        /// EndScroll sends -1 to clear it.
        /// </summary>
        private void PosScroll_Scroll(object sender, ScrollEventArgs e)
        {
            int sample;
            int cSamplesMax = CSamplesMaxView();
            double posValue = e.NewValue;
            sample = (int) (m_dScrollFactor*cSamplesMax*posValue);
            g.Core.MousePosSamples( sample );
            if ( e.Type == ScrollEventType.EndScroll )
                g.Core.MousePosSamples( -1 );
        }

        /// <summary>
        /// The left sample follows the bar even while events are ignored, so code-driven changes
        /// keep it in step. Only redrawing is suppressed.
        /// </summary>
        private void PosScroll_ValueChanged(object sender, System.EventArgs e)
        {
            double posScroll = PosScroll.Value;
            double cSampleMax = CSamplesMaxView() * posScroll;
            m_lSampleLeft = (int)(m_dScrollFactor * cSampleMax);
            if ( ! m_fIgnoreEvents)
            {
                ForceReadSummary();
                InvalidateAllViews();
            }
        }

        /// <summary>
        /// With a multi-view handler, this button picks tracks for the views instead of opening the
        /// mixer.
        /// </summary>
        private void MixerBtn_Click(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(this.MixerBtn);
            if (AddinMgr.g_handlerMultiView != null)
                ShowTracksDialog();
            else
                PageMgr.ShowMixer();
        }

        private void XZoomScroll_ValueChanged(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
                this.DoZoomChange(XZoomScroll.Value);
        }

        /// <summary>
        /// Vertical zoom affects only how the stored summaries are drawn, so they are reloaded and
        /// the views repainted.
        /// </summary>
        private void YZoomScroll_ValueChanged(object sender, System.EventArgs e)
        {
            ForceReadSummary();
            InvalidateAllViews();
        }

        private void MviewScroll_ValueChanged(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
            this.UpdateTrackScroll();
        }

        private void FilterBtn_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// One filter dialog serves every view. It is created on first use next to this button,
        /// raised on later clicks, and re-pointed at the focused view.
        /// </summary>
        private void FilterBtn_Click(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(this.FilterBtn);
            int iViewFocus = m_iViewFocus;
            if (iViewFocus >= 0 && m_rgView[iViewFocus] != null)
            {
                if (m_pdlgFilter == null)
                {
                    m_pdlgFilter = new DlgFilter();
                    MDI.SetTopLeftWithinMDI(m_pdlgFilter, this.FilterBtn);
                }
                else
                    m_pdlgFilter.TopMost = true;
                m_pdlgFilter.SetViewWave(m_rgView[m_iViewFocus]);
                m_pdlgFilter.Visible = true;
            }
        }

        private void CloseBtn_Click(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(this.CloseBtn);
            Close();
        }

        private void LouderBtn_Click(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(this.LouderBtn);
            // A 2/1 amplitude factor doubles the level of the focused view's selection or track.
            DoChangeVolume(2/*Amplitude multiplier*/, 1/*divisor*/);
        }

        private void LouderBtn_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        private void HelpBtn_Click(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(this.HelpBtn);
            PageMgr.ShowHtmlHelpInNewWindow("sampedit");
        }

		/// <summary>
		/// On an explicit dispose, the designer components are released before the base form. The
		/// finally block disposes the base even if that step throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
            if (disposing)
            {                
				try { DisposeComponents(); } 
                finally { base.Dispose(true); }
			}
            else
                base.Dispose(false);
		}
    }
}
