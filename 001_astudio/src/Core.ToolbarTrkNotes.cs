/*************************************************************************
*
* NAME: core.cs
*
* DESCRIPTION
*  C# source for Core class
*  This class manages the app's main window, including the mixer.
*
*************************************************************************/
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using AsNative;
using AsBase;
using IAddins;


namespace astudio
{
  public partial class Core : IAsEditForm, IAsNativeEventHandler
  {
    /// <summary>
    /// Acts on the tool the mouse was last over (m_iToolMousePrev), not on the click coordinates.
    /// That slot index is looked up in m_rgToolIds, which DoUpdateToolbar fills through AddTool in
    /// display order.
    /// </summary>
    private void PictToolbar_Click(
        Object  sender,
        EventArgs e)
    {
      LogUtil1.LogControlClick(PictToolbar);

      // A negative slot means the mouse is over no tool, so the click does nothing. A slot at or
      // beyond the array length is ignored as well.
      if(m_iToolMousePrev >= 0) {
        short[] rgi = m_rgToolIds;
        int c = rgi.Length;
        if(m_iToolMousePrev >= c) {
          return;
        }
        // The slot maps to a tool type. The same type numbers are used by AddTool,
        // UpdateToolbarImage and the bevel colouring in DrawTool.
        int iToolType = rgi[m_iToolMousePrev];
        switch(iToolType) {  // :tool
        case  0:
          DlgChangeTempo dlgTempoChg;

          // Passes the current sample position to the clock before the tempo dialog opens. After
          // the dialog closes, the toolbar is rebuilt for the new tempo readout and the notes
          // pane's time scale is recomputed, since tempo changes how many msec the visible ticks
          // span.
          g.HSnd.ClockSetParam(4, PosMgr.GetPosSample());
          dlgTempoChg = new DlgChangeTempo();
          MDI.SetTopLeftWithinMDI(dlgTempoChg, this, PictToolbar.Top, PictToolbar.Left);
          dlgTempoChg.ShowDlg();
          UpdateToolbar();
          TrkNotesUpdatePixelTimeScale();
          break;
        case  1:  // :menu
          break;
        case  2:  // :sync
          DlgSync  dlg;

          dlg = new DlgSync();
          MDI.SetTopLeftWithinMDI(dlg, PictToolbar);
          dlg.ShowDlg();
          break;
        case 4:  // :mixer
          MDI.DispatchViewSynthesizers();
          break;
        case  5:  // :notes
          bool  fView;

          // Register bit 10 set means the notes pane is hidden. The bit is flipped and then read
          // back, so fView comes from the stored state. Trace: bit 1 is stored as 0, which gives
          // fView = true.
          fView = !RegUtilAs.TestRegBit(10);
          RegUtilAs.SetRegBitTo(10, fView);
          fView = !RegUtilAs.TestRegBit(10);
          TrkNotesView(fView);
          MixrPictColWidthChanged();
          break;
        case  6:  // :swipeon
          {
            bool f;

            // Flips the swipe flag; SetSwipeImage then shows image 35 for on and 36 for off.
            f = !SynthMgr.UIEnableSwipe;
            SynthMgr.UIEnableSwipe = f;
            SetSwipeImage();
          }
          break;
        case  7:
          SynthMgr.SynthShowPatchlibDialog(TrkUtil.TrackSynth(m_iTrackActive));
          break;
        case  8:
          bool fCanEcho;

          // Toggles echo permission. Bit value 4 of m_iStateEchoSyn then mirrors the permission as
          // read back. DrawTool overlays image 59 + m_iStateEchoSyn on the echo tool, so this bit
          // changes which overlay is drawn.
          fCanEcho = !SynthMgr.CanEchoToActiveTracksSynth();
          SynthMgr.SetCanEchoToActiveTracksSynth(fCanEcho);
          if(SynthMgr.CanEchoToActiveTracksSynth()) {
            m_iStateEchoSyn |= 4;
          }
          else {
            m_iStateEchoSyn &= ~4;
          }
          SetEchoSynImage();
          break;
        case  9:
          PageMgr.ToggleViewTrackAutomation();
          break;
        case  10:  // :help
          string  url;

          // Page 0 gets a fixed help topic; every other page asks PageMgr for its own help URL.
          if(PageMgr.PageActive() == 0) {
            url = "help1#NoSound";
          }
          else {
            url = PageMgr.UrlHelpForCurPage();
          }
          PageMgr.ShowHtmlHelpInNewWindow(url);
          break;
        default:  // :other
          break;
        }
      }
    }

    /// <summary>
    /// Appends a tool at the next free slot and stores its type and image in parallel arrays. The
    /// slot's position on screen is its order of addition. m_cToolsVisible must be reset to 0
    /// before a rebuild, as DoUpdateToolbar does, and the arrays need room for every tool added in
    /// one rebuild.
    /// </summary>
    private void AddTool(
        int iTool,
        int iImg)
    {
      m_rgToolIds[m_cToolsVisible] = (short)iTool;
      m_rgToolImgs[m_cToolsVisible] = (short)iImg;
      ++m_cToolsVisible;
    }

    /// <summary>
    /// Replaces the image for one tool type and redraws only that slot. The tempo tool (type 0) is
    /// always added first, so it sits in slot 0. Its picture comes from m_bpmTempoDisplayed, which
    /// is refreshed here instead of using iImg's slot lookup.
    /// </summary>
    private void UpdateToolbarImage(
        int iToolType,
        int iImg)
    {
      int iTool;

      if(iToolType == 0) {
        m_bpmTempoDisplayed = (short)BeatsPerMinOfBeatsPerQNote(m_bpqTempoAtCurPos);
        iTool = 0;
      }
      else {
        // Caller is asking to replace the image for one of the various optional tools
        // If that tool's currently displayed, show the new image
        // otherwise, we'll get it when we update the toolbar.
        iTool = IToolOfTool(iToolType);
        // The tool is not on the toolbar right now, so there is nothing to redraw; its image is
        // supplied at the next rebuild.
        if(iTool < 0) {
          return;
        }
      }
      m_rgToolImgs[iTool] = (short)iImg;
      DrawTool(iTool, null);
      m_iToolMouseTipPrev = -1;  // :tip
    }

