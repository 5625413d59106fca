/*
 * Drives a four-band equalizer effect from a modeless tool window. ShowModelessDialog binds the
 * dialog to an effect holder, lays out four vertical track bars and read-only text boxes, restores
 * band levels from the saved property bytes and registers an automation handler per band. Slider
 * moves, MIDI remote automation and song-position playback all write into the shared m_rgBand
 * array. Its y values are drawn as a curve, shown as dB text, written to automation and, when not
 * playing, packed into property bytes and loaded into the effect. The m_fTouchModeOn and
 * m_fIgnoreEvents flags keep position-driven updates from fighting with manual moves.
 */
namespace astudio
{
    #region Using directives

    using AsNative;

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    #endregion

    public partial class DlgEQ : System.Windows.Forms.Form, IAutomationHandler
    {
        private System.Windows.Forms.PictureBox Pict;
        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.TrackBar trackBar2;
        private System.Windows.Forms.TrackBar trackBar3;
        private System.Windows.Forms.TrackBar trackBar4;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.Button CmdReset;
        
        // Required designer variable.
        private System.ComponentModel.Container components;

        /// <summary>
        /// Number of bands; sizes m_rgBand and bounds every per-band loop, although some loops and
        /// arrays use a literal 4 that must match it.
        /// </summary>
        private static int C_BANDS = 4;
        /// <summary>
        /// Track bar maximum and the y range of a band point. A band's y is EQ_MAX minus its track
        /// bar value, so the slider top (162) puts the point at y = 0.
        /// </summary>
        private static int EQ_MAX = 162;
        /// <summary>
        /// Midpoint of the 0..162 range, used as the flat (0 dB) position for both y and the track
        /// bar value.
        /// </summary>
        private static int EQ_ZERO = 81;
        private static int C_WEIGHTS_MAX = 63;

        /// <summary>
        /// Index-aligned views of the designer text boxes and track bars, filled in
        /// ShowModelessDialog so that band i uses element i of each.
        /// </summary>
        private System.Windows.Forms.TextBox[] m_rgTextBox;
        private System.Windows.Forms.TrackBar[] m_rgTrackBar;
        private CEffHolder m_eff;
        private AsNative.IEff m_peff;
        /// <summary>
        /// Track index and persistent effect tag of the bound effect; both are passed to the
        /// automation and control lookups.
        /// </summary>
        private int m_iTrack;
        private int m_iEffp;
        /// <summary>
        /// Per-band state, allocated in AfterConstructed; ShowModelessDialog and every handler
        /// index into it, so it must exist before the dialog is shown.
        /// </summary>
        private BandType[] m_rgBand;
        /// <summary>
        /// Last property buffer passed toward the effect, starting as the bytes given to
        /// ShowModelessDialog.
        /// </summary>
        private byte[] m_rgbPropsLastSaved;
        /// <summary>
        /// True while the user is dragging a slider (or SliderScroll is running), which stops
        /// UpdateSlidersBasedOnSongPosition from overwriting the bands.
        /// </summary>
        private bool m_fTouchModeOn;
        /// <summary>
        /// Set while track bar values are changed from code; SliderScroll does nothing while it is
        /// true.
        /// </summary>
        private bool m_fIgnoreEvents;

