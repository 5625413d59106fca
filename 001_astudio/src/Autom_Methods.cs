/*
 * Implements the automation view's behaviour: choosing and laying out lanes, mapping pixel columns
 * to song time, saving edits back to tracks, and routing scroll, slider and picture events to the
 * lane objects. In mixer mode (m_fMixerAutomation) the view shows as many lanes as the height
 * allows and saves each in slots 0..7. Otherwise it keeps one lane, saved in slot 8 plus the track
 * kind. The time path runs from PosScroll and XZoomScroll through PosScroll_ValueChanged and
 * SetTimeScale to SetTimeOfX, which fills m_rgTimeOfX; XofTime and TimeOfX then convert in both
 * directions. Work is deferred through m_flagsUpdate bits and applied by SetTimeScale or OnPaint.
 * Flush runs before lanes are released or rescaled, so edits made under the old mapping are
 * written first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;
using asUiCtrls;

namespace astudio
{
  partial class Autom
  {
	/// <summary>
	/// Returns the form currently shown, or null when none is.
	/// </summary>
	static public Autom Active ( )
      {
      return m_pformActive ;
      }

 	public bool FMixerAutomation ( )
      {
      return m_fMixerAutomation ;
      }

 	/// <summary>
 	/// There is no bounds check here; callers pass a lane index from 0 to 7.
 	/// </summary>
 	public PictureBox GetPict ( int  iCtrl )
      {
      return m_rgPict [ iCtrl ] ;
      }

 	public Button GetCtrlBtn ( int  iCtrl )
      {
      return m_rgCtrlBtn [ iCtrl ] ;
      }

 	/// <summary>
 	/// Creates the small font lazily by cloning the attributes and setting size 7. It is cached
 	/// until a destructive refresh in ShowHide disposes it.
 	/// </summary>
 	public Font FontSmallText ( )
      {
      if ( ( object ) m_faSmallText == null )
          {
          IFontAttrs fa = g . Fa . Clone ( ) ;
          m_faSmallText = fa ;
          fa . Size = ( float ) 7 ;
          } // endif // not yet

      return m_faSmallText . Font ;
      }

 	static public bool IsViewMixerAutomationActive ( )
      {
      if ( ( object ) m_pformActive != null )
          return m_pformActive . FMixerAutomation ( ) ;

      return false ;
      }

 	/// <summary>
 	/// Static, so it can run with no form shown. Lanes in the active form that use the removed
 	/// effect are reset, and matching saved slots are cleared, so later layouts do not restore
 	/// them.
 	/// </summary>
 	static public void NotifyEffRemoved ( int  iEffp )
      {
      int iCtrl, cCtrl ;
      Autom pformActivep ;

      pformActivep = Autom . Active ( ) ;
      if ( ( object ) pformActivep != null )
          {
          for ( cCtrl = 0 ; cCtrl < pformActivep . m_cCtrl ; cCtrl ++ )
              {
              ViewAutom pcontrolp = pformActivep . m_rgCtrl [ cCtrl ] ;
              if ( pcontrolp . GetEffp ( ) == iEffp )
                  pcontrolp . SetTrackOrLoop ( - 1 , - 1 , - 1 , - 1 , false) ;
              } // endfor // each control in active form
          } // endif active form
      // All twelve slots are scanned, covering both the mixer lanes and the per-kind slots of the
      // single-lane view.
      if ( m_rgCtrlSave != null )
          {
          for ( iCtrl = 0 ; iCtrl < 12 ; iCtrl ++ )
              {
              if ( m_rgCtrlSave [ iCtrl ] . iEffp == iEffp )
                  {
                  m_rgCtrlSave [ iCtrl ] . iTrackSave = - 1 ;
                  m_rgCtrlSave [ iCtrl ] . iEffp = - 1 ;
                  m_rgCtrlSave [ iCtrl ] . iParam = - 1 ;
                  } // endif
              } // endfor
          } // endif
      }

	/// <summary>
	/// Flag bits are handled in this order: show (2), post create (8), flush (128), hide (32) and
	/// destructive refresh (64). Several may be combined in one call, and it always returns true.
	/// </summary>
	public  override bool ShowHide (int flags)
      {
      Profile . FuncEnter ( 70 , flags ) ;
      if ( ( flags & 2 ) != 0 )
          {
          // The form registers as active first, so static queries made during the rest of the show
          // see this form.
          m_pformActive = this ;
          RangeMinText . Font = FontSmallText ( );
          RangeMaxText . Font = FontSmallText ( );
          if ( m_fMixerAutomation )
              {
              MDI . ViewMenuCheck ( g . MDI . ViewMenu_MixerAutomation );
              SynthMgr . SetMidiHandlerDefault ( );
              g . MDI. SetFocusCutCopy (7 , 0 , MDI. EDMASK_Undo );
            } // endif automation
        // The zoom is recomputed only on the first show after construction or FileNew.
        if ( m_fDefaultZoomNextShow )
            {
            DefaultZoom ( );
            m_fDefaultZoomNextShow = false ;
            } // endif
        LayoutControls ( false ) ;
        LabelXZoom . Visible = m_fMixerAutomation ;
        XZoomScroll . Visible =m_fMixerAutomation ;
        // The position label and scroll bar appear only in mixer mode, and only when zoomed in; at
        // zoom 0 the whole song is shown.
        if ( m_fMixerAutomation && XZoomScroll . Value > 0 )
        LabelPos . Visible = true ;
        else
        LabelPos . Visible = false ;
        if ( m_fMixerAutomation && XZoomScroll . Value > 0 )
        PosScroll . Visible = true ;
        else
        PosScroll . Visible = false ;
        // Resetting these trackers makes the next mouse move rebuild the value readout and range
        // boxes from scratch.
        m_iCtrlValShownPrev = - 1 ;
        m_iCtrlListbox = - 1 ;
        m_iCtrlRange = - 1 ;
        m_fIgnoreEvents = false ;
        SetViewWindowCaption ( );
        PageMgr . ShowFormFlickerFree ( this ) ;
        Core . UpdateAutom ( ) ;
        } // endif show

      if ( ( flags & 8 ) != 0 )
        {
        ShowSliderTip ( );
        } // endif post create

      if ( ( flags & 128 ) != 0 )
          {
          // Is possible to do on Hide
          Flush ( );
          } // endif

      if ( ( flags & 32 ) != 0 )
        {
        // When the state check passes, which the code marks as the end of a run, lanes are flushed
        // and released before the active form is cleared.
        if ( g . State ( ) < 3 )
            {
            // End of Run
            ListBoxHide ( );
            FlushAndReleaseControls ( );
            } // endif stop
        m_pformActive = null ;
        } // endif hide

      if ( ( flags & 64 ) != 0 )
        {
        // Destructive Refresh
      base . Hide ( ) ;
        // The cached font is disposed and cleared, so the next FontSmallText call creates it
        // again.
        IDisposable pt = ( object ) m_faSmallText as IDisposable ;
        if ( pt != null )
            pt . Dispose ( ) ;
        m_faSmallText = null ;
        if ( m_fMixerAutomation )
            {
            SynthMgr . SetMidiHandlerDefault ( );
            } // endif
        } // endif destructive

      Profile . FuncExit ( 70 ) ;
      return true ;
      } // end of ShowHide

 	/// <summary>
 	/// Acts only in the single-lane view with exactly one lane. The saved slot for the track's kind
 	/// is reused when it remembers this same track. For example, an audio track (kind 2) uses slot
 	/// 10. If slot 10 holds another track, iEffp and iParam become -1 and the audio default
 	/// parameter is used. If it holds this track with no effect and parameter 5, 5 becomes the new
 	/// audio default.
 	/// </summary>
 	public override void SetTrackOrLoop ( int  iTrackOrLoop )
      {
      int iParam = 0 ;
      int iTrackSave, iCtrlSaveFromTrack ;
      int iEffp = 0 ;
      int iKind ;
      int iMidiAutomation = - 1 ;

      if ( ! m_fMixerAutomation )
        {
        if ( m_cCtrl != 1 )
            return ;

        if ( m_rgCtrl [ 0 ] == null )
            {
            ErrMgr . DebugAssertFalseUlc ( 1183 ) ;
            return ;
            } // endif sanity
        // When there is no saved track, iEffp and iParam keep their initial 0 and are passed on
        // unchanged.
        iTrackSave = LoopMgr . ITrackSaveOfITrackOrLoop ( iTrackOrLoop ) ;
        if ( iTrackSave != - 1 )
            {
            iKind = TrkUtil . TrackKind ( iTrackSave ) ;
            iCtrlSaveFromTrack = iKind + 8 ;
            if ( iTrackSave == m_rgCtrlSave [ iCtrlSaveFromTrack ] . iTrackSave )
                {
                iEffp = m_rgCtrlSave [ iCtrlSaveFromTrack ] . iEffp ;
                iParam = m_rgCtrlSave [ iCtrlSaveFromTrack ] . iParam ;
                iMidiAutomation = m_rgCtrlSave [ iCtrlSaveFromTrack ] . iMidiAutomation ;
                } // endif
            else
                {
                iEffp = - 1 ;
                iParam = - 1 ;
                } // endif
            if ( iEffp == - 1 )
                {
                if ( iParam == - 1 )
                    {
                    // New Record
                    if ( iKind == 2 )
                        iParam = m_iParamAudioDefault ;
                    else
                        iParam = m_iParamMidiDefault ;
                    }
                else
                    {
                    // Edit of existing controller: set parameter as default
                    if ( iKind == 2 )
                        m_iParamAudioDefault = iParam ;
                    else
                        m_iParamMidiDefault = iParam ;
                    } // endif
                } // endif
            } // endif (iTrackSave != -1)

        // The lane is retargeted even when the track lookup failed; the final false argument is
        // the same one used by every call in this file.
        m_rgCtrl [ 0 ] . SetTrackOrLoop ( iTrackOrLoop , iEffp , iParam , iMidiAutomation , false) ;
        } // endif
      return ;
      } // end of SetTrackOrLoop

	// set up the view automation control ranges and extents
 	public void AddCtrl ( int  iTrackOrLoop )
      {
      int iCtrlSaveFromTrack, iEffp, iMidiAutomation ;
      int iParam = - 1 ;
      int iKind, iTrackSave, cCtrlMax ;
      int iCtrlPrev ;
      bool fLineMode ;

      // Nothing is added unless the mixer add-in handler exists.
      if ( ( object ) AddinMgr . g_handlerPmix == null )
        return;

      // A single lane already showing this track is left alone. Any other single lane is flushed
      // and released first, so with one lane the result is a replacement. With any other count,
      // the new lane is appended.
      if ( m_cCtrl == 1 )
        {
        ViewAutom pviewAuto = m_rgCtrl [ 0 ] ;
        if ( pviewAuto != null && iTrackOrLoop == pviewAuto . GetTrackOrLoop ( ) )
            {
            // Already active
            return ;
            } // endif already active
        FlushAndReleaseControls ( ) ;
        } // endif we have a control already
    // Setting both values to -1 forces the next SetTimeScale and SetTimeOfX to rebuild the column
    // mapping.
    m_timeStart = - 1 ;
    m_xLeftGraph = - 1 ;
    iTrackSave = LoopMgr . ITrackSaveOfITrackOrLoop ( iTrackOrLoop ) ;
      iKind = TrkUtil . TrackKind ( iTrackSave ) ;
    iCtrlSaveFromTrack = iKind + 8 ;
    if ( iTrackSave == m_rgCtrlSave [ iCtrlSaveFromTrack ] . iTrackSave )
        {
        iEffp = m_rgCtrlSave [ iCtrlSaveFromTrack ] . iEffp ;
        iParam = m_rgCtrlSave [ iCtrlSaveFromTrack ] . iParam ;
        iMidiAutomation = m_rgCtrlSave [ iCtrlSaveFromTrack ] . iMidiAutomation ;
        fLineMode = m_rgCtrlSave [ iCtrlSaveFromTrack ] . fLineMode ;
        } // endif
    else
        {
        // We dont know it
        iEffp = - 1 ;
        iMidiAutomation = - 1 ;
        fLineMode = true ;
        } // endif we dont know it
    // Without an effect, the parameter always comes from IParamDefault, even if the slot saved
    // one. This picks the first candidate not already used by a live lane.
    if ( iEffp == - 1 )
        {
        // not effect param
        iParam = IParamDefault ( iTrackSave , - 1 ) ;
        } // endif
    AddCtrlFast ( iTrackOrLoop , iEffp , iParam , iMidiAutomation ) ;
    // Set to do line
    if ( fLineMode )
        {
        // AddCtrlFast has already incremented m_cCtrl, so m_cCtrl - 1 is the lane just added. Bit
        // value 2 in its flags marks line mode, which Flush reads back.
        cCtrlMax = m_cCtrl ;
        if ( cCtrlMax > 0 )
            {
            iCtrlPrev = cCtrlMax - 1 ;
            ViewAutom pviewAuto = m_rgCtrl [ iCtrlPrev ] ;
            if ( pviewAuto != null )
                {
                pviewAuto . SetFlags ( pviewAuto . GetFlags ( ) | 2 ) ;
                } // endif
            } // endif
        } // endif do Line Mode
    // Resizes the form to fit the new lane count.
    SetMyHeight ( );
    return ;
    } // end of AddCtrl

 	/// <summary>
 	/// Returns 0 with no lanes and 59 once there is at least one.
 	/// </summary>
 	public int MinLeftExtent ( )
      {
      int xMinLeft ;
      if ( m_cCtrl <= 0 )
        {
        xMinLeft = 0 ;
        } // endif no controls
      else
        {
        xMinLeft = 59 ;
        } // endif we have at least one control
      return xMinLeft ;
      } // end of MinLeftExtent

	// set the left time graph extant (in pixels)
 	public void SetDataExtent ( int  xLeftGraphPixels , int  xRightGraphPixels )
      {
      // In mixer mode the first button copies the second button's width. In the single view it
      // fills the left strip, minus 4 pixels.
      if ( m_fMixerAutomation )
        {
        m_rgCtrlBtn [ 0 ] . Width = m_rgCtrlBtn [ 1 ] . Width ;
        }
      else
        {
        m_rgCtrlBtn [ 0 ] . Width = xLeftGraphPixels - 4 ;
        } // endif mixer automation is shown
      UiCtrl . SetCtrlCaption ( m_rgCtrlBtn [ 0 ] , "Control" ) ;
      // Only a real change of extents resizes the time array and refreshes the lanes. In the
      // single view, only the left strip up to the graph is invalidated.
      if ( ( m_xLeftGraph != xLeftGraphPixels ) ||
            ( m_xRightGraph != xRightGraphPixels ) )
            {
            m_xLeftGraph = xLeftGraphPixels ;
            m_xRightGraph = xRightGraphPixels ;
            AllocTimeArray ( ) ;
            RefreshCtrls ( true ) ;
            if ( !m_fMixerAutomation )
                {
                Rectangle clientRectangle = base . ClientRectangle ;
                Rectangle invalidateRectangle = new Rectangle ( 0 , 0 , xLeftGraphPixels , clientRectangle . Height ) ;
                base . Invalidate ( invalidateRectangle ) ; // if floating we dont want it to be painted
                } // endif
            } // endif graph extents have changed
      return ;
      } // end of SetDataExtent

 	public void SetTimeScale ( int  timebase , int  timeStart , int  timeEnd )
      {
      int iCtrl ;
      int iTrackSave ;
      int height ;
      int width ;
      Graphics canvas = null ;

      // Edits are written back under the old mapping before it changes.
      Flush ( );
      // Passing (-1, -1) means "change only the timebase". It returns early when the timebase is
      // unchanged; otherwise the window becomes 0..0.
      if ( ( timeStart == - 1 ) && ( timeEnd == - 1 ) )
          {
          if ( timebase == m_timebase )
              return ;
          timeStart = 0 ;
          timeEnd = 0 ;
          } // endif
      // Rescaling needs at least one lane and some change in the timebase, start or end.
      if ( m_cCtrl > 0 &&
            ( timebase != m_timebase ||
            m_timeStart != timeStart ||
            m_timeEnd != timeEnd ) )
        {
        m_timebase = timebase ;
        m_timeStart = timeStart ;
        m_timeEnd = timeEnd ;
        AllocTimeArray ( ) ;
        ViewAutom pcontrol = m_rgCtrl [ 0 ] ;
        if ( pcontrol == null )
            {
            ErrMgr . DebugAssertFalseUlc ( 1683 ) ;
            return ;
            } // endif sanity
        iTrackSave = pcontrol . GetTrackSave ( ) ;
        // The start point is set only for a real track, and only when page 11 is visible, the
        // track kind is not 0, or mixer mode is on. Otherwise m_rgTimeOfX keeps its previous left
        // point.
        if ( iTrackSave > 0 )
            {
            if ( PageMgr . IsFormVisible ( 11 ) || TrkUtil . TrackKind ( iTrackSave ) != 0 ||
                    m_fMixerAutomation )
                {
                SetTimeOfX ( timeStart , m_xLeftGraph ) ;
                } // endif we are track
            } // endif actual track
        // Each picture box gets a bitmap as wide as the graph and 86 pixels high. A bitmap is
        // replaced when the width differs, and the Graphics is created at most once and then
        // disposed.
        canvas = null ;
        width = m_xRightGraph - m_xLeftGraph ;
        for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
            {
            PictureBox pictControl = m_rgPict [ iCtrl ] ;
            if ( pictControl . Image != null )
                {
                if ( pictControl . Image . Width != width )
                    {
                    pictControl . Image = null ;
                    } // endif
                } // endif image exists
            if ( pictControl . Image == null )
                {
                height = 86 ;
                if ( ( object ) canvas == null )
                    {
                    canvas = base . CreateGraphics ( ) ;
                    } // endif
                pictControl . Image = new Bitmap ( width , height , canvas ) ;
                } // endif need an image
            } // endfor // each possible change (controller)
        if ( ( object ) canvas != null )
            {
            canvas . Dispose ( ) ;
            } // endif
        // m_xRightGraph - 1 maps to column m_cData - 1, the last valid index. This call
        // interpolates every column from the start point up to it.
        SetTimeOfX ( timeEnd , m_xRightGraph - 1 ) ;
        // The lane redraw is deferred; the check just below runs it at once.
        m_flagsUpdate |= FUPDATE_RefreshCtrls ;
        } // endif
      // Applies any copy requested by SetTimeOfX when a column changed in the single view, then
      // repaints the form.
      if ( ( m_flagsUpdate & FUPDATE_CopyDataFromTrack ) != 0 )
        {
        // copy data from track
        CopyDataFromTrack ( ) ;
        PageMgr . InvalidateWinIfVisible ( this )  ;
        } // endif
      if ( ( m_flagsUpdate & FUPDATE_RefreshCtrls ) != 0 )
        {
        RefreshCtrls ( true ) ;
        } // endif
      return ;
      } // end of SetTimeScale

 	/// <summary>
 	/// Fills m_rgTimeOfX by linear interpolation from the previous point to this one. With a left
 	/// edge of 100 and m_cData 200, calling (0,100) then (1000,299) sets column 0 to 0 and column c
 	/// to 1000*c/199. That gives column 1 = 5 and column 199 = 1000.
 	/// </summary>
 	public void SetTimeOfX ( int  ticks , int  xPixels )
      {
      int count, cPixels, xLast ;
      int ticksLast ;
      int xLeft ;

      // There is nothing to fill until AllocTimeArray has sized the array and the left edge is
      // known.
      if ( m_cData == 0 )
        return ;

      xLeft = m_xLeftGraph ;
      if ( xLeft == - 1 )
          return ;

      xPixels = xPixels - xLeft ;
      if ( xPixels < 0 )
          xPixels = 0 ;
      // Columns past the end are rejected with a debug assert rather than written.
      if ( xPixels >= m_cData )
          {
          ErrMgr . DebugAssertFalseUlc ( 1184 ) ;
          return ;
          } // endif
      // A point left of the previous one starts a fresh run from column -1. Every column up to
      // xPixels then gets this same time, because the time difference is zero.
      if ( m_xPrev > xPixels )
        {
        m_xPrev = - 1 ;
        m_ticksPrev = ticks ;
        }
      cPixels = xPixels - m_xPrev ;
      for ( count = 1 ; count <= cPixels ; count ++ )
          {
          ticksLast = m_ticksPrev ;
          // The long cast keeps the difference times the count from overflowing int before the
          // division.
          xLast = ( int ) ( ( long ) ( ticks - ticksLast ) * count / cPixels + ticksLast ) ;
          int i = count + m_xPrev ;
          if ( m_rgTimeOfX [ i ] != xLast )
              {
              m_rgTimeOfX [ i ] = xLast ;
              // Only the single view marks track data for re-copying when a column's time changes.
              if ( ! m_fMixerAutomation )
                  {
                  m_flagsUpdate |= FUPDATE_CopyDataFromTrack ;
                  } // endif
              }
          } // endfor
      // Columns to the right of this point take its time until a later call overwrites them.
      for ( count = count + m_xPrev ; count < m_cData ; count ++ )
          m_rgTimeOfX [ count ] = ticks ;
      m_xPrev = xPixels ;
      m_ticksPrev = ticks ;
      } // end of SetTimeOfX

 	/// <summary>
 	/// Returns the largest column whose time is at most timeFind; times before the first column
 	/// give 0, and times past the last column give the last index. For example, with column times
 	/// 0, 5, 10 and 15, a search for 12 narrows lo to 1 and then 2 and returns 2.
 	/// </summary>
 	public int XofTime ( int  timeFind , int  timebase )
      {
      int iXhi, iXlo, iXmid ;

      if ( m_cData <= 0 )
          return 0 ;

      // The search value is converted into the array's timebase before comparing.
      timeFind = ConvertTime ( timeFind , timebase , m_timebase ) ;

      if ( timeFind <= m_rgTimeOfX [ 0 ] )
          return 0 ;

      iXhi = m_cData - 1 ;
      if ( timeFind >= m_rgTimeOfX [ iXhi ] )
          return iXhi ;

      iXlo = 0 ;
      while ( iXlo + 1 < iXhi )
          {
          iXmid = ( iXlo + iXhi ) / 2 ;
          if ( m_rgTimeOfX [ iXmid ] > timeFind )
              {
              iXhi = iXmid ;
              } // endif
          else
              {
              iXlo = iXmid ;
              } // endif iXhi < iXmid
          } // endwhile
      return iXlo ;
      } // end of XofTime

 	/// <summary>
 	/// Treats xPixel as a column index, clamped to 0..m_cData-1. It returns that column's time
 	/// converted into the requested timebase, or 0 when there are no columns.
 	/// </summary>
 	public int TimeOfX ( int  xPixel , int  timebase )
      {
      int tc ;

      tc = m_cData ;
      if ( tc <= 0 )
          return 0 ;
      if ( xPixel < 0 )
          xPixel = 0 ;
      if ( xPixel >= tc )
          xPixel = tc - 1 ;
      return ConvertTime ( m_rgTimeOfX [ xPixel ] , m_timebase , timebase ) ;
      } // end of TimeOfX

 	public void RefreshCtrls (bool fForceRedraw )
      {
      Profile . FuncEnter ( 71 , fForceRedraw ) ;
      // Nothing happens until both the time window and the graph position are set. In that case
      // the pending refresh bit also stays set.
      if ( m_timeEnd > 0 && m_xLeftGraph >= 0 )
          {
          int iCtrl ;
          PictureBox pictControl ;
          Slider pcntlValue ;
          bool fVisible ;

          int widthT = 0 ;
          // The slider width is 16 in UI mode 2 or higher and 0 otherwise. A change re-lays out
          // the lane extents and forces a full redraw.
          if ( AutomationUtil . ModeUI ( ) >= 2 )
              widthT = 16 ;
          if ( widthT != m_widthSlider )
              {
              m_widthSlider = widthT ;
              SetViewsExtent ( );
              PageMgr . InvalidateWinIfVisible ( this )  ;
              fForceRedraw = true ;
              } // endif refresh controller views

          for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
              {
              pictControl = m_rgPict [ iCtrl ] ;
              // Lanes whose saved track index is beyond the current track count are skipped
              // entirely.
              if ( m_rgCtrl [ iCtrl ] . GetTrackSave ( ) <= ( ( AsNative . ITracks ) g . Tracks ) . Count ( ) )
                  {
                  if ( iCtrl == 0 )
                    {
                    AllocTimeArray ( ) ;
                    } // endif first controller set time arrays
                  pcntlValue = m_rgSlider [ iCtrl ] ;
                  fVisible = false ;
                  // Sliders are shown only in UI mode 2 or higher, for lanes with both a track and
                  // a parameter. Otherwise fVisible stays false and the slider is hidden.
                  if ( AutomationUtil . ModeUI ( ) >= 2 )
                      {
                      var viewAutom = m_rgCtrl [ iCtrl ] ;
                      if ( viewAutom . GetTrackSave ( ) != - 1 && viewAutom . GetParam ( ) != - 1 )
                          {
                          fVisible = true ;
                          }
                      else
                          {
                          fVisible = false ;
                          }
                      pcntlValue . Width = m_widthSlider ;
                      // A Style 1 slider is square and centred on its picture. For example, a
                      // picture at top 24 and height 86 with width 16 gives a top of 24 + 35 = 59.
                      // Any other style spans the full height.
                      if ( pcntlValue . Style == 1 )
                          {
                          pcntlValue . Height = m_widthSlider ;
                          pcntlValue . Top = pictControl . Top + ( pictControl . Height - pcntlValue . Height ) / 2 ;
                          }
                      else
                          {
                          pcntlValue . Height = pictControl . Height ;
                          pcntlValue . Top = pictControl . Top ;
                          } // endif 
                      // In mixer mode the slider sits 3 pixels left of the graph; otherwise it
                      // sits against the right edge of the client area.
                      if ( m_fMixerAutomation )
                          pcntlValue . Left = - 3 - pcntlValue . Width + m_xLeftGraph ;
                      else
                          pcntlValue . Left = UiCtrl . ClientWidth ( this ) - m_widthSlider ;
                      }
                  pcntlValue . Visible = fVisible ;
                  m_rgCtrl [ iCtrl ] . SetGraphScale ( m_xLeftGraph , m_xRightGraph , - 1 , - 1 , fForceRedraw ) ;
                  // After SetGraphScale, a visible Style 0 slider is matched to its picture's
                  // height and top again.
                  if ( fVisible && pcntlValue . Style == 0 )
                      {
                      pcntlValue . Height = pictControl . Height ;
                      pcntlValue . Top = pictControl . Top ;
                      } // endif 
                  } // endif
              } // endfor
          m_flagsUpdate &= ~ FUPDATE_RefreshCtrls ;
          } // endif
      // The slider tip check runs even when the refresh was skipped.
      ShowSliderTip ( );
      Profile . FuncExit ( 71 ) ;
      } // end of RefreshCtrls

 	public void EraseBackground ( Graphics canvas )
      {
      // The region starts as the whole client area. Pictures of lanes with a track at or above
      // SeqMgr.g_fHideTrack1 and a parameter are cut out, so their bitmaps are not overdrawn.
      var clientRectangle = new Region ( base . ClientRectangle ) ;
      for ( int iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
          {
          ViewAutom viewAutom = m_rgCtrl [ iCtrl ] ;
          if ( viewAutom != null && viewAutom . GetTrackSave ( ) >= (SeqMgr.g_fHideTrack1) && viewAutom . GetParam ( ) != - 1 )
              {
              Rectangle rectPict = GetPict ( iCtrl ) . Bounds ;
              clientRectangle . Exclude ( rectPict ) ;
              } // endif exclude controls we are using
          } // endfor
      canvas . FillRegion ( g . Core . BrushBackground ( ) , clientRectangle ) ;
      if ( clientRectangle != null )
      {
          clientRectangle . Dispose ( );
      } // endif
      } // end of EraseBackground

	// UI has been set up... notify the actual controller we have a control
 	public void NotifyCtrlChange ( int  iCtrl , int  iTrackSave , int  iEffp , int  iParam )
      {
      int iCtrlMidi ;

      // Only track indices from 1 up to the track count are recorded.
      if ( iTrackSave >= 1 && iTrackSave <= ( ( AsNative . ITracks ) g . Tracks ) . Count ( ) )
          {
          iCtrlMidi = iCtrl ;
          if ( ! m_fMixerAutomation )
              {
              // The single view saves by track kind, in slot 8 plus kind; mixer mode saves by lane
              // index.
              iCtrlMidi = TrkUtil . TrackKind ( iTrackSave ) + 8 ;
              } // endif
          if ( iCtrl != - 1 && iTrackSave != - 1 )
              {
              if ( iParam == - 1 )
                  return ;
              // find out if we already have a match for this track|ctrl|param
              int ctrlexist = FindCtrl ( iTrackSave , iEffp , iParam ) ;
              if ( ctrlexist != - 1 && ctrlexist != iCtrl )
                  {
                  // Turn off other entries
                  ViewAutom pview = m_rgCtrl [ ctrlexist ] ;
                  if ( pview == null )
                  {
                      ErrMgr . DebugAssertFalseUlc ( 1187 ) ;
                  }
                  else
                  {
                      pview . SetTrackOrLoop ( - 1 , - 1 , - 1 , - 1 , false ) ;
                  } // endif
                  }
              }
          // The saved slot is updated only when a parameter is chosen.
          if ( iParam != - 1 )
              {
              int iKind = TrkUtil . TrackKind ( iTrackSave ) ;
              m_rgCtrlSave [ iCtrlMidi ] . iTrackSave = iTrackSave ;
              m_rgCtrlSave [ iCtrlMidi ] . iKind = iKind ;
              m_rgCtrlSave [ iCtrlMidi ] . iEffp = iEffp ;
              m_rgCtrlSave [ iCtrlMidi ] . iParam = iParam ;
              if ( TrkUtil . IsTrkKindMidi ( iKind ) && iEffp == - 1 )
                  {
                  // A MIDI parameter with no effect is also stored as the persistent default,
                  // which IParamDefault tries first.
                  RegUtilAs . SetRegSettingLong ( SZ_MidiCtrlDef , iParam ) ;
                  } // endif
              } // endif (have a param)
          } // endif valid track
      } // end of NotifyCtrlChange

	// find a default parameter that is not yet in use
 	public int IParamDefault ( int  iTrack , int  iEffp )
      {
      // Up to eight candidates are tried in order, and the first one not used by a live lane is
      // returned. The result is -1 when all are taken or the track is negative.
      int iParam = 0 ;
      int cChecked ;
      if ( iTrack < 0 )
        return - 1 ;
      for ( cChecked = 0 ; cChecked <= 7 ; cChecked ++ )
          {
          // With an effect given, iParam stays 0, so every pass tests only 0.
          if ( iEffp < 0 )
              {
              if ( TrkUtil . TrackKind ( iTrack ) == 2 )
                  {
                  // Audio tracks (kind 2) try only 0 and 1. Later passes skip the usage check
                  // entirely.
                  if ( cChecked <= 1 )
                    {
                    iParam = cChecked ;
                    } // pan / control volume go first
                  else
                    {
                    continue ;
                    }
                  } // endif AUDIO TRACK
              else
                  {
                  // MIDI //
                  switch ( cChecked )
                      {
                      case 0 :
                        // The first MIDI candidate is the stored default, read with the same
                        // fallback value used as the next candidate.
                        iParam = RegUtilAs . GetRegSettingLong ( SZ_MidiCtrlDef , 45063 ) ;
                        break ;
                      case 1 :
                        iParam = 45063 ;
                        break ;
                      case 2 :
                        iParam = - 3 ;
                        break ;
                      case 3 :
                        iParam = 45057 ;
                        break ;
                      case 4 :
                        iParam = - 2 ;
                        break ;
                      case 5 :
                        iParam = 45064 ;
                        break ;
                      case 6 :
                        iParam = 45066 ;
                        break ;
                      case 7 :
                        iParam = 45067 ;
                        break ;
                      } // endselect
                  // Non-negative candidates are masked to their low 7 bits, while the negative
                  // markers -3 and -2 pass through unchanged.
                  if ( iParam >= 0 )
                      iParam &= 0x7f ;
                  } // endif
              } // endif no effect specified
          if ( FindCtrl ( iTrack , iEffp , iParam ) == - 1 )
          {
              return iParam ;
          }
          } // endfor looking for free param
      return - 1 ;
      } // end of IParamDefault

 	public void LayoutControls (bool  fOkToStealFromMixr )
      {
      // Passing true switches the form into mixer mode. CCtrlMaxShow also caps the core view's
      // height at 200 so more lanes fit.
      if ( fOkToStealFromMixr )
        {
        m_fMixerAutomation = true ;
        } // endif
      if ( m_fMixerAutomation )
        {
        int cCtrlMax, iTrackSave, cCtrl ;
        bool fMissing = false ;
        int flagsLine ;

        Profile . FuncEnter ( 110 ) ;
        // All lanes are rebuilt from saved slots 0..cCtrlMax-1 after flushing and releasing the
        // current ones.
        cCtrlMax = CCtrlMaxShow ( fOkToStealFromMixr ) ;
        if ( m_cCtrl > 0 )
            FlushAndReleaseControls ( ) ;
        m_cCtrl = 0 ;
        for ( ; m_cCtrl < cCtrlMax ; )
            {
            m_timeStart = - 1 ;
            m_xLeftGraph = - 1 ;
            iTrackSave = m_rgCtrlSave [ m_cCtrl ] . iTrackSave ;
            // A slot whose known kind differs from its track's current kind is treated as having
            // no track.
            if ( m_rgCtrlSave [ m_cCtrl ] . iKind != TrkUtil . TrackKind ( iTrackSave ) )
                {
                if ( m_rgCtrlSave [ m_cCtrl ] . iKind != - 1 )
                    {
                    // wrong track type
                    iTrackSave = - 1 ;
                    } // endif
                } // endif we know the kind of track

            if ( m_cCtrl == 0 )
                {
                // Default controller slot
                if ( iTrackSave == - 1 || m_rgCtrlSave [ 0 ] . iParam == - 1 )
                    {
                    iTrackSave = Core . TrackActive ( );
                    if ( iTrackSave == - 1 )
                        {
                        if ( ( ( AsNative . ITracks ) g . Tracks ) . Count ( ) > SeqMgr . g_fHideTrack1 )
                            iTrackSave = SeqMgr . g_fHideTrack1 + 1 ;
                        else
                            iTrackSave = 1 ;
                        } // endif
                    if ( m_rgCtrlSave [ m_cCtrl ] . iParam == - 1 )
                        {
                        m_rgCtrlSave [ m_cCtrl ] . iParam = - 100 /* kludge way to know we want to get the IParamDefault */;
                        } // endif
                    } // endif use first track
                } // endif first controller
            // One bad slot is still added, and a second bad slot stops the loop. For example, with
            // room for 4 lanes and slots 1 and 2 bad, lanes 0 and 1 are built and m_cCtrl ends at
            // 2.
            if ( iTrackSave <= 0 || iTrackSave > ( ( AsNative . ITracks ) g . Tracks ) . Count ( ) || m_rgCtrlSave [ m_cCtrl ] . iParam == - 1 || m_rgCtrlSave [ m_cCtrl ] . iParam == - 100 )
                {
                if ( fMissing )
                    break ;
                fMissing = true ;
                } // endif controller is bad
            // Lane flag value 1 is always set; line mode adds value 2 to make 3.
            flagsLine = 1 ;
            if ( m_rgCtrlSave [ m_cCtrl ] . fLineMode )
                {
                flagsLine = 3 ;
                } // endif
            if ( m_rgCtrlSave [ m_cCtrl ] . iParam == - 100 )
                {
                m_rgCtrlSave [ m_cCtrl ] . iParam = IParamDefault ( iTrackSave , - 1 ) ;
                } // endif means default value
            AddCtrlFast ( iTrackSave , m_rgCtrlSave [ m_cCtrl ] . iEffp , m_rgCtrlSave [ m_cCtrl ] . iParam , m_rgCtrlSave [ m_cCtrl ] . iMidiAutomation ) ;
            m_rgCtrl [ m_cCtrl - 1 ] . SetFlags ( flagsLine ) ;
            } // endfor // adding controller in mixer automation view
        // Picture boxes beyond the built lanes are hidden.
        for ( cCtrl = m_cCtrl ; cCtrl <= CCTRLS_MAX - 1 ; cCtrl ++ )
            {
            m_rgPict [ cCtrl ] . Visible = false ;
            } // endfor
        SetMyHeight ( );
        Profile . FuncExit ( 110 ) ;
        } // endif Auto mixer
      } // end of LayoutControls

	// go away
 	public void ListBoxHide ( )
      {
      this. Refresh ( );
      m_iCtrlListbox = - 1 ;
      } // end of ListBoxHide

	// free up controls and hide
 	public void FlushAndReleaseControls ( )
      {
      // Flush runs first so lane edits reach their tracks before the lanes are unregistered and
      // dropped.
      int iCtrl ;

      Flush ( );
      for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
          {
          ViewAutom pviewCtrl = m_rgCtrl [ iCtrl ] ;
          if ( pviewCtrl != null )
              {
              AutomationUtil . UnRegisterHandler ( pviewCtrl ) ;
              m_rgCtrl [ iCtrl ] = null ;
              }
          m_rgCtrlBtn [ iCtrl ] . Visible = false ;
          } // endfor
      m_cCtrl = 0 ;
      m_rgTimeOfX = null ;
      m_cData = 0 ;
      // With no lanes left, SetTimeScale skips rescaling and only applies any pending update bits.
      SetTimeScale ( 2 , 0 , 0 ) ;
      } // end of FlushAndReleaseControls

	// save off our editing if we are in edit mode
 	public void Flush ( )
      {
      int iCtrl, iTrackSave, iCtrlSaveFromTrack ;

      // Writes each lane to its track and records its track, kind, effect, parameter and line mode
      // in its slot. For example, flags 3 give (3>>1)&1 = 1, so line mode is true, while flags 1
      // give false.
      for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
          {
          ViewAutom pviewCtrl = m_rgCtrl [ iCtrl ] ;
          if ( pviewCtrl != null )
              {
              pviewCtrl . CopyDataToTrack ( ) ;
              iCtrlSaveFromTrack = iCtrl ;
              iTrackSave = m_rgCtrl [ iCtrl ] . GetTrackSave ( ) ;
              if ( ! m_fMixerAutomation )
                  iCtrlSaveFromTrack = TrkUtil . TrackKind ( iTrackSave ) + 8 ;
              m_rgCtrlSave [ iCtrlSaveFromTrack ] . iTrackSave = iTrackSave ;
              m_rgCtrlSave [ iCtrlSaveFromTrack ] . iKind = TrkUtil . TrackKind ( iTrackSave ) ;
              m_rgCtrlSave [ iCtrlSaveFromTrack ] . iEffp = m_rgCtrl [ iCtrl ] . GetEffp ( ) ;
              m_rgCtrlSave [ iCtrlSaveFromTrack ] . iParam = m_rgCtrl [ iCtrl ] . GetParam ( ) ;
              int j = ( m_rgCtrl [ iCtrl ] . GetFlags ( ) >> 1 ) & 1 ;
              m_rgCtrlSave [ iCtrlSaveFromTrack ] . fLineMode = j != 0 ;
              } // endif
          } // endfor
      } // end of Flush

	// flush any changes
 	public void InsertDelete ( int  iTrack , int  lSampleStart , int  cSamples )
      {
      // The arguments are not used; any insert or delete just flushes and asks for an automation
      // update.
      Flush ( );
      Core . UpdateAutom ( ) ;
      } // end of InsertDelete

 	public void HideControllerValue ( )
      {
      int iCtrlValShownPrev = m_iCtrlValShownPrev ;
      if ( iCtrlValShownPrev != - 1 )
          {
          ViewAutom prevControl = m_rgCtrl [ iCtrlValShownPrev] ;
          if ( prevControl != null )
              {
              // Passes -1000000 to the lane that had the readout and then forgets it. Nothing
              // happens when no lane is recorded or that lane is null.
              prevControl . ShowValue ( - 1000000 ) ;
              m_iCtrlValShownPrev = - 1 ;
              }
          }
      } // end of HideControllerValue

 	/// <summary>
 	/// Returns true only when the owning lane changes; a repeat call for the same lane does nothing
 	/// and returns false.
 	/// </summary>
 	public bool SetRangeCtrls ( int  iCtrl , int  x , int  y , bool  fShowLabel , bool  fMouseIsInsidePict )
      {
      // Must be controller that we have
      if ( m_iCtrlRange != iCtrl )
          {
          bool fShow = false ;
          m_iCtrlRange = iCtrl ;
          // In mixer mode the range boxes are always hidden.
          if ( m_fMixerAutomation )
              {
              // not used on mixer view
              m_iCtrlRange = - 1 ;
              } // endif
          if ( m_iCtrlRange != - 1 )
              {
              // The label goes 4 pixels below y, and the boxes follow it. For example, with x = 10
              // and a label width of 41, the min box starts at 51 and ends at 76, and the max box
              // starts at 78.
              if ( fShowLabel )
                  {
                  LabelRange . Top = y + 4 ;
                  LabelRange . Left = x ;
                  x = LabelRange . Width + x ;
                  } // endif show ctrl label
              RangeMinText . Top = y ;
              RangeMaxText . Top = y ;
              RangeMinText . Size = new Size ( 25 , 13 );
              RangeMaxText . Size = new Size ( 25 , 13 ) ;
              RangeMinText . Left = x ;
              RangeMaxText . Left = RangeMinText . Right + 2 ;
              fShow = true ;
              } // endif we have controller active for range control
          RangeMinText . Visible = fShow ;
          RangeMaxText . Visible = fShow ;
          if ( ! fShowLabel )
              {
              fShow = false ;
              } // endif
          LabelRange . Visible = fShow ;
          return true ;
          } // endif they are different
      return false ;
      } // end of SetRangeCtrls

	// change the zoom factor
 	public void DoZoomChange ( int  iValue )
      {
      int cZoomMax ;
      int cLogVal ;
      int durationTotal ;
      int cZoom ;

      // Edits are flushed, and events are ignored so that a ValueChanged raised by setting
      // XZoomScroll does not re-enter this method.
      Flush ( );
      m_fIgnoreEvents = true ;
      // cZoom counts how many halvings bring duration/40 to zero. For example, 10000 ms gives 250,
      // which halves eight times to 0, so the zoom is capped at 8.
      durationTotal = SeqMgr . MsecDuration ( ) / 40 ;
      cZoom = 0 ;
      if ( durationTotal < 0 )
          {
          durationTotal = - durationTotal ;
          if ( durationTotal > 0 )
              {
              do
                  {
                  durationTotal = durationTotal / 2 ;
                  cZoom = cZoom - 1 ;
                  }
              while (!( durationTotal <= 0 ));
              } // endif
          }
      else
          {
          if ( durationTotal > 0 )
              {
              do
                  {
                  durationTotal = durationTotal / 2 ;
                  cZoom = cZoom + 1 ;
                  }
              while (!( durationTotal <= 0 ));
              } // endif
          } // endif
      cZoomMax = cZoom ;
      if ( iValue > cZoomMax )
          {
          iValue = cZoomMax ;
          } // endif
      UiCtrl . SetCtrlValue ( XZoomScroll , iValue ) ;
      if ( iValue == 0 )
          {
          LabelPos . Visible = false ;
          PosScroll . Visible = false ;
          PosScroll . Value = 0 ;
          m_dScrollFactor = 1 ;
          }
      else
          {
          // At zoom n, LargeChange is the scroll maximum divided by 2^n, and the scroll factor is
          // (2^n - 1)/(2^n times that maximum). For n = 2, LargeChange is 268435455 and the factor
          // is 3/(4*1073741823).
          cLogVal = 1 << iValue ;
          LabelPos . Visible = true ;
          PosScroll . Visible = true ;
          PosScroll . LargeChange = 1073741823 / cLogVal ;
          PosScroll . SmallChange = PosScroll . LargeChange / 10 ;
          // refresh ruler
          PosScroll . Value = PosScroll . Value ;
          m_dScrollFactor = ( cLogVal - 1 ) / ( ( double ) cLogVal * 1.073741823e+09 ) ;
          } // endif
      SetViewWindowCaption ( );
      m_fIgnoreEvents = false ;
      // The window is recomputed with the new factor and zoom once events are re-enabled.
      PosScroll_ValueChanged ( null , null ) ;
      } // end of DoZoomChange

 	public void DispatchEdit ( ToolStripItem mi )
      {
      // The menu item's Tag selects the action: 0 is undo, 1 is redo, and any other value does
      // nothing.
      int iCase = ( int ) mi . Tag ;
        switch ( iCase )
            {
            case 0 :
                 // undo
                Undo.UndoDispatch();
                break ;
            case 1 :
               // redo
                Undo.RedoDispatch();
                break ;
            } // endselect
      } // end of DispatchEdit

 	public void CopyDataFromTrack ( )
      {
      int iCtrl ;

      for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
          {
          var viewAutom = m_rgCtrl [ iCtrl ] ;
          if ( viewAutom != null )
              {
              viewAutom . CopyDataFromTrack ( ) ;
              }
          } // endfor
      // Clears the pending copy bit so OnPaint and SetTimeScale do not repeat the copy.
      m_flagsUpdate &= ~ FUPDATE_CopyDataFromTrack ;
      } // end of CopyDataFromTrack

 	public void CopyDataToTrack ( )
      {
      int iCtrl ;

      for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
          {
          ViewAutom pviewAuto = m_rgCtrl [ iCtrl ] ;
          if ( pviewAuto != null )
              {
              pviewAuto . CopyDataToTrack ( ) ;
              } // endif
          } // endfor
      } // end of CopyDataToTrack

	// Add a controller but dont do the resizing
 	private void AddCtrlFast (int iTrackOrLoop , int  iEffp , int  iParam , int  iMidiAutomation )
        {
        Profile . FuncEnter ( 69 , iTrackOrLoop , iParam ) ;
        ViewAutom pviewAuto ;

        // Reuses the lane object in the next slot when one exists. The slot index is m_cCtrl, so
        // callers keep the count below eight.
        if ( m_rgCtrl [ m_cCtrl ] == null )
            {
            m_rgCtrl [ m_cCtrl ] = new ViewAutom ( this ) ;
            } // endif
        pviewAuto = m_rgCtrl [ m_cCtrl ] ;
        var iCtrl = m_cCtrl ;
        // Each lane is 86 pixels tall. For example, lane 2 spans y 173 to 259, across the full
        // client width.
        pviewAuto . SetExtent ( iCtrl , 0 , iCtrl * 86 + 1 , MDI . GetClientWidth ( ) , m_cCtrl * 86 + 87 ) ;
        pviewAuto . SetTrackOrLoop ( iTrackOrLoop , iEffp , iParam , iMidiAutomation , false) ;
        m_cCtrl ++ ;
        // The refresh is deferred, so adding several lanes in a row redraws once.
        m_flagsUpdate |= FUPDATE_RefreshCtrls ; // set so that we will get a RefreshCtrls at some point
        Profile . FuncExit ( 69 ) ;
        } // end of AddCtrlFast

 	private int ConvertTime ( int  ltime , int  timebaseFrom , int  timebaseTo )
      {
      // Converts between timebases. Timebase 2 uses the Msec functions and 0 the Ticks functions.
      // Any other source is first turned into milliseconds and then into ticks when the target is
      // 0. A target other than 0 or 2 from that source raises a debug assert and returns
      // milliseconds.
      if ( timebaseFrom != timebaseTo )
          {
          if ( timebaseFrom == 2 )
              {
              if ( timebaseTo == 0 )
                  {
                  ltime = SeqMgr . TicksOfMsec ( ltime ) ;
                  }
              else
                  {
                  ltime = SeqMgr . SamplesOfMsec ( ltime ) ;
                  } // endif
              }
          else
              {
              if ( timebaseFrom == 0 )
                  {
                  if ( timebaseTo == 2 )
                      {
                      ltime = SeqMgr . MsecOfTicksInt ( ltime ) ;
                      }
                  else
                      {
                      ltime = SeqMgr . SamplesOfTicks ( ltime ) ;
                      } // endif
                  }
              else
                  {
                  ltime = ( int ) SeqMgr . MsecOfSamples ( ltime ) ;
                  if ( timebaseTo == 0 )
                      {
                      ltime = SeqMgr . TicksOfMsec ( ltime ) ;
                      }
                  else
                      {
                      if ( timebaseTo != 2 )
                          {
                          // What is it
                          ErrMgr . DebugAssertFalseUlc ( 1186 ) ;
                          } // endif
                      } // endif
                  } // endif
              } // endif
          } // endif
      return ltime ;
      } // end of ConvertTime

 	private void AllocTimeArray ( )
      {
      int cData ;

      // Runs only once lane 0 exists. A width change resizes the array, keeping its leading
      // values, and clears m_timeEnd so the next SetTimeScale rebuilds the mapping.
      if ( m_rgCtrl [ 0 ] != null )
          {
          cData = m_xRightGraph - m_xLeftGraph ;
          if ( cData != m_cData )
            {
            // A zero or negative width leaves the array and m_cData unchanged, but still clears
            // m_timeEnd.
            if ( cData > 0 )
                {
                m_cData = cData ;
                LogUtil1 . LogEntryCoded ( 0 , m_cData ) ;
                Array. Resize < int > ( ref m_rgTimeOfX , m_cData ) ;
                } // endif reallocate it
            m_timeEnd = 0 ;
            } // endif
          } // endif
      return ;
      } // end of AllocTimeArray

	// iParam == -2 means match if the track matches any controller
 	private int FindCtrl ( int  iTrackSave , int  iEffp , int  iParam )
      {
      int iCtrl ;
      ViewAutom pcontrol ;

      for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
          {
          pcontrol = m_rgCtrl [ iCtrl ] ;
          if ( pcontrol != null )
              {
              // With iParam -2 the track test is skipped. The lane's effect and parameter must
              // still equal the arguments.
              if (( pcontrol . GetTrackSave ( ) == iTrackSave || iParam == - 2 ) &&
                  pcontrol . GetEffp ( ) == iEffp &&
                  pcontrol . GetParam ( ) == iParam )
                  {
                  return iCtrl ;
                  } // endif
              } // endif
          } // endfor
      // Not found... return -1
      return - 1 ;
      } // end of FindCtrl

 	private int CCtrlMaxShow (bool  fOkToStealFromMixr )
      {
      int cCtrl ;
      int height ;
      int cHeightMixer ;

      // Space for lanes is the MDI client height minus 19, minus 34, minus the core view's height.
      // For example, 700 minus 53 minus 200 leaves 447, which fits 5 lanes of 86.
      height = UiCtrl . GetCtrlHeight ( g . Core ) ;
      if ( fOkToStealFromMixr && height > 200 )
          {
          height = 200 ;
          } // endif steal from mixer
      cHeightMixer = MDI. GetClientHeight ( ) + ( - 19 - 34 - height ) ;
      // While help is shown, a fixed fraction of the height is given up to the help view.
      if ( Profile . IsHelpActive ( ) )
          {
          cHeightMixer = ( int ) ( ( 1.0 - PageMgr . SCREEN_FRACTION_FOR_HELP_VIEW_AUTOMATION ) * cHeightMixer ) ;
          } // endif
      cCtrl = cHeightMixer / 86 ;
      if ( cCtrl < 0 )
          {
          cCtrl = 0 ;
          } // endif
      else if ( cCtrl > CCTRLS_MAX )
        {
        cCtrl = CCTRLS_MAX ;
        } // endif
      // The single view never shows more than one lane.
      if ( ! m_fMixerAutomation && cCtrl > 1 )
        {
        cCtrl = 1 ;
        } // endif not mixer automation
      return cCtrl ;
      } // end of CCtrlMaxShow

 	private void SetMyHeight ( )
      {
      int cCtrl ;
      int height ;
      int xTotal ;

      // Height is 86 per lane plus 3. Mixer mode adds a row for the zoom and position bars below
      // the lanes.
      height = m_cCtrl * 86 + 3 ;
      if ( m_fMixerAutomation )
        {
        LabelXZoom . Text = "" ;
        LabelXZoom . Text = "Zoom:" ;
        LabelPos . Text = "" ;
        LabelPos . Text = "Time:" ;
        cCtrl = UiCtrl . ClientWidth ( this ) ;
        // The two scroll bars split the width left after the caption label, the position label and
        // a 117 pixel margin.
        xTotal = ( cCtrl - LabelViewWindow. Width - LabelPos. Width - 117 ) / 2 ;
        UiCtrl . SetCtrlWidth ( XZoomScroll , xTotal ) ;
        UiCtrl . SetCtrlWidth ( PosScroll , xTotal ) ;
        height = height + 2 ;
        XZoomScroll . Location = new Point ( 100 , height ) ;
        PosScroll . Location = new Point ( cCtrl - PosScroll . Width , height ) ;
        height = height + 2 ;
        int l = 95 - LabelXZoom . Width ;
        LabelXZoom . Location = new Point ( l , height ) ;
        int top = XZoomScroll . Right + 5 ;
        LabelViewWindow . Location = new Point ( top , height ) ;
        int ltr = - 5 - LabelPos . Width ;
        LabelPos . Location = new Point ( PosScroll . Left + ltr , height ) ;
        height = PosScroll . Bottom ;
        if ( height < LabelPos . Bottom )
            height = LabelPos . Bottom ;
        height = height + 2 ;
        SetViewsExtent ( );
        } // endif mixer automation is shown
      // Events are ignored while the height is set, so the Resized callback does not re-run the
      // layout. The previous value is restored so nested calls keep their own guard.
      var iFlags = m_fIgnoreEvents ;
      m_fIgnoreEvents = true ;
      UiCtrl . SetCtrlHeight ( this , height ) ;
      m_fIgnoreEvents = iFlags ;
      } // end of SetMyHeight

	// sets the extents of the views on the mixer automation window
 	private void SetViewsExtent ( )
      {
      int iCtrl ;
      int y1, y2 ;
      const int HEIGHT_CTRL = 86 ;
      int widthClient ;

      widthClient = MDI . GetClientWidth ( ) ;
      for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
          {
          // Lane i spans y from 86*i+1 to 86*i+87, the same extents AddCtrlFast uses.
          y1 = iCtrl * HEIGHT_CTRL + 1 ;
          y2 = y1 + HEIGHT_CTRL ;
          m_rgCtrl [ iCtrl ] . SetExtent ( iCtrl , 0 , y1 , widthClient , y2 ) ;
          } // endfor // each possible ctrl
      widthClient = MDI . GetClientWidth ( ) - 4 ;
      // The slider width is set to 16 here in UI mode 2 or higher, but it is not reset to 0 here.
      if ( AutomationUtil . ModeUI ( ) >= 2 )
          {
          m_widthSlider = 16 ;
          }
      if ( m_fMixerAutomation )
        {
        // In mixer mode the graph starts 100 pixels right of the slider, for example at 116 with a
        // 16 pixel slider, and ends 4 pixels short of the client width.
        int xLeft = m_widthSlider + 100 ;
        if ( m_xLeftGraph != xLeft || m_xRightGraph != widthClient )
            {
            SetDataExtent ( xLeft , widthClient ) ;
            // restore zoom state
            PosScroll_ValueChanged ( null , null ) ;
            } // endif we are changing the client width
        } // endif mixer automation
      return ;
      } // end of SetViewsExtent

 	private void SetViewWindowCaption ( )
      {
      string strWindow ;

      strWindow = "song" ;
      // Zoom 0 gives "Entire song" and zoom 2 gives "1/4 of song". The text is passed through
      // resource string 472, and the height is then re-laid out because the label width feeds
      // SetMyHeight.
      if ( XZoomScroll . Value == 0 )
          strWindow = "Entire " + strWindow ;
      else
          strWindow = ( "1/" + System . Convert . ToString ( 1 << XZoomScroll . Value ) + " of " + strWindow ) . Trim ( ) ;
      UiCtrl . SetCtrlCaption ( LabelViewWindow , RsrcUtl . StringRsrc1 ( 472 , strWindow ) ) ;
      SetMyHeight ( );
      } // end of SetViewWindowCaption

 	private void HideCursorValues ( )
      {
      g . Core . MousePosMsec ( - 1 ) ;
      HideControllerValue ( );
      } // end of HideCursorValues

 private void MouseEvent ( int  iEvent , MouseEventArgs e )
      {
      int iCtrlFind ;

      // Only the first lane whose hit test returns zero or more receives the event.
      for ( iCtrlFind = 0 ; iCtrlFind < m_cCtrl ; iCtrlFind ++ )
          {
          if ( m_rgCtrl [ iCtrlFind ] . HitTest ( e . X , e . Y ) >= 0 )
              {
              m_rgCtrl [ iCtrlFind ] . MouseEvent ( iEvent , e ) ;
              return ;
              } // endif
          } // endfor
      } // end of MouseEvent

	// default the zoom
 private void DefaultZoom ( )
      {
      int durationTotal, cZoom, cZoomNew ;

      // Counts the halvings of duration/15000 down to zero, the same way as DoZoomChange. For
      // example, 120000 ms gives 8, then 4, 2, 1 and 0, which is zoom 4; the result is clamped to
      // XZoomScroll.Maximum.
      durationTotal = SeqMgr . MsecDuration ( ) / 15000 ;
      cZoom = 0 ;
      if ( durationTotal < 0 )
          {
          durationTotal = - durationTotal ;
          if ( durationTotal > 0 )
              {
              do
                  {
                  durationTotal = durationTotal / 2 ;
                  cZoom = cZoom - 1 ;
                  }
              while (!( durationTotal <= 0 ));
              } // endif
          }
      else
          {
          if ( durationTotal > 0 )
              {
              do
                  {
                  durationTotal = durationTotal / 2 ;
                  cZoom = cZoom + 1 ;
                  }
              while (!( durationTotal <= 0 ));
              } // endif
          } // endif
      cZoomNew = cZoom ;
      if ( cZoomNew > XZoomScroll . Maximum )
          cZoomNew = XZoomScroll . Maximum ;
      UiCtrl . SetCtrlValue ( XZoomScroll , cZoomNew ) ;
      } // end of DefaultZoom

	// called after creation and when the controls are refreshed
 	private void ShowSliderTip ( )
      {
      // The tip is anchored to the first slider and shown only while that slider is visible.
      if ( Slider_0 . Visible )
          {
          Size sizeArrow = MDI . ScaleSize ( 313 , 93 ) ;
          DlgShowTip . ShowTip ( "Your Pro-Mix accessory adds this slider which lets you control an Automation parameter while playing.\r\n" +
                  "Press the Help button to see more information about using Automation." ,
                  "help2#Auto" , Slider_0 , 131 , sizeArrow , false ) ;
          } // endif we have automation show the slider tip
      } // end of ShowSliderTip

 private void Slider_ValueChanged ( object sender , EventArgs e )
            {
            var  iCtrl = ( int ) ( sender as Control ) . Tag ;
            m_rgCtrl [ iCtrl ] . SliderScroll ( false ) ;
            }

 private void Slider_MouseDown ( object sender , MouseEventArgs e )
            {
            int iCtrl = ( int ) ( sender as Control ) . Tag ;
            // A right click opens the control properties and then refreshes every lane; any other
            // button drives the lane's value from the slider.
            if ( e . Button == MouseButtons . Right )
                {
                PageMgr.EditCtlProperties(2);
                RefreshCtrls(true);
                }
            else
                {
                m_rgCtrl[iCtrl].SliderScroll(false);
                }
            }

 private void Slider_MouseUp ( object sender , MouseEventArgs e )
            {
            int nCtrl = ( int ) ( sender as Control ) . Tag ;
            m_rgCtrl [ nCtrl ] . TouchOff ( false ) ;
            }

        private void Slider_Scroll(object sender, ScrollEventArgs e)
        {
            var nCtrl = (int) (sender as Control).Tag;
            m_rgCtrl[nCtrl].SliderScroll(false);
        }

	private void pict_DoubleClick ( object sender , EventArgs e )
            {
            var  iCtrl = ( int ) ( sender as PictureBox ) . Tag ;
            // A double click resets the lane's track data to a constant.
            m_rgCtrl [ iCtrl ] . ResetTrackToConst ( ) ;
            }

	private void pict_LostFocus ( object sender , EventArgs eArgs )
            {
            var  iCtrl = ( int ) ( sender as PictureBox ) . Tag ;
            // Losing focus writes the lane's edits to its track, if the lane still exists.
            if ( m_rgCtrl [ iCtrl ] != null )
                {
                m_rgCtrl [ iCtrl ] . CopyDataToTrack ( ) ;
                }
            }
  private void pict_MouseDown ( object sender , MouseEventArgs e )
            {
            // The guard drops nested mouse-downs while a lane is still handling one.
            if ( m_fIgnoreEvents )
                return ;
            m_fIgnoreEvents = true ;

            int iCtrl = ( int ) ( sender as PictureBox ) . Tag ;
            m_rgCtrl [ iCtrl ] . MouseEvent ( - 1 , e ) ;

            m_fIgnoreEvents = false ;
            }

	private void pict_MouseMove ( object sender , MouseEventArgs e )
            {
            if ( !m_fIgnoreEvents )
                {
                int iCtrl = ( int ) ( sender as PictureBox ) . Tag ;
                m_fIgnoreEvents = true ;
                m_rgCtrl [ iCtrl ] . MouseEvent ( - 2 , e ) ;
                // The mouse time is reported in timebase 2. The value readout moves to this lane,
                // hiding the previous lane's readout first.
                g . Core . MousePosMsec ( TimeOfX ( e . X , 2 ) ) ;
                if ( iCtrl != m_iCtrlValShownPrev )
                    {
                    HideControllerValue ( );
                    m_iCtrlValShownPrev = iCtrl ;
                    } // endif
                m_rgCtrl [ iCtrl ] . ShowValueY ( e . Y );
                m_fIgnoreEvents = false ;
                }
            }