    /// <summary>
    /// Paints one slot in order: background fill, then the image or the tempo readout, then a 3D
    /// frame. A null canvas makes it create its own Graphics on PictToolbar and dispose it
    /// afterwards, which suits single-slot redraws outside Paint. PictToolbar_Paint passes the
    /// event's Graphics instead.
    /// </summary>
    private void DrawTool(
        int iTool,
        Graphics canvasPictToolbar)
    {
      Color rgbFill;
      int x;
      int cx;
      int iImg;
      int cy;
      int xImg;
      int yImg;
      int iToolType;
      bool fCustomCanvas;

      iToolType = m_rgToolIds[iTool];
      iImg = m_rgToolImgs[iTool];
      fCustomCanvas = canvasPictToolbar == null;
      if(fCustomCanvas)
        canvasPictToolbar = PictToolbar.CreateGraphics();
      if(iTool < 0)
        return;

      // Slots are square, 34 units wide after scaling, and slot i starts at i times that width. If
      // ScaleX(34) returns 34, slot 3 starts at x = 102.
      cx = MDI.ScaleX(34);  // x
      x = cx * iTool;
      xImg = 0;
      yImg = 0;

      // Calculate the coordinates for the image, which may or may not be the same size as a tool.
      if(iImg >= 0) {
        int cxImg;
        int cyImg;

        cxImg = ImgUtil.ImageWidth(iImg); // x
        cyImg = ImgUtil.ImageHeight(iImg);
        // Centers the image in the square slot; both offsets use cx because the slot is square.
        // For example, cx = 34 and a 24-pixel-wide image give xImg = x + 5.
        xImg = (cx - cxImg) / 2 + x;  // x
        yImg = (cx - cyImg) / 2;  // y
      }

      // Draw the bevel
      rgbFill = SystemColors.ButtonFace;
      switch(iToolType) {  // :tool
      case  2:
        Color rgbSync;

        rgbSync = rgbFill;
        // The sync tool is gold when SyncMode reports slave or tap-sync slave, cyan when it
        // reports master, and button face otherwise.
        if(SyncMode.IsSlave() || SyncMode.IsSlaveTapSync())
          rgbSync = Color.Gold;
        else if(SyncMode.IsMaster())
          rgbSync = Color.Cyan;
        if(rgbSync != rgbFill)
          rgbFill = rgbSync;
        break;
      case  3:
        // Tool type 3 turns light green whenever DXUtil.EffScanTrack(1) returns nonzero.
        if(DXUtil.EffScanTrack(1) != 0)  // fMix
          rgbFill = Color.LightGreen;
        break;
      default:
        break;
      }

      // The fill is inset by one pixel on each side, leaving the outer edge for the frame drawn at
      // the end.
      canvasPictToolbar.FillRectangle(new SolidBrush(rgbFill), x + 1, 1,
        MDI.ScaleX(34) - 2, MDI.ScaleX(34) - 2);

      // Draw the image
      if(iTool == 0) {
        string  pszTemp;
        int cy2;

        // Paint tempo value and note
        pszTemp = System.Convert.ToString(m_bpmTempoDisplayed);
        // Picks the note image from m_nlenTempoBeat as an offset of 2*len-2 from UHalfNote. A
        // length of 1 selects UHalfNote itself, and each step adds 2.
        cy2 = m_nlenTempoBeat * 2 - 2;  // y
        iImg = IMGF.UHalfNote + cy2;  // sy
        x = 11;  //sx
        // When the note image index is at or below UQNote, or the tempo has four or more digits,
        // the text gets an "=" prefix and starts at x 5 instead of 11.
        if(iImg <= IMGF.UQNote || m_bpmTempoDisplayed >= 1000) {
          pszTemp = "=" + pszTemp;
          x = 5;  // sx
        }
        canvasPictToolbar.DrawString(pszTemp, Font, Brushes.Black, (float)x, 6.0f);

        // Draw the image of the note type used for the displayed rate.
        ImgUtil.ImageDraw(canvasPictToolbar, iImg, 3, 19, .5f);

        // Desc
        canvasPictToolbar.DrawString("tempo", Font, Brushes.Black, 0.0f, 20.0f);
      }
      else {
        try {
          canvasPictToolbar.DrawImage(ImgUtil.ImageRsrc(iImg), xImg, yImg);
          // The echo tool gets the echo-state image drawn over it, offset by 8 right and 12 down
          // from the base image.
          if(iToolType == 8) {
            // Overlay the image for the echo-sync state.
            canvasPictToolbar.DrawImage(ImgUtil.ImageRsrc(59 + m_iStateEchoSyn), xImg+8, yImg+12);
          }
        }
        catch(Exception) { // :catch
          // The image probably wasn't saved as a resource. Oh, well.
        }
      }

      // Draw a bevel
      cy = MDI.ScaleY(34) - 1;
      // When one scaled unit is more than one pixel, the frame's bottom edge is raised one extra
      // pixel.
      if(MDI.ScaleX(1) > 1)  // x
        cy -= 1;
      // x is reassigned here because the tempo branch reused x as its text position. Recomputing
      // the slot start keeps the frame on the slot.
      UiDraw.RectFrame3D(canvasPictToolbar, x = cx * iTool, 0, x + MDI.ScaleX(34) - 1, cy,
        Pens.White, Pens.Gray);

      // Disposes only a Graphics this method created; the Paint event's Graphics belongs to the
      // caller.
      if(fCustomCanvas && canvasPictToolbar != null)  // :try
        canvasPictToolbar.Dispose();
      return;
    }

