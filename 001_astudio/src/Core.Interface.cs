/*
 * Interface side of the main studio form Core: static accessors over shared static state,
 * notification callbacks from the native sound host, and form start-up. Most update requests do no
 * work at once; they OR a bit into m_maskUpdate1, the pending-update mask, and UpdatesThaw calls
 * DoUpdates once the nesting counter m_cUpdatesFrozen returns to zero. Init must run while the
 * global state is not past running. It resets the shared fields, sizes the audio buffers,
 * initializes the managers in a fixed order, loads settings, sets the state to 1 and then runs the
 * first DoUpdates and shows the initial page. UpdatePosition refreshes the cached time signature,
 * tempo and m_nlenTempoBeat, which the two tempo conversion methods then use. StartSndVol32 and
 * KillSndVol32 share the cached processes m_procSndVol and m_procSndVolRec.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AsBase;
using AsNative;
using IAddins;
using IAddins2;

namespace astudio
{
    public partial class Core : IAddins.IAsEditForm, AsNative.IAsNativeEventHandler
    {
        /// <summary>
        /// Returns the shared Mxline form, which can be null; ShowDXVol checks for that before
        /// using it.
        /// </summary>
        public static Mxline GetMxline()
        {
            return m_pformMxline;
        }

        public static int TrackActive()
        {
            return m_iTrackActive;
        }

        public static int WaveChanActiveTrack()
        {
            return m_nChanActiveTrack;
        }

        public static int ShowingAudioVolCtrls()
        {
            return m_iViewStateCur;
        }

        public static bool IsMixrTracksVisible()
        {
            return m_fMixrTracks;
        }

        /// <summary>
        /// True while at least one UpdatesFreeze call has not yet been matched by an UpdatesThaw
        /// call.
        /// </summary>
        public static bool AreUpdatesFrozen()
        {
            return m_cUpdatesFrozen > 0;
        }

        public static int CUpdatesFrozen()
        {
            return m_cUpdatesFrozen;
        }

        public static bool IsSetMixrHeightOnStack()
        {
            return m_fSetMixrHeightOnStack;
        }

        public static bool IsDoUpdatesOnStack()
        {
            return m_fDoUpdatesOnStack;
        }

        /// <summary>
        /// Sets bit 32 of the pending-update mask. ShowMixer tests this same bit and, while it is
        /// set, asks PageMgr to reshow the mixer later instead of showing it now.
        /// </summary>
        public static void DelayShowPage()
        {
            m_maskUpdate1 |= 32;
        }

        /// <summary>
        /// Like the other Update methods below, this only records a pending bit (here 128); nothing
        /// is redrawn until the pending updates are processed.
        /// </summary>
        public static void UpdateMdiSize()
        {
            m_maskUpdate1 |= 128;
        }

        public static void UpdatePosScroll()
        {
            m_maskUpdate1 |= 4;
        }

        public static void UpdateTrackCombo()
        {
            m_maskUpdate1 |= 2;
        }

        public static void UpdateCaption()
        {
            m_maskUpdate1 |= 1;
        }

        /// <summary>
        /// Does not touch the update mask; it resets the remembered tool index to -1.
        /// </summary>
        public static void UpdateToolbarTooltip()
        {
            m_iToolMousePrev = -1;
        }

        public static void UpdateToolbar()
        {
            m_maskUpdate1 |= 4096;
        }

        /// <summary>
        /// The instance overload marks the track list as changed through the static overload (bit
        /// 64), then invalidates the notes area of the given track.
        /// </summary>
        public void FileTrackListChanged(int iTrack)
        {
            astudio.Core.FileTrackListChanged();
            TrkNotesInvalidateTrack(iTrack);
        }

        public static void FileTrackListChanged()
        {
            m_maskUpdate1 |= 64;
        }

        public static void UpdateTapeButtons()
        {
            m_maskUpdate1 |= 16;
        }

        public static void UpdateAutom()
        {
            m_maskUpdate1 |= 256;
        }

        public static void UpdateAutomForceRedraw()
        {
            m_maskUpdate1 |= 512;
        }

        public static void InvalidateCueList()
        {
            m_maskUpdate1 |= 2048;
        }

        public static int NlenTempoBeat()
        {
            return m_nlenTempoBeat;
        }

        /// <summary>
        /// Stored as a short, so the value is truncated to 16 bits. When the song is not playing,
        /// UpdatePosition overwrites it from the clock's time signature.
        /// </summary>
        public static void SetNlenTempoBeat(int nlenTempoBeat)
        {
            m_nlenTempoBeat = (short)nlenTempoBeat;
        }

        public static int TempoDisplayed()
        {
            return m_bpmTempoDisplayed;
        }

        /// <summary>
        /// PerformClick raises the button's Click event, so the usual tape button handler runs as
        /// if the user had clicked it.
        /// </summary>
        public static void FireTapeBtnClick(int iBtn)
        {
            m_rgTapeBtn[iBtn].PerformClick();
        }

        public System.Drawing.Brush BrushBackground()
        {
            return m_brBackground;
        }

        /// <summary>
        /// Calls nest. Each UpdatesFreeze needs a matching UpdatesThaw, or updates stay frozen.
        /// </summary>
        public static void UpdatesFreeze()
        {
            m_cUpdatesFrozen++;
        }

        /// <summary>
        /// Decrements without running the pending updates. At zero the counter is left at zero and
        /// debug assert 1463 is raised, so it never goes negative.
        /// </summary>
        public static void UpdatesThawNoRecurse()
        {
            if (m_cUpdatesFrozen > 0)
                m_cUpdatesFrozen--;
            else
                ErrMgr.DebugAssertFalseUlc(1463);
        }

        /// <summary>
        /// Example: two freezes followed by one thaw leave the count at 1 and nothing runs; the
        /// second thaw brings it to 0 and calls DoUpdates. A thaw made at zero asserts, but the
        /// count is still 0, so DoUpdates still runs.
        /// </summary>
        public static void UpdatesThaw()
        {
            UpdatesThawNoRecurse();

            // Do the updates now if no longer frozen.

            if (m_cUpdatesFrozen == 0)
            {
                g.Core.DoUpdates();
            }
        }

        /// <summary>
        /// Keeps a nesting counter, m_cTrkNotesFrozen, that is separate from m_cUpdatesFrozen. An
        /// unfreeze made at zero is ignored, and MixrPict is invalidated only by the thaw that
        /// brings the count from 1 to 0.
        /// </summary>
        public static void SetFreezeTrkNotesUpdate(bool fFreeze)
        {
            if (fFreeze)
            {
                m_cTrkNotesFrozen++;
            }
            else
            {
                if (m_cTrkNotesFrozen > 0)
                {
                    m_cTrkNotesFrozen--;
                    if (m_cTrkNotesFrozen == 0)
                    {
                        // Final thaw so update the MixrPict
                        g.Core.MixrPict.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the Windows volume or Sounds window. A process cached from an earlier call is
        /// brought forward and the method returns; otherwise a new process is launched. Two
        /// fallback paths are tried if the first launch throws, and the user is warned if all three
        /// fail. Every path that launches ends by setting the mixer view state to 0.
        /// </summary>
        public static void StartSndVol32(bool fRecordCtrls)
        {
            IntPtr hwnd;
            string szExec;
            System.Diagnostics.Process proc = null;
            bool fOk = false;
            System.Exception ex = null;
            System.Diagnostics.Process proc1;

            if (fRecordCtrls)
            {
                proc1 = m_procSndVolRec;
            }
            else
            {
                proc1 = m_procSndVol;
            }
            try
            {
                // If the cached process cannot give a window handle, the exception is swallowed
                // and the code goes on to launch a new process.
                if (proc1 != null)
                {
                    hwnd = proc1.MainWindowHandle;
                    UiDraw.ShowWindow(hwnd, 24);
                    return;
                }
            }
            catch (System.Exception)
            {
                // Empty catch.
            }

            // Relaunch with /R to show recording controls

            string szArgs = "";
            if (fRecordCtrls)
            {
                szArgs = " /R";
            }
            // szExec is used only by the two fallback attempts: SZ_sndvol32Exe before Vista,
            // SZ_sndvolExe from Vista on.
            szExec = SZ_sndvol32Exe;
            if (FileVer.IsWinVistaOrLater())
            {
                szExec = SZ_sndvolExe;
            }
            proc = new System.Diagnostics.Process();
            try
            {
                // Vista launch of SndVolSSO.exe sound effects control panel is hidden behind standard Sounds control panel.
                // Instead launch Sounds control panel startup page controls.
                if (FileVer.IsWinVistaOrLater())
                {
                    if (fRecordCtrls)
                    {
                        proc.StartInfo.Arguments = "mmsys.cpl,,1";
                    }
                    else
                    {
                        proc.StartInfo.Arguments = "mmsys.cpl,,0";
                    }
                    proc.StartInfo.FileName = RegUtil.GetWindowsSysDir() + "control.exe";
                }
                else
                {
                    proc.StartInfo.Arguments = szArgs;
                    proc.StartInfo.FileName = RegUtil.GetWindowsSysDir() + SZ_sndvolExe;
                }
                proc.StartInfo.Verb = "Open";
                proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                LogUtil.LogProcessInfo(proc);
                proc.Start();
                fOk = true;
            }
            catch (System.Exception)
            {
                // First fallback: szExec from the system directory. StartInfo.Arguments keeps
                // whatever value the first attempt set.
                try
                {
                    proc.StartInfo.FileName = RegUtil.GetWindowsSysDir() + szExec;
                    LogUtil.LogProcessInfo(proc);
                    proc.Start();
                    fOk = true;
                }
                catch (System.Exception ex1)
                {
                    // Keeps this attempt's exception. If the Windows-directory attempt below also
                    // fails, this earlier exception is the one logged with code 2302.
                    ex = ex1;
                    // Maybe we need to try the windows dir.
                    try
                    {
                        proc.StartInfo.FileName = RegUtil.GetWindowsDir() + szExec;
                        LogUtil.LogProcessInfo(proc);
                        proc.Start();
                        fOk = true;
                    }
                    catch (System.Exception)
                    {
                        LogUtil.LogExceptionUlc(2302, ex);
                    }
                }
            }
            // fOk is still false only when every Start call threw.
            if (!fOk)
            {
                ErrMgr.MsgWarning0("Please select Sounds from the Windows Control Panel");
            }
            // Only before Vista is the process cached, so the next call reshows that window
            // instead of launching again. From Vista on the cached fields are left unchanged.
            if (!FileVer.IsWinVistaOrLater())
            {
                if (fRecordCtrls)
                {
                    m_procSndVolRec = proc;
                }
                else
                {
                    m_procSndVol = proc;
                }
            }
            // Set state to view mixer when start able to see the sndvol
            Mxline.SetViewState(0);
        }

        /// <summary>
        /// Releases the Process object through Close and PageMgr.Dispose and ignores any
        /// SystemException. It then nulls the caller's field, so the next StartSndVol32 call
        /// launches a new process instead of reusing this one.
        /// </summary>
        public static void KillSndVol32(ref System.Diagnostics.Process proc)
        {
            if (proc != null)
            {
                try
                {
                    proc.Close();
                    PageMgr.Dispose(proc);
                }
                catch (System.SystemException)
                {
                }
                proc = null;
            }
        }

        /// <summary>
        /// Releases both cached processes. OnFormClosed calls this.
        /// </summary>
        public static void KillSndVol32()
        {
            KillSndVol32(ref m_procSndVolRec);
            KillSndVol32(ref m_procSndVol);
        }

        public static void ShowDXVol(bool fShow)
        {
            if (m_pformMxline != null)
            {
                m_pformMxline.ShowDXVol(fShow);
            }
        }

        /// <summary>
        /// Caches the wave channel of the active track. WaveChanActiveTrack returns this cached
        /// value and does not recompute it.
        /// </summary>
        public static void CacheWaveChanActiveTrack()
        {
            // Called when the wave channel assigned to the active track may have changed.
            m_nChanActiveTrack = TrkUtil.TrackWaveChan(m_iTrackActive);
        }

        /// <summary>
        /// Scans the m_cTracksInMixrPict rows that start at m_iTrackTopMixr, skipping indices
        /// outside 1..Count. Example: top 3 and 5 rows scans tracks 3 to 7. The first track with
        /// flag bit 1 set triggers one InvalidateMixrPict, and the scan stops.
        /// </summary>
        public static void TestUpdateMixrPict(int ticksCur)
        {
            // If a visible track is audible, redraw the mixer picture.
            int iTrack = m_iTrackTopMixr;
            while (iTrack < m_cTracksInMixrPict + m_iTrackTopMixr)
            {
                if (iTrack > 0 && iTrack <= ((AsNative.ITracks)g.Tracks).Count())
                {
                    AsNative.ITrack track = ((AsNative.ITracks)g.Tracks)[iTrack];
                    if (track != null && (track.Flags & 1) != 0)
                    {
                        InvalidateMixrPict();
                        break;
                    }
                }
                iTrack++;
            }
        }

        /// <summary>
        /// While the delay-show bit set by DelayShowPage is pending, the mixer is only queued for a
        /// later reshow.
        /// </summary>
        public static void ShowMixer()
        {
            if (0 != (m_maskUpdate1 & 32))
            {
                PageMgr.DelayReshowMixer(true);
                return;
            }
            else
            {
                PageMgr.ShowMixer();
            }
        }

        public static void InvalidateMixrPict()
        {
            g.Core.MixrPict.Invalidate();
        }

        /// <summary>
        /// m_nlenTempoBeat gives the beat note length in powers of two, and 2 means no scaling.
        /// Each step above 2 doubles the value and each step below 2 halves it. Example: 3 turns 60
        /// into 120, and 1 turns 60 into 30. After the first branch nlenTempoBeat is set to 2, so
        /// the second branch does not also run.
        /// </summary>
        public static double BeatsPerMinOfBeatsPerQNote(double beatsPerQNote)
        {
            int nlenTempoBeat = m_nlenTempoBeat;
            if (nlenTempoBeat > 2)
            {
                int cdbl = (nlenTempoBeat - 2);
                nlenTempoBeat -= cdbl;
                while (cdbl > 0)
                {
                    beatsPerQNote *= 2.0;
                    cdbl--;
                }
            }
            if (nlenTempoBeat < 2)
            {
                int cdbl = (2 - nlenTempoBeat);
                while (cdbl > 0)
                {
                    beatsPerQNote *= 0.5;
                    cdbl--;
                }
            }
            return beatsPerQNote;
        }

        /// <summary>
        /// Inverse of BeatsPerMinOfBeatsPerQNote: each step above 2 halves the value and each step
        /// below 2 doubles it. Example: 3 turns 120 back into 60, so a round trip gives the
        /// starting value.
        /// </summary>
        public static double BeatsPerQNoteOfBeatsPerMin(double beatsPerMin)
        {
            int nlenTempoBeat = m_nlenTempoBeat;
            if (nlenTempoBeat > 2)
            {
                int cdbl = (nlenTempoBeat - 2);
                nlenTempoBeat -= cdbl;
                while (cdbl > 0)
                {
                    beatsPerMin *= 0.5;
                    cdbl--;
                }
            }
            if (nlenTempoBeat < 2)
            {
                int cdbl = (2 - nlenTempoBeat);
                while (cdbl > 0)
                {
                    beatsPerMin *= 2.0;
                    cdbl--;
                }
            }
            return beatsPerMin;
        }

        /// <summary>
        /// Stores one deferred menu action. A second call before it is consumed replaces the first.
        /// </summary>
        public static void DoMenuNextFreeTimer(int iMenuBar, object oMenuItem)
        {
            m_iMenuBarLater = iMenuBar;
            m_oMenuItemLater = oMenuItem;
        }

        /// <summary>
        /// ORs bits into the timer hook mask, which Init notes is nonzero while hooks are active,
        /// then recomputes the timer interval. ClearTimerHook removes bits the same way.
        /// </summary>
        public static void SetTimerHook(int mask)
        {
            m_maskTimerHook |= mask;
            UpdateTimerInterval();
        }

        public static void ClearTimerHook(int mask)
        {
            m_maskTimerHook &= (~mask);
            UpdateTimerInterval();
        }

        /// <summary>
        /// The step button and the sensitivity slider are always shown or hidden together through
        /// this method.
        /// </summary>
        public static void SetStepVisible(bool fVisible)
        {
            g.Core.CmdStep.Visible = fVisible;
            SetSensitivityVisible(fVisible);
        }

        public static void SetSensitivityVisible(bool fVisible)
        {
            g.Core.SliderSensitivity.Visible = fVisible;
        }

        public virtual void Handle_MidiEvent(int idevidIn, int msecSinceRecStarted, int dwEvent)
        {
            SynthMgr.HandleMidiEvent0(idevidIn, msecSinceRecStarted, dwEvent);
        }

        public virtual void Handle_MetronomeClick()
        {
            Met.HandleClick();
        }

        /// <summary>
        /// Guards against re-entry with m_fInTimer and does nothing once the global state is past
        /// MaybeTerminating. It stores the tick count in m_timeGetTime. An exception from
        /// HandleTimer1 is logged with code 3416 and not rethrown, so m_fInTimer is always cleared
        /// again. Log entries 112 and 113 bracket the work when full logging is on.
        /// </summary>
        public virtual void Handle_Timer()
        {
            Exception ex = null;
            if (g.State() > g.GSTATE_MaybeTerminating || m_fInTimer)
            {
                return;
            }
            m_fInTimer = true;
            m_timeGetTime = System.Environment.TickCount;

            if (Profile.IsLogAllActive())
            {
                LogUtil1.LogEntryCoded(112);
            }

            try
            {
                HandleTimer1();
            }
            catch (System.Exception ex1)
            {
                ex = ex1;
                LogUtil.LogExceptionUlc(3416, ex);
            }
            m_fInTimer = false;

            if (Profile.IsLogAllActive())
            {
                LogUtil1.LogEntryCoded(113);
            }
        }

        public virtual void Handle_DonePlayingWave()
        {
            PosMgr.DonePlayingWave();
            RecPlay.DonePlayingWave();
        }

        /// <summary>
        /// Ignored while the metronome sync is on the stack.
        /// </summary>
        public virtual void Handle_DonePlayingMidi()
        {
            if (!Met.IsSyncOnStack())
            {
                RecPlay.DonePlayingMidi();
            }
        }

        public virtual void Handle_MidiLongEvent()
        {
            SynthMgr.HandleMidiLongEvent();
        }

        /// <summary>
        /// Updates the progress bar only when it is already visible; this callback never makes it
        /// visible.
        /// </summary>
        public virtual void Handle_Progress(short percent)
        {
            if (Progress.Visible)
            {
                UpdateProgress(percent);
            }
        }

        /// <summary>
        /// A slave position is applied only when not playing and the sync mode is slave.
        /// </summary>
        public virtual void Handle_MidiSlaveSmptePos(int msecPos)
        {
            if (!RecPlay.IsPlaying() && SyncMode.IsSlave())
            {
                PosMgr.SetPosMsec(msecPos, false);
            }
        }

        public virtual void Handle_PlayerPianoEvent()
        {
            SynthMgr.HandlePlayerPianoEvent();
        }

        /// <summary>
        /// Reads the event flags once and tests several independent bit groups, so one call can
        /// reset ASIO, pass the low eleven bits to Rewire, handle a device change, refresh the
        /// volume controls and record tempo changes.
        /// </summary>
        public virtual void Handle_EventFlags()
        {
            int evf = ((AsNative.IHostSound)g.HSnd).EventFlags();
            if ((evf & 4096) != 0)
            {
                AsioUtl.AsioDriverReset();
            }
            if ((evf & 2047) != 0)
            {
                RewireUtil.RewireEvent(evf);
            }
            if ((evf & 0x36000) != 0)
            {
                // We might need to set recording, audio in/our ctrls.

                // Record MS reset timer so to update in a few seconds.  This fixes a problem of waiting for
                // an update.	Besides we can't reset audio in/out in middle of a device change.
                m_msecDevAddedRemoved = Environment.TickCount;
                // Sets timer hook bit 2048 directly instead of through SetTimerHook, so the timer
                // interval is not recomputed here. The stored tick count lets a later timer pass
                // wait a few seconds before updating.
                astudio.Core.m_maskTimerHook |= 2048;

                // Check for audio device change.

                byte fChanged = (byte)((0 != (evf & 0x6000))
                                  ? 1
                                  : 0);

                // The second argument is true only when one of the bits in 0x6000 is set among the
                // device-change flags.
                AudSubsys.ResetIfDevCountsChanged(false, fChanged != 0);
            }
            if ((evf & 32768) != 0)
            {
                // Current volume changed
                UpdateVolCtrls(true);
            }
            if ((evf & 262144) != 0)
            {
                RecPlay.RecTempoChanges();
            }
        }

        public virtual void Handle_EffectAutomation(int tagEffect, int index, float value)
        {
            AutomationUtil.Handle_EffectAutomation(tagEffect, index, value);
        }

        /// <summary>
        /// Flag bit 2 shows the form, bit 8 shows or hides the automation combo and gives a tip
        /// when it is visible, and bit 64 hides the form. Several bits can act in one call, and the
        /// method always returns true.
        /// </summary>
        public override bool ShowHide(int flags)
        {
            if (0 != (flags & 2))
            {
                Size sizeOrg;
                bool fLoaded;
                // Size and the loaded flag are captured before showing, because showing can run
                // OnLoad, which sets m_fLoaded. On a first show the old size is then restored and
                // the layout rebuilt.
                sizeOrg = Size;
                fLoaded = m_fLoaded;
                PageMgr.ShowFormFlickerFree(this);
                if (!fLoaded)
                {
                    Size = sizeOrg;
                    CoreLayout();
                }
                MixrSetTrack(m_iTrackActive);
                PosMgr.UpdatePosition(false);
            }
            if (0 != (flags & 8))
            {
                ShowHideComboAutomation();
                if (ComboAutomation.Visible)
                {
                    Size sizeTip = MDI.ScaleSize(300, 100);
                    DlgShowTip.ShowTip(
                        "Control audio, MIDI and VST effects using Automation.\r\n"
                        + "Press the Help button to see more information about using Automation.",
                        "help2#Auto",
                        ComboAutomation, 130, sizeTip, false
                        );
                }
            }
            if (0 != (flags & 64))
            {
                Visible = false;
            }
            return true;
        }

        public override void SelectionClear()
        {
            TrkNotesSelClear();
        }

        public override void Resized()
        {
        }

        /// <summary>
        /// Does nothing while hidden. Time units 2, 1 and 0 format the position as msec, samples or
        /// ticks; any other value keeps the previous text.
        /// </summary>
        public override void UpdatePosition(bool fForceTop)
        {
            if (Visible == false)
            {
                return;
            }
            int ticksCur = PosMgr.GetPosTicks();
            TrkNotesUpdatePos(fForceTop);
            if (SeqMgr.TimeUnits() == 2)
            {
                m_szTimePos = SeqMgr.FormatTimeOfMsec(PosMgr.GetPosMsecInt());
            }
            else if (SeqMgr.TimeUnits() == 1)
            {
                m_szTimePos = SeqMgr.FormatTimeOfSamples(PosMgr.GetPosSample());
            }
            else if (SeqMgr.TimeUnits() == 0)
            {
                m_szTimePos = SeqMgr.FormatTimeOfTicks(ticksCur);
            }
            bool fUpdateText = true;
            if (RecPlay.IsPlaying())
            {
                // While playing, the caption is rewritten at most once every 250 ms of tick count.
                if (Math.Abs(System.Environment.TickCount - m_msecPrevUpdatePosText) < 250)
                {
                    fUpdateText = false;
                }
            }
            else
            {
                // The previous time signature and tempo are saved so that a change can refresh
                // toolbar image 0 and restart the metronome device.
                short uslqPrev = (short)m_dwTimeSigAtCurPos;
                short bpqPrev = m_bpqTempoAtCurPos;
                if (!RecPlay.IsPlayingOrRecording())
                {
                    ((AsNative.IHostSound)g.HSnd).ClockSetParam(4, PosMgr.GetPosSample());
                    // Check if need to refresh idle selection strip.
                    TestUpdateMixrPict(ticksCur);
                }
                // When not playing or recording, the current sample position has just been pushed
                // to the clock, so these reads give the time signature and tempo at that position.
                m_dwTimeSigAtCurPos = ((AsNative.IHostSound)g.HSnd).ClockGetParam(11);
                m_bpqTempoAtCurPos = (short)SeqMgr.ConvertTempoUsecPerQNoteToBpq(((AsNative.IHostSound)g.HSnd).ClockGetParam(12));
                int uslq = m_dwTimeSigAtCurPos & 0xFF;
                m_nlenTempoBeat = (short)LogBase2((uint)uslq);
                // Any LogBase2 result outside 1..4 (for example 0 or 5) falls back to 2, the
                // unscaled value used by the tempo conversions.
                if (m_nlenTempoBeat < 1 || m_nlenTempoBeat > 4)
                    m_nlenTempoBeat = 2;
                if (bpqPrev != m_bpqTempoAtCurPos || uslqPrev != m_dwTimeSigAtCurPos)
                {
                    UpdateToolbarImage(0, -1);
                    if (Met.IsOn())
                    {
                        Met.UpdateDeviceWithRestart();
                    }
                }
            }
            if (fUpdateText)
            {
                m_msecPrevUpdatePosText = System.Environment.TickCount;
                SetPosCaption(m_szTimePos);
            }

            // Update Start End early state in case temporarily out of range.
            if (RecPlay.MsecStartRecPlay() >= 0)
            {
                // The start label is written whenever a start time is set, which can be ahead of
                // other updates, even while the position is briefly out of range.
                AsBase.UiCtrl.SetCtrlCaption(LabelPosStartEnd, SeqMgr.FormatTimeOfMsec((int)RecPlay.MsecStartRecPlay()) + " ");
            }
        }

        /// <summary>
        /// m_fLoaded is set first, even when the global state is past running. In that case setup
        /// is skipped with assert 1432, but base.OnLoad still runs.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            m_fLoaded = true;
            if (g.State() > g.GSTATE_Running)
            {
                ErrMgr.DebugAssertFalseUlc(1432);
            }
            else
            {
                Profile.FuncEnter(11);
                LocalizeGen.LocalizeForm(this);
                PageMgr.DefaultCtlProperties(0);

                // Set images for toolbar btns that change state so they don't have to be set while they're running.
                AudioInSrc.Image = ImgUtil.ImageRsrcOfStr("Microphone");
                AudioOutSrc.Image = ImgUtil.ImageRsrcOfStr("Speaker");
                TapeBtn_Rew.Image = ImgUtil.ImageRsrcOfStr("tape1Rew");
                TapeBtn_Stop.Image = ImgUtil.ImageRsrcOfStr("tape1Stop");
                TapeBtn_SkipSong.Image = ImgUtil.ImageRsrcOfStr("tape1SkipSong");
                TapeBtn_Rec.Font = new System.Drawing.Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
                TapeBtn_Rec.Text = "Rec";
                CmdStep.Text = "step";
                System.Drawing.Size sizeSlider = MDI.ScaleSize(36, 9);
                SliderSensitivity.Size = sizeSlider;
                Profile.FuncExit(11);
            }
            base.OnLoad(e);
        }

        protected override void OnDeactivate(System.EventArgs e)
        {
            ComboListBoxHide(false);
            base.OnDeactivate(e);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // A mouse-up anywhere on the form calls VolTrack with null and 0.
            VolTrack(null, 0);
            base.OnMouseUp(e);
        }

        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
        {
            // Releases the cached volume processes before PageMgr is told the form is unloaded.
            KillSndVol32();
            PageMgr.FormIsUnloaded(0);
            base.OnFormClosed(e);
        }

        // Distinguish shortcut keys shared with plug-ins.
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Returning false for keys shared with plug-ins means the form does not treat them as
            // dialog keys, and they go on as normal key input.
            if (MDI.IsInputKeyShared(keyData))
            {
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Returns with assert 1432 if the global state is past running. Later steps depend on
        /// earlier ones: audio init precedes PosMgr use and presets, settings must load before
        /// colours and the duplex test, and the state is set to 1 only after setup. Init also
        /// returns early if the state moves past running after the initial page or the upgrade
        /// prompt.
        /// </summary>
        public void Init()
        {
            if (g.State() > g.GSTATE_Running)
            {
                ErrMgr.DebugAssertFalseUlc(1432);
                return;
            }
            // Resets every shared static field, so a new Init does not inherit values from an
            // earlier run.
            m_maskTimerHook = 0;    // nonzero while timer control hooks are active
            m_fInTimer = false;
            m_iTrackActive = -1;
            m_iKindTrackActive = 0;
            m_fIgnoreEvents = false;
            m_fIgnoreComboListBoxClick = false;
            m_fSetMixrHeightOnStack = false;        // if SetMixrHeight is on the stack prevent re-entry
            m_MixrPictMouseMove_OnStack = false;
            m_fMixrTracks = false;      // Start with mixr tracks hidden.
            m_maskUpdate1 = 0;              // bits which are pended updates
            m_fDoUpdatesOnStack = false;
            m_cUpdatesFrozen = 0;               // increment to freeze, decrement to unfreeze
            m_cTrkNotesFrozen = 0;
            m_iViewStateCur = 0;       // Mixer etc.
            m_iViewStateNext = 0;      // Next state that user has requested.
            m_fIgnoreCueClick = false;          // bug out of combo clicking
            m_fIgnoreTrackComboClick = false;
            m_iStateComboListBox = 0;
            m_xTrkNotesCursorOld = 0;
            m_fTrkNotesEditMenuEnabled = false; // initial cut, copy etc. commands state
            m_iTrackSelTrkNotes = -1;
            m_fSelHilitedTrkNotes = false;      // client tasks to manage next 2 vars
            m_iDlgTransposecSteps = 0;
            m_iDlgTransposeFlags = 0;
            m_fMixrMouseDown = false;
            m_fShowingTrackFaders = false;
            m_fShowingTrackPanFaders = false;
            m_iTrackTopMixr = -1;
            m_fTrkNotesVisible = true;

            // Use this now, but these values can change.
            m_cyPerRowMixr = MDI.ScaleY(18);
            // The mixer arrays are sized here: one paint attribute per wave mixin, 31 row
            // attributes and 12 column attributes.
            m_rgMixinPaintAttr = new Core.typeMixinWavePaintAttr[Wvm.g_cWaveMixin];
            m_rgMixrRowAttr = new Core.MixrRowAttr[31];
            m_rgColMixr = new Core.MixrColAttr[12];
            m_widthFaderDial = 14;       // 12 is small as vertical fader dial
            m_cxMixrDivider = 10;
            m_iColMixrResize = -1;      // <0 if none
            m_iColMaxMixr = 8;     // default

            Left = 0;
            // Initialize Mixer Timer Attributes
            MixrPict.Top = MDI.ScaleY(84);
            MixrPict.Left = MDI.ScaleX(4);

            ForeColor = System.Drawing.Color.Black;
            MixrPict.ForeColor = System.Drawing.Color.Black;

            m_bpmTempoDisplayed = 120;
            Quantize.Init();

            PosMgr.SetScrollsPerMeasure(1);     // min scrolls per measure

            // Audio Layer init
            ((AsNative.IHostSound)g.HSnd).set_BufsMax(1, 5);
            ((AsNative.IHostSound)g.HSnd).set_BufsMax(2, 20);
            ((AsNative.IHostSound)g.HSnd).set_BufsMax(3, RegUtilAs.GetRegSettingLong(Wvm.SZ_CAudBufsIn, 44));
            // One-time migration marked by registry bit 138: a stored output buffer count of 5 is
            // replaced by 10. Once the bit is set, the check is skipped on later starts.
            if (!RegUtilAs.TestRegBit(138))
            {
                if (RegUtilAs.GetRegSettingLong(Wvm.SZ_CAudBufsOut, 10) == 5)
                {
                    RegUtilAs.SetRegSettingLong(Wvm.SZ_CAudBufsOut, 10);
                }
                RegUtilAs.SetRegBit(138);
            }
            ((AsNative.IHostSound)g.HSnd).set_BufsMax(4, RegUtilAs.GetRegSettingLong(Wvm.SZ_CAudBufsOut, 10));
            ((AsNative.IHostSound)g.HSnd).set_BufsMax(5, 10);
            SynthMgr.SetMidiFlags();
            Vol127PrefChanged();

            // Register the VST synth locally.
            SynthMgr.SynthRegister(AsK.STR_VSTi_FRIENDLY_CLASSNAME, AsK.STR_PROGID_VSTi, -1, 16);

            PageMgr.Init();
            TrkUtil.Init();
            PosMgr.Init();
            AsioUtl.Init();
            Wvm.AudioInit();    // Needed for PosMgr and presets

            // Audio Setup
            SynthMgr.LogMidiHardware();
            Wvm.LogAudioHardware();
            SFontUtil.LogSfontDevs();

            // Init wave sample mgr
            SampleMgr.Init();

            ChordUtil.Init();
            PracNotes.LessonsInit();
            AutomationUtil.Init();

            // Riff Library File
            RiffMgr.Init();
            LoopMgr.KeyToSndInit();
            RecPlay.Init();
            SeqMgr.Init();
            SynthMgr.Init();
            LoopMgr.Init();
            Met.Init();
            RecPlay.StartEndReset();

            // Init form time info after hiding PosMgr
            int grFlags = RegUtilAs.GetRegSettingLong(SeqMgr.SZ_Time, 2);
            // Time units default to 2, which UpdatePosition formats as msec, and frames per second
            // default to 30.
            SeqMgr.SetTimeUnits(grFlags);
            grFlags = RegUtilAs.GetRegSettingLong(SeqMgr.SZ_FPS, 30);
            SeqMgr.SetTimeFps(grFlags);

            MDI.UpdateAllInvalidRegions();
            // Pending update bits raised so far are discarded before NewSong builds the first
            // song.
            m_maskUpdate1 = 0;
            m_iChan = -1;
            SeqMgr.NewSong();
            MDI.UpdateAllInvalidRegions();

            m_iTrackActive = 0;
            SetTrackActive(-1);    // SetTrackActive Last
            g.MDI.SetFocusCutCopy(1, 0L, 0L);

            // Ensure that until it is shown this list box does no real work.
            AsBase.UiCtrl.SetCtrlHeight(ComboListBox, 0);
            // Measures the list box at zero height and at double height to split its height into a
            // fixed part and a per-item part. Example: if the zero-height read gives 20 and the
            // doubled read gives 36, var becomes 16 and fixed becomes 4.
            m_cpixelsComboListBoxFixed = ComboListBox.Height;
            AsBase.UiCtrl.SetCtrlHeight(ComboListBox, ComboListBox.Height * 2);   // Undo the hiding but one item
            m_cpixelsComboListBoxVar = (ComboListBox.Height - m_cpixelsComboListBoxFixed);
            m_cpixelsComboListBoxFixed -= m_cpixelsComboListBoxVar;

            AsBase.UiCtrl.SetCtrlValue(SliderSensitivity, 1);
            SetSensitivityVisible(false);

            MousePosMsec(-1);
            TrkNotesSelClear();

            // Fill the automation choices when the mixer add-in is present.
            if (AddinMgr.g_handlerPmix != null)
            {
                // The five automation choices are added only when the mixer add-in handler exists,
                // and index 1 is selected.
                Localize1.CtrlAddItemIds(ComboAutomation, 340);
                Localize1.CtrlAddItemIds(ComboAutomation, 341);
                Localize1.CtrlAddItemIds(ComboAutomation, 342);
                Localize1.CtrlAddItemIds(ComboAutomation, 343);
                Localize1.CtrlAddItemIds(ComboAutomation, 344);
                ComboAutomation.SelectedIndex = 1; // Select tracks
            }
            // If settings fail to load, both the MDI and this form are closed and Init stops.
            if (!LoadSettings())
            {
                g.MDI.Close();
                Close();
                return;
            }
            System.Drawing.Color clr = RegUtilAs1.GetRegColor(9);
            SetBackgroundColor(clr);

            SynthMgr.DuplexTest(-1);    // do first time check
            // A stored audio lag greater than 0 shows warning 458 and clears the setting, so the
            // warning is not repeated on the next start.
            if (RegUtilAs.GetRegSettingLong(SZ_AudioLag, 0) > 0)
            {
                // reset defaults if lag detected
                ErrMgr.MsgWarning(458);
                RegUtilAs.SetRegSetting(SZ_AudioLag, "");
            }
            US428.US428Init();

            // Finish off set-up work.
            g.SetState(1);
            // Runs after the state has been set to 1, so the start-up work below sees a running
            // application.
            ClipUtl.NotifyAppActivated(true);
            MDI.UpdateAllInvalidRegions();
            LogUtil1.LogEntryCoded(51, System.Environment.TickCount);

            if (PageMgr.HelpWebVisible())
            {
                PageMgr.BookSetWebVisible(true);
            }
            MixrDefaultColumns(true);
            MixrPictColWidthChanged();
            UpdateTimerInterval();
            SynthMgr.LogSynths();
            DoUpdates();
            PageMgr.ShowInitialPage();
            if (g.State() > g.GSTATE_Running)
            {
                return;
            }

            SynthMgr.UpdateDefaultMidiHandler();
            LogUtil1.LogEntryCoded(53, System.Environment.TickCount);
            SynthMgr.SyncPortChanProgs();
            LogUtil1.LogEntryCoded(54, System.Environment.TickCount);

            // Check for updates.
            AddinMgr.PromptAnvilStudioUpgrade(true);

            if (g.State() > g.GSTATE_Running)
            {
                return;
            }
            if (RegUtilAs.TestRegBit(166))
            {
                ErrMgr.MsgWarning(459);
            }
            SynthMgr.DuplexTest(1048576);
            Rtas.OpenMix();
            LogUtil1.LogEntryCoded(55, System.Environment.TickCount);

            // Play after init checked after slower MIDI devices hopefully start to initialize
            if (Profile.CmdLineHasPlayAfterInit())
            {
                RecPlay.StartPlaying();
            }
            RegUtilAs.ClearRegBit(58);              // set MIDI page not to have been shown the 1st time
            RegUtilAs.SetRegBit(210);
            // When logging is active and Shift is held during start-up, an error sound and warning
            // 397 are given.
            if (Profile.IsLoggingActive() && AsBase.UiCtrl.IsShiftKeyPressed())
            {
                PageMgr.ErrSound();
                ErrMgr.MsgWarning(397);
            }
        }

        /// <summary>
        /// Checks the top two bits of each RGB channel. If all are clear (every channel below 64),
        /// 0x7F is ORed into every channel; if all are set (every channel 192 or more), the low six
        /// bits are cleared. Example: (10,20,30) becomes (127,127,127), (250,240,200) becomes
        /// (192,192,192), and (100,10,10) is unchanged. Alpha is forced to 255, and the brush kept
        /// for BrushBackground matches BackColor.
        /// </summary>
        public void SetBackgroundColor(System.Drawing.Color clr)
        {
            int rgb = clr.ToArgb();
            int iType;
            iType = (rgb & (int)0x00c0c0c0);
            // Is it near white or black?
            if (0 == iType)
            {
                // Near black, so add contrasting bits.
                rgb |= 0x007f7f7f;
            }
            else if (0x00c0c0c0 == iType)
            {
                // Near white, so remove bigger contrasting bits.
                rgb &= unchecked((int)0xffc0c0c0);
            }
            System.Drawing.Color clr1 = System.Drawing.Color.FromArgb(rgb | unchecked((int)0xff000000));
            BackColor = clr1;
            m_brBackground = new System.Drawing.SolidBrush(clr1);
        }

        public void UpdateSyncBtn()
        {
            UpdateToolbarImage(2, 45);
        }

        /// <summary>
        /// Skipped while the MIDI start command is 2. Otherwise the elapsed time comes from the
        /// clock when responding to a slave beat clock, and from the tick count since recording
        /// started in other cases.
        /// </summary>
        public void UpdatePosText()
        {
            // Don't update if starting since we don't want to stamp out recording time until it starts.
            // Also limit updates before 2 seconds as official time passes, but show it
            // anyway if counting down.
            if (RecPlay.GetMidiStartCmd() != 2)
            {
                int msec;
                if (SyncMode.RespondToSlaveBeatClock())
                {
                    msec = PosMgr.ClkPosMsec();
                }
                else
                {
                    msec = System.Environment.TickCount - PosMgr.MsecRecStarted();
                }
                // The caption is written only in the first 2000 ms, when the countdown value is
                // 16, or when the metronome is on.
                if (msec < 2000 || m_OneSecondCountdown == 16 || Met.IsOn())
                {
                    msec = RecPlay.MsecPosRecordingStarted() + msec;
                    // Past 2000 ms, and when the time units are not 0, the value is truncated to
                    // whole seconds; for example 3456 is shown as 3000.
                    if (msec > 2000)
                    {
                        if (SeqMgr.TimeUnits() != 0)
                        {
                            msec /= 1000;
                            msec *= 1000;
                        }
                    }
                    SetPosCaption(SeqMgr.FormatTimeOfMsec(msec));
                }
            }
        }
        public void UpdateProgress(int percent)
        {
            UpdateProgress1(percent, true);
        }
        /// <summary>
        /// Stores the percent even while hidden; when hidden it only refreshes invalid regions. A
        /// percent of 0 or more replaces PosScroll with the progress bar, and values over 100 are
        /// asserted and clamped to 100. A negative percent hides the bar and brings PosScroll back.
        /// </summary>
        public void UpdateProgress1(int percent, bool fShowLabel)
        {
            m_iPercentProgressPrev = percent;
            if (Visible)
            {
                if (percent >= 0)
                {
                    if (Progress.Visible == false)
                    {
                        ProgressLabel.Visible = fShowLabel;
                        PosScroll.Visible = false;
                        ProgressLabel.Update();
                        Progress.Visible = true;
                    }
                    if (percent > 100)
                    {
                        ErrMgr.DebugAssertFalseUlc(1468);
                        percent = 100;
                    }
                    // Uses a new Graphics object for each draw and disposes it afterwards, so the
                    // bar is painted at once rather than on the next paint.
                    System.Drawing.Graphics fgr = Progress.CreateGraphics();
                    VuDraw1(fgr, 0, 0,
                        AsBase.UiCtrl.GetCtrlWidth(Progress) - 1,
                        Progress.Height - 1,
                        percent, 0, 0, IAddins.IStudio.BRUSH_VU_PROGRESS_3D_Cyan
                    );
                    if (fgr != null)
                    {
                        fgr.Dispose();
                    }
                }
                else if (Progress.Visible == true)
                {
                    Progress.Visible = false;
                    ProgressLabel.Visible = false;
                    PosScroll.Visible = true;
                }
            }
            else
            {
                MDI.UpdateAllInvalidRegions();
            }
        }
    }
} // namespace
