/*
 * Manages the main MDI window: it tracks client size, stacks the child edit forms vertically to
 * fill the client area, places popup forms inside the main window and the screens, and keeps a
 * recent-files list in the registry with a separate list used while the performer is active.
 * Layout runs through DoLayout on resize end and DoUpdateMdiSize, and both compare against cached
 * previous sizes so unchanged sizes do no work. Closing happens in two steps: OnFormClosing runs a
 * series of checks, and any one of them can cancel the close and return the app to the edit-idle
 * state. Only when the close goes ahead does OnFormClosed save the recent list and call EndProgram
 * for the ordered teardown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;  //For Assembly attributes
using System.IO;          // For FileInfo
using System.Diagnostics; // For Process
using AsNative;           //For IAsComProxyInfo, IHostSound, IMidi, IAsNativeEventHandler
using AsBase;
using addUtil;  //MsgUtl,RegUtil,DlgCloseSave,LogUtil,Wv,Perf,StatSnd
using IAddins;  //IAsEditForm
using IAddins2; //IHelpForm,IHelpForm2
using astudio;
using Microsoft.Win32; // for Registry

using System.Runtime.InteropServices;


namespace astudio
{
   public sealed partial class MDI : Form
	{
      /// <summary>
      /// Lays out the child forms again only when the client size differs from the size cached at
      /// the last layout, and never while child forms are being added or a modal dialog is open.
      /// </summary>
      public static void DoUpdateMdiSize()
      {
         //Don't do this now: If a page is left in a half-built state, it might
         //generate the event and cause us to initialize again!
         if (IsAddingMdiChildForms())
         {
            return;
         }

         //Don't do this now. It can result in:
         //   In CreateMdiChildComponents, setting bounds, calling UpdateMdiSize
         //   GetWidth below calls aiw_ClientSize.Width, causing the page be fully created!
         if (InModalDialog)
         {
            return;
         }

         int wMdi = GetClientWidth();
         int hMdi = GetClientHeight();

         // Example: the cached size is 800x600 and the client is now 800x580, so the height
         // differs and layout runs; a repeat call at 800x580 returns at the next line.
         bool fSizeChanged = (m_mdiHeightPrev != hMdi) || (m_mdiWidthPrev != wMdi);

         if (!fSizeChanged) { return; }

         // The cache is updated before LayoutForms, so any later call at the same client size
         // returns early at the check above.
         m_mdiWidthPrev = wMdi;
         m_mdiHeightPrev = hMdi;
         if (Profile.IsLoggingActive())
         {
            LogUtil1.LogEntryCoded(LogUtil.C_MDI_UPDATESIZE, GetHeight(), GetWidth());
         }
         LayoutForms();
      }

      /// <summary>
      /// Sends the request through the same Click handler the View &gt; Synthesizers menu item
      /// uses, passing that item as the sender.
      /// </summary>
      public static void DispatchViewSynthesizers()
      {
         MDI mdi = (MDI) g.MDI;
         mdi.AddinMenu_Click(mdi.ViewMenu_Synthesizers, null);
      }

      /// <summary>
      /// Runs the close checks in order: an open TrkRoll modal, Rewire termination, the
      /// unsaved-sequence query, synth termination and add-in shutdown. Each failing check sets
      /// e.Cancel, puts back the default MIDI handler and sets STATE_EditIdle. Only when every
      /// check passes does base.OnFormClosing run.
      /// </summary>
      protected sealed override void OnFormClosing(FormClosingEventArgs e)
      {
         if (Profile.IsLoggingActive())
         {
            int ILog;
            // Turns the WinForms close reason into a log code; reasons with no case of their own,
            // such as ApplicationExitCall or None, are logged as otherReason.
            switch (e.CloseReason)
            {
               case CloseReason.MdiFormClosing: ILog = LogUtil.CLOSEREASON_MdiFormClosing; break;
               case CloseReason.FormOwnerClosing: ILog = LogUtil.CLOSEREASON_FormOwnerClosing; break;
               case CloseReason.TaskManagerClosing: ILog = LogUtil.CLOSEREASON_TaskManagerClosing; break;
               case CloseReason.UserClosing: ILog = LogUtil.CLOSEREASON_UserClosing; break;
               case CloseReason.WindowsShutDown: ILog = LogUtil.CLOSEREASON_WindowsShutDown; break;
               default: ILog = LogUtil.CLOSEREASON_otherReason; break;
            }
            LogUtil1.LogEntryCoded(LogUtil.CLOSING_EVENT, ILog);
         }

         // Indicate that the form should be closed
         e.Cancel = false;

         // The close is refused while TrkRoll reports an active modal.
         if (TrkRoll.ActiveModal() != null)
         {
            e.Cancel = true;
            return;
         }

         bool fSound = false;
         if (RecPlay.IsPlaying()) { RecPlay.StopPlaying(false); }

         // A false result from the non-forced Rewire termination cancels the close before any
         // state has changed.
         if (RewireUtil.Term(false) == false)
         {
            SynthMgr.SetMidiHandlerDefault();
            e.Cancel = true;
            g.SetState(g.STATE_EditIdle);
            return;
         }

         // The user is asked to save only after initialization, and only for a modified sequence
         // that is not a temporary one; a false result from QuerySave0 cancels the close.
         if (g.State() > g.STATE_Uninit && SeqMgr.IsSeqModified() && !SeqMgr.InTempSequence() && !SeqMgr.QuerySave0(false))
         {
            SynthMgr.SetMidiHandlerDefault();
            e.Cancel = true;
            g.SetState(g.STATE_EditIdle);
            return;
         }

         if (g.State() >= g.STATE_EditIdle) { g.SetState(g.STATE_ShuttingDown); }




         // Freeze is undone by Thaw in the two cancel paths that follow, and fSound records that
         // the freeze happened. The cancel paths above this line return before freezing, so they
         // do not thaw.
         Rtas.Freeze();
         fSound = true;

         //If the user selected a midi endpt, and hasn't saved it,
         //Don't play a bunch of MIDI data.
         //Ignore the MIDI In and MIDI Out choices.
         SynthMgr.SetMidiHandlerDefault();

         // Non-forced synth termination; false cancels the close and thaws the sound engine.
         bool fTerminate = SynthMgr.SynthsTerm(false);
         if (fTerminate == false)
         {
            SynthMgr.SetMidiHandlerDefault();
            e.Cancel = true;
            g.SetState(g.STATE_EditIdle);
            if (fSound) { Rtas.Thaw(); }

            return;
         }

         // Settings and device settings are written only when the app got past the uninitialized
         // state.
         if (g.State() > g.STATE_Uninit)
         {
            g.Core.SaveSettings();
            RegUtilAs1.SaveDeviceSettingsToRegistry();
         }

         g.SetState(g.STATE_ShuttingDown);

         //Ignore popup dialog on clicking OK
         if (SeqMgr.InTempSequence()) { SeqMgr.SetSeqModifiedTo(false); }

         // MIDI handling is switched off before the add-ins are told about the shutdown; if an
         // add-in refuses, the default handler is put back and the close is cancelled.
         SynthMgr.SetMidiHandler(0);
         if (!AddinMgr.SetState(g.STATE_ShuttingDown))
         {
            SynthMgr.SetMidiHandlerDefault();
            e.Cancel = true;
            g.SetState(g.STATE_EditIdle);
            if (fSound) { Rtas.Thaw(); }

            return;
         }

         // Close everything, as this is an MDI app.
         base.OnFormClosing(e);

      }


		/// <summary>
		/// Called when the main application form is closed.
		/// </summary>
      protected sealed override void OnFormClosed(FormClosedEventArgs e)
		{
         // Runs after a close that was not cancelled. It hides the window, writes the recent-file
         // lists to the registry and then runs EndProgram's teardown, with log entries around the
         // hide and just before EndProgram.
         LogUtil1.LogEntryCoded(LogUtil.CLOSING_EVENT, e.CloseReason, LogUtil.WM_CLOSE_Inform);

         Visible = false;
         RecentFileListSave();
         LogUtil1.LogEntryCoded(LogUtil.CLOSING_EVENT, e.CloseReason, LogUtil.WM_CLOSE_EndProg);
         EndProgram();

 			base.OnFormClosed(e);
		}

      /// <summary>
      /// Layout runs once the user finishes a resize drag, not on every step; DoLayout returns
      /// without work when nothing it tracks has changed.
      /// </summary>
      protected sealed override void OnResizeEnd(System.EventArgs e)
		{
			DoLayout();
			base.OnResizeEnd(e);
		}

      /// <summary>
      /// m_fMenuHasFocus stays true from the start of the menu loop until OnMenuComplete clears it.
      /// </summary>
      protected sealed override void OnMenuStart(EventArgs e)
      {
         m_fMenuHasFocus = true;
      }

      protected sealed override void OnMenuComplete(EventArgs e)
      {
         m_fMenuHasFocus = false;
      }

#region ******************** Static Methods *********************             

      #region Main Window Properties

      /// <summary>
      /// Returns the screen coordinates of the control's client-area origin.
      /// </summary>
      public static System.Drawing.Point ScreenPointOfCtrl(Control ctrl)
      {
         System.Drawing.Point pt = new Point(0, 0);
         return ctrl.PointToScreen(pt);
      }

      /// <summary>
      /// Shifts rc so it lies within m_rcScreens, and the left and top edges win when rc is larger
      /// than the screens. Example with screens 0..1920 wide: a rect from 1800 to 2100 gives
      /// mvRight = 0-1800 &lt; 0, then 1920-2100 = -180, so it moves left by 180. A rect starting
      /// at -50 moves right by 50 and its right edge is not checked.
      /// </summary>
      public static void MoveRectWithinScreens(ref Rectangle rc)
      {
         int mvRight = m_rcScreens.Left - rc.Left;
         if (mvRight < 0)
         {
            mvRight = m_rcScreens.Right - rc.Right;
            if (mvRight > 0) { mvRight = 0; }
         }

         int mvDown = m_rcScreens.Top - rc.Top;
         if (mvDown < 0)
         {
            mvDown = m_rcScreens.Bottom - rc.Bottom;
            if (mvDown > 0) { mvDown = 0; }
         }

         rc.Offset(mvRight, mvDown);
      }




      /// <summary>
      /// The point (0,0) counts as no position given, so the form is centred in the main window
      /// instead.
      /// </summary>
      public static void SetTopLeft(Form pform, Point ptTopLeft)
      {
         if (ptTopLeft.X == 0 && ptTopLeft.Y == 0)
         {
            CenterWindowInMDI(pform);
            return;
         }
         Point pt = new Point(ptTopLeft.X, ptTopLeft.Y);
         pform.Location = pt;
      }

      /// <summary>
      /// -1,-1 is the centring sentinel of the int overload.
      /// </summary>
      public static void CenterWindowInMDI(Form pformNew)
      {
         SetTopLeftWithinMDI(pformNew, -1, -1);
      }


      /// <param name="top">-1 means: Center this in the MDI window/</param>
      /// <param name="left">-1 means: Center this in the Mdi Window.</param>
      public static void SetTopLeftWithinMDI(Form pformNew, Control pformOrCtrlExisting, int top, int left)
      {
         // Turns top/left into offsets from the given control's screen origin. The int overload
         // later adds g.MDI.Top+50 and g.MDI.Left+6, so the form ends up at the control origin
         // plus (left+6, top+50). Example: a control at screen (300,200) with top=left=0 gives
         // (306,250) before clamping. A -1 passed here is converted and no longer centres.
         if (pformOrCtrlExisting != null)
         {
            Point pt = new Point(0, 0);
            Point ptScreen = pformOrCtrlExisting.PointToScreen(pt);

            int dy = top - g.MDI.Top;
            top = ptScreen.Y + dy;
            int dx = left - g.MDI.Left;
            left = ptScreen.X + dx;
         }
         SetTopLeftWithinMDI(pformNew, top, left);
      }

      /// <param name="pformOrCtrlExisting">The form from which to launch this one</param>
      public static void SetTopLeftWithinMDI(Form pformNew, Control pformOrCtrlExisting)
      {
         // The form is placed at the control's own origin, nudged by (6,50).
         SetTopLeftWithinMDI(pformNew, pformOrCtrlExisting, 0, 0);
      }



      /// <param name="top">-1 means: Center this in the MDI window/</param>
      /// <param name="left">-1 means: Center this in the Mdi Window.</param>
      public static void SetTopLeftWithinMDI(Form pformNew, int top, int left)
      {
         Size mdiSize = g.MDI.Size;
         Size formSize = pformNew.Size;
         int wMdi = mdiSize.Width;
         int hMdi = mdiSize.Height;
         int wForm = formSize.Width;
         int hForm = formSize.Height;

         //No location given: We want to center the form in the MDI rect
         if (top == -1 && left == -1)
         {
            // Centring example: main window 1000x800 and form 400x300 give top=250 and left=300.
            top = (hMdi - hForm) / 2;
            left = (wMdi - wForm) / 2;
         }

         //Nudge it by (+6, +50) so the caption bar title stays visible.
         int yNew = top + g.MDI.Top + 50;
         int xNew = left + g.MDI.Left + 6;


         //Off the bottom?
         int yScreenBottom = hMdi + g.MDI.Top;
         // When the form overflows the main window's bottom and fits in its height, it is aligned
         // to that bottom. Example: MDI.Top 0, height 800, form height 300, top 500: yNew=550,
         // 850>800, so yNew=800-300=500.
         if (hForm + yNew > yScreenBottom)
         {
            if (hMdi >= hForm)
            {
               int yTopForm = (g.MDI.Top - hForm);
               yNew = hMdi + yTopForm;
            }
         }

         //Offscreen right without caption bar?
         int xScreenRight = wMdi + g.MDI.Left;
         // This is the same rule as above for the right edge: the form is aligned to the main
         // window's right edge only if it fits in the window's width.
         if (wForm + xNew > xScreenRight)
         {
            //Off the right and only do this if it will fit this way
            if (wMdi >= wForm)
            {
               int xLeftForm = g.MDI.Left - wForm;
               xNew = wMdi + xLeftForm;
            }
         }

         //Off the right of the desktop?
         if (xNew + wForm > AsBase.UiCtrl.ScreensWidth())
         {
            xNew = AsBase.UiCtrl.ScreensWidth() - wForm;
         }

         //Off the bottom of the desktop?
         if (yNew + hForm + 20 > AsBase.UiCtrl.ScreensHeight())
         {
            // Keeps 20 pixels free below the form at the desktop bottom.
            int dyForm = -20 - hForm;
            yNew = AsBase.UiCtrl.ScreensHeight() + dyForm;
         }

         //If you are on a dual monitor, don't let it stick too far up.
         if (yNew < m_rcScreens.Top) yNew = m_rcScreens.Top;
         if (xNew < m_rcScreens.Left) xNew = m_rcScreens.Left;

         Point ptTopLeft = new Point(xNew, yNew);
         pformNew.Location = ptTopLeft;
      }

      /// <summary>
      /// The form is placed 15 pixels in from the main window's top-left when the last recorded
      /// window state was maximized, and otherwise at offset 0,0. Offset 0,0 is not the -1 centring
      /// sentinel.
      /// </summary>
      public static void SetTopLeftWithinMDI(Form pformNew)
      {
         int dx = 0;
         int dy = 0;

         //Don't overlap top-left corners
         if (m_iWinStatePrev == FormWindowState.Maximized)
         {
            dx = 15;
            dy = 15;
         }

         SetTopLeftWithinMDI(pformNew, dx, dy);
      }
#endregion

      /// <summary>
      /// Built once from the executing assembly's major, minor and build numbers, formatted by
      /// RegUtil.VerString, and cached in m_strVer; the revision number is not used.
      /// </summary>
      public static String AppVersion()
      {
         if (String.IsNullOrEmpty(m_strVer))
         {
            AssemblyName aname = Assembly.GetExecutingAssembly().GetName();
            m_strVer = RegUtil.VerString(aname.Version.Major, aname.Version.Minor, aname.Version.Build);
         }
         return m_strVer;
      }

      public static String AppVersion1()
      {
         if (String.IsNullOrEmpty(m_strVer1))
         {
            m_strVer1 = AppVersion();
         }
         return m_strVer1;
      }

      /// <summary>
      /// Samples at most once every 200 ms and otherwise returns the cached value. The result is
      /// CPU milliseconds used since the last sample times 10000 divided by the elapsed
      /// milliseconds. Example: 50 ms of CPU over 250 ms gives 10000*50/250 = 2000.
      /// </summary>
      public static int CpuUsage()
      {
         int msecTicksNow = System.Environment.TickCount;
         int msecElapsed = msecTicksNow-m_msecCpuUsagePrev;
         if (msecElapsed > 200)
         {
            m_msecCpuUsagePrev = msecTicksNow;
            Process articleProcess = Process.GetCurrentProcess();
            TimeSpan cpuTime = articleProcess.TotalProcessorTime;
            int iTotal = (int)cpuTime.TotalMilliseconds;
            int iDelta = iTotal-m_msecCpuTimeTotalPrev;
            const int CPU_SCALE = 10000;
            m_iPercentCpuDisplay = CPU_SCALE*iDelta/msecElapsed;
            m_msecCpuTimeTotalPrev = iTotal;
         }
         return m_iPercentCpuDisplay;
      }

      public static int RamUsage()
      {
         Process articleProcess = Process.GetCurrentProcess();
         // Private bytes in whole megabytes, truncated: 157,286,400 bytes gives 150.
         int mbRamUsage = (int)(articleProcess.PrivateMemorySize64 / (1024 * 1024));
         return mbRamUsage;
      }

      public static void FlushWorkingSet()
      {
         LogUtil1.LogEntryCoded(LogUtil.FLUSH_WORKING_SET_EVENT);
         //psapi.dll EmptyWorkingSet(hProc) too agressive!, causes
         //thrashing in manual tempo after a while. (iOmega external usb drive)
         GC.Collect();
         // Finalizers run before the trim, so memory freed by finalization is released first.
         GC.WaitForPendingFinalizers();
         UIntPtr MinArg = new UIntPtr(System.UInt32.MaxValue);
         UIntPtr MaxArg = new UIntPtr(System.UInt32.MaxValue);
         // -1 is the Win32 pseudo-handle for the current process.
         IntPtr hProcArg = (IntPtr)(-1);
         // Win32 treats both limits set to (SIZE_T)-1 as a request to trim the working set; in a
         // 32-bit process UInt32.MaxValue is that value.
         SetProcessWorkingSetSize(hProcArg, MinArg, MaxArg);
      }

      /// <summary>
      /// Refreshes the two memory figures from the host sound interface and logs them with the
      /// caller's message. When g.HSnd is null, the value stored by the last successful call is
      /// returned unchanged.
      /// </summary>
      public static int CkbMemAvail(String strLogMsg)
      {
         LogUtil1.LogEntryCoded(LogUtil.C_MEMORY_EVENT, LogUtil.C_MEMORY_CheckEvent);
         if (g.HSnd != null)
         {
            g_memCkbPhys = g.HSnd.GetPropInt(IHostSound.CKB_MEM_FREE);
            g_memCkbAvail = g.HSnd.GetPropInt(IHostSound.CKB_MEM_AVAIL);
            LogUtil1.LogEntryCoded(LogUtil.TMEMORY_EVENT, strLogMsg, g_memCkbPhys, g_memCkbAvail);
         }
         return g_memCkbAvail;
      }

      //Need this to work when MDI is collapsed. Recent file changes
      //can happen at that time. Just don't draw the menutext.
      public static void RecentFileListLoad()
      {
         // Registry value names are numbered from 1, so slot ii reads SZ_recentFile+(ii+1).
         // RecentFileSet routes the file entry by Performer.IsActive, and the next line always
         // fills the program array directly.
         for (int ii = C_RECENT_FILE - 1; ii >= 0; ii--)
         {
            RecentFileSet(ii, RegUtilAs.GetRegSetting(SZ_recentFile + (ii + 1)));
            m_rgRecentPerfProg[ii] = RegUtilAs.GetRegSetting(SZ_recentProg + (ii + 1));
         }
      }

      public static void RecentFileListAdd(String fullpath)
      {
         // Untitled paths never enter the list.
         if (SeqMgr.IsUntitledPath(fullpath)) { return; }

         //Remove any recentfile that matchs the new one.
         int j = 0;
         // Compacts the list: entries equal to the new path (case-insensitive) and empty entries
         // are dropped, and the rest keep their order from slot 0.
         for (int i = 0; i < C_RECENT_FILE; i++)
         {
            String fileCur = GetRecentFilePath(i);
            if (0 != String.Compare(fullpath, fileCur, true) && !String.IsNullOrEmpty(fileCur))
            {
               RecentFileSet(j, fileCur);
               j++;
            }
         }
         int iEndOldList = j;
         // Blanks the slots left over after compaction. RecentFileSet does not refresh the menu
         // text for an empty path.
         if (j < C_RECENT_FILE)
         {
            do
            {
               RecentFileSet(iEndOldList, "");
               iEndOldList++;
            } while(iEndOldList < C_RECENT_FILE);
         }

         if (!String.IsNullOrEmpty(fullpath))
         {
            // Shifts every entry down one slot, dropping the last, and then puts the new path in
            // slot 0. Example: [A,B,C] with B added compacts to [A,C,""], shifts to [A,A,C], and
            // ends as [B,A,C].
            int i = C_RECENT_FILE - 1;
            do
            {
               int iSrc = i - 1;
               RecentFileSet(i, GetRecentFilePath(iSrc));
               i = iSrc;
            } while (i > 0);

            RecentFileSet(0, fullpath);
         }
      }

      public static void RecentFileUpdateMenuItems()
      {
         for (int i = 0; i < C_RECENT_FILE; i++)
         {
            RecentFileUpdateMenuItem(i);
         }
      }

      //The menu item caption for the i'th file.
      //Make it  relative to the studio folder:To save room
      //on tiny windows.
      public static String RecentFileCaption(int i)
      {
         String sz = GetRecentFilePath(i);
         //Show relative path, including the filename
         sz = BaseFileUtil.RelativePath(sz, Wvm.FolderForCreatedWavFiles());
         if (!String.IsNullOrEmpty(sz))
         {
            sz = "&" + (i + 1) + " " + sz;
         }
         else
         {
            sz = "";
         }
         return sz;
      }

      public static void RecentFileOpen(int i)
      {
         String fullpath = GetRecentFilePath(i);
         // The file opens only when QuerySave returns true, so an unsaved current song is handled
         // first.
         if (SeqMgr.QuerySave())
         {
            SeqMgr.FileOpenSong(fullpath); //No Dialog: User clicked on the filename of interest
         }
      }
		
      /// <summary>
      /// Writes to the performer-program list while Performer is active and to the song list
      /// otherwise. The menu caption is refreshed only for a non-empty path.
      /// </summary>
      public static void RecentFileSet(int i, String fullpath)
      {
         if (Performer.IsActive()) { m_rgRecentPerfProg[i] = fullpath; }
         else { m_rgRecentFiles[i] = fullpath; }
         if (!String.IsNullOrEmpty(fullpath))
         {
            RecentFileUpdateMenuItem(i);
         }
      }
      public static String GetRecentFilePath(int iSrc)
      {
         // Indexes outside 0..9 return an empty string, which the shift loop in RecentFileListAdd
         // relies on for index -1.
         if (iSrc >= 0 && iSrc < 10)
         {
            if (Performer.IsActive()) { return m_rgRecentPerfProg[iSrc]; }
            else { return m_rgRecentFiles[iSrc]; }
         }
         return "";
      }

		//Size the forms to fill the MDI client area
      public static void AlignFormsWithMdiSize([MarshalAs(UnmanagedType.U1)] bool fFormsResized)
		{
         int cForms = m_cForms;
         int yTopForm = 0;
         for (int i = 0; i < cForms; i++)
				{
            IAsEditForm pform = m_rgForms[i];
            int heightForm = ((Control)pform).Height;
            if (i == cForms-1) { heightForm = GetClientHeight() - yTopForm; }

            // This test uses the unclamped height, so a negative remainder always counts as a size
            // mismatch.
            bool fResizeForm = fFormsResized ||
               ((((Control)pform).Bounds).Width != GetClientWidth() || 
               (((Control)pform).Bounds).Height != heightForm);

            if (heightForm < 0) { heightForm = 0; }

            if (fResizeForm || ((((Control)pform).Bounds).Top != yTopForm))
            {
               ((Control)pform).Bounds = new Rectangle(0, yTopForm, GetClientWidth(), heightForm);
               if (fResizeForm)
               {
                  pform.Resized();
               }
            }
            PageMgr.InvalidateWinIfVisible(pform);
            // The next top comes from the height the form actually has after its bounds were set.
            yTopForm = ((Control)pform).Height + yTopForm;
         }
		}

      /// <summary>
      /// Only non-empty slots are written, so an empty slot leaves its registry value unchanged.
      /// </summary>
      private static void RecentFileListSave()
      {
         for (int i = 0; i < C_RECENT_FILE; i++)
         {
            if (!String.IsNullOrEmpty(m_rgRecentFiles[i]))
            {
               RegUtilAs.SetRegSetting(SZ_recentFile + (i + 1), m_rgRecentFiles[i]);
            }
            if (!String.IsNullOrEmpty(m_rgRecentPerfProg[i]))
            {
               RegUtilAs.SetRegSetting(SZ_recentProg + (i + 1), m_rgRecentPerfProg[i]);
            }
         }
      }

      private static void RecentFileUpdateMenuItem(int i)
      {
         m_rgRecentFileMenuItems[i].Text = RecentFileCaption(i);
         //Only do this if you have a label
         byte visible = (byte)(!String.IsNullOrEmpty(m_rgRecentFileMenuItems[i].Text) ? 1 : 0);
         m_rgRecentFileMenuItems[i].Visible = (0 != visible);
      }


      //Warning: This can't be the def for DLL_DispatchAtQuitApp.
      //Then the save query can exit after studio is unloaded
      //(Still done globally).
      private static void EndProgram()
      {
         Exception eFault = null;
         try
         {
            RegUtilAs.ClearRegBit(RegUtilAs.R_ACTIVE_RUNNING);
            Met.Stop();
            //I can't call this from At.Unload, as this in turn calls Core.CloseReport.
              //That method changes the winstate used by several editor classes in At.dll and
              //causes static constructors in at.dll to generate CLT_Compiler errors on exit.
            MidiRoute.NewSong();
            SynthMgr.SetMidiHandler1(0, 1);
            g.SetState(3);
            StartAddingForms();
            DoneAddingForms();
            SynthMgr.SynthsTerm(true);
            RewireUtil.Term(true);
            g.HSnd.SetEventHandler(null);
            g.HSnd.SetPropInt(AsNative.IHostSound.FUNCTION_SYNTH_STATUS, AsNative.IHostSound.SYNTH_STATUS_Disabled);
            if (SeqMgr.InTempSequence()) { SeqMgr.RestoreOriginalSequence(); }
            // Unloading the song sends FormClosed to the child forms, so the recorder is still
            // alive at this point and MIDI input is only made inactive afterwards.
            SeqMgr.UnloadSong();     //This passes FormClosed events to forms in the MDI form.
              //AsRecorder must still be accessible
            if (g.Midi != null) { g.Midi.SetStatus(AsNative.IMidi.AS_INPUT_INACTIVE); }
            AddinMgr.SetState(g.STATE_Uninit);
            US428.US428Term();
            LoopMgr.Term();
            RecPlay.Term();
            RiffMgr.Term();
            ClipUtl.Term();
            SFontUtil.SFontTerm();
            SynthMgr.Term();
            Undo.UndoClear();
            if (AddinMgr.g_studio != null)                                         //If closing after unloading, skip this
            {
               SeqMgr.SetSequenceCur(null);
               Wvm.AudioTerm();
               PageMgr.HelpTerm();
               g.Core.LogAsNativeEntries();
               PageMgr.UnloadForms();

               ClipUtl.Init();
               AddinMgr.g_handlerMidiMgr = null;
               AddinMgr.g_handlerMidiEvent = null;
               AddinMgr.g_handlerMAudio2 = null;
               AddinMgr.g_handlerMAudio1 = null;
               AddinMgr.g_handlerSheet = null;
               AddinMgr.g_handlerPmix = null;
               AddinMgr.g_handlerMultiView = null;
               RsrcUtl.Term();
               CkbMemAvail("EndProg");
               LogUtil.LogClose(true);                                               //Don't close the remote host.  Stop the local thread.
               RegUtilAs.ReleaseCachedKeys();
               AddinMgr.g_studio = null;
            }

         }
         catch (Exception ex)
         {
            eFault = ex;
         }
         if (eFault != null)
         {
            LogUtil1.LogEntryCoded(LogUtil.C_APP_ERR, 15213, eFault.ToString());
         }
      }







		/// <summary>
		/// The scale factors are recomputed on every call against a 6x13 base, the WinForms default
		/// font dimensions; at 8x16 they are 1.333 and 1.231. Forms are resized only in edit-idle,
		/// outside form adding, and when the window's width, height or window state differs from
		/// the cached values.
		/// </summary>
		private static void DoLayout()
		{
			MDI mdi = g.MDI;
			if (mdi == null)
			{
				return;
			}
         m_fltScaleX = mdi.CurrentAutoScaleDimensions.Width / 6f;
         m_fltScaleY = mdi.CurrentAutoScaleDimensions.Height / 13f;

			if (g.State() == g.STATE_EditIdle && !IsAddingMdiChildForms())
			{
				if (m_widthPrev != mdi.Width || m_heightPrev != mdi.Height || m_iWinStatePrev != mdi.WindowState)
				{
					//The MDI form will be sized by native windows sizing.
               int romWidth = GetClientWidth();
               int romHeight = GetClientHeight();
					for (int i = 0; i < m_cForms; i++)
					{
                  IAsEditForm pform = m_rgForms[i];
						if (null != pform)
						{
                     Rectangle rc = ((Control)pform).Bounds;
                     AsBase.UiCtrl.SetCtrlWidth((Control)pform, romWidth);
							if (i == m_cForms-1)
							{
                        // Only the last form is stretched, down to the client bottom from its
                        // current top.
                        AsBase.UiCtrl.SetCtrlHeight((Control)pform, romHeight - ((Control)pform).Top);
							}
							pform.Resized();


                     // A form is invalidated explicitly only when it got wider than its old
                     // bounds.
                     if (romWidth > rc.Width)
                     {
                        PageMgr.InvalidateWinIfVisible(pform);
                     }

						}
					}




					m_widthPrev = mdi.Width;
					m_heightPrev = mdi.Height;
					m_iWinStatePrev = mdi.WindowState;

               // The cache is updated before Core.UpdateMdiSize, so a nested DoLayout with
               // unchanged size does no work.
               Core.UpdateMdiSize();
				}
			}
		}


      #region AddinMenu_CodeExecution

      private static void DoViewMenu(int iMenuItem)
      {
         // Maps a View-menu id to its page or dialog. Ids with an empty case body do nothing here.
         switch (iMenuItem)
         {
            case g.VIEW_VolumeMixer: PageMgr.ShowMixer(); break;
            case g.VIEW_Sheetmusic: break;
            case g.VIEW_MidiEventList: break;
            case g.VIEW_ChannelInstrumentList:
               // For a staff track with either registry checkbox set, the bank view is chosen
               // before the channel-voices page is shown.
               if (TrkUtil.TrackKind(Core.TrackActive()) == g.TRK_StaffPart)
               {
                  if (RegUtilAs.TestRegBit(RegUtilAs.R_CHKBOX_BANK_LIST) || RegUtilAs.TestRegBit(RegUtilAs.R_CHKBOX_Staff4_0))
                  {
                     PageMgr.InstrumentViewerClick(g.CHAN_ViewBank);
                  }
               }
               PageMgr.ShowPageIfNotActive(g.PAGE_ChannelVoices);
               break;
            case g.VIEW_InstrumentList: PageMgr.InstrumentViewerClick(g.CHAN_ViewPerc); PageMgr.ShowPageIfNotActive(g.PAGE_ChannelVoices); break;
            case g.VIEW_SounddevList: PageMgr.InstrumentViewerClick(g.CHAN_ViewSounddev); PageMgr.ShowPageIfNotActive(g.PAGE_ChannelVoices); break;
            case g.VIEW_ChannelVoices: PageMgr.ShowPageIfNotActive(g.PAGE_ChannelVoices); break;
            case g.VIEW_TrackAttributes: PageMgr.ToggleViewNoteProperties(); break;
            case g.VIEW_AutomationWin: PageMgr.ToggleViewTrackAutomation(); break;
            case g.VIEW_HistoryWindow: PageMgr.ShowPageIfNotActive(g.PAGE_EventLog); break;
            case g.VIEW_SongLyricsEditor: if (TrkStaff.IsEditFormVisible()) { TrkStaff.Active().ShowLyricsEditor();} break;
            case g.VIEW_StudioViewsGallery: PageMgr.ShowPageIfNotActive(g.PAGE_StudioViewsGallery); break;
            case g.VIEW_SourceProp: break;
            case g.VIEW_Resized: break;
            case g.VIEW_AnvilStudio: PageMgr.ShowPageIfNotActive(g.PAGE_AnvilCentral); break;
            case g.VIEW_AsThreadOptions: PageMgr.ShowPageIfNotActive(g.PAGE_AsThreadOptions); break;
            case g.VIEW_KybdColors: Kybd.ShowKybdFretPropertiesDialog(); break;
            case g.VIEW_Evs: break;
            case g.VIEW_SpLog: (new DlgSpMid()).ShowDlg(); break;
            case g.VIEW_SP_LOG_REPORT: SPMidi.ShowActiveTracksHighestPolyphonicDemand(); break;
            case g.VIEW_SpMod: break;
            case g.VIEW_SOUND_BOARD: PageMgr.ShowPageIfNotActive(g.PAGE_SOUND_BOARD); break;
            case g.VIEW_ReWire: PageMgr.ShowPageIfNotActive(g.PAGE_ReWire); break;
            case g.VIEW_OptInputActivity: break;
            case g.VIEW_ViewAccessories: PageMgr.ShowHtmlPage(AddinMgr.BuildAccessoryPage()); ViewMenuCheck(g.MDI.ViewMenu_Accessories); break;
            case g.VIEW_UpgradeEdition: AddinMgr.PromptAnvilStudioUpgrade(false); break;
            case g.VIEW_Catalog: PageMgr.ShowHtmlHelpInNewWindow(HtmlMgr.HTMLPAGE_Catalog); break;
            case g.VIEW_WaveToGo: PageMgr.ShowPageIfNotActive(g.PAGE_WAVE_TO_GO); break;
          }
      }
      #endregion

#endregion

		#region Menu_ClickEvents & other handlers

      //Menu item clicks

      //  Important: The submenu text is not active in the submenu enabled event.
      //  It's only updated in the Click() handler.
      //  That is why these are individual Click events.

      private void FileImportMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_FILE_Import, sender); }
      /// <summary>
      /// Each handler passes the clicked item as sender so DoMenu can read its text, which is
      /// current only during Click.
      /// </summary>
      private void FileMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_FILE, sender); }
      private void EditMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_EDIT, sender); }
      private void CreateTrackMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_TRACK_Add, sender); }
      /// <summary>
      /// The sender's Tag must be a boxed int; Tag 0 passes true to StartSndVol32.
      /// </summary>
      private void MenuViewAudioVol_Click(Object sender, EventArgs e) { Core.StartSndVol32((int)((ToolStripItem)sender).Tag == 0); }
      private void mnuRhythmContext_Click(Object sender, EventArgs e) { DoMenu(g.MENU_RHYTHM_CONTEXT, sender); }
      private void mnuTrkListContext_Click(Object sender, EventArgs e) { DoMenu(g.MENU_TRACK_Contxt, sender); }
      
      /// <summary>
      /// The Tag integer selects the percussion action, and the click is ignored when no keyboard
      /// edit form is visible.
      /// </summary>
      private void mnuPercMapContext_Click(Object sender, EventArgs e) 
      {
         ToolStripItem mi = (ToolStripItem)sender;
         if (Kybd.IsEditFormVisible())
         {
            Kybd.Active().PercContextMenuHandler((int)mi.Tag);
         }
      }

      private void mnuWavContext_Click(Object sender, EventArgs e) { DoMenu(g.MENU_WAVE_CONTEXT, sender); }
      private void SearchAudioMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_WAVE_SearchAudio, sender); }
      

      private void mnuNoteAttr_Click(Object sender, EventArgs e) { DoMenu(g.MENU_MIDI_NoteAttr, sender); }
      private void TrackMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_TRACK, sender); }
      private void ViewMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_VIEW, sender); }
      private void PracticeMenu_Notes_Click(Object sender, EventArgs e) { DoMenu(g.MENU_TOOLS, sender); }
      private void PracticeMenu_Catalog_Click(Object sender, EventArgs e) { DoMenu(g.MENU_TOOLS, sender); }

      private void HelpMenu_Click(System.Object sender, System.EventArgs eArgs) { DoMenu(g.MENU_HELP, sender); }

      private void FileTruncateMenu_Click(System.Object sender, System.EventArgs eArgs) { DoMenu(g.MENU_TRUNCATE, sender); }


      private void DecorMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_DECOR, sender); }
      private void RepMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_REPETITION, sender); }
      private void DynMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_DYNAMIC, sender); }
      private void InsRestMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_INSERTREST, sender); }
      private void QuantizeMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_Quantize, sender); }
      private void TransposeMenu_Click(Object sender, EventArgs e) { DoMenu(g.MENU_Transpose, sender); }
      private void mnuToolContext_Click(Object sender, EventArgs e) { DoMenu(g.MENU_TOOLBAR_CONTEXT, sender); }
      
      private void BackMenuBar_Click(Object sender, EventArgs e) 
      { 
         // Back, Undo and Redo are skipped whenever PageMgr.ErrSndIfInMyDoEvents returns true.
         if (!PageMgr.ErrSndIfInMyDoEvents())
         {
            PageMgr.BookDoBackClick();
         }
      }
      private void UndoMenuBar_Click(Object sender, EventArgs e) 
      {
         if (!PageMgr.ErrSndIfInMyDoEvents())
         {
            DoEditMenu(g.MENU_Undo);
         }
      }
      private void RedoMenuBar_Click(Object sender, EventArgs e) 
      {
         if (!PageMgr.ErrSndIfInMyDoEvents())
         {
            DoEditMenu(g.MENU_Redo);
         }
      }

      /// <summary>
      /// When disposing, base.Dispose runs in finally so the form is disposed even if SyncDispose
      /// throws; finalizer disposal skips SyncDispose.
      /// </summary>
      protected sealed override void Dispose(bool b)
      {
         if (b)
         {
            try
            {
               SyncDispose();
            }
            finally
            {
               base.Dispose(b);
            }
         }
         else
         {
            base.Dispose(false);
         }
      }

		#endregion
	}
}