    /// <summary>
    /// Makes sure the background brushes exist, turns the visible clip into an integer rectangle
    /// and delegates to MixrPictDraw. Any exception is logged inside the handler instead of leaving
    /// it.
    /// </summary>
    private void MixrPict_Paint(
        Object  sender,
        PaintEventArgs  epaint)
    {
      try {
        Rectangle rcUpdate;

        AllocBgBrushes();
        Graphics g = epaint.Graphics;
        RectangleF rcf = g.VisibleClipBounds;
        // The float bounds are truncated, so fractional clip edges are dropped.
        rcUpdate = new Rectangle((int)rcf.Left, (int)rcf.Top, (int)rcf.Width, (int)rcf.Height);
        MixrPictDraw(g, rcUpdate);
      }
      catch(Exception e) {
        LogUtil.LogExceptionUlc(4319, e);
      }
    }

    private void TapeBtn_Paint(
        Object  sender,
        PaintEventArgs  epaint)
    {
    }

    /// <summary>
    /// Redraws every visible slot with the event's Graphics, so DrawTool does not create its own.
    /// </summary>
    private void PictToolbar_Paint(
        Object  sender,
        PaintEventArgs  epaint)
    {
      int i;

      Graphics g = epaint.Graphics;

      // Update from top (draw the new image to the screen).
      for(i = 0; i < m_cToolsVisible; ++i)
        DrawTool(i, g);
    }

    /// <summary>
    /// The flag is set only while the combo is refilled, so the combo's click handler can ignore
    /// selection changes caused by the refill. Clearing bit 2 of m_maskUpdate1 marks this update as
    /// done.
    /// </summary>
    private void DoUpdateTrackCombo()
    {
      m_fIgnoreTrackComboClick = true;
      TrkUtil.FillTrackCombo(ComboTrack, 519);
      m_fIgnoreTrackComboClick = false;
      m_maskUpdate1 &= ~2;
    }

    private void MixrScroll_ValueChanged(Object sender, EventArgs e)
    {
      // The scroll value is offset by g_fHideTrack1 plus one, so scroll position 0 shows the first
      // mixer track. For example, g_fHideTrack1 = 1 and Value = 3 give top track 5.
      m_iTrackTopMixr = SeqMgr.g_fHideTrack1 + MixrScroll.Value + 1;
      InvalidateMixrPict();
    }

    // swipe tool

    private void SetSwipeImage()
    {
      int iImg;

      iImg = SynthMgr.UIEnableSwipe ? 35 : 36;
      UpdateToolbarImage(6, iImg);
    }

    private void SetEchoSynImage()
    {
      // Always passes image 37, because the echo state is shown by the overlay in DrawTool.
      // Calling this just redraws the echo slot after m_iStateEchoSyn changes.
      UpdateToolbarImage(8, 37);
    }

    /// <summary>
    /// Builds the caption as song filename (with the active track's name when one is set), app
    /// title, page caption and version. In a temp sequence the performer's program file leads
    /// instead, and an untitled song gets "&lt;Untitled&gt;" after the title. "Logging " is
    /// prefixed when logging to file. Bit 1 of m_maskUpdate1 is cleared afterwards.
    /// </summary>
    private void DoUpdateCaption()
    {
      string pszTitleComplete;

      // Compose the title.
      pszTitleComplete = PageMgr.CaptionOfActivePageForDisplay();
      if(!String.IsNullOrEmpty(pszTitleComplete))
        pszTitleComplete = " - " + pszTitleComplete;
      pszTitleComplete = AsK.G_STR_APP_TITLE + pszTitleComplete;
      if(SeqMgr.InTempSequence()) {
        if(Performer.IsActive() && !String.IsNullOrEmpty(Performer.ProgFilename()))
          pszTitleComplete = Performer.ProgFilename() + " - " + pszTitleComplete;
      }
      else if(SeqMgr.IsUntitledSong1()) {
        pszTitleComplete = pszTitleComplete + " - " + "<Untitled>";
      }
      else {  // useful name
        string pszTitle;

        pszTitle = SeqMgr.SongFilename();
        // The track name is added only for an active track beyond the hidden-track offset.
        if(m_iTrackActive > SeqMgr.g_fHideTrack1) {
          pszTitle += " - Track " + TrkUtil.TrackNameNoTrackPrefix(m_iTrackActive);
        }
        pszTitleComplete = pszTitle + " - " + pszTitleComplete;
      }
      pszTitleComplete += " - " + "version " + MDI.AppVersion1();

      // Mark this title if we're making a log file, so we don't mistake it for the normal title
      if(LogUtil.IsLoggingToFile())
        pszTitleComplete = "Logging " + pszTitleComplete;

      UiCtrl.SetCtrlCaption(g.MDI, pszTitleComplete);

      m_maskUpdate1 &= ~1;
    }

