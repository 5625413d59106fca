/*
 * Static helpers on the main window cover four jobs: the splash screen, window and client sizes,
 * the main font, and routing menu commands to their handlers. A packed bar-and-item number or a
 * menu item's Tag selects the handler through DoMenu. They also rebuild the stack of child edit
 * forms in three steps. StartAddingForms copies m_rgForms into m_rgFormsPrev and empties the list,
 * AddForm or AddWin appends forms top to bottom, and DoneAddingForms shows them and minimizes or
 * unloads previous forms that were not added again. A freeze count set by FreezeForms and
 * ThawForms makes the layout, cursor, repaint and position loops skip their work while it is above
 * zero.
 */
using AsNative;
using IAddins;
using AsBase;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace astudio
{
    public sealed partial class MDI : Form
    {

        // ========================================================
        // code
        // ========================================================

        #region CloseSplashScreen

        public static void
        CloseSplashScreen()
        {
            // Meant to be called repeatedly. The splash stays up until more than 2000 ms have
            // passed since m_msecSplashStarted, and until then each call animates it. For example,
            // with a start of 10000, a call at 11500 gives 1500 and animates, while a call at
            // 12100 gives 2100 and closes.
            if (null != m_frmSplashScreen)
            {
                int msec = Environment.TickCount;
                if (Math.Abs(msec - m_msecSplashStarted) > 2000)
                {
                    m_frmSplashScreen.Close();                  // Close and discard splash screen
                    // Clearing the field makes SetSplashCaption, UpdateAllInvalidRegions and later
                    // calls here skip the splash once it has closed.
                    m_frmSplashScreen = null;
                    // The fShowingSplash bit is cleared only on the closing path, not while the
                    // splash is still animating.
                    RegUtilAs.ClearRegBit(SubIdx.fShowingSplash);
                }
                else
                {
                    m_frmSplashScreen.Animate();                // Animate Anvil Studio logo
                }
            }
        }

        #endregion CloseSplashScreen
        #region SetSplashCaption

        /// <summary>
        /// Does nothing after CloseSplashScreen has cleared m_frmSplashScreen, so late captions are
        /// dropped without error.
        /// </summary>
        public static void
        SetSplashCaption(string strLine1, string strLine2, Color clr)
        {
            if (null != m_frmSplashScreen)
                m_frmSplashScreen.SetSplashCaption(strLine1, strLine2, clr);
        }

        #endregion
        #region SetWindowState

        /// <summary>
        /// m_iWinStatePrev is what DoneAddingForms applies the first time it makes the main window
        /// visible, so a state set here is also the state restored then. Minimized is excluded by
        /// the debug assert.
        /// </summary>
        public static void
        SetWindowState(FormWindowState iState)
        {
            Debug.Assert(FormWindowState.Minimized != iState);
            g.MDI.WindowState = iState;
            m_iWinStatePrev = iState;
        }

        #endregion
        #region GetHeight

        /// <summary>
        /// Outer height of the form, borders and caption included, unlike GetClientHeight.
        /// </summary>
        public static int
        GetHeight()
        {
            return g.MDI.Height;
        }

        #endregion
        #region GetWidth

        public static int
        GetWidth()
        {
            return g.MDI.Width;
        }

        #endregion
        #region GetClientHeight

        /// <summary>
        /// Client height less a 4-pixel margin and less the main menu strip's height. For example,
        /// a client area of 800 with a 24-pixel menu gives 772. It returns 0 while g.MDI is still
        /// null.
        /// </summary>
        public static int
        GetClientHeight()
        {
            if (g.MDI != null)
            {
                int cy = g.MDI.MainMenu.Size.Height;
                return UiCtrl.ClientHeight(g.MDI) - 4 - cy;
            }
            else
            {
                return 0;
            }
        }

        #endregion
        #region GetClientWidth

        /// <summary>
        /// Subtracts the same 4-pixel margin as GetClientHeight but no menu height.
        /// </summary>
        public static int
        GetClientWidth()
        {
            return UiCtrl.ClientWidth(g.MDI) - 4;
        }
        
        #endregion
        #region ShowMainFontDialog

        /// <summary>
        /// Returns true only when the font dialog reports a change. The new font is saved under
        /// AsFontMain and then applied to every laid-out form, the core form and the main window.
        /// Any exception is shown as a warning and yields false. The U1 attribute marshals the bool
        /// as one byte for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool            // true iff user changed main font
        ShowMainFontDialog()
        {
            try
            {
                if (g.Fa.ShowFontDialog())
                {
                    RegUtilAs1.SetRegFontAttrs(RegDefaultsAs1.AsFontMain, g.Fa);
                    // Only the first m_cForms slots belong to the current layout, and null slots
                    // are skipped.
                    for (int i = 0; i < m_cForms; i++)
                        if (null != m_rgForms[i])
                            ((Control)m_rgForms[i]).Font = g.Fa.Font;
                    g.Core.Font = g.Fa.Font;
                    g.MDI.Font  = g.Fa.Font;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrMgr.MsgWarningEx(ex);
            }
            return false;
        }

        #endregion ShowMainFontDialog
        #region ScaledFont

        /// <summary>
        /// Works on a clone so the shared main font attributes keep their size. For example, a 10
        /// pt main font with scale 1.25 returns a 12.5 pt font.
        /// </summary>
        public static Font       // something like 1.25 * the main font
        ScaledFont(float scale)
        {
            IFontAttrs fa = g.Fa.Clone();
            fa.Size *= scale;
            return fa.Font;
        }

        #endregion

        #region SetAddinMenuTag

        /// <summary>
        /// The argument packs a menu-bar selector above bit 8 and an item index in the low byte.
        /// For example, 0x30E selects bar 3, the View menu, with item 0xE, which is then moved to
        /// 0xD. Each case makes the item visible and stores iTag in its Tag, which DoMenu(int,
        /// Object) later reads as the item number. For the submenu cases 12 to 19, the parent
        /// submenu is made visible too. Any other selector only raises a debug assert.
        /// </summary>
        public static void
        SetAddinMenuTag(int iMenuBarAndItem, int iTag)
        {
            MDI mdi = g.MDI;
            // The low 8 bits give item indexes 0 to 255 within the chosen drop-down.
            int iItem = iMenuBarAndItem & 0xff;
            // Shifting right by 8 leaves only the bar selector, so 0x0D05 selects case 13 with
            // item 5.
            switch (iMenuBarAndItem >> 8)
            {
                case 0:  
                    mdi.FileMenuBar.DropDown.Items[iItem].Visible = true;
                    mdi.FileMenuBar.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 3:
                    if (iItem == 0xE) // ExportActiveTrack: it's under draw a toolbar
                        iItem = 0xD;  // and above the separator
                    mdi.ViewMenuBar.DropDown.Items[iItem].Visible = true;
                    mdi.ViewMenuBar.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 4:  
                    mdi.PracticeMenuBar.DropDown.Items[iItem].Visible = true;
                    mdi.PracticeMenuBar.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 12: 
                    mdi.PracticeMenu_Chords.Visible = true;
                    mdi.PracticeMenu_Chords.DropDown.Items[iItem].Visible = true;
                    mdi.PracticeMenu_Chords.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 13:
                    mdi.PracEarMenu.Visible = true;
                    mdi.PracEarMenu.DropDown.Items[iItem].Visible = true;
                    mdi.PracEarMenu.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 14:
                    mdi.PracticeMenu_Scales.Visible = true;
                    mdi.PracticeMenu_Scales.DropDown.Items[iItem].Visible = true;
                    mdi.PracticeMenu_Scales.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 15:
                    mdi.PracScalesMaj1HandMenu.Visible = true;
                    mdi.PracScalesMaj1HandMenu.DropDown.Items[iItem].Visible = true;
                    mdi.PracScalesMaj1HandMenu.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 16:
                    mdi.PracScalesMaj2HandMenu.Visible = true;
                    mdi.PracScalesMaj2HandMenu.DropDown.Items[iItem].Visible = true;
                    mdi.PracScalesMaj2HandMenu.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 17:
                    mdi.PracScalesMinor1HandMenu.Visible = true;
                    mdi.PracScalesMinor1HandMenu.DropDown.Items[iItem].Visible = true;
                    mdi.PracScalesMinor1HandMenu.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 18:
                    mdi.PracScalesMinor2HandMenu.Visible = true;
                    mdi.PracScalesMinor2HandMenu.DropDown.Items[iItem].Visible = true;
                    mdi.PracScalesMinor2HandMenu.DropDown.Items[iItem].Tag = iTag;
                    break;
                case 19:
                    mdi.PracTimingMenu.Visible = true;
                    mdi.PracTimingMenu.DropDown.Items[iItem].Visible = true;
                    mdi.PracTimingMenu.DropDown.Items[iItem].Tag = iTag;
                    break;
                default: ErrMgr.DebugAssertFalseUlc(1416);
                    break;
            }
        }

        #endregion SetAddinMenuTag

        #region DoMenu

        /// <summary>
        /// Central dispatcher: the bar number is cast to MenuBarId and the item number goes to that
        /// bar's handler. An exception from any handler is shown with ErrMgr.ShowExceptionUlc and
        /// not rethrown, so Profile.FuncExit still runs. Bar numbers with no case fall into default
        /// and do nothing.
        /// </summary>
        public static void
        DoMenu(int iMenuBar, int iMenuItem)
        {
            Profile.FuncEnter(Profile.iDoMenu, iMenuBar, iMenuItem);
            try
            {
                switch ((MenuBarId)iMenuBar)
                {
                    case MenuBarId.IFile:
                        DoFileMenu(iMenuItem);
                        break;
                    case MenuBarId.IEdit:           // Dispatch Edit menu item
                        DoEditMenu(iMenuItem);
                        break;
                    case MenuBarId.ITrack:          // Track selection drop down
                        DoTrackMenu(iMenuItem);
                        break;
                    case MenuBarId.IView:           // Dispatch View menu item
                        DoViewMenu(iMenuItem);
                        break;
                    case MenuBarId.IPrac:           // Practice menu; Dispatch Practice menu item
                        // Only items 0 (songbook page) and 6 (the exercise catalog anchor) are
                        // handled. Every other Practice item asserts in debug builds.
                        if (iMenuItem == 0) PageMgr.ShowPageIfNotActive(PageMgr.iSongbook);
                        else if (iMenuItem == 6) PageMgr.ShowHtmlPage("Catalog#exer1");
                        else Debug.Assert(false);
                        break;
                    case MenuBarId.IHelp:           // Dispatch help handler
                        DoHelpMenu(iMenuItem);
                        break;
                    case MenuBarId.ICreateTrack:    // Dispatch Create track menu item
                        DoCreateTrackMenu(iMenuItem);
                        break;
                    case MenuBarId.IEditNote:       // Note attributes
                        // Note attributes go to the staff editor when its form is visible,
                        // otherwise to the active piano roll. With neither, the command is dropped
                        // after a debug assert.
                        if (TrkStaff.IsEditFormVisible())
                            TrkStaff.Active().NoteAttrMenu(iMenuItem);
                        else if (null != TrkRoll.Active())
                            TrkRoll.Active().NoteAttrMenu(iMenuItem);
                        else 
                            ErrMgr.DebugAssertFalseUlc(1473);
                        break;
                    case MenuBarId.IEditTime:       // Insert or Delete track time
                        {
                            // Builds a selection from the current position, in samples for wave
                            // tracks and in ticks for all others. Item 0 passes (0, pos) and any
                            // other item passes (pos, 0x7fffffff). For example, at 960 ticks, item
                            // 1 calls SetTicks(960, 2147483647). The file is marked changed only
                            // when EditTrackInsDelTimeMenu returns true.
                            int kind = TrkUtil.TrackKind(Core.TrackActive());
                            Sel sel = new Sel();
                            if (kind == MidiItem.iWave)
                            {
                                int iEnd = 0;
                                int iStart = PosMgr.GetPosSample();
                                if (iMenuItem != 0)
                                {
                                    iEnd = iStart;
                                    iStart = 0x7fffffff;
                                }
                                sel.SetSamples(iEnd, iStart);
                            }
                            else
                            {
                                int iEnd = 0;
                                int iStart = PosMgr.GetPosTicks();
                                if (iMenuItem != 0)
                                {
                                    iEnd = iStart;
                                    iStart = 0x7fffffff;
                                }
                                sel.SetTicks(iEnd, iStart);
                            }
                            if (TrkUtil.EditTrackInsDelTimeMenu((int)TrkUtil.DeleteTrackFlags.InFromCurTrack, sel))
                            {
                                PosMgr.FileContentChanged();
                            }
                        }
                        break;
                    case MenuBarId.ITrkCompos:
                        // Decorations are inserted only while the compose editor is visible and
                        // ErrSndIfInMyDoEvents returns false.
                        if (TrkCompose.IsEditFormVisible() && !PageMgr.ErrSndIfInMyDoEvents())
                        {
                            TrkCompose.Active();
                            TrkCompose.InsertDecoration(MenuBarId.ITrkCompos, iMenuItem);
                        }
                        break;
                    case MenuBarId.IToolTranspose:
                        {
                            // Item 1 passes true and every other item passes false.
                            bool ff = (iMenuItem == 1);
                            g.Core.TransposeMenu(ff);
                        }
                        break;
                    case MenuBarId.IToolPerform:
                        Performer.PToolContextMenuHandler(iMenuItem);
                        break;
                    // These bars have no handler here, so reaching one only asserts in debug
                    // builds.
                    case MenuBarId.IMusicDictate:
                    case MenuBarId.IAudioPerformer:
                    case MenuBarId.IClipboard:
                    case MenuBarId.IToolTools:
                    case MenuBarId.ITrkStaff:
                    case MenuBarId.IToolLoopTrk:
                    case MenuBarId.IMetronome:
                    case MenuBarId.IMusicDecorat:
                        Debug.Assert(false);
                        break;
                    case MenuBarId.IMusicHarmany:
                        // Unlike ITrkCompos and IMusicDrums, this case and ITrkCompos2 insert
                        // without the ErrSndIfInMyDoEvents check.
                        if (TrkCompose.IsEditFormVisible())
                        {
                            TrkCompose.Active();
                            TrkCompose.InsertDecoration(MenuBarId.IMusicHarmany, iMenuItem);
                        }
                        break;
                    case MenuBarId.IMusicDrums:
                        if (TrkCompose.IsEditFormVisible() && !PageMgr.ErrSndIfInMyDoEvents())
                        {
                            TrkCompose.Active();
                            TrkCompose.InsertDecoration(MenuBarId.IMusicDrums, iMenuItem);
                        }
                        break;
                    case MenuBarId.IAudioWaveIn:     // Input of wave digital audio
                        {
                            // Item 0 passes true to browse for a file, and any other item passes
                            // false.
                            bool bFileBrowse = iMenuItem == 0;
                            WaveConv.WaveImportToActiveTrack(bFileBrowse);
                        }
                        break;
                    // TrkRoll.Active() is called without a null check here, unlike the IEditNote
                    // case.
                    case MenuBarId.ITrkRoll: TrkRoll.Active().ContextMenuHandler(iMenuItem);
                        break;
                    case MenuBarId.IAudioAlgFx: 
                        // The IdxMidiFx item opens the mixer controls with the Algorithm flags,
                        // and every other item uses Custom. The second argument is always false.
                        int iFlags = (iMenuItem == (int)DlgAlgMidifx.IdxMidiFx) 
                                        ? (int)MxCtrl.DenMxFlags.Algorithm
                                        : (int)MxCtrl.DenMxFlags.Custom;
                        g.Core.ShowMxlineCtrls(iFlags, false);
                        break;
                    case MenuBarId.ITrkCompos2:
                        if (TrkCompose.IsEditFormVisible())
                        {
                            TrkCompose.Active();
                            TrkCompose.InsertDecoration(MenuBarId.ITrkCompos2, iMenuItem);
                        }
                        break;
                    case MenuBarId.ITrkEvLst: g.Core.TrkListContextMenuHandler(iMenuItem);
                        break;
                    case MenuBarId.IAudio: Wvm.MenuAudioSearch(iMenuItem);
                        break;
                    case MenuBarId.IEditQuantize:
                        // Item 1 quantizes with fAll true, other items with false. The second
                        // argument is always false.
                        bool fAll = iMenuItem == 1;
                        TrkUtil.QuantizeMenu(fAll, false);
                        break;
                    // Wave context commands are dropped when no wave editor is active.
                    case MenuBarId.ITrkW: if (null != TrkWave.Active())
                        {
                            TrkWave.Active().WaveContextMenuHandler(iMenuItem);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex) 
            {
                ErrMgr.ShowExceptionUlc(1006, ex);
            }
            Profile.FuncExit(Profile.iDoMenu);
        }

         /// <summary>
         /// Entry point for menu clicks. When ErrSndIfInMyDoEvents returns true, the same bar and
         /// sender are handed to Core.DoMenuNextFreeTimer for later. Otherwise the item number is
         /// the item's Tag, which must hold a boxed int, as set by SetAddinMenuTag, for the cast to
         /// succeed. That cast runs before the try block in the other overload.
         /// </summary>
         public static void
        DoMenu(int iMenuBar, Object sender)
        {
            if (PageMgr.ErrSndIfInMyDoEvents())
            {
                Core.DoMenuNextFreeTimer(iMenuBar, sender);
            }
            else
            {
                ToolStripItem mi = (ToolStripItem)sender;
                int iMenuItem = (int)mi.Tag;
                DoMenu(iMenuBar, iMenuItem);
            }           
        }

#endregion DoMenu
        #region DoFileMenu

        /// <summary>
        /// While the Performer page is active, every File item goes to its DoFilePerfMenu and
        /// nothing below runs. Otherwise, recent-file numbers are handled first, then the fixed
        /// items. Item numbers with an empty case or no case do nothing, and 32 closes the main
        /// window.
        /// </summary>
        public static void
        DoFileMenu(int iMenuItem)
        {
            if (Performer.IsActive())
            {                
                ((Performer)PageMgr.FormOf(PageMgr.iPerform)).DoFilePerfMenu(iMenuItem);
                return;
            }
            // The range is inclusive at both ends and maps to a zero-based recent-file index, so
            // item mruMin + 2 opens recent file 2. Because this check comes first, these numbers
            // never reach the switch.
            if (FileUtil.mruMin <= iMenuItem && iMenuItem <= FileUtil.mruMax)
            {
                RecentFileOpen(iMenuItem - FileUtil.mruMin);
                return;
            }

            switch (iMenuItem)
            {
                case 0: SeqMgr.FileNewMenu();
                    break;
                case 1: SeqMgr.FileOpenMenu();
                    break;
                case 2: PageMgr.ShowPage(PageMgr.iExport);
                    break;
                case 3: SeqMgr.OpenPlayListMenu();
                    break;
                case 4: SeqMgr.FileSaveMenu(false);
                    break;
                case 5: SeqMgr.FileSaveAsMenu();
                    break;
                case 6:
                    break;
                case 7: TrkUtil.ExportMidi0();
                    break;
                case 8: TrkUtil.ExportKaraoke();
                    break;
                case 9: SeqMgr.FileMergeMenu();
                    break;
                case 10: break;
                case 11: WaveConv.MenuExportMixedAudio();
                    break;
                case 12: WaveConv.MenuExportActiveTrack();
                    break;
                case 13:break;
                case 14: WaveConv.MenuConvertWavFile();
                    break;
                case 15:break;
                case 16:break;
                case 17:break;
                case 18: RepairSong.DoRepairSong();
                    break;
                case 19:break;
                case 20:break;
                case 21:break;
                case 22:break;
                case 23:break;
                case 24:break;
                case 25:break;
                case 26:break;
                case 27:break;
                case 28:break;
                case 29:break;
                case 30:break;
                case 31:break;
                case 32: g.MDI.Close();
                    break;
                default: break;
            }
        }

#endregion DoFileMenu
        #region DoEditMenu

        /// <summary>
        /// iMenuItem is used directly as an index into the Edit drop-down, so it must be a valid
        /// item index, and disabled items are ignored. The special items are compared against
        /// MenuBarId values used as indexes. Everything else goes to DispatchEdit, which routes by
        /// the view that last held cut/copy focus.
        /// </summary>
        public static void
        DoEditMenu(int iMenuItem)
        {
            ToolStripItem mi = g.MDI.EditMenuBar.DropDown.Items[iMenuItem];
            if(mi.Enabled && mi.Enabled)
            {
                string str = mi.Text;
                if (iMenuItem == (int)MenuBarId.IEditRiffProps)  // riff style eg straight 8ths
                {
                    DlgRiffProps dlg = new DlgRiffProps();
                    dlg.ShowDlg();
                }
                else if(iMenuItem == (int)MenuBarId.ITabEditor)  // tab editor; midi guitar tab parsing
			    {
				    PageMgr.ShowPageIfNotActive(PageMgr.iTabEditor);
			    }
                else if (iMenuItem == (int)MenuBarId.IEditUndo && Performer.IsActive())
                {
                    // Undo is not expected here while the Performer page is active, so reaching
                    // this only asserts in debug builds.
                    Debug.Assert(false); // shouldn't get here
                }
                else if (iMenuItem == (int)MenuBarId.IEditModifyTempo) // tempo
                {
                    CtrlUtl.EditTempoMapMenu();
                }
                else
                    DispatchEdit(mi);
            }
        }

#endregion DoEditMenu
        #region DoTrackMenu

        /// <summary>
        /// Every command acts on the track returned by Core.TrackActive() at the time of the call.
        /// </summary>
        public static void
        DoTrackMenu(int iMenuItem)
        {
            int iTrack = Core.TrackActive();
            switch ((MenuBarId)iMenuItem)
            {
                case MenuBarId.ITrackErase:                 // Erase track or stream
                case MenuBarId.ITrackEraseStream:
                    // The undo snapshot is taken before EraseTrack1 so the erased events can be
                    // restored.
                    Undo.CaptureUndoTrack(iTrack, "Erase");
                    int flags = 0;
                    // The stream variant passes -1 only for a track number above
                    // SeqMgr.g_fHideTrack1, and every other case passes 0. For example, with
                    // g_fHideTrack1 at 0, track 3 gets -1 and track 0 gets 0.
                    if (iMenuItem == (int)MenuBarId.ITrackEraseStream && iTrack > SeqMgr.g_fHideTrack1)
                        flags = -1;           // don't erase track 0 events
                    TrkUtil.EraseTrack1(iTrack, flags, true);
                    break;
                case MenuBarId.ITrackEraseStreamOne:             // Auto stream data
                    CtrlUtl.ResetAutoStreamForTrack(iTrack, -1, -1);
                    break;
                case MenuBarId.ITrackDelete:                // Delete
                    TrkUtil.DeleteTrackMenu(iTrack);
                    break;
                case MenuBarId.ITrackClone:                 // Clone (duplicate)
                    TrkUtil.TrackClone(iTrack, 0);
                    break;
                case MenuBarId.ITrackUpInList:              // Move track up in list 
                    TrkUtil.MoveTrackUpInList(iTrack);
                    break;
                case MenuBarId.ITrackMerge:                 // Merge another track into this one
                    TrkUtil.MergeIntoActiveTrack();
                    break;
                case MenuBarId.ITrackMakeLoop:
                    // Reads Core.TrackActive() again rather than using iTrack. Nothing between the
                    // two reads changes it.
                    LoopMgr.ConvertTrackIntoALoop(Core.TrackActive());
                    break;
                // These three items are accepted but do nothing.
                case MenuBarId.ITrackReserved:              // Swing
                    break;
                case MenuBarId.ITrackSeparator:             // ---------
                    break;
                case MenuBarId.ITrackSynthSetup:
                    break;
                case MenuBarId.ITrackProps:           // Properties dialog
                    DlgTrkProp dlg = new DlgTrkProp();
                    dlg.ShowDlg(iTrack);
                    break;
                case MenuBarId.ITrackAccent:          // Accent pattern dialog
                    DlgAccent dlgacc = new DlgAccent();
                    dlgacc.ShowDlg();
                    break;
                case MenuBarId.ITrackChords:          // Track chords menu item
                    // Chord labels are added only while the staff editor is visible, otherwise the
                    // item is ignored.
                    if (TrkStaff.IsEditFormVisible())
                    {
                        TrkStaff frm = TrkStaff.Active(); // Get visible TrackStaff window
                        frm.AddChordLabels();               // Pass call along to TrackStaff
                    }
                    break;
                case MenuBarId.ITrackSplit:                 // Split track
                    SeqMgr.TrackSplitMenu();
                    break;
                case MenuBarId.ITrackKybd:                  // Keyboard mapping (splits) dialog
                    SynthMgr.ShowDlgKybdSplit();
                    break;
                case MenuBarId.ITrackConvDwnSep:
                    WaveConv.MenuSplitIntoMonoTracks();
                    break;
                case MenuBarId.ITrackConvSep:
                    // Splitting into wave files needs an active wave editor, otherwise the item is
                    // ignored.
                    if (null != TrkWave.Active())
                    {
                        TrkWave.Active().EditSplitIntoWavFiles();
                    }
                    break;
                default: 
                    break;
            }
        }

#endregion DoTrackMenu
        #region DoHelpMenu

        /// <summary>
        /// Each item either opens a named page in the app or opens named help in a new window.
        /// Items 7, 11 and any unknown number do nothing.
        /// </summary>
        public static void
        DoHelpMenu(int iMenuItem)
        {
            switch (iMenuItem)
            {
                case 0: SearchHtmlMod.ShowSearchDialog();
                    break;
                case 1: PageMgr.ShowHtmlPage("intro");
                    break;
                case 2: PageMgr.ShowHtmlHelpInNewWindow("astudio");
                    break;
                case 3: PageMgr.ShowHtmlHelpInNewWindow("help2");
                    break;
                case 4: PageMgr.ShowHtmlHelpInNewWindow("help1");
                    break;
                case 5: PageMgr.ShowHtmlPage("MidiTerm");
                    break;
                case 6: PageMgr.ShowHtmlPage("Connect");
                    break;
                case 7:         break;
                case 8: PageMgr.ShowHtmlHelpInNewWindow("songlink");
                    break;
                case 9: AddinMgr.PromptAnvilStudioUpgrade(false);
                    break;
                case 10: PageMgr.ShowHtmlPage("Catalog");
                    break;
                case 11: break;
                case 12: 
                    DlgAbout dlg = new DlgAbout();
                    dlg.ShowDlg();
                    break;
                default:
                    break;
            }
        }

#endregion DoHelpMenu
        #region DoCreateTrackMenu

        /// <summary>
        /// Items 0 to 2 start their rest at the current position or at 0, depending on a stored
        /// choice. When the position is past 0 and fCreateTrackWarningValid is not yet set, the
        /// user is asked once, and answering No sets fCreateTrackWarningNewPos. Then ticks is
        /// forced to 0 unless that bit is set. For example, at 1920 ticks a No answer gives the new
        /// track a rest up to 1920, while a Yes answer gives 0. Items 3 and above ignore ticks.
        /// </summary>
        public static void
        DoCreateTrackMenu(int iMenuItem)
        {
            int ticks = PosMgr.GetPosTicks();
            if (ticks > 0) // warn once only if position not zero
            {
                switch (iMenuItem)
                {
                    case 0:  case 1: case 2:  
                        if (!RegUtilAs.TestRegBit(SubIdx.fCreateTrackWarningValid))
                        {
                            DialogResult dr = ErrMgr.AddinMsgBox(RsrcUtl.StringRsrc0(461), MessageBoxButtons.YesNo);
                            RegUtilAs.SetRegBitTo(SubIdx.fCreateTrackWarningNewPos, (dr == DialogResult.No));
                            // Setting the Valid bit means the question is never asked again, and
                            // the stored answer keeps applying.
                            RegUtilAs.SetRegBit(SubIdx.fCreateTrackWarningValid);
                        }
                        break;
                    default:
                        break;
                }
            }
            if (!RegUtilAs.TestRegBit(SubIdx.fCreateTrackWarningNewPos))
            {
                ticks = 0;           // start rest track at 0 notwithstanding current position
            }
            int iNewTrack; // for control mixer: need track number before adding ctrls

            switch (iMenuItem)
            {
                case 0: 
                    // The track is appended at the end of the list, so Count() afterwards is used
                    // as the new track's number.
                    SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);                
                    TrkUtil.InsertEndOfRest(((ITracks)g.Tracks).Count(), ticks, false);
                    PosMgr.SetPosTicksFlags(ticks, PosMgr.SetPosNew);
                    break;
                case 1:                             // ctrl track
                    RegUtilAs.ClearRegBit(SubIdx.deceiMixerShowGM); // ensure mixer knows GM patch names, not the xg names
                    RegUtilAs.ClearRegBit(SubIdx.fZoomCtrlTrack);
                    PageMgr.ShowMixer();                            // show mixer so that it soon can rezise once there's a control track
                    SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
                    iNewTrack = ((ITracks)g.Tracks).Count();
                    // The new control track gets full staff style without a prompt, drums and an
                    // end-of-rest at ticks, in that order.
                    TrkUtil.SetTrackStaffStyleEntireTrackNoPrompt(iNewTrack, (int)TrkUtil.StytFull);
                    TrkUtil.EnsureTrackHasDrums(iNewTrack);
                    TrkUtil.InsertEndOfRest(iNewTrack, ticks, false);
                    PosMgr.SetPosTicksFlags(ticks, PosMgr.SetPosNew);
                    break;
                case 2:                             // rhythm track (grid/loop editor)
                    // The track is inserted in the Rewire mode, yet Count() is still taken as its
                    // number for the drum and rest steps.
                    SeqMgr.InsertTrack(SeqMgr.InsertRewireTrack);
                    TrkUtil.EnsureTrackHasDrums(((ITracks)g.Tracks).Count());
                    TrkUtil.InsertEndOfRest(((ITracks)g.Tracks).Count(), ticks, false);
                    PosMgr.SetPosTicksFlags(ticks, PosMgr.SetPosNew);
                    break;
                case 3:
                    Met.CreateClickTrack();
                    break;
                case 4:
                    SeqMgr.InsertAudioTrack();			// Create a wave audio track
                    break;
                case 5:
                    WaveConv.MenuCreateAudioTrackFromImportedWav();
                    break;
                case 6: 
                    WaveConv.MenuCreateAudioTrackFromMix(false, true);
                    break;
                case 7: 
                    WaveConv.MenuCreateAudioTrackFromMix(true, false);
                    break;
                case 8: 
                    WaveConv.MenuCreateAudioTrackFromMix(true, true);
                    break;
                case 9: RewireUtil.CreateRewireTrack();
                    break;
                default:
                    break;
            }
        }

#endregion DoCreateTrackMenu
        #region DispatchEdit

        /// <summary>
        /// Routes an Edit command by m_iFocusCutCopy minus Core.iWaveForm. Offset 0 is the wave
        /// form, 1 the staff, 2 the piano roll, 3 the core form, 4 the event list and 5 automation.
        /// For example, a focus of iWaveForm + 2 sends the command to the active piano roll. The
        /// wave editor receives the int tag, and the other views receive the menu item itself. When
        /// the target view is missing, the command is dropped.
        /// </summary>
        public static void
        DispatchEdit(ToolStripItem mi)
        {
            int iEdit = (int)mi.Tag;
            switch (m_iFocusCutCopy - Core.iWaveForm)
            {
                case 0: // wave form: harmony snap, ...
                    if (null != TrkWave.Active())
                    {
                        TrkWave.Active().DispatchEdit(iEdit);
                    }
                    break;
                case 1: // staff view as edited in the--
                    if (null != TrkStaff.Active())
                    {
                        TrkStaff.Active().DispatchEdit(mi);
                    }
                    else if (iEdit == (int)MenuBarId.IEditSelectAll)  // select all time
                    {
                        // With no staff editor active, Select All selects from the current
                        // position, whereas the default case passes -1 as the start.
                        g.Core.EditStartEndTimes(PosMgr.GetPosTicks(), -1, false);
                    }
                    break;
                case 2: // piano roll window
                    if (null != TrkRoll.Active()) 
                    {
                        TrkRoll.Active().DispatchEdit(mi);
                    }
                    break;
                case 3: // Track controls in the analyzer
                    g.Core.DispatchEdit(mi);
                    break;
                case 4: // event list: exactly same a staff view
                    if (PageMgr.IsFormVisible(PageMgr.iEventList2))
                    {
                        ((TrkEventList)PageMgr.FormOf(PageMgr.iEventList2)).DispatchEdit(mi);
                    }
                    break;
                case 5: // automation
                    if (null != Autom.Active())
                    {
                        Autom.Active().DispatchEdit(mi);
                    }
                    break;
                default:
                    // For an unrecognised focus, only Select All is handled, passing -1 for both
                    // times. Every other command asserts in debug builds.
                    if (iEdit == (int)MenuBarId.IEditSelectAll)  // select all time
                    {
                        g.Core.EditStartEndTimes(-1, -1, false);
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1475);
                    }
                    break;
            }
        }

#endregion DispatchEdit
        #region ViewMenuCheck

        /// <summary>
        /// Keeps at most one View item checked by unchecking the one remembered in
        /// m_miViewMenuCheck before checking the new one. Passing null unchecks the current item
        /// and leaves none checked.
        /// </summary>
        public static void
        ViewMenuCheck(ToolStripMenuItem mi)
        {
            if (null != m_miViewMenuCheck)
                m_miViewMenuCheck.Checked = false;
            m_miViewMenuCheck = mi;
            if (null != m_miViewMenuCheck)
                m_miViewMenuCheck.Checked = true;
        }

#endregion ViewMenuCheck
        #region EnableMenusTrackChanged

        /// <summary>
        /// Acts only in StateRun. Export Active Track is enabled only when the active track is a
        /// wave track.
        /// </summary>
        public static void          // called when new form and perhaps new track ready to show
        EnableMenusTrackChanged()
        {
            if (g.State() == ASState.StateRun)
            {
                int iTrkKind = TrkUtil.TrackKind(Core.TrackActive());
                g.MDI.FileMenu_ExportActiveTrack.Enabled = (iTrkKind == MidiItem.iWave); // AudioOut
            }
        }

        #endregion

        #region StartAddingForms

        /// <summary>
        /// Starts a layout rebuild. A second call before DoneAddingForms asserts and returns, so
        /// the first snapshot is kept. Any leftover freeze count is dropped. The current list is
        /// copied into m_rgFormsPrev, and the count, the already-shown mask and the stacking
        /// position are reset for AddForm.
        /// </summary>
        public static void
        StartAddingForms()
        {
            if (IsAddingMdiChildForms())
            {
                ErrMgr.DebugAssertFalseUlc(1476);
                return;
            }
            if (m_cFormsFrozen != 0)
            {
                m_cFormsFrozen = 0;
            }
            Profile.FuncEnter(Profile.iStartAddingForms);
            m_rgFormsPrev = new IAsEditForm[m_cForms];     // list of previously showing forms
            for (int i = 0; i < m_cForms; i++)
            {
                IAsEditForm fw = m_rgForms[i];
                m_rgFormsPrev[i] = fw;
            }
            m_cFormsPrev = m_cForms;
            m_maskAlreadyShown = 0;
            m_cForms = 0;            // no forms yet
            m_yBottomForm = 0;       // lowest form yet
            Profile.FuncExit(Profile.iStartAddingForms);
        }

        #endregion StartAddingForms
        #region AddWin

        /// <summary>
        /// Looks up the form for a page index and adds it. Pages with no form are skipped.
        /// </summary>
        public static void
        AddWin(int iwin)
        {
            IAsEditForm f = PageMgr.FormOf(iwin);
            if (null != f)
                AddForm(f);
        }

        #endregion AddWin
        #region AddForm

        #region AddForm

        /// <summary>
        /// Ignored unless a rebuild is in progress. Forms are stacked at x 0, each below the
        /// previous one, and the first form or the core form restarts at y 0. For example, forms
        /// 300 and 200 high land at y 0 and y 300, leaving m_yBottomForm at 500.
        /// </summary>
        public static void
        AddForm(IAsEditForm f)
        {
            if (!IsAddingMdiChildForms())
                return;
            bool fIsCoreForm = (f == g.Core);

            if(Profile.IsLoggingActive())
                LogUtil1.LogEntryCoded(EventLogId.sMdiAdd, ((Control)f).Name);
            
            if (0 == m_cForms || fIsCoreForm)
            {
                m_yBottomForm = 0;
            }

            for (int i = 0; i < m_cFormsPrev; i++)  // This form was previously showing?
            {
                IAsEditForm fw = m_rgFormsPrev[i];
                if (null != fw && fw.Equals(f))
                {
                    // Clearing the slot stops DoneAddingForms from minimizing and unloading a form
                    // that is being kept.
                    m_rgFormsPrev[i] = null; // so we don't try to hide it later
                    // The bit is set at the form's new index, not its old one. For example, a kept
                    // form added third sets bit 2 (value 4), and DoneAddingForms then sends it
                    // update instead of show.
                    int mask = 1<<m_cForms;
                    m_maskAlreadyShown |= mask;  // bit set if form was showing in previous window
                    break;
                }
            }

            // show windows in z order
            Point pt = new Point(0, m_yBottomForm);
            ((Form)f).Location = pt;

            m_rgForms[m_cForms++] = f;      // Remember the window pointer

            m_yBottomForm += ((Control)f).Height;
            // Adding the core form also adds the analyze page's form through AddWin. That form is
            // not g.Core, so the recursion stops after one level.
            if (f == g.Core)           // If the core window, make sure the PAGE menu toggle is updated
                AddWin(PageMgr.iAnalyze);
        }

        #endregion AddForm
        #region FormIsAdded

        /// <summary>
        /// Linear search through the current layout using Equals. Null slots are skipped and an
        /// empty list returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool // true iff in list
        FormIsAdded(IAsEditForm f)
        {
            for (int i = 0; i < m_cForms; i++)
            {
                IAsEditForm fw = m_rgForms[i];
                if (null != fw && fw.Equals(f))
                    return true;
            }
            return false;
        }

        #endregion FormIsAdded

        #endregion AddForm
        #region DoneAddingForms

        /// <summary>
        /// Finishes a rebuild. Each new form is first sent show, and a false result logs, abandons
        /// the rebuild and returns false before previous forms are unloaded. Then every previous
        /// form that was not added again is minimized and unloaded, except the core form. Once the
        /// state has reached StateActive, it stops there. Otherwise it shows the main window,
        /// aligns the forms and sends each form update or show. An exception is reported and the
        /// method still returns true. Every exit clears m_rgFormsPrev and
        /// m_fFinishingAddingMdiChildForms.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool          //	returns true if successful
        DoneAddingForms()
        {
            bool fSucceeded = true;
            // Freezing during a rebuild is unexpected, so the count is asserted and reset to 0
            // rather than carried over.
            if (m_cFormsFrozen != 0)
            {
                ErrMgr.DebugAssertFalseUlc(14921);
                m_cFormsFrozen = 0;
            }

            Profile.FuncEnter(Profile.iDoneAddingForms);
            m_fFinishingAddingMdiChildForms = true; // controls some window activation updates
            try
            {
                for (int i = 0; i < m_cForms; i++)     // ones in the layout
                {
                    if (null != m_rgForms[i] && !m_rgForms[i].ShowHide(ShowHideFlags.show))
                    {
                        LogUtil1.LogEntryCoded(EventLogId.sMdiStack, MsgIdx.msgMdiDlOpn
                            , ((Control)m_rgForms[i]).Name);
                        fSucceeded = false;
                        m_rgFormsPrev = null;
                        m_fFinishingAddingMdiChildForms = false;
                        Profile.FuncExit(Profile.iDoneAddingForms, fSucceeded);
                        return fSucceeded;
                    }
                }
                for (int i = 0; i < m_cFormsPrev; i++) // unload those that are no longer showing   
                {
                    IAsEditForm f = m_rgFormsPrev[i];
                    if (null != f)
                    {
                        f.ShowHide(ShowHideFlags.minimize);
                        if (f != g.Core)
                        {
                            PageMgr.UnloadForm(f, false);
                        }
                        m_rgFormsPrev[i] = null;
                    }
                }
                // Once the state has reached StateActive, the rebuild stops after unloading, so
                // the main-window show, alignment and second ShowHide pass are left out.
                if (g.State() >= ASState.StateActive)
                {
                    m_rgFormsPrev = null;
                    m_fFinishingAddingMdiChildForms = false;
                    Profile.FuncExit(Profile.iDoneAddingForms, fSucceeded);
                    return fSucceeded;
                }
                bool fWasVisible = g.MDI.Visible;
                UiCtrl.SetFormVisible(g.MDI, true);           // Show the MDI form
                // The saved window state is applied only when the main window was hidden before
                // this call, so a window the user has already resized keeps its state.
                if (!fWasVisible)
                    g.MDI.WindowState = m_iWinStatePrev;        // restore window state, eg maximized
                AlignFormsWithMdiSize(false);

                for (int i = 0; i < m_cForms; i++)
                {
                    if (null != m_rgForms[i])
                    {
                        // For example, a mask of 0b101 sends update to forms 0 and 2 and show to
                        // form 1.
                        int show = ((m_maskAlreadyShown & (1 << i)) != 0) 
                                    ? (int)ShowHideFlags.update 
                                    : (int)ShowHideFlags.show;
                        LogUtil1.LogEntryCoded(EventLogId.sMdiStack, MsgIdx.msgMdiShow, i, show);
                        m_rgForms[i].ShowHide(show);
                    }
                    else
                    {
                        LogUtil1.LogEntryCoded(EventLogId.sAssertUlc, m_cForms, i);
                    }
                }
                g.MDI.SetTrackKindMenuItems();
                ShowHideAll((int)ShowHideFlags.iActivigtate);
                g.Core.ShowHideComboAutomation();
            }
            catch (Exception ex)
            {
                ErrMgr.ShowExceptionUlc(1005, ex);
            }
            m_rgFormsPrev = null;
            m_fFinishingAddingMdiChildForms = false;
            Profile.FuncExit(Profile.iDoneAddingForms, fSucceeded);
            return fSucceeded;
        }

        #endregion DoneAddingForms
        #region FreezeForms, ThawForms

        /// <summary>
        /// The count nests, so two FreezeForms calls need two ThawForms calls before frozen-gated
        /// work runs again.
        /// </summary>
        public static void
        FreezeForms()           // Increment freeze count
        {
            m_cFormsFrozen++;
        }

        /// <summary>
        /// The count never drops below zero, so an extra Thaw has no effect.
        /// </summary>
        public static void
        ThawForms()             // if frozen, decrement freeze count
        {
            if (m_cFormsFrozen > 0)
                m_cFormsFrozen--;
        }

        #endregion
        #region CanHidePage

        /// <summary>
        /// Asks each laid-out form to hide and stops at the first refusal, returning false. Forms
        /// before it have already been sent hide, and later ones are not asked. An empty layout
        /// returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool
        CanHidePage()
        {
            for (int i = 0; i < m_cForms; i++)  // ones in the layout
                if (null != m_rgForms[i] && !m_rgForms[i].ShowHide(ShowHideFlags.hide))
                    return false;
            return true;
        }

        #endregion CanHidePage
        #region ShowHideAll

        /// <summary>
        /// Logs every slot, null ones included, but sends the flags only to non-null forms.
        /// </summary>
        public static void
        ShowHideAll(int flags)
        {
            for (int i = 0; i < m_cForms; i++)  
            {
                LogUtil1.LogEntryCoded(EventLogId.sMdiStack, MsgIdx.mdiHideShow, i, flags);
                if (null != m_rgForms[i])
                {
                    m_rgForms[i].ShowHide(flags);
                }
            }
        }

#endregion ShowHideAll
        #region SetTrack

        /// <summary>
        /// Every laid-out slot is dereferenced without a null check, then the track-kind menu items
        /// are refreshed for the new track.
        /// </summary>
        public static void
        SetTrack(int iTrack)
        {
            for (int i = 0; i < m_cForms; i++)  // ones in the layout
                m_rgForms[i].SetTrackOrLoop(iTrack);
            g.MDI.SetTrackKindMenuItems(); 
        }

        #endregion
        #region LayoutForms

        /// <summary>
        /// Runs only at or before StateRun and when not frozen. It also does nothing while the
        /// window is minimized or its Top lies beyond ±32000 pixels. Bit 0 of the flags from
        /// ShowPage(-1) tells AlignFormsWithMdiSize whether the window list is showing. The left
        /// and top positions are remembered only when UiPrompt.ValidInt accepts Left.
        /// </summary>
        public static void
        LayoutForms()
        {
            if (g.State() <= ASState.StateRun && m_cFormsFrozen == 0)
            {
                Profile.FuncEnter(Profile.iLayoutForms);
                if (Math.Abs(g.MDI.Top) <= 32000 && g.MDI.WindowState != FormWindowState.Minimized)
                {
                    Core.UpdateToolbar();
                    int flags = (int)PageMgr.ShowPage(-1);
                    bool fShowingWindowList = ((flags & 1) != 0);
                    AlignFormsWithMdiSize(fShowingWindowList);

                    g.Core.ShowHideComboAutomation();
                    if (UiPrompt.ValidInt(g.MDI.Left))
                    {
                        m_xLeftPrev = g.MDI.Left;
                        m_yTopPrev = g.MDI.Top;
                    }
                }
                Profile.FuncExit(Profile.iLayoutForms);
            }
        }

        #endregion LayoutForms
        #region SetMousePointer

        /// <summary>
        /// The main window always takes the cursor, but laid-out forms take it only while not
        /// frozen. The automation cross-product picture takes the cursor too, except that Default
        /// is replaced with Cross there.
        /// </summary>
        public static void
        SetMousePointer(Cursor cursor)
        {
            g.MDI.Cursor = cursor;
            if (m_cFormsFrozen == 0)
            {
                for (int i = 0; i < m_cForms; i++)
                    ((Control)m_rgForms[i]).Cursor = cursor;
            }
            if (null != Autom.Active())
            {
                Autom.Active().GetPict(Autom.iCtrlIdxCrossProduct).Cursor = cursor;
                if (cursor == Cursors.Default)
                    Autom.Active().GetPict(Autom.iCtrlIdxCrossProduct).Cursor = Cursors.Cross;
            }
        }

        #endregion SetMousePointer
        #region UpdateAllInvalidRegions

        /// <summary>
        /// Control.Update repaints pending invalid areas at once. This is done for the main window
        /// and each laid-out form, or only for the splash screen while the main window is hidden.
        /// Nothing happens while frozen or from Closing onward.
        /// </summary>
        public static void
        UpdateAllInvalidRegions()
        {
            if (m_cFormsFrozen == 0 && g.State() < ASState.Closing)
            {
                if (g.MDI.Visible)
                {
                    g.MDI.Update();
                    for (int i = 0; i < m_cForms; i++)
                        ((Control)m_rgForms[i]).Update();
                }
                else if (null != m_frmSplashScreen)
                {
                    m_frmSplashScreen.Update();
                }
            }
        }

#endregion UpdateAllInvalidRegions
        #region UpdatePosition

        /// <summary>
        /// Forwards fForceTop to each laid-out form, then updates automation. All of it is skipped
        /// while frozen or from Closing onward.
        /// </summary>
        public static void
        UpdatePosition([MarshalAs(UnmanagedType.U1)] bool fForceTop)
        {
            if (m_cFormsFrozen == 0 && g.State() < ASState.Closing)
            {
                for (int i = 0; i < m_cForms; i++)
                    m_rgForms[i].UpdatePosition(fForceTop);
                AutomationUtil.UpdatePosition();
            }            
        }

        #endregion UpdatePosition
        #region UpdatePosScroll

        /// <summary>
        /// Only ticksScroll reaches the forms, and nothing happens while frozen.
        /// </summary>
        public static void
        UpdatePosScroll(int ticksScroll, MidiEvent evScroll)
        {
            if (m_cFormsFrozen == 0)
            {
                for (int i = 0; i < m_cForms; i++)
                    m_rgForms[i].UpdatePosScroll(ticksScroll);
            }
        }

        #endregion UpdatePosScroll

        #region InModalDialog

        /// <summary>
        /// Reads and writes the acop field. The U1 attributes marshal the bool as one byte for
        /// native callers.
        /// </summary>
        public static bool InModalDialog
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return acop; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { acop = value; }
        }

        #endregion

        #region NonMdiChildVisible

        /// <summary>
        /// Returns true as soon as a laid-out form has IsMdiChild false. It checks IsMdiChild only,
        /// not the form's Visible property.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool
        NonMdiChildVisible()
        {
            for (int i = 0; i < m_cForms; i++)
            {
                Form frm = (Form)m_rgForms[i];
                if (null != frm && !frm.IsMdiChild)
                    return true;
            }
            return false;
        }

        #endregion NonMdiChildVisible
        #region Is640by480

        /// <summary>
        /// True when ScreensHeight() is 490 or less, so a 480-line screen qualifies with 10 pixels
        /// to spare and a 600-line screen does not.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool
        Is640by480()
        {
            return AsBase.UiCtrl.ScreensHeight() <= 490;
        }

        #endregion Is640by480
    }
}