private void pict_MouseLeave ( object sender , EventArgs e )
            {
            HideCursorValues();
            }

        private void pict_Paint(object sender, PaintEventArgs e)
        {
            // Skipped while the form is adjusting itself. Otherwise the lane's label is drawn 16
            // pixels above the picture's bottom edge.
            if (m_fIgnoreEvents)
                return;
            var  canvas = (PictureBox)sender;
            var  nCtrl = (int) canvas.Tag;
            if ( m_rgCtrl [ nCtrl ] != null )
            {
                // Print Track Number and controller type
                var text = m_rgCtrl[nCtrl].StrCtrlAndTrackName();
                e.Graphics.DrawString(text, this.FontSmallText(), Brushes.LightSalmon, 2f, (float)(canvas.Height - 16));
            }
        }

        private void pict_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_fIgnoreEvents)
                return;
            var nCtrl = (int)(sender as PictureBox).Tag;
            m_rgCtrl[nCtrl].MouseEvent(-3, e);
        }

	private void RangeMinText_LostFocus ( object sender , EventArgs eArgs )
            {
            // Both range boxes apply through the lane recorded by SetRangeCtrls, and nothing
            // happens when no lane owns them.
            int iCtrl = m_iCtrlRange ;
            if ( iCtrl >= 0 )
                {
                ViewAutom pcontrol = m_rgCtrl [ iCtrl ] ;
                if ( pcontrol != null )
                    {
                    pcontrol . RangeChange ( RangeMinText , RangeMaxText ) ;
                    }
                }
            }

	private void RangeMaxText_LostFocus ( object sender , EventArgs eArgs )
            {
            RangeMinText_LostFocus ( sender , eArgs ) ;
            }

	private void PosScroll_ValueChanged ( object sender , EventArgs e )
            {
            int durationTotal, xLeft, xRight ;

            durationTotal = SeqMgr . MsecDuration ( ) ;
            // The window start is the scroll value times m_dScrollFactor times the song length,
            // and the window length is the song length divided by 2^zoom. For example, a 60000 ms
            // song at zoom 1 with value 0 gives the window 0..30000.
            xLeft = ( int ) ( Convert . ToDouble ( PosScroll . Value ) * m_dScrollFactor * durationTotal ) ;
            xRight = durationTotal / ( 1 << XZoomScroll . Value ) ;
            // An empty, unzoomed song in mixer mode gets a 0..1000 window instead of 0..0.
            if ( m_fMixerAutomation && xLeft == 0 && xRight == 0 )
                {
                // initial condition show 0-1000 msec on slider
                xRight = 1000 ;
                }
            SetTimeScale ( 2 , xLeft , xRight + xLeft ) ;
            } // end of PosScroll_ValueChanged

	private void XZoomScroll_ValueChanged ( object sender , EventArgs e )
            {
            if ( m_fIgnoreEvents )
                {
                return ;
                }
            // Ignored while DoZoomChange itself sets the scroll bar, which prevents recursion.
            DoZoomChange ( XZoomScroll . Value ) ;
            } // end of XZoomScroll_ValueChanged

	} //Autom 

}