    /// <summary>
    /// Rebuilds all toolbar slots from scratch. It returns early when the app is not running, a
    /// modal dialog is open or the form is hidden; in that case bit 4096 of m_maskUpdate1 is left
    /// set.
    /// </summary>
    private void DoUpdateToolbar()
    {
      int iTrack;
      int iSynth;
      int iImg;
      int cx;
      Size size;

      if(g.State() != g.GSTATE_Running || MDI.InModalDialog || !Visible)
        return;

      Profile.FuncEnter(Profile.Func.DO_UPDATE_TOOLBAR);

      // Resetting the count makes AddTool refill from slot 0. The order of the calls below
      // therefore sets each tool's x position and which tool a click maps to.
      m_cToolsVisible = 0;

      iTrack = m_iTrackActive;
      iSynth = -1;
      if(iTrack != -1) {
        iSynth = TrkUtil.TrackSynth(iTrack);
      }

      // :tool
      iImg = SynthMgr.UIEnableSwipe ? 35 : 36;

      // Tempo goes first with image -1 because DrawTool paints it as text. UpdateToolbarImage
      // relies on it being slot 0. Tool types 1, 2 and 3 are always present.
      AddTool(0, -1);
      AddTool(1, 29);
      AddTool(2, 45);
      AddTool(3, 46);
      if(m_fMixrTracks)
        AddTool(4, 47);
      // The echo and patch-library tools appear only when the active track has a synth. iSynth
      // stays -1 when there is no active track.
      if(iSynth != -1) {
        AddTool(8, 37);
        AddTool(7, 48);
        UpdateToolbarImage(8, 37);
        SetEchoSynImage();  // might not be set yet
      }
      // The notes tool appears whenever mixer tracks are shown, and the swipe tool only while the
      // notes pane is visible. Otherwise the swipe tool appears when the staff edit form is
      // visible.
      if(m_fMixrTracks) {
        AddTool(5, 52);
        if(m_fTrkNotesVisible) {
          AddTool(6, iImg);
        }
      }
      else {  // Maybe the pane is being used for something else
        if(TrkStaff.IsEditFormVisible()) {
          AddTool(6, iImg);
        }
      }
      // The automation toggle needs both a registered addin handler and page 1 being active.
      if(AddinMgr.g_handlerPmix != null && PageMgr.PageActive() == 1) {
        AddTool(9, 50);
      }
      AddTool(10, 51);

      // After sizing the toolbar, the big position label is right-aligned 5 scaled units from the
      // client edge. It is shown only when its left edge clears the toolbar's right edge and
      // register bit 78 is clear.
      UiCtrl.SetCtrlWidth(PictToolbar, MDI.ScaleX(m_cToolsVisible*34));
      // Adjust where we show the big position
      cx = UiCtrl.ClientWidth(this) - UiCtrl.GetCtrlWidth(LabelBigPos);
      LabelBigPos.Left = cx - MDI.ScaleX(5);
      if(LabelBigPos.Left > PictToolbar.Bounds.Right && !RegUtilAs.TestRegBit(78)) { // :poswnd
        m_fBigPosVisible = true;
        UiCtrl.SetCtrlCaption(LabelBigPos, LabelPosText.Text);
      }
      else {
        m_fBigPosVisible = false;
      }
      LabelBigPos.Visible = m_fBigPosVisible;
      // Invalidating makes PictToolbar_Paint redraw every slot at the new size.
      size = MDI.ScaleSize(m_cToolsVisible*34, 34);

      PictToolbar.Size = size;
      PictToolbar.Invalidate();

      m_maskUpdate1 &= ~4096;
      Profile.FuncExit(Profile.Func.DO_UPDATE_TOOLBAR);
      return;

    }

    private void ComboCueList_DoubleClick(Object sender, EventArgs e)
    {
      // Jumps to the tick position stored as the selected cue's item data.
      PosMgr.SetPosTicks(UiCtrl.ItemDataOfSelectedIndex(ComboCueList));
    }

    private void ComboCueList_SelectedIndexChanged(Object sender, EventArgs e)
    {
      // m_fIgnoreCueClick lets code that changes the selection itself suppress the jump.
      if(!m_fIgnoreCueClick) {
        MDI.UpdateAllInvalidRegions();  // make sure we see all the sync flashing
        MidiEvent ev;
        int ticks;
        int i;

        ticks = 0;
        i = ComboCueList.SelectedIndex;
        // Without a valid selection the position becomes tick 0. When an event matches the cue's
        // name, its ticks take precedence over the stored item data.
        if(i >= 0 && i < ComboCueList.Items.Count) {
          ticks = UiCtrl.ItemDataOfSelectedIndex(ComboCueList);
          if((ev = EventOfCueName(ComboCueList.Items[i].ToString())) != null) {
            int msec;

            ticks = ev.GetTicks(out msec);
          }
        }
        PosMgr.SetPosTicksFlags(ticks, 1);
      }
    }

    /// <summary>
    /// Uses strict comparisons, so a point exactly on the control's edge counts as outside.
    /// </summary>
    private bool IsCtrlAt(
        Control ctrl,
        int  x,
        int  y)
    {
      int left;

      left = ctrl.Left;
      return x > left && x < ctrl.Right && y > ctrl.Top && y < ctrl.Bottom;
    }

    private bool IsCtrlNear(
        Control ctrl,
        int  x,
        int  y)
    {
      // Same test as IsCtrlAt, with the bounds widened by 2 pixels on every side.
      int borderAccountForSkew = 2;
      return x > ctrl.Left - borderAccountForSkew &&
             x < ctrl.Right + borderAccountForSkew &&
             y > ctrl.Top - borderAccountForSkew &&
             y < ctrl.Bottom + borderAccountForSkew;
    }

    /// <summary>
    /// Opens a chooser that depends on track kind. Kind 2 shows the wave-input combo over mixer
    /// column 4 at the track's row. Kind 3 goes to the audio channel prompt, and every other kind
    /// gets the bank/program prompt. The mixer is repainted afterwards in every case.
    /// </summary>
    private void PromptTrackSynth(int  iTrack)
    {
      int iKind;
      int ym;
      int col;
      int iPort;

      iKind = TrkUtil.TrackKind(iTrack);
      if(iKind == 2) {
        Wvm.FillWavePortInCombo(ComboListBox, 3);
        UiCtrl.SetComboBoxDropdownWidth(ComboListBox);
        // The track's input device index is offset by one, so index -1 becomes 0 and index 0
        // becomes 1.
        iPort = TrkUtil.TrackWaveDevIn(iTrack) + 1;
        col = MixrPict.Left + m_rgColMixr[4].left;
        ComboListBox.Left = col;
        UiCtrl.SetCtrlWidth(ComboListBox, MDI.ScaleX(130));
        ym = YofTrack(iTrack);
        // The drop-down is placed 84 scaled units below the track row's y.
        ComboListBoxShow(2, iTrack, iPort, ym + MDI.ScaleY(84));
      }
      else if(iKind == 3) {
        RewireUtil.PromptAudioChanDevBus(iTrack);
      }
      else {
        PromptTrackSynthBankProgOverMixr(iTrack);
      }
      InvalidateMixrPict();
    }

