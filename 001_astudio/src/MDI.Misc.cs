/*
 * Holds the static helpers and event overrides that the main MDI window shares with the rest of
 * the program. These cover pixel/twip conversion and DPI scaling, key routing that sends arrow,
 * Insert and Delete keys to PageMgr before normal command processing, and Edit, File, Track and
 * View menu updates driven by bit masks. AfterConstructed1 sets the factors that every conversion
 * and scaling method reads, so it must run before any of them. AfterConstructed2 builds the
 * recent-file menu, shows the splash screen, registers synthesizers and resets the counters that
 * the static query methods return. EnableMenuItems stores the mask that SetTrackKindMenuItems
 * later reads, and AfterDestructed releases COM objects and clears the global references.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio {
    public sealed partial class MDI : Form {
        #region Public Class Methods

        /// <summary>
        /// Returns a bit mask with the specified bit selected.
        /// </summary>
        public static long MpIndexToMask(int index) {
            long maskIndex;

            // Shifts 1 into the given bit position, e.g. index 3 gives 8. C# masks a long shift
            // count to its low six bits, so index 64 gives 1 again and index -1 gives bit 63, the
            // sign bit.
            maskIndex = 1L << index;
            return maskIndex;
        }

        /// <summary>
        /// Determines whether we are adding  the current set of MDI child forms.
        /// </summary>
        public static bool IsAddingMdiChildForms() {
            // AfterConstructed2 sets m_rgFormsPrev to null, so this reports false right after
            // startup; a non-null array means an add is under way.
            return m_rgFormsPrev != null;
        }

        /// <summary>
        /// Provides access to the SplashForm from other modules.
        /// </summary>
        public static Intro GetSplashForm() {
            // Returns the splash form created in AfterConstructed2, or null before that has run.
            return m_frmSplashScreen;
        }

        /// <summary>
        /// Returns a count of the times we've been called to frozen MDI forms.
        /// </summary>
        public static int CFormsFrozen() {
            // AfterConstructed2 resets this count to zero at the end of startup.
            return m_cFormsFrozen;
        }

        /// <summary>
        /// Determines if we had to scale up the font due to a large DPI setting.
        /// </summary>
        public static bool IsLargeDPI() {
            // Set in AfterConstructed1 only when horizontal DPI is strictly above 96, so a 96 DPI
            // screen reports false and a 120 DPI screen reports true.
            return m_fLargeDPI;
        }

        /// <summary>
        /// Converts pixels to twips in X direction.
        /// </summary>
        public static int TwipsFromPixelsX(int xPixels) {
            // Twips per pixel is 1440 divided by the DPI, set in AfterConstructed1; at 96 DPI that
            // is 15, so 10 pixels give 150 twips. The cast truncates any fraction toward zero.
            return (int) (m_xTwipsPerPixel * xPixels);
        }

        /// <summary>
        /// Converts pixels to twips in Y direction.
        /// </summary>
        public static int TwipsFromPixelsY(int yPixels) {
            return (int) (m_yTwipsPerPixel * yPixels);
        }

        /// <summary>
        /// Converts twips to pixels in X direction.
        /// </summary>
        public static int PixelsFromTwipsX(int xTwips) {
            // Division by twips per pixel truncates: at 96 DPI, 157 twips give 10.47, which
            // becomes 10 pixels.
            return (int) (xTwips / m_xTwipsPerPixel);
        }

        /// <summary>
        /// Converts twips to pixels in Y direction.
        /// </summary>
        public static int PixelsFromTwipsY(int yTwips) {
            return (int) (yTwips / m_yTwipsPerPixel);
        }

        /// <summary>
        /// Scales an integer as a function of X DPI.
        /// </summary>
        public static int ScaleX(int xPixels) {
            // Adds 0.5 before the truncating cast to round to nearest for positive values: with a
            // scale of 1.5, 3 pixels gives 4.5 + 0.5 = 5. For negative input the cast truncates
            // toward zero, so -3 gives -4.5 + 0.5 = -4.
            return (int) (m_fltScaleX * xPixels + 0.5f);
        }

        /// <summary>
        /// Scales an integer as a function of Y DPI.
        /// </summary>
        public static int ScaleY(int yPixels) {
            return (int) (m_fltScaleY * yPixels + 0.5f);
        }

        /// <summary>
        /// Scales a drawing point as a function of DPI.
        /// </summary>
        public static Point ScalePoint(int x, int y) {
            // Each coordinate goes through ScaleX or ScaleY, so both are rounded the same way as
            // those methods.
            Point point = new Point(ScaleX(x), ScaleY(y));

            return point;
        }

        /// <summary>
        /// Scales a drawing point as a function of DPI.
        /// </summary>
        public static PointF ScalePointF(float x, float y) {
            // Unlike ScalePoint, this keeps the fractional result with no rounding.
            PointF point = new PointF(m_fltScaleX * x, m_fltScaleY * y);

            return point;
        }

        /// <summary>
        /// Scales a drawing size as a function of DPI.
        /// </summary>
        public static Size ScaleSize(int width, int height) {
            // Width and height are rounded through ScaleX and ScaleY; ScaleSizeF keeps fractions
            // instead.
            Size size = new Size(ScaleX(width), ScaleY(height));

            return size;
        }

        /// <summary>
        /// Scales a drawing size as a function of DPI.
        /// </summary>
        public static SizeF ScaleSizeF(float width, float height) {
            SizeF size = new SizeF(m_fltScaleX * width, m_fltScaleY * height);

            return size;
        }

        /// <summary>
        /// Masking with Keys.KeyCode drops the Shift, Ctrl and Alt bits, so Shift+Tab or Ctrl+Left
        /// also count. Marking arrows and Tab as input keys keeps them from being used for focus
        /// navigation, so the control receives them as key events.
        /// </summary>
        public static bool IsInputKeyShared(Keys keyData) {
            Keys keyCode = keyData & Keys.KeyCode;

            if (keyCode == Keys.Left || keyCode == Keys.Right ||
                 keyCode == Keys.Up || keyCode == Keys.Down ||
                 keyCode == Keys.Tab) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the splash screen image from the application resources.
        /// </summary>
        public static void SetSplashImageRsrc(string strRsrcImg) {
            // Does nothing when the splash form has not been created.
            if (m_frmSplashScreen != null) {
                m_frmSplashScreen.SetSplashImageRsrc(strRsrcImg);
            }
        }

        #endregion Public Class Methods

        #region Protected Instance Methods

        protected sealed override void OnLayout(LayoutEventArgs e) {
            // Runs DoLayout before the base layout logic on each layout pass.
            DoLayout();
            base.OnLayout(e);
        }

        protected sealed override bool IsInputKey(Keys keyData) {
            // Arrows and Tab follow IsInputKeyShared; every other key falls back to the default
            // decision.
            if (IsInputKeyShared(keyData)) {
                return true;
            }

            return base.IsInputKey(keyData);
        }

        protected sealed override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Offers the message to ProcessKeyPreview first, so arrow, Insert and Delete keys that
            // PageMgr handles never reach menu shortcut processing.
            if (ProcessKeyPreview(ref msg)) {
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected sealed override bool ProcessKeyPreview(ref Message msg) {
            // Only key-down and key-up messages are examined; WParam carries the Windows
            // virtual-key code.
            if (msg.Msg == CmdID.WM_KEYDOWN || msg.Msg == CmdID.WM_KEYUP) {
                int iKey = (Int32) msg.WParam;

                // VK_LEFT through VK_DOWN is the contiguous range of the four arrow keys in the
                // Windows virtual-key table; Insert and Delete are added separately.
                if ((iKey >= AsK.VK_LEFT && iKey <= AsK.VK_DOWN) ||
                     iKey == AsK.VK_INSERT || iKey == AsK.VK_DELETE) {
                    // Modifier state is read at this moment rather than taken from the message.
                    int nShiftAltCtrl = UiCtrl.GetShiftAltCtrlAsync();

                    if (msg.Msg == CmdID.WM_KEYUP) {
                        // The KeyUp flag is merged into the same value, so PageMgr.HandleKeyEvent
                        // can tell a release from a press with one argument.
                        nShiftAltCtrl |= KMASK.KeyUp;
                    }

                    // Returning true marks the message as consumed, so neither the base preview
                    // nor the base ProcessCmdKey sees it.
                    if (PageMgr.HandleKeyEvent(iKey, nShiftAltCtrl)) {
                        return true;
                    }
                }
            }

            return base.ProcessKeyPreview(ref msg);
        }

        protected sealed override void OnKeyDown(KeyEventArgs e) {
            // PageMgr sees the key first; the base handler, and with it the form's KeyDown event,
            // runs only if PageMgr leaves e.Handled false.
            PageMgr.HandleKeyDown(e);

            if ( !e.Handled ) {
                base.OnKeyDown(e);
            }
        }

        protected sealed override void OnKeyUp(KeyEventArgs e) {
            // Same rule as OnKeyDown, applied to key releases.
            PageMgr.HandleKeyUp(e);

            if ( !e.Handled ) {
                base.OnKeyUp(e);
            }
        }

        protected sealed override void WndProc(ref Message msg) {
            const int WM_ACTIVATEAPP = 0x001C;

            // For WM_ACTIVATEAPP, WParam is nonzero when the application is being activated and
            // zero when it is being deactivated; that flag is what ClipUtl receives.
            if (msg.Msg == WM_ACTIVATEAPP) {
                ClipUtl.NotifyAppActivated(msg.WParam != IntPtr.Zero);
            }

            // When message logging is on, each message is logged under code 207 with its
            // parameters before default processing.
            if (Profile.IsLogWinMsgsActive()) {
                IntPtr wParam = msg.WParam;
                IntPtr lParam = msg.LParam;
                LogUtil1.LogEntryCoded(207, msg.Msg, wParam, lParam);
            }

            // Every message, WM_ACTIVATEAPP included, still goes to the base window procedure.
            base.WndProc(ref msg);
        }

        /// <summary>
        /// Perform initialization that is automatically done by
        /// Sharp Develop IDE, at a time when we are able to report
        /// errors properly.
        /// </summary>
        public void AfterConstructed1() {
            // Twips per pixel is 1440 twips per inch divided by DPI: 96 DPI gives 15 and 120 DPI
            // gives 12.
            Graphics graphics = CreateGraphics();
            m_xTwipsPerPixel = 1440.0f / graphics.DpiX;
            m_yTwipsPerPixel = 1440.0f / graphics.DpiY;
            m_fLargeDPI = graphics.DpiX > 96;
            // The scale factors are the form's current auto-scale dimensions divided by 6 for
            // width and by 13 for height. For example, a width of 9 gives 1.5 and a height of 13
            // gives 1.0; ScaleX, ScaleY and the point and size helpers all use these.
            m_fltScaleX = (CurrentAutoScaleDimensions.Width * 0.16666666666666666f);
            m_fltScaleY = (CurrentAutoScaleDimensions.Height * 0.07692307692307693f);
        }

        /// <summary>
        /// Perform initialization that is automatically done by
        /// Sharp Develop IDE, at a time when we are able to report
        /// errors properly.
        /// </summary>
        public void AfterConstructed2() {
            // Undo and Redo appear both on the menu bar and in the Edit menu, and each pair uses
            // the same resource image.
            Icon = ImgUtil.IconRsrcOfStr("app");
            BackMenuBar.Image = ImgUtil.ImageRsrc(73);
            UndoMenuBar.Image = ImgUtil.ImageRsrc(74);
            EditMenu_Undo.Image = ImgUtil.ImageRsrc(74);
            EditMenu_Undo.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            RedoMenuBar.Image = ImgUtil.ImageRsrc(75);
            EditMenu_Redo.Image = ImgUtil.ImageRsrc(75);
            EditMenu_Redo.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            // Tool tips are shown for the main menu, but AutoToolTip is off on the three bar
            // buttons, so their text is not used as the tip automatically.
            MainMenu.ShowItemToolTips = true;
            BackMenuBar.AutoToolTip = false;
            UndoMenuBar.AutoToolTip = false;
            RedoMenuBar.AutoToolTip = false;

            // The domain-wide handler is attached before the rest of startup, so exceptions raised
            // later in this method reach MyHandler.
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(MyHandler);

            // The ten recent-file items are gathered in order so later code can address them by
            // index.
            ToolStripMenuItem[] rgRecentFileMenuItems = new ToolStripMenuItem[10];
            rgRecentFileMenuItems[0] = FileMenu_Recent1;
            rgRecentFileMenuItems[1] = FileMenu_Recent2;
            rgRecentFileMenuItems[2] = FileMenu_Recent3;
            rgRecentFileMenuItems[3] = FileMenu_Recent4;
            rgRecentFileMenuItems[4] = FileMenu_Recent5;
            rgRecentFileMenuItems[5] = FileMenu_Recent6;
            rgRecentFileMenuItems[6] = FileMenu_Recent7;
            rgRecentFileMenuItems[7] = FileMenu_Recent8;
            rgRecentFileMenuItems[8] = FileMenu_Recent9;
            rgRecentFileMenuItems[9] = FileMenu_Recent10;
            m_rgRecentFileMenuItems = rgRecentFileMenuItems;

            for (int i = 0; i < m_rgRecentFileMenuItems.Length; i++) {
                ToolStripItem mi = m_rgRecentFileMenuItems[i];
                // Tags 21 through 30 let the shared FileMenu_Click handler tell which recent item
                // was chosen; each item's text starts empty.
                mi.Tag = 21 + i;
                mi.Text = "";
                mi.Click += new EventHandler(FileMenu_Click);
            }

            UiCtrl.InitUiCtrl();
            m_rcScreens = UiCtrl.RcScreens();
            // Nine form slots are allocated, and clearing m_rgFormsPrev makes
            // IsAddingMdiChildForms return false.
            m_rgForms = new IAsEditForm[9];
            m_rgFormsPrev = null;
            // If the app state is already past Ready, startup was cut short: an assertion is
            // reported and the rest of initialization, splash screen included, is skipped.
            if (g.State() > AppState.Ready ) {
                ErrMgr.DebugAssertFalseUlc(1478);
                return;
            }

            Font = g.Fa.Font;
            m_frmSplashScreen = new Intro();
            // Update forces an immediate paint, so the splash is drawn now rather than when the
            // message queue is next processed.
            m_frmSplashScreen.Show();
            m_frmSplashScreen.Update();
            // Records when the splash appeared, in milliseconds from Environment.TickCount.
            m_msecSplashStarted = System.Environment.TickCount;
            if (RegUtilAs.TestRegBit(161)) {
                Profile.SetIsHelpActive(false);
            }
            PageMgr.HelpInit();
            UiCtrl.SetCtrlWidth(this, 640);

            // On screens taller than 480 pixels, the window gets a fixed 640 by 580 size and is
            // centered. Otherwise it is placed at the top-left corner and takes the full screen
            // height.
            if (UiCtrl.ScreensHeight() > 480) {
                UiCtrl.SetCtrlHeight(this, 580);
                CenterWindowInMDI(this);
            }
            else {
                System.Drawing.Point point = new System.Drawing.Point(0, 0);
                Location = point;
                UiCtrl.SetCtrlHeight(this, UiCtrl.ScreensHeight());
            }

            CkbMemAvail("Init");

            // A measured speed below 4000 sets registry bit 26.
            if (LogUtil1.MachineSpeed() < 4000)
                RegUtilAs.SetRegBit(26);

            this.Cursor = Cursors.WaitCursor;
            UpdateAllInvalidRegions();
            // The undo depth defaults to 40 when no setting is stored and is never below 30: a
            // stored 10 becomes 30 and a stored 50 stays 50.
            int undoCnt = RegUtilAs.GetRegSettingLong(Undo.SZ_Undo, 40);
            if (undoCnt < 30) {
                undoCnt = 30;
            }
            Undo.UndoSetCount(undoCnt);
            // Log entries 48 and 49 record tick counts around this part of startup, and
            // UpdateAllInvalidRegions repaints between the steps.
            LogUtil1.LogEntryCoded(48, Environment.TickCount);
            UpdateAllInvalidRegions();

            Wvm.g_cWaveMixin = 2; // Wave tracks available for audio mixing
            Wvm.g_cWaveSample = 2;  // Wave tracks available for sampling
            Wvm.g_cWaveRec = 1; // Wave tracks available for audio recording
            Profile.LogScreenInfo();
            Color color = Color.White;
            SetSplashCaption(null, null, color);
            LogUtil1.LogEntryCoded(49, Environment.TickCount);
            UpdateAllInvalidRegions();

            SFontUtil.SFontInit();

            /* Register synthesizer addins provided by this host application. */
            SynthMgr.SynthRegister(AsK.STR_GENMIDI_FRIENDLY_CLASSNAME,
                AsK.STR_PROGID_GENMIDI, -1,
                16);

            SynthMgr.SynthRegister(AsK.STR_GENMIDI2_FRIENDLY_CLASSNAME,
                AsK.STR_PROGID_GENMIDI2, -1,
                16);

            SynthMgr.SynthRegister(AsK.STR_PLIB_FRIENDLY_CLASSNAME, AsK.STR_PROGID_PLIB, -1,
                                    2);

            // AddinMgr moves to the PagesInitialized state only after the three synthesizers are
            // registered.
            AddinMgr.SetState(AddinMgrState.PagesInitialized);

            /* If startup was aborted, just return. */
            if ( g.State() > AppState.Ready ) {
                return;
            }

            UpdateAllInvalidRegions();

            // The current size and window state become the baseline for later comparisons, and the
            // child-form counters start at zero; CFormsFrozen returns m_cFormsFrozen.
            m_widthPrev = Width;
            m_heightPrev = Height;
            m_iWinStatePrev = WindowState;
            m_fFinishingAddingMdiChildForms = false;
            m_cForms = 0;
            m_cFormsFrozen = 0;
            // Core initialization runs last, after the window, undo and synthesizer setup.
            g.Core.Init();
        }

        /// <summary>
        /// Perform uninitialization that is automatically done by
        /// Sharp Develop IDE, at a time when we are able to report
        /// errors properly.
        /// </summary>
        public void AfterDestructed() {
            // The COM objects are released while the references still point to them, and only then
            // are the references cleared.
            PageMgr.ReleaseComObject(g.Midi);
            PageMgr.ReleaseComObject(g.HSnd);
            g.Midi = null;
            g.HSnd = null;
            // Clearing g.MDI drops the global reference to this form.
            g.Fa.Font = null;
            g.MDI = null;
        }

        /// <summary>
        /// Update the Edit menu items for the given focus and the
        /// enable and visible masks.
        /// </summary>
        public void SetFocusCutCopy(int iFocus, long maskEnable, long maskVisible) {
            // Nothing changes when the Edit menu is not built yet, when a menu has focus, or when
            // the app is not Ready.
            if ( EditMenu_Cut == null || m_fMenuHasFocus || g.State() != AppState.Ready ) {
                return;
            }

            // The last focus and masks are cached, so repeated calls with the same values skip the
            // full rebuild.
            if (m_iFocusCutCopy == iFocus && m_maskEditMenuEnable == maskEnable &&
                    m_maskEditMenuVisible == maskVisible) {
                return;     // The state of menu items is the same as before, leave it alone.
            }

            m_iFocusCutCopy = iFocus;
            m_maskEditMenuEnable = maskEnable;
            m_maskEditMenuVisible = maskVisible;

            // Bits in maskEnable drive Enabled and bits in maskVisible drive Visible; each item
            // tests its EDMASK constant with AND.
            EditMenu_Cut.Enabled = (EDMASK_Cut & maskEnable) != 0;
            EditMenu_Copy.Enabled = (EDMASK_Copy & maskEnable) != 0;
            EditMenu_PasteOver.Enabled = (EDMASK_PasteOver & maskEnable) != 0;
            EditMenu_PasteInsert.Enabled = (EDMASK_PasteInsert & maskEnable) != 0;
            EditMenu_PasteMix.Enabled = (EDMASK_PasteMix & maskEnable) != 0;
            EditMenu_PasteSpecial.Enabled = (EDMASK_PasteSpecial & maskEnable) != 0;
            EditMenu_Delete.Enabled = (EDMASK_Delete & maskEnable) != 0;
            EditMenu_Silent.Enabled = (EDMASK_Silent & maskEnable) != 0;
            EditMenu_Reverse.Enabled = (EDMASK_Reverse & maskEnable) != 0;
            EditMenu_Invert.Enabled = (EDMASK_Invert & maskEnable) != 0;
            EditMenu_InsertNotation.Enabled = (EDMASK_InsertNotation & maskEnable) != 0;
            EditMenu_MoveToTrack.Enabled = (EDMASK_MoveToTrack & maskEnable) != 0;
            EditMenu_AllTracksCopy.Enabled = (EDMASK_AllTracksCopy & maskEnable) != 0;
            EditMenu_AllTracksPaste.Enabled = (EDMASK_AllTracksPaste & maskEnable) != 0;
            EditMenu_AllTracksInsRests.Enabled = (EDMASK_AllTracksInsRests & maskEnable) != 0;
            EditMenu_AllTracksDelSel.Enabled = (EDMASK_AllTracksDelSel & maskEnable) != 0;
            EditMenu_InsertRiff.Enabled = (EDMASK_InsertRiff & maskEnable) != 0;
            EditMenu_ReplaceWithLoop.Enabled = (EDMASK_ReplaceWithLoop & maskEnable) != 0;
            EditMenu_CopyToRiff.Enabled = (EDMASK_CopyToRiff & maskEnable) != 0;
            // RiffProps is enabled by the InsertRiff bit, not by a bit of its own.
            EditMenu_RiffProps.Enabled = (EDMASK_InsertRiff & maskEnable) != 0;
            EditMenu_InsertMidiEvent.Enabled = (EDMASK_InsertMidiEvent & maskEnable) != 0;
            EditMenu_ChangeNotes.Enabled = (EDMASK_ChangeNotes & maskEnable) != 0;
            EditMenu_StretchCompressTime.Enabled = (EDMASK_StretchCompressTime & maskEnable) != 0;
            EditMenu_Undo.Visible = (EDMASK_Undo & maskVisible) != 0;
            // Redo visibility follows the Undo bit, so both items show or hide together.
            EditMenu_Redo.Visible = (EDMASK_Undo & maskVisible) != 0;
            EditMenu_PasteInsert.Visible = (EDMASK_PasteInsert & maskVisible) != 0;
            EditMenu_PasteOver.Visible = (EDMASK_PasteOver & maskVisible) != 0;
            EditMenu_PasteMix.Visible = (EDMASK_PasteMix & maskVisible) != 0;
            EditMenu_PasteSpecial.Visible = (EDMASK_PasteSpecial & maskVisible) != 0;
            EditMenu_SelectAll.Visible = (EDMASK_SelectAll & maskVisible) != 0;
            EditMenu_MoveToTrack.Visible = (EDMASK_MoveToTrack & maskVisible) != 0;
            EditMenu_InsertNotation.Visible = (EDMASK_InsertNotation & maskVisible) != 0;
            EditMenu_Reverse.Visible = (EDMASK_Reverse & maskVisible) != 0;
            EditMenu_Invert.Visible = (EDMASK_Invert & maskVisible) != 0;
            EditMenu_StartEndTimes.Visible = (EDMASK_StartEndTimes & maskVisible) != 0;
            EditMenu_StretchCompressTime.Visible = (EDMASK_StretchCompressTime & maskVisible) != 0;
            EditMenu_ReplaceWithLoop.Visible = (EDMASK_ReplaceWithLoop & maskVisible) != 0;
            EditMenu_InsertMidiEvent.Visible = (EDMASK_InsertMidiEvent & maskVisible) != 0;
            EditMenu_AllTracksCopy.Visible = (EDMASK_AllTracksCopy & maskVisible) != 0;
            EditMenu_AllTracksPaste.Visible = (EDMASK_AllTracksPaste & maskVisible) != 0;
            // AllTracksDelSel and the separator follow the AllTracksCopy bit here; DelSel's
            // Visible is assigned again below from its own bit, and that later value is the one
            // that stays.
            EditMenu_AllTracksDelSel.Visible = (EDMASK_AllTracksCopy & maskVisible) != 0;
            EditMenu_sep2.Visible = (EDMASK_AllTracksCopy & maskVisible) != 0;
            EditMenu_AllTracksInsRests.Visible = (EDMASK_AllTracksInsRests & maskVisible) != 0;
            EditMenu_AllTracksDelSel.Visible = (EDMASK_AllTracksDelSel & maskVisible) != 0;
            EditMenu_ChangeNotes.Visible = (EDMASK_ChangeNotes & maskVisible) != 0;
            EditMenu_SearchAudio.Visible = (EDMASK_SearchAudio & maskVisible) != 0;
            EditMenu_Prefs.Visible = !InModalDialog;

            // The tempo map item needs no modal dialog, a loaded Pmix handler, and a focus other
            // than 1 or 6.
            if (!InModalDialog && AddinMgr.g_handlerPmix != null &&
                    iFocus != 1 && iFocus != 6) {
                EditMenu_TempoMap.Visible = true;
            }
            else {
                EditMenu_TempoMap.Visible = false;
            }

            // The InsertMidiEvent visible bit also governs the four riff and loop items, replacing
            // the ReplaceWithLoop visibility set above from its own bit.
            bool fVisInsert = (EDMASK_InsertMidiEvent & maskVisible) != 0;
            EditMenu_InsertRiff.Visible = fVisInsert;
            EditMenu_ReplaceWithLoop.Visible = fVisInsert;
            EditMenu_CopyToRiff.Visible = fVisInsert;
            EditMenu_RiffProps.Visible = fVisInsert;

            // The Quantize and Transpose track label takes the last matching case. It is the track
            // by default and the loop when ReplaceWithLoop is visible. It becomes selected notes
            // when Copy is enabled and TrkStaff reports a visible edit form or TrkRoll has an
            // active instance, even if the loop case matched. The & marks the access key.
            string szWhich = "Entire &Track...";
            string szWhichSong = "All Tracks in &Song...";

            if ((EDMASK_ReplaceWithLoop & maskVisible) != 0) {
                szWhich = "Entire &Loop...";
            }
            if ((EDMASK_Copy & maskEnable) != 0 &&
                      (TrkStaff.IsEditFormVisible() || TrkRoll.Active() != null)) {
                szWhich = "Selected notes in &Track...";
            }

            QuantizeMenu_Track.Text  = szWhich;
            QuantizeMenu_EntireSong.Text = szWhichSong;
            TransposeMenu_Track.Text = szWhich;
            TransposeMenu_EntireSong.Text = szWhichSong;
        }

        /// <summary>
        /// Update menu items based on the specified bitmask.
        /// </summary>
        public void EnableMenuItems(int menuMask) {
            // The mask is stored so SetTrackKindMenuItems can test its bit 32768; call this first
            // when both are used.
            m_menuMaskPrev = menuMask;
            FileMenuBar.Visible = true;
            PracticeMenuBar.Visible = true;   // for now, Play or Practice, always Visible
            ViewMenuBar.Visible = true;
            HelpMenuBar.Visible = true; // for now, Help, always Visible
            // Bit 8192 shows and enables the Edit menu, bit 4096 the print item and its separator,
            // and bit 32768 the Track menu and the track views.
            EditMenuBar.Visible = (menuMask & 8192) != 0;
            EditMenuBar.Enabled = (menuMask & 8192) != 0;
            FileMenu_Print.Visible = (menuMask & 4096) != 0;
            FileMenu_PrintSeparator.Visible = (menuMask & 4096) != 0;
            bool fVisibleT = (menuMask & 32768) != 0;
            TrackMenuBar.Visible = fVisibleT;
            FileMenu_ExportActiveTrack.Visible = fVisibleT;
            ViewMenu_MixerAutomation.Visible = AddinMgr.g_handlerMidiMgr != null;
            ViewMenu_EventList.Visible = fVisibleT;
            ViewMenu_LyricsEditor.Visible = fVisibleT;
            ViewMenu_Comments.Visible = fVisibleT;
            ViewMenu_sep2.Visible = fVisibleT;
            // Delete, Clone and Move Up are hidden while a loop is being edited;
            // SetTrackKindMenuItems sets the visibility of the same items again from track
            // selection.
            bool fEditingLoop = TrkCompose.IsEditingLoop();
            TrackMenu_Delete.Visible = !fEditingLoop;
            TrackMenu_Clone.Visible = !fEditingLoop;
            TrackMenu_MoveUp.Visible = !fEditingLoop;

            RecentFileUpdateMenuItems();
            bool fFileMenuSongItems = (menuMask & 65536) == 0;
            // Items at positions 6 through 19 of the File drop-down, fourteen in all, are toggled
            // by index, so reordering that menu changes which items are hidden. Setting bit 65536
            // hides them.
            for (int i = 6; i < 20; i++) {
                FileMenuBar.DropDown.Items[i].Visible = fFileMenuSongItems;
            }
            FileMenu_OpenPlayList.Visible = fFileMenuSongItems;
            FileMenu_OpenAndPlay.Visible = fFileMenuSongItems;

            // Labels gain " Song" when the song items show, giving "&Open Song..." rather than
            // "&Open...".
            string szSong = fFileMenuSongItems ? " Song" : "";
            MDI Mdi = g.MDI;
            Mdi.FileMenu_NewSong.Text = "&New" + szSong;
            Mdi.FileMenu_Open.Text = "&Open" + szSong + "...";
            Mdi.FileMenu_Save.Text = "&Save" + szSong;
            Mdi.FileMenu_SaveSongAs.Text = "Save" + szSong + " &As...";
        }

        /// <summary>
        /// Update menu items based on whether this is a MIDI or a wave-
        /// form track.
        /// </summary>
        public void SetTrackKindMenuItems() {
            // Skipped unless the app state is Ready.
            if (g.State() != AppState.Ready) {
                return;
            }

            int iPg = PageMgr.PageActive();
            int iTrack = Core.TrackActive();
            int iTrkKind = TrkUtil.TrackKind(iTrack);
            int styleStaff = TrkUtil.TrackStaffStyle(iTrack);
            // A track counts as selected only when the last mask from EnableMenuItems had bit
            // 32768 set and the active track index is above 0.
            bool isTrackSelected = (m_menuMaskPrev & 32768) != 0 &&
                                    iTrack > 0;
            bool fMidi = TrkUtil.IsTrkKindMidi(iTrkKind);
            // f2 means a selected MIDI track and f3 a selected track of kind 0. f4 also needs
            // registry bits 7 and 121 clear and page 1 active. f5 needs bit 7 clear and a staff
            // style other than 25 or 26.
            bool f2 = isTrackSelected && fMidi;
            bool f3 = isTrackSelected && iTrkKind == 0;
            bool f4 = f3 && !RegUtilAs.TestRegBit(7) &&
                                   !RegUtilAs.TestRegBit(121) &&
                                   iPg == 1;
            bool f5 = f3 && !RegUtilAs.TestRegBit(7) &&
                                                  styleStaff != 25 &&
                                                  styleStaff != 26;
            TrackMenu_Delete.Enabled = isTrackSelected;
            TrackMenu_EraseNotes.Enabled = isTrackSelected;
            TrackMenu_EraseProperties.Visible = isTrackSelected && iTrkKind != 2;
            // Merge needs more than one track in g.Tracks.
            TrackMenu_Merge.Visible = ((ITracks) g.Tracks).Count() > 1 && f2;
            TrackMenu_Clone.Visible = isTrackSelected;
            TrackMenu_MoveUp.Visible = isTrackSelected;
            // Move Up needs a track beyond the first movable slot: with g_fHideTrack1 at 0 the
            // track must be 2 or higher, and at 1 it must be 3 or higher.
            TrackMenu_MoveUp.Enabled = iTrack > SeqMgr.g_fHideTrack1 + 1;
            // Make Loop also requires a track above 1, an active TrkStaff, and no loop being
            // edited, shown by a negative LoopBeingEdited.
            if (iTrack > 1 && f4 && TrkStaff.Active() != null && TrkCompose.LoopBeingEdited() < 0) {
                TrackMenu_MakeLoop.Visible = true;
            }
            else {
                TrackMenu_MakeLoop.Visible = false;
            }

            TrackMenu_Props.Visible = f3;
            TrackMenu_Accents.Visible = f4;
            TrackMenu_AddChordLabels.Visible = f4;
            TrackMenu_Split.Visible = f3;
            TrackMenu_SplitKybd.Visible = f4;
            TrackMenu_Quantize.Visible = f2;
            ViewMenu_PianoRoll.Visible = f3 && iTrack > SeqMgr.g_fHideTrack1;
            ViewMenu_Composer.Visible = fMidi && iTrack > SeqMgr.g_fHideTrack1;
            ViewMenu_AudioEditor.Visible = iTrkKind == 2 &&
                                            iTrack > SeqMgr.g_fHideTrack1;
            ViewMenu_TrackAutomation.Visible = isTrackSelected &&
                                                AddinMgr.g_handlerPmix != null &&
                                                !RegUtilAs.TestRegBit(121) &&
                                                iPg == 1;
            // Overrides the Lyrics Editor visibility set in EnableMenuItems.
            ViewMenu_LyricsEditor.Visible = f4;
            ViewMenu_Tablature.Visible = fMidi;
            ViewMenu_KybdGuitar.Visible = f5;
            ViewMenu_NoteProperties.Visible = f4;
            bool fVisible2 = isTrackSelected && AddinMgr.g_handlerPmix != null;
            TrackMenu_ResetAutomation.Visible = fVisible2;
            mnuTrkListContext_ResetAutomation.Visible = fVisible2;

            // Kind 2 tracks show Split Into Mono Tracks, enabled only when TrackWaveChan returns
            // 1; all other kinds hide it.
            if (iTrkKind == 2) {
                TrackMenu_SplitIntoMonoTracks.Enabled =
                        TrkUtil.TrackWaveChan(iTrack) == 1;

                TrackMenu_SplitIntoMonoTracks.Visible = true;
            }
            else {
                TrackMenu_SplitIntoMonoTracks.Visible = false;
            }

            // Split Into WAV Files shows only for kind 2 tracks on page 1.
            TrackMenu_SplitIntoWavFiles.Visible = (iTrkKind == 2 &&
                                                     iPg == 1);
            TransposeMenu_Track.Enabled = f3;
            TransposeMenu_EntireSong.Enabled = f3;
        }

        #endregion Protected Instance Methods
    }
}