        public DlgEQ()
        {
            // The form is disposed if anything below throws, so a half-built dialog is not left
            // attached to the MDI owner.
            bool fSuccess = false;

            try
            {
                // Required for MDI parent window
                Owner = (Form) g.MDI;

                InitializeComponent();
                AfterConstructed();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        private void DisposeComponents() {
            System.ComponentModel.Container container = components;
            if (null != container)
                container.Dispose();
        }

        // Clean up any resources being used.
        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Pict = new System.Windows.Forms.PictureBox();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.trackBar2 = new System.Windows.Forms.TrackBar();
            this.trackBar3 = new System.Windows.Forms.TrackBar();
            this.trackBar4 = new System.Windows.Forms.TrackBar();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.CmdReset = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.Pict)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar4)).BeginInit();
            this.SuspendLayout();
            // 
            // CmdReset
            // 
            this.CmdReset.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.CmdReset.Location = new System.Drawing.Point(0, 180);
            this.CmdReset.Size = new System.Drawing.Size(60, 25);
            this.CmdReset.Text = "Reset";
            this.CmdReset.TabIndex = 0;
            this.CmdReset.Click += new System.EventHandler(this.CmdReset_Click);
            // 
            // Pict
            // 
            this.Pict.Location = new System.Drawing.Point(12, 12);
            this.Pict.TabIndex = 2;
            this.Pict.TabStop = false;
            this.Pict.Paint += new System.Windows.Forms.PaintEventHandler(this.Pict_Paint);
            // 
            // DlgEQ
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 432);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.textBox4);
            this.Controls.Add(this.trackBar1);
            this.Controls.Add(this.trackBar2);
            this.Controls.Add(this.trackBar3);
            this.Controls.Add(this.trackBar4);
            this.Controls.Add(this.Pict);
            this.Controls.Add(this.CmdReset);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgEQ";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            ((System.ComponentModel.ISupportInitialize)(this.Pict)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar4)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Unregisters this dialog from automation four times, once per band handler registered in
        /// ShowModelessDialog, then tells the property-window tracker it closed and logs the close
        /// with the track index.
        /// </summary>
        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e) {
            // Unregister the handler of each band
            const int C_FILTERS = 4;
            uint cHandlersLeft = C_FILTERS;
            do {
                AutomationUtil.UnRegisterHandler(this);
                cHandlersLeft--;
            } while (cHandlersLeft > 0);
            DXUtil.NotifyPropertyWindowClosed(this);
            base.OnFormClosed(e);
            LogUtil1.LogEntryCoded(EK.UTIL, LFC.Eq_Close, m_iTrack);
        }

        // Called when remote automation coming in affects us
        public virtual void OnMidiRemoteAutomation(int iParam, int iVal) {
            // Maps a 0..127 controller value onto the 0..162 slider range: 127 gives 20574/127 =
            // 162, and 64 gives 10368/127 = 81 after truncation. The band y is then recomputed
            // from the new slider value.
            m_rgTrackBar[iParam].Value = (int)(iVal * 162.0) / 127;
            m_rgBand[iParam].y = (short) (EQ_MAX - m_rgTrackBar[iParam].Value);
            SliderScroll(false);
        }

        /// <summary>
        /// Pulls each band's automated value at the current song position into the sliders. It uses
        /// tick position for MIDI tracks and sample position otherwise. A control value in
        /// -16383..16383 maps onto 0..162: 0 gives 16383*162/32766 = 81, and 16383 gives 162.
        /// </summary>
        public virtual void UpdateSlidersBasedOnSongPosition() {
            // Not if user is currently manually adjusting or in start-to-end mode
            if (!m_fTouchModeOn && AUTO_MODES.START_TO_END != AutomationUtil.ModeUI()) {
                // Update based on new pos
                bool fIsMidi = TrkUtil.IsTrackMidi(m_iTrack);
                int posSample = 0;
                int posTicks = 0;
                if (fIsMidi)
                    posTicks = PosMgr.GetPosTicks();
                else
                    posSample = PosMgr.GetPosSample();
                bool fChanged = false;
                int iBand;
                for (iBand = 0; iBand < C_BANDS; iBand++) {
                    int valCtrl;
                    if (fIsMidi)
                        valCtrl = CtrlUtl.GetMidiCtrlValAt(m_iTrack, m_iEffp, iBand, -1, posTicks);
                    else
                        valCtrl = CtrlUtl.GetWfxValAt(m_iTrack, m_iEffp, iBand, posSample);
                    int val = (int)(Convert.ToDouble(valCtrl + 16383)*162/32766);
                    // Changes of 4 or less against the last applied value are ignored, which keeps
                    // small rounding jitter from redrawing the dialog or resending to the device.
                    if (Math.Abs(val - m_rgBand[iBand].valPrevTrackBar) > 4) {
                        m_rgBand[iBand].valPrevTrackBar = (short) val;
                        m_rgBand[iBand].y = (short) (162 - val);
                        fChanged = true;
                        // Guards the programmatic Value assignment so that SliderScroll does not
                        // treat it as a user move.
                        m_fIgnoreEvents = true;
                        TrackBar[] t = this.m_rgTrackBar;
                        if (null != t)
                            t[iBand].Value = val;
                        m_fIgnoreEvents = false;
                    }
                }
            
                if (fChanged) {
                    // During playback the device is not reloaded; only the display follows the
                    // automation.
                    if (!RecPlay.IsPlaying())
                        UpdateDevice();
                    System.Windows.Forms.PictureBox pict = Pict;
                    if (null != pict)
                        pict.Refresh();
                    ShowHzDb();
                }
            }
        }

        /// <summary>
        /// In start-to-end automation mode, the current band values are written as soon as playback
        /// starts.
        /// </summary>
        public virtual void StartPlaying() {
            if (AUTO_MODES.START_TO_END == AutomationUtil.Mode())
                SliderScroll(false);
        }

        /// <summary>
        /// In start-to-end mode the final values are written as a remote-done write, and touch-up
        /// is then always sent for every band.
        /// </summary>
        public virtual void DonePlaying() {
            if (AUTO_MODES.START_TO_END == AutomationUtil.Mode())
                SliderScroll(true);
            TouchOff(true);
        }

        /// <summary>
        /// Binds the dialog to an effect and shows it. It positions the window, sizes the picture,
        /// places the controls per band, restores band levels and registers automation, then syncs
        /// the sliders to the song position before showing.
        /// </summary>
        public void ShowModelessDialog(CEffHolder eff, byte[] rgbProps, System.Drawing.Point ptTopLeft) {
            LogUtil1.LogEntryCoded(EK.UTIL, LFC.Eq_Show);
            MDI.SetTopLeft(this, ptTopLeft);

            m_eff = eff;
            m_peff = eff.PEff();
            m_iTrack = eff.iTrack;
            m_iEffp = eff.IEffpTagPersistent();

            m_fIgnoreEvents = false;
            m_fTouchModeOn = false;

            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Pict.BackColor = System.Drawing.Color.MediumTurquoise;
            this.Pict.Size = new System.Drawing.Size(MDI.ScaleX(434), 170);

            this.CmdReset.Location = new System.Drawing.Point(197, 320);

            this.m_rgTextBox = new TextBox[4];
            this.m_rgTextBox[0] = this.textBox1;
            this.m_rgTextBox[1] = this.textBox2;
            this.m_rgTextBox[2] = this.textBox3;
            this.m_rgTextBox[3] = this.textBox4;
            this.m_rgTrackBar = new TrackBar[4];
            this.m_rgTrackBar[0] = this.trackBar1;
            this.m_rgTrackBar[1] = this.trackBar2;
            this.m_rgTrackBar[2] = this.trackBar3;
            this.m_rgTrackBar[3] = this.trackBar4;

            int i;
            for (i=0; i<C_BANDS; i++) {
                // The four points are spread evenly across the picture width less a scaled margin:
                // band 0 sits at ScaleX(20) and band 3 at ScaleX(20) plus the full width.
                int width = this.Pict.Size.Width - MDI.ScaleX(55);
                this.m_rgBand[i].x = (short) (MDI.ScaleX(20) + width * i / (C_BANDS-1));
                this.m_rgBand[i].y = (short) EQ_ZERO;

                // The Tag holds the band index so that the shared Scroll handler can find its
                // band.
                this.m_rgTextBox[i].Tag = i;
                this.m_rgTextBox[i].Location = new System.Drawing.Point(MDI.ScaleX(12 + 110 * i), 188);
                this.m_rgTextBox[i].Size = MDI.ScaleSize(104, 45);
                this.m_rgTextBox[i].BackColor = System.Drawing.SystemColors.ControlLight;
                this.m_rgTextBox[i].Multiline = true;
                this.m_rgTextBox[i].Name = "textBox1";
                this.m_rgTextBox[i].ReadOnly = true;
                this.m_rgTextBox[i].TabStop = false;
                this.m_rgTextBox[i].TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

                this.m_rgTrackBar[i].Tag = i;
                this.m_rgTrackBar[i].Location = new System.Drawing.Point(MDI.ScaleX(40 + 110 * i), 237);
                this.m_rgTrackBar[i].Size = MDI.ScaleSize(45, 190);
                this.m_rgTrackBar[i].BackColor = System.Drawing.SystemColors.ControlDark;
                this.m_rgTrackBar[i].Maximum = EQ_MAX;
                this.m_rgTrackBar[i].Orientation = System.Windows.Forms.Orientation.Vertical;
                this.m_rgTrackBar[i].TabIndex = i;
                this.m_rgTrackBar[i].TickFrequency = 4;
                this.m_rgTrackBar[i].TickStyle = System.Windows.Forms.TickStyle.Both;
                this.m_rgTrackBar[i].Value = EQ_ZERO;
                this.m_rgTrackBar[i].Scroll += new System.EventHandler(this.TrackBar_Scroll);
                this.m_rgTrackBar[i].MouseUp += new System.Windows.Forms.MouseEventHandler(this.TrackBar_MouseUp);
            }

            // Saved properties are read only when more than four bytes are present. Otherwise the
            // bands stay flat and no automation handler is registered.
            m_rgbPropsLastSaved = rgbProps;
            int cb = rgbProps.GetUpperBound(0) + 1;
            if (cb > 4) {
                // Locates the band block from the count in byte 2. With rgbProps[2] = 1, ib =
                // (2/2)*8+5 = 13, matching the layout UpdateDevice writes: marker 4 at 13 and the
                // band y values at 14..17.
                int ib = ((rgbProps[2]+1)/2)*8+5;
                if (cb > ib && rgbProps[ib] == (byte)4) {
                    for (i = 0; i < 4; i++)
                        this.m_rgBand[i].y = (short) rgbProps[ib+1+i];
                }
		
                // Init track bars and filter automation support
                for (i=0; i<4; i++) {
                    this.m_rgTrackBar[i].Value = EQ_MAX - this.m_rgBand[i].y;
                    // The returned handler index is kept per band and is used by AutoWrite in
                    // SliderScroll and TouchOff.
                    this.m_rgBand[i].irgHandler = (sbyte) AutomationUtil.RegisterHandler(this, m_iTrack, m_iEffp, i, -1);
                }
            }

            UpdateSlidersBasedOnSongPosition();
            ShowHzDb();

            Show();
        }

        /// <summary>
        /// Draws the flat 0 dB line at y = EQ_ZERO, a 3-pixel smooth curve through the four band
        /// points, and an image dot at each point raised 4 pixels. The pen is disposed at the end.
        /// </summary>
        private void Pict_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            Graphics G = e.Graphics;
            G.DrawLine(System.Drawing.Pens.Black, 0, EQ_ZERO, Pict.Width, EQ_ZERO);

            // Fill array with centres of points
            Point[] rgpt = new Point[4];
            int i;
            for (i=0; i<C_BANDS; i++) {
                rgpt[i].X = (int)m_rgBand[i].x;
                rgpt[i].Y = (int)m_rgBand[i].y;
            }
            Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black, 3);
            e.Graphics.DrawCurve(pen, rgpt);

            for (i=0; i<C_BANDS; i++) {
                // Draw dots on the curve
                BandType[] t = m_rgBand;
                ImgUtil.ImageDraw(G, 3, t[i].x, t[i].y - 4, 1);
            }

            if (null != pen)
                pen.Dispose();
        }

        #region event handlers

        /// <summary>
        /// Converts the dragged slider's value to the band's y using the band index stored in its
        /// Tag, then runs the common update path.
        /// </summary>
        private void TrackBar_Scroll(object sender, System.EventArgs e) {
            TrackBar trackBar1 = ((TrackBar)sender);

            int iBand = (int)trackBar1.Tag;
            m_rgBand[iBand].y = (short) (EQ_MAX - trackBar1.Value);

            SliderScroll(false /*fDonePlaying*/);
        }

        /// <summary>
        /// Releasing a slider ends touch mode and sends touch-up for every band.
        /// </summary>
        private void TrackBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            TouchOff(false /*fDonePlaying*/);
        }

        /// <summary>
        /// Flattens every band to EQ_ZERO. The explicit refresh and text update also cover the case
        /// where SliderScroll finds nothing changed.
        /// </summary>
        private void CmdReset_Click(object sender, System.EventArgs e) {
            for (int i=0; i<C_BANDS; i++) {
                m_rgBand[i].y = (short) EQ_ZERO;
                m_rgTrackBar[i].Value = EQ_ZERO;
            }
            
            SliderScroll(false /*fDonePlaying*/);
            Pict.Refresh();
            ShowHzDb();
        }

        #endregion

        /// <summary>
        /// Common path after any band change. It redraws, updates the text and, when not playing,
        /// reloads the device only if some band y differs from the last displayed value. During
        /// playback, or when finishing, every band is written to automation whether or not it
        /// changed. A y of 162 writes -16383, y = 81 writes about 0 and y = 0 about +16383.
        /// </summary>
        private void SliderScroll([MarshalAs(UnmanagedType.U1)] bool fDonePlaying) {
            if (!m_fIgnoreEvents) {
                int i;
                bool fChanged = false;
                BandType[] rgb = m_rgBand;
                int val;

                bool fTouchModeOld = m_fTouchModeOn;
                // Touch mode is forced on for the duration, so position-driven updates triggered
                // meanwhile leave the bands alone.
                m_fTouchModeOn = true;

                for (i=0; i<C_BANDS; i++) {
                    if ((val = rgb[i].y) != rgb[i].valPrevDisplay) {
                        rgb[i].valPrevDisplay = (short) val;
                        fChanged = true;
                    }

                    // Automation write
                    if (RecPlay.IsPlaying() || fDonePlaying) {
                        int iWrty = AutomationUtil.WTY_DURING_PLAY_LIVE;
                        if (fDonePlaying) {
                            iWrty = AutomationUtil.WTY_REMOTE_DONE;
                        }
                        AutomationUtil.AutoWrite(m_rgBand[i].irgHandler, -16383 - (int)((EQ_MAX - val)*32766.0*(-1.0/162)), iWrty);
                    }
                }

                if (fChanged) {
                    // Update ctrl tracks
                    if (!RecPlay.IsPlaying())
                        UpdateDevice();
                    Pict.Refresh();
                    ShowHzDb();
                }

                // Have to restore the mode since this function is sometimes called after playing is done to finish out automation
                m_fTouchModeOn = fTouchModeOld;
            }
        }

        /// <summary>
        /// Clears touch mode and writes VAL_TOUCH_UP for each band, as a remote-done write when
        /// playback has finished and as a live write otherwise.
        /// </summary>
        private void TouchOff([MarshalAs(UnmanagedType.U1)] bool fDonePlaying) {
            m_fTouchModeOn = false;
            for (int i=0; i<C_BANDS; i++) {
                // If playback is done, this event signifies final location
                int iWrty = AutomationUtil.WTY_DURING_PLAY_LIVE;
                if (fDonePlaying) {
                    iWrty = AutomationUtil.WTY_REMOTE_DONE;
                }
                AutomationUtil.AutoWrite(m_rgBand[i].irgHandler, AutomationUtil.VAL_TOUCH_UP, iWrty);
            }
        }

        /// <summary>
        /// Localizes the form and allocates the band array; the constructor calls it right after
        /// InitializeComponent.
        /// </summary>
        private void AfterConstructed() {
            LocalizeGen.LocalizeForm(this);
            this.m_rgBand = new BandType[C_BANDS];
        }

        // Sets the text boxes based on computed y positions
        private void ShowHzDb() {
            int i;
            double db;

            string str;
            for (i=0; i<C_BANDS; i++) {
                db = (int)(DbOfY(m_rgBand[i].y)*100)/100.0;
                str = Convert.ToString(db);
                if (db > 0) str = "+" + str;

                if (str.Length <= 2) str = str + "."; // Append "." if needed
                if (str.Length < 5)     // Pad 0's if needed
                    do {
                        str = str + "0";
                    } while (str.Length < 5);
                int j = i + 1;

                this.m_rgTextBox[i].Text = "Band " + j + "\r\n"
                     + HzOfBand(i) + " to "
                     + HzOfBand(j) + " Hz" + "\r\n"
                     + str + " dB";
            }
        }

        // Convert the y pixel position to a decibel number
        private double DbOfY(int y) {
            // Linear map where y = 0 gives +3 dB, y = 81 gives 0 dB and y = 162 gives -3 dB.
            return 3.0 - y*6*(1.0/162);
        }

        /// <summary>
        /// Returns the first band whose point lies within 5 pixels of (x, y), checked as squared
        /// distance under 25, or -1 when none does.
        /// </summary>
        private int IBandOfXY(int x, int y) {
            int iBand = 0;
            BandType[] t = m_rgBand;
            foreach (BandType bt in t) {
                int dx = t[iBand].x - x;
                int dy = t[iBand].y - y;
                if (25 > dy*dy + dx*dx) {
                    return iBand;
                }
                // Not within range of a band
                iBand++;
            }
            return -1;
        }

        /// <summary>
        /// Packs the band y values into an 18-byte property buffer: bytes 0, 2 and 13 hold fixed
        /// values and bytes 14..17 hold the bands. It loads the buffer into the effect and, when no
        /// error message was shown, marks the sequence and the effect as modified.
        /// </summary>
        private void UpdateDevice() {
            LogUtil1.LogEntryCoded(EK.UTIL, LFC.Eq_UpdateStart);
            const int LEN = 18;
            byte[] rgb =new byte[LEN];
            
            rgb[0] = 61;
            rgb[2] = 1;
            rgb[13] = 4;
            int i;
            for (i = 0; i<4; i++)
                rgb[i+14] = (byte) m_rgBand[i].y;

            if (m_rgbPropsLastSaved != rgb) {
                if (!ErrMgr.MsgIfHresult(m_eff.LoadProps(rgb))) {
                    SeqMgr.SetSeqModified();
                    m_eff.SetNativeModified();
                }
                m_rgbPropsLastSaved = rgb;

                LogUtil1.LogEntryCoded(EK.UTIL, LFC.Eq_UpdateDone);
            }
        }

        /// <summary>
        /// Per-band state: x, y is the point's pixel position in the picture; valPrevDisplay is the
        /// y last shown; valPrevTrackBar is the last slider value taken from automation; irgHandler
        /// is the registered automation handler index.
        /// </summary>
        private struct BandType
        {
            public short x;
            public short y;

            // To determine whether to redraw or not (or resend automation)
            public short valPrevDisplay;
            public short valPrevTrackBar;

            public sbyte irgHandler;
        }

        /// <summary>
        /// On explicit disposal the component container is disposed first, and base disposal runs
        /// even if that throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool b) {
            if (b) {
                try {
                    DisposeComponents();
                }
                finally {
                    base.Dispose(b);
                }
            }
            else
                base.Dispose(b);
        }
    }
}