    private void PromptTrackSynthBankProgOverMixr(int  iTrack)
    {
      int x;

      x = m_rgColMixr[4].left;
      // The prompt is anchored at mixer column 4's left edge in form coordinates, moved 4 pixels
      // left.
      SynthMgr.PromptTrackSynthBankProg(iTrack, MixrPict.Top + YofTrack(iTrack), x + MixrPict.Left - 4);
    }

    /// <summary>
    /// Shows or hides the notes pane, which is mixer column 11. Editing is enabled only on page 0;
    /// on other pages the selection is cleared. Showing the pane splits column 10's width into a
    /// 10-unit column 10 plus column 11. Hiding merges column 11 back into column 10.
    /// </summary>
    private void TrkNotesView(bool fView)
    {
      int cx;
      short sw;
      int dx;

      // Erases the inverted cursor before hiding, so no stray line remains.
      if(!fView)
        TrkNotesShowCursor(null, false);
      if(PageMgr.PageActive() == 0) {
        if(fView) {
          TrkNotesShowCursor(null, false);
          SetEditFocus();
        }
        m_fTrkNotesEditMenuEnabled = fView;
      }
      else {
        m_fTrkNotesEditMenuEnabled = false;
        TrkNotesSelClear();
      }
      CheckAutoScale.Visible = m_fTrkNotesEditMenuEnabled;
      // Continues when register bit 10 no longer agrees with m_fTrkNotesVisible, or when the edit
      // state differs from the requested view. For example, the bit set while the pane is visible
      // means hide.
      if((RegUtilAs.TestRegBit(10)?1:0) != (m_fTrkNotesVisible?0:1)
      ||  m_fTrkNotesEditMenuEnabled != fView) {
        // View is changing
        if(m_fTrkNotesVisible != fView) {
          // The toolbar is rebuilt because the swipe tool depends on the pane's visibility.
          UpdateToolbar();  // :tool
          m_fTrkNotesVisible = fView;
        }
        if(!RegUtilAs.TestRegBit(10)) {
          // Showing notes pane
          if(m_cColsMixr != 12 || m_rgColMixr[11].width < MDI.ScaleX(33)) {
            m_cColsMixr = 12;
            cx = MDI.ScaleX(10);
            if(m_rgColMixr[10].width > cx) {
              dx = m_rgColMixr[10].width - cx;
              m_rgColMixr[11].width = (short)dx;
              m_rgColMixr[10].width = (short)cx;
            }
          }
        }
        else {
          // Hiding adds column 11's width to column 10 and zeroes it, so the total stays the same.
          // For example, 10 + 190 gives 200.
          m_cColsMixr = 11;
          dx = m_rgColMixr[11].width;
          sw = (short)(m_rgColMixr[10].width + dx);
          m_rgColMixr[10].width = sw;
          m_rgColMixr[11].width = 0;
        }
        TrkNotesUpdatePixelTimeScale();
        TrkNotesInvalidateMixrPict();
      }
    }

    /// <summary>
    /// Derives the zoom as one 4/4 measure per 16 pixels of column 11. With 1920 ticks per measure
    /// and a 160-pixel column, the pane spans 19200 ticks at 160/19200 pixels per tick. The msec
    /// span comes from converting the right edge to msec. Both divisors are clamped to at least 1.
    /// Runs only while the pane is visible and no file format error is flagged.
    /// </summary>
    private void TrkNotesUpdatePixelTimeScale()
    {
      int cx;
      int dwidthPerLong;

      if(m_fTrkNotesVisible && !ErrMgr.FileFormatErr()) { // :test
        cx = m_rgColMixr[11].width;
        dwidthPerLong = SeqMgr.g_iTicksPerMeasure4_4 * cx / 16;
        if(dwidthPerLong <= 0)
          dwidthPerLong = 1;

        // Pixels per tick
        m_dPixelsPerTickTrkNotes = (double)cx / dwidthPerLong;

        // At this zoom level, this is how many ticks we can show
        m_ticksRightTrkNotes = m_ticksLeftTrkNotes + dwidthPerLong;

        // Same info in milliseconds
        m_msecWidthTrkNotes =
          SeqMgr.MsecOfTicksInt(m_ticksRightTrkNotes) - m_msecLeftTrkNotes;
        if(m_msecWidthTrkNotes <= 0) {
          m_msecWidthTrkNotes = 1;  // avert div by zero
        }
        m_dPixelsPerMsecTrkNotes = (double)cx / m_msecWidthTrkNotes;
      }
    }

    /// <summary>
    /// Converts mouse x to msec and ticks. With swipe enabled and playback stopped, moving right
    /// along the same MIDI track plays the notes between the last and current tick. Moving left or
    /// onto another track only resets that start point. The position is always reported through
    /// MousePosMsec.
    /// </summary>
    private void TrkNotesMouseMove(
        int  x,
        int  iTrack)
    {
      int msec;
      int ticksCur;

      msec = TrkNotesMsecOfX(x);
      ticksCur = SeqMgr.TicksOfMsec(msec);
      if(iTrack > 0 && iTrack <= g.Tracks.Count() && SynthMgr.UIEnableSwipe && !RecPlay.IsPlaying()) {
        if(TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(iTrack))) {
          if(iTrack == m_iTrackTrkNotesPrev && ticksCur > m_ticksTrkNotesPrev) {
            SynthMgr.TrackPlayNotes(iTrack, m_ticksTrkNotesPrev, ticksCur);
          }
        }
        m_iTrackTrkNotesPrev = iTrack;
        m_ticksTrkNotesPrev = ticksCur;
      }

      MousePosMsec(msec);
    }

    /// <summary>
    /// Sets the song position from x whenever editing is disabled, after a one-time warning. With
    /// editing enabled it does so only when the selection spans at most one measure, so a wider
    /// drag is kept as a selection.
    /// </summary>
    private void TrkNotesMouseUp(int  x)
    {
      if(m_fTrkNotesEditMenuEnabled == false) {
        ErrMgr.MsgOneTimeWarning(12, (int)Msg.One_Track_Time_Short);
        PosMgr.SetPosMsec(TrkNotesMsecOfX(x), false);
      }
      else if(m_ticksSelEndTrkNotes - m_ticksSelStartTrkNotes <= m_ticksPerMeasureTrkNotes) {
        PosMgr.SetPosMsec(TrkNotesMsecOfX(x), false);
      }
    }

    /// <summary>
    /// Redraws the cursor in place when the position lies inside both the msec and tick windows and
    /// fForceTop is false. Otherwise it scrolls the left edge to the position, snaps back to the
    /// grid track's measure start, recomputes the right edge and msec span, and invalidates the
    /// pane.
    /// </summary>
    private void TrkNotesUpdatePos(bool fForceTop)
    {
      int msecPos;
      int ticksPos;

      if(m_fTrkNotesVisible) {
        msecPos = PosMgr.GetPosMsecInt();
        ticksPos = PosMgr.GetPosTicks();
        // A negative position raises a debug assertion and is clamped to 0.
        if(msecPos < 0) {
          ErrMgr.DebugAssertFalseUlc(1435);
          msecPos = 0;
        }
        if(!fForceTop
        && msecPos >= m_msecLeftTrkNotes
        && msecPos < m_msecWidthTrkNotes + m_msecLeftTrkNotes
        && ticksPos >= m_ticksLeftTrkNotes && ticksPos < m_ticksRightTrkNotes) {
          TrkNotesShowCursor(null, true);
        }
        else {  // Scroll the visible window to the position
          m_msecLeftTrkNotes = msecPos;
          m_ticksLeftTrkNotes = SeqMgr.TicksOfMsec(m_msecLeftTrkNotes);
          // If one track is expanded, align its measure start on this time.
          if(m_iTrackMeasureGridTrkNotes > SeqMgr.g_fHideTrack1) {
            // Make sure the pos cursor is always visible
            if(ticksPos < m_ticksLeftTrkNotes) {
              m_ticksLeftTrkNotes = ticksPos;
            }
            // Back up to make sure we're at a logical measure start on that one track.
            m_ticksLeftTrkNotes = TrkUtil.TrackMeasureStart(m_iTrackMeasureGridTrkNotes, m_ticksLeftTrkNotes);
            m_msecLeftTrkNotes = SeqMgr.MsecOfTicksInt(m_ticksLeftTrkNotes);
          }
          int cx;
          int dwidthPerLong;

          cx = m_rgColMixr[11].width;
          // Same zoom formula as TrkNotesUpdatePixelTimeScale. Because the column width is
          // unchanged, the pixels-per-tick ratio still holds and only the edges move.
          dwidthPerLong = SeqMgr.g_iTicksPerMeasure4_4 * cx / 16;
          // At this zoom level, this is how many ticks we can show
          m_ticksRightTrkNotes = m_ticksLeftTrkNotes + dwidthPerLong;
          m_msecWidthTrkNotes =
            SeqMgr.MsecOfTicksInt(m_ticksRightTrkNotes) - m_msecLeftTrkNotes;
          TrkNotesInvalidateTrack(-1); // :invalidate
          TrkNotesInvalidateAudioTracks();
        }
      }
    }

    /// <summary>
    /// Does nothing while the pane is hidden.
    /// </summary>
    private void TrkNotesInvalidateMixrPict()
    {
      if(m_fTrkNotesVisible) {
        TrkNotesInvalidateAudioTracks();
        TrkNotesInvalidateTrack(-1); // :invalidate
      }
    }

    /// <summary>
    /// Draws the position cursor as a narrow inverted strip. Inverting again erases it, so the old
    /// strip at m_xTrkNotesCursorOld is inverted first; 0 there means none is drawn. Nothing is
    /// drawn while editing is enabled and a selection end is set.
    /// </summary>
    private void TrkNotesShowCursor(
        Graphics canvasMixrPict,
        bool  fShow)
    {
      int x;
      int msecPos;
      int yt;
      int yb;

      if(m_fTrkNotesVisible && m_rgColMixr[11].width > 0) {
        if(m_fTrkNotesEditMenuEnabled == false || m_ticksSelEndTrkNotes == -1) {
          if(m_msecWidthTrkNotes != 0) {
            // The strip runs from just below the header row to 4 pixels above the picture's
            // bottom.
            yt = m_cyPerRowMixr + 2;
            yb = MixrPict.Height - 4;
            if(m_xTrkNotesCursorOld != 0) {
              if(canvasMixrPict == null)
                UiDraw.InvertRect(MixrPict, m_xTrkNotesCursorOld-1, yt, m_xTrkNotesCursorOld+1, yb);
              else
                UiDraw.InvertRect(canvasMixrPict, m_xTrkNotesCursorOld-1, yt, m_xTrkNotesCursorOld+1, yb);
              m_xTrkNotesCursorOld = 0;
            }
            if(fShow) {
              msecPos = PosMgr.GetPosMsecInt();
              if(msecPos >= m_msecLeftTrkNotes &&
                 msecPos <= m_msecLeftTrkNotes + m_msecWidthTrkNotes && m_msecWidthTrkNotes > 0) {
                // When the active track is kind 2, x comes from msec; otherwise it comes from
                // ticks. This matches how each kind's notes are laid out.
                if(m_iKindTrackActive == 2) {
                  x = TrkNotesXofMsec(msecPos);
                }
                else {
                  x = TrkNotesXofTicks(PosMgr.GetPosTicks());
                }
                // The cursor is drawn only at or right of the pane's left edge and where x fits a
                // signed 16-bit value.
                if(x >= m_rgColMixr[11].left && x <= 32767) {
                  if(canvasMixrPict == null)
                    UiDraw.InvertRect(MixrPict, x-1, yt, x+1, yb);
                  else
                    UiDraw.InvertRect(canvasMixrPict, x-1, yt, x+1, yb);
                  m_xTrkNotesCursorOld = x;
                }
              }
            }
          }
        }
      }
    }


    /// <summary>
    /// An index of -1 gives the whole pane's rectangle, the same rectangle TrkNotesDraw uses as its
    /// clip.
    /// </summary>
    private void TrkNotesInvalidateTrack(int  iTrack)
    {
      Rectangle rcTrack;

      rcTrack = TrkNotesRectOfTrack(iTrack);
      MixrPict.Invalidate(rcTrack, false);
    }

    /// <summary>
    /// Fills each visible track row with the active or inactive background, then draws audio rows
    /// or MIDI rows. The first MIDI row drawn becomes the measure-grid track, which sets ticks per
    /// measure and the header. Then come the cursor, measure lines and the selection highlight.
    /// </summary>
    private void TrkNotesDraw(
        Graphics canvasMixrPict,
        Rectangle rcUpdate)
    {
      int iTrack;
      int iKindTrack;
      Rectangle rcTrack;
      Brush br;
      Rectangle rcClip;
      bool fSelHilitedOld;
      int ticks;
      int measureStart;
      int x;

      if(g.State() != g.GSTATE_Running)
        return;
      // The scale is computed here if it has not been set yet.
      if(m_dPixelsPerTickTrkNotes <= 0)
        TrkNotesUpdatePixelTimeScale();  // Just in case
      // The old highlight state is saved and cleared because this paint overwrites the highlighted
      // area. TrkNotesSelHilite receives the old state.
      fSelHilitedOld = m_fSelHilitedTrkNotes;
      m_fSelHilitedTrkNotes = false;  // We're painting the sel region

      // Clip the update area against the pane's r.h.s. marker & other tracks' boundaries
      rcClip = TrkNotesRectOfTrack(-1);  // :invalidate
      rcClip.Intersect(rcUpdate);
      if(!rcClip.IsEmpty) {
        if(m_fTrkNotesVisible && m_fMixrTracks) {
          TrkNotesShowCursor(canvasMixrPict, false);
          if(m_iTrackTopMixr != -1) {
            // Draw the notes for each track
            m_iTrackMeasureGridTrkNotes = -1;  // No measure grid yet.
            for(iTrack = m_iTrackTopMixr; iTrack < m_iTrackTopMixr + m_cTracksInMixrPict; ++iTrack) {
              rcTrack = TrkNotesRectOfTrack(iTrack);
              rcClip = rcTrack;
              if(rcUpdate.IntersectsWith(rcTrack)) {
                // Fill background for track
                if(iTrack == m_iTrackActive) {
                  br = m_brBgActiveTrack;
                }
                else {
                  br = m_brBgInactiveTrack;
                }
                // Fill a little extra, to hide the leftmost portion of notes under the sliding mixr
                canvasMixrPict.FillRectangle(br, rcTrack.Left - 3, rcTrack.Top,
                  rcTrack.Width + 3, m_cyPerRowMixr);
                iKindTrack = TrkUtil.TrackKind(iTrack);
                // Audio tracks use different rendering.
                if(iKindTrack == 2) {
                  TrkNotesAudioDraw(canvasMixrPict, iTrack, rcClip);
                }
                else if(iKindTrack != 3) {
                  // Only the first MIDI track in the visible rows becomes the grid track.
                  if(m_iTrackMeasureGridTrkNotes == -1) {
                    m_iTrackMeasureGridTrkNotes = iTrack;
                  }
                  TrkNotesMidiDraw(canvasMixrPict, iTrack, rcClip);
                  if(m_iTrackMeasureGridTrkNotes == iTrack) {
                    measureStart = TrkUtil.TrackMeasureStart(m_iTrackMeasureGridTrkNotes,
                      m_ticksLeftTrkNotes);
                    m_ticksPerMeasureTrkNotes = TrkUtil.TrackTicksPerMeasure(m_iTrackMeasureGridTrkNotes, measureStart);
                    TrkNotesHdrDraw(canvasMixrPict);
                  }
                }
              }
            }
          }
          // Paint the measure numbers *after* the top track has been identified
          if(m_iTrackMeasureGridTrkNotes < SeqMgr.g_fHideTrack1) {
            TrkNotesHdrDraw(canvasMixrPict);
          }
          // Draw cursor after painting so it looks correct when a measure line's erased
          TrkNotesShowCursor(canvasMixrPict, true);
          // Draw the vertical beat lines
          if(m_iTrackMeasureGridTrkNotes != -1) {
            int xRight;
            int xPrev;

            // Lines start one measure after the left edge and repeat every measure until the right
            // edge. They stop early when a line falls left of rcClip. Despite their names, xPrev
            // and x hold the top and bottom y of each line.
            ticks = m_ticksLeftTrkNotes;
            xPrev = YofTrack(m_iTrackTopMixr);
            x = MixrPict.Height - 3;
            ticks += TrkNotesTicksPerMeasure();
            for(; ticks < m_ticksRightTrkNotes; ) {
              // Don't draw off pane
              xRight = TrkNotesXofTicks(ticks);
              if(xRight < rcClip.Left)  // still not in clip rectangle
                break;
              canvasMixrPict.DrawLine(Pens.Gray, xRight, xPrev, xRight, x);
              ticks += TrkNotesTicksPerMeasure();
            }
          }
        }

        // Invert the selected region
        TrkNotesSelHilite(canvasMixrPict, fSelHilitedOld);
      }
    }

    /// <summary>
    /// Paints a light gray header strip. With a grid track and a known measure length it labels
    /// measures from that track's time signature; otherwise it prints the left edge's absolute
    /// time.
    /// </summary>
    private void TrkNotesHdrDraw(Graphics canvasMixrPict)
    {
      int ticks;
      int x;

      ticks = m_ticksLeftTrkNotes;
      x = TrkNotesXofTicks(ticks) - 2;
      canvasMixrPict.FillRectangle(System.Drawing.Brushes.LightGray, x, 2,
        UiCtrl.GetCtrlWidth(MixrPict) - 4, m_cyPerRowMixr - 1);
      if(m_iTrackMeasureGridTrkNotes > SeqMgr.g_fHideTrack1 && m_ticksPerMeasureTrkNotes != 0) {
        int measureNumPrev;
        int denomT = 0;
        int numerT = 0;
        int ticksPerGridMarkT = 0;
        int ticksPerClockPeriodT = 0;
        int measureNum = 0;
        int xCur;

        // Starting from -1 ensures the first measure is always labelled.
        measureNumPrev = -1;  // Print logical measure numbers on first line
        xCur = TrkNotesXofTicks(ticks);
        for( ; xCur < m_rgColMixr[11].width + x; ) {
          TrkUtil.TrackTimeSig(m_iTrackMeasureGridTrkNotes, ticks,
            ref ticksPerGridMarkT, ref numerT, ref denomT,
            ref ticksPerClockPeriodT, ref measureNum);
          // Stops when TrackTimeSig returns no usable grid spacing or numerator.
          if(ticksPerGridMarkT <= 0 || numerT <= 0) {
            break;
          }
          // Makes the measure number 1-based for display.
          measureNum++;  // show in users' terms
          // Tolerate gaps
          if(measureNum <= measureNumPrev) {
            ticks = ticksPerClockPeriodT;
          }
          else if(measureNum < 10
          || (measureNum < 100 && (measureNum & 1) == 0)
          || (measureNum & 3) == 0) {
            // At high zoom levels, the numbers run into one another.
            // Show every measure up through 9, every 2nd for 10+, every 4th for 100+
            canvasMixrPict.DrawString(System.Convert.ToString(measureNum).Trim(), g.Fa.Font, System.Drawing.Brushes.Black,
              (float)xCur, 2.0f);
          }
          measureNumPrev = measureNum;
          ticks = denomT + ticks;
          xCur = TrkNotesXofTicks(ticks);
        }
      }
      else {  // show absolute time
        string  time;

        time = SeqMgr.FormatTimeOfTicks(ticks);
        canvasMixrPict.DrawString(time, g.Fa.Font, System.Drawing.Brushes.Black,
          (float)x, 2.0f);
      }
    }

    /// <summary>
    /// Draws each note-on as a short vertical mark, with pitch mapped linearly over the row height
    /// and time mapped through pixels per tick. Iterates from the first note-on at or after the
    /// left edge until an event of kind 65535 or one at or past the right edge.
    /// </summary>
    private void TrkNotesMidiDraw(
        Graphics canvasMixrPict,
        int  iTrack,
        Rectangle rcTrack)
    {
      int p1;
      MidiEvent evOn;
      evOn = null;

      // Look for the starting note on
      evOn = TrkUtil.TrackFirstNoteOnAtOrAfter(iTrack, m_ticksLeftTrkNotes, false, false);
      if(evOn != null && m_ticksRightTrkNotes > m_ticksLeftTrkNotes && m_dPixelsPerTickTrkNotes > 0) {
        int y;
        int x0;
        int x;
        double dp0;
        double dp;

        double dy;
        dy = (float)rcTrack.Height/(AsK.SCALE_LAST_NOTE-12);
        int ticks;
        if(evOn.GetTicks(out ticks) < m_ticksRightTrkNotes) {
          while(evOn.GetKind(out ticks) != 65535) {
            p1 = evOn.GetP1(out ticks);
            // Folds pitch into the row's range. Above 96 it drops by 32; below 24 it rises by 24;
            // then 24 is subtracted. For example, 100 becomes 68 then 44, and 10 becomes 34 then
            // 10.
            if(p1 > 96)
              p1 -= 32;
            p1 = p1 < 24 ? p1 + 24 : p1;
            p1 = p1 - 24;
            y = (int)(rcTrack.Bottom - p1 * dy);
            // Notes whose y falls outside the row are skipped.
            if(y >= rcTrack.Top && y <= rcTrack.Bottom) {
              dp0 = evOn.GetTicks(out ticks) - m_ticksLeftTrkNotes;
              dp = m_dPixelsPerTickTrkNotes * dp0;
              x0 = (int)(rcTrack.Left + dp);
              if(x0 <= rcTrack.Right) {
                x = x0 + 2;
                canvasMixrPict.DrawLine(Pens.Black, x, y, x, y+2);
              }
            }
            TrkUtil.EvAdvanceToNext(ref evOn, 36864);
            if(evOn.GetTicks(out ticks) >= m_ticksRightTrkNotes)
              break;
          }
        }
      }
    }

    /// <summary>
    /// The inverse of TrkNotesXofMsec: pixels from column 11's left edge are divided by pixels per
    /// msec and added to the left msec. For example, x 150, left edge 100, ratio 0.5 and left 2000
    /// give 2100.
    /// </summary>
    private int TrkNotesMsecOfX(int x)
    {
      double dp;

      if(m_dPixelsPerMsecTrkNotes <= 0)
        m_dPixelsPerMsecTrkNotes = 1;
      dp = x - m_rgColMixr[11].left;
      x = (int)(dp / m_dPixelsPerMsecTrkNotes);
      x = m_msecLeftTrkNotes + x;
      return x;
    }

    /// <summary>
    /// Times before the left edge are clamped to the pane's left edge. There is no clamp on the
    /// right.
    /// </summary>
    private int TrkNotesXofMsec(int msec)
    {
      double dx;

      if(msec < m_msecLeftTrkNotes)
        msec = m_msecLeftTrkNotes;

      dx = msec - m_msecLeftTrkNotes;
      return (int)(m_dPixelsPerMsecTrkNotes * dx) + m_rgColMixr[11].left;
    }

    /// <summary>
    /// Not clamped, so ticks before the left edge give an x left of the pane.
    /// </summary>
    private int TrkNotesXofTicks(int ticks)
    {
      double dx;

      dx = ticks - m_ticksLeftTrkNotes;
      return (int)(m_dPixelsPerTickTrkNotes * dx) + m_rgColMixr[11].left;
    }
  }
}
