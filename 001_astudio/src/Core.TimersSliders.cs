using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;
using asUiCtrls;

namespace astudio
{
    public partial class Core : IAddins.IAsEditForm, AsNative.IAsNativeEventHandler
    {
        /// <summary>
        /// Called from HandleTimer1 each time its countdown runs out, so it runs roughly once per
        /// second. It closes the splash screen, then does a series of independent checks: Rewire
        /// slave apps, the echo-synth toolbar state, logging and edit focus, the slow-browser
        /// prompt, the peak CPU reading and the free-space display. HandleTimer1 checks the state
        /// again after this call, because this method may return early during shutdown.
        /// </summary>
        void HandleOneSecondTimer()
        {
            MDI.CloseSplashScreen();
            // States above STATE_CONNECTED skip all remaining work. The splash screen has already
            // been closed by this point.
            if (g.State() > AsK.STATE_CONNECTED) // fixes bad behavior when shutting down
            {
                return;
            }
            bool fStartedRewire;
            int iLedStatus;
            fStartedRewire = false;
            // Rewire slave apps are started only when a Rewire server exists and nothing is
            // playing or recording. The button visibility follows the result of this tick, so the
            // button is hidden whenever no start happened.
            if (RewireUtil.RewireServer() != null && !RecPlay.IsPlayingOrRecording())
            {
                fStartedRewire = RewireUtil.StartSlaveApps(true);
            }
            CmdStartRewireSlaveApps.Visible = fStartedRewire;
            // The echo state is recalculated only while no MIDI connection test is active.
            // LedStatus is read once and used for both the too-slow check and the echo flags.
            if (TestMidiConnections.Active() == null)
            {
                iLedStatus = ((AsNative.IMidi)g.Midi).LedStatus;
                // A too-slow report needs plain playback: not right-play, not a looping start/end
                // range, and at least one of the two lag bits set.
                if (RecPlay.IsPlaying() && !RecPlay.IsRightPlayActive() && !RecPlay.StartEndIsLooping() && (iLedStatus & (Api.LEDS_OUTPUT_TOO_SLOW | Api.LEDS_APP_LAGS)) != 0)
                {
                    RecPlay.ReportMidiTooSlow();
                }
                // m_iStateEchoSyn is rebuilt from zero on each tick as the OR of up to three
                // flags. The old value is kept so that the toolbar image changes only when the
                // combination changes.
                int iStateEchoSyn_0 = m_iStateEchoSyn;
                m_iStateEchoSyn = 0;
                if (SynthMgr.CanEchoToActiveTracksSynthFast())
                {
                    m_iStateEchoSyn |= ECHO_SYN_OK;
                }
                if ((iLedStatus & Api.LEDS_CAN_ECHO) != 0)
                {
                    m_iStateEchoSyn |= ECHO_WIN_OK;
                }
                if ((iLedStatus & Api.LEDS_SYN_THEY_CAN_ECHO) != 0)
                {
                    m_iStateEchoSyn |= ECHO_LINE_OK;
                }
                if (iStateEchoSyn_0 != m_iStateEchoSyn)
                {
                    // The combined flag value is added as an offset to the base "send off" image.
                    // Each flag combination therefore selects its own image, and with no flags set
                    // the base image is used.
                    UpdateToolbarImage((int) TOOL_ID.TOOBJ_ECHO_SYNTH, TOOLBAR_IMAGE_ECHO_SEND_OFF + m_iStateEchoSyn);
                }
            }

            // This outer test only groups two unrelated actions. Each one is checked again
            // separately inside.
            if ((m_maskTimerHook & TIMER_LOG_ANVIL_NATIVE) != 0 || TrkWave.Active() != null)
            {
                if ((m_maskTimerHook & TIMER_LOG_ANVIL_NATIVE) != 0)
                {
                    LogAsNativeEntries();
                }
                if (TrkWave.Active() != null)
                {
                    // The active wave editor is given edit focus again on every one-second tick
                    // while it exists.
                    TrkWave.Active().SetEditFocus(); // paranoid about an occasional loss of focus
                }
            }
            // The prompt appears only while on-page help is enabled. Cancel turns help off and
            // clears the registry bit, so later slow reports go to the else branch and only hit
            // the debug assert. OK keeps the bit set.
            if (PageMgr.IsBrowserTooSlow())
            {
                if (RegUtilAs.TestRegBit((int) REG_BIT.SHOW_BOOK_HELP))
                {
                    ErrMgr.DebugAssertFalseUlc(1458);
                    // Only Cancel disables on-page tips. Any other result takes the else branch.
                    if (ErrMgr.MsgPromptStr(AsK.G_STR_APP_TITLE + " uses Internet Explorer to display tips at the bottom of each screen.\r\n" + "This appears to be slow on your system.\r\n\r\n" + "Please click OK to continue showing on-page tips, or\r\n" + new System.String(' ', 20) + "Cancel to stop showing on-page tips.\r\n\r\n" + "You will still be able to see product documentation in a separate window.\r\n" + "You can enable or disable on-page tips later by selecting the menu View / Options.", System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        PageMgr.BookEnableHelp(false);
                        RegUtilAs.ClearRegBit((int) REG_BIT.SHOW_BOOK_HELP);
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1459);
                        RegUtilAs.SetRegBit((int) REG_BIT.SHOW_BOOK_HELP);
                    }
                }
                else
                {
                    ErrMgr.DebugAssertFalseUlc(1460);
                }
            }

            int iCpuUsage;
            iCpuUsage = MDI.CpuUsage();
            // m_maxRecentCpuUsage holds a running peak. This method only ever raises it.
            if (iCpuUsage > m_maxRecentCpuUsage)
            {
                m_maxRecentCpuUsage = iCpuUsage;
            }
            UpdateFreeSpace();
        }

        /// <summary>
        /// Creates two solid brushes from the registry colours TRACK_FG_ACTIVE and
        /// TRACK_FG_INACTIVE and stores them in the active and inactive track fields. Each call
        /// replaces the brushes those fields held before.
        /// </summary>
        void AllocBgBrushes()
        {
            System.Drawing.Color clrF;
            System.Drawing.Color clr;
            clrF = RegUtilAs1.GetRegColor((int) REG_COLOR.TRACK_FG_ACTIVE);
            m_brBgActiveTrack = new System.Drawing.SolidBrush(clrF);
            clr = RegUtilAs1.GetRegColor((int) REG_COLOR.TRACK_FG_INACTIVE);
            m_brBgInactiveTrack = new System.Drawing.SolidBrush(clr);
        }

        /// <summary>
        /// Shared by the generic SliderVol_* handlers for the master, audio-out and synth sliders.
        /// A drag converts the slider value and saves it to the registry. Mouse-up applies that
        /// saved value to the output and ends tracking. Sliders other than these three still get
        /// tracking in the drag case, but nothing is saved or applied for them.
        /// </summary>
        void VolAction(int iAction, asUiCtrls.Slider slider, int newVal)
        {
            switch (iAction)
            {
                case VOL_ACTION_DBLCLICK: // double-click a volume slider
                    // newVal is 1 only for a right-button mouse-down (see SliderVol_MouseDown). A
                    // right click opens control properties, and a left mouse-down does nothing
                    // here.
                    if (newVal != 0)
                    {
                        PageMgr.EditCtlProperties(0);
                    }
                    break;
                case VOL_ACTION_DRAG: // drag a volume slider
                    // Each drag step converts the slider value to the 0–127 scale and keeps it in
                    // m_iVolValPrev for the mouse-up case. The registry is written on every step,
                    // but the audio output volume changes only at mouse-up.
                    if (!m_fIgnoreEvents)
                    {
                        m_fVolScrollActive = true;
                        m_iVolValPrev = PageMgr.Vol127OfVolUser(slider.Value);
                        if (slider == SliderVolMaster)
                        {
                            RegUtilAs.SetRegSettingLong(SZ_VolMaster, m_iVolValPrev);
                        }
                        else if (slider == SliderVolAudioOut)
                        {
                            RegUtilAs.SetRegSettingLong(SZ_VolAudio, m_iVolValPrev);
                        }
                        else if (slider == SliderVolSynth)
                        {
                            RegUtilAs.SetRegSettingLong(SZ_VolSyn, m_iVolValPrev);
                        }
                        VolTrack(slider, newVal);
                    }
                    break;
                // Mouse-up is not gated by m_fIgnoreEvents. It applies whatever the last drag
                // stored in m_iVolValPrev, not the slider's current value.
                case VOL_ACTION_MOUSEUP: // mouse up ending a volume slider drag
                    if (slider == SliderVolMaster)
                    {
                        WOut.SetVolMaster(m_iVolValPrev);
                    }
                    else if (slider == SliderVolAudioOut)
                    {
                        WOut.SetVolAudioOut(m_iVolValPrev);
                    }
                    else if (slider == SliderVolSynth)
                    {
                        WOut.SetVolInternalSynth(m_iVolValPrev);
                    }
                    m_fVolScrollActive = false;
                    VolTrack(null, 0);
                    UpdateVolCtrls(true);
                    break;
            }
        }

        /// <summary>
        /// The U1 attribute marshals the bool result as a single byte for native callers. flagsPrev
        /// is updated by ref, so the caller's copy tracks the last logged value. Example: prev 3,
        /// cur 5 sets prev to 5, logs tick/3-code/5 and returns true. A repeat call with 5 returns
        /// false and logs nothing.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        bool LogStateChange(int iCode, int flagsCur, ref int flagsPrev)
        {
            if (flagsCur != flagsPrev)
            {
                flagsPrev = flagsCur;
                LogUtil1.LogEntryCoded(EVT_CTL_STATE_CHANGE, new object[] { System.Environment.TickCount, iCode, flagsCur });
                return true;
            }
            return false;
        }

        // *** SLIDER: VOLUME MIX *** (left of MIDI to Wave rate slider)
        void SliderVolAudioMix_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the right button acts here, by opening control properties. The value is
            // committed on mouse-up.
            if ((e.Button == MouseButtons.Right))
            {
                PageMgr.EditCtlProperties(0);
            }
        }
        void SliderVolAudioMix_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The click handler is reused with null arguments to commit the mix value. The extra
            // VolTrack call stops tracking even when m_fIgnoreEvents makes the click handler do
            // nothing.
            SliderVolAudioMix_Click(null, null);
            VolTrack(null, 0); // stop volume tracking
        }

        void SliderVolAudioMix_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // Scrolling only feeds the tracking display. The mix value is not committed until
            // mouse-up or click.
            VolTrack(SliderVolAudioMix, e.NewValue);
        }

        /// <summary>
        /// The new mix is applied only when it differs from SeqMgr.VolMix(), which avoids a
        /// needless pause and re-mix. While audio is playing, playback is paused dynamically around
        /// the change. The wave mix is invalidated before the new value is set, and the song is
        /// marked modified.
        /// </summary>
        void SliderVolAudioMix_Click(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
            {
                LogUtil1.LogControlClick(SliderVolAudioMix);
                int volMidiToWaveNorm;
                volMidiToWaveNorm = SliderVolAudioMix.Value;
                if (SeqMgr.VolMix() != volMidiToWaveNorm)
                {
                    bool fPausePlay;
                    fPausePlay = false;
                    if (RecPlay.IsPlayingAnyAudio())
                    {
                        // DynPause(true) reports whether a pause really happened. Playback is
                        // resumed only in that case, so a failed pause is never followed by an
                        // unmatched resume.
                        fPausePlay = RecPlay.DynPause(true);
                    }
                    Wvm.InvalidateWaveMix();
                    SeqMgr.SetVolMix(volMidiToWaveNorm);
                    MySetSeqModified();
                    if (fPausePlay)
                    {
                        RecPlay.DynPause(false);
                    }
                }
                VolTrack(null, 0);
            }
        }

        // *** SLIDER: RECORD MONITOR VALUE CHANGED *** 
        void SliderRecordMonitor_ValueChanged(object sender, System.EventArgs e)
        {
            // Nothing happens while events are ignored or when there is no wave-out device. In
            // that case the monitor volume and the registry stay unchanged.
            if (!m_fIgnoreEvents)
            {
                if (Wvm.WaveOutDeviceCount() > 0)
                {
                    int iTrack;
                    int iDev;
                    int iTrack1;
                    int iTrackN;
                    // The global monitor level is kept on the 0–127 scale, converted from the
                    // slider's user scale.
                    SynthMgr.g_lVolMonitor = PageMgr.Vol127OfVolUser(SliderRecordMonitor.Value);
                    if (SynthMgr.g_lVolMonitor > 0)
                    {
                        int nExterndBufMsec = 0;
                        int nInternalBufsToMsec = 0;
                        Latency.DevGetAudioLatency(ref nInternalBufsToMsec, ref nExterndBufMsec);
                        // The latency warning fires only when monitoring is on and the combined
                        // latency is over 200 ms. For example, 150 + 60 = 210 warns, but 100 + 100
                        // = 200 does not.
                        if (nInternalBufsToMsec + nExterndBufMsec > 200)
                        {
                            ErrMgr.MsgWarning(396);
                        }
                    }
                    // While recording with an ASIO player, the new level is pushed at once to the
                    // input device of each record-enabled wave track. Tracks start at
                    // g_fHideTrack1 + 1, so with the hide flag at 1 the loop begins at track 2.
                    if (RecPlay.IsRecordingMoreThanVu() && Wvm.g_PlayAsio != null)
                    {
                        iTrack1 = SeqMgr.g_fHideTrack1 + 1;
                        iTrackN = ((AsNative.ITracks)g.Tracks).Count();
                        iTrack = iTrack1;
                        // The if-guard turns the do-while into a plain while loop. When the first
                        // track is beyond the track count, no track is visited.
                        if (iTrack <= iTrackN)
                        {
                            do
                            {
                                if (TrkUtil.IsTrackRecordEnabled(iTrack))
                                {
                                    if (TrkUtil.TrackKind(iTrack) == TYPE_WAVE)
                                    {
                                        iDev = TrkUtil.TrackWaveDevIn(iTrack);
                                        ((AsNative.IPlayAsio)Wvm.g_PlayAsio).MonitorInput(iDev, SynthMgr.g_lVolMonitor); // applies to Asio only
                                    }
                                }
                                iTrack = (iTrack + 1);
                            } while (iTrack <= iTrackN);
                        }
                    }
                    // The level is saved to the registry even when nothing is recording.
                    RegUtilAs.SetRegSettingLong(SZ_VolMon, SynthMgr.g_lVolMonitor);
                    VolTrack(null, 0); // stop volume tracking
                }
            }
        }

        void SliderRecordMonitor_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // Scrolling only updates the tracking display. The value is applied in ValueChanged.
            VolTrack(SliderRecordMonitor, e.NewValue);
        }

        void SliderRecordMonitor_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A right click opens properties. Without an ASIO player, any other button shows a
            // warning and forces the slider back to 0.
            if ((e.Button == MouseButtons.Right))
            {
                PageMgr.EditCtlProperties(0);
            }
            else if (Wvm.g_PlayAsio == null)
            {
                ErrMgr.MsgWarning(395);
                SliderRecordMonitor.Value = 0;
            }
        }
        void SliderRecordMonitor_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // stop volume tracking
            VolTrack(null, 0);
        }

        // *** GENERIC SLIDER EVENT HANDLING ***

        void SliderVol_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The right button maps to newVal 1, which is the only case where VolAction opens
            // properties.
            VolAction(VOL_ACTION_DBLCLICK, (asUiCtrls.Slider)sender, (e.Button == MouseButtons.Right) ? 1 : 0);
        }
        void SliderVol_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            VolAction(VOL_ACTION_MOUSEUP, (asUiCtrls.Slider)sender, 0);
        }
        void SliderVol_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            VolAction(VOL_ACTION_DRAG, (asUiCtrls.Slider)sender, e.NewValue);
        }

        // *** SLIDER: tracks volume and pan ***
        void SliderTmp_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // While dragging, the companion text box shows the slider's current value.
            TextTmp.Text = System.Convert.ToString(SliderTmp.Value);
        }

        void SliderTmp_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Both mouse-up and focus loss commit through SliderHide. If both fire, the second
            // call finds the slider already hidden and only hides and repaints again.
            SliderHide();
        }

        void SliderTmp_LostFocus(object sender, System.EventArgs e)
        {
            SliderHide();
        }

        /// <summary>
        /// Places the shared temporary slider and its text box over a mixer cell, and records the
        /// column and track for SliderHide to commit. Left is col.left + MixrPict.Left − slider
        /// width − text width + ScaleX(20). For example, with left 300, widths 40 and 30, and
        /// col.left 100, the base is 330 before the scaled offset.
        /// </summary>
        void SliderColShow(int iCol, int iTrack, int iTop)
        {
            // ! all event-handling code for sliders belongs to either Core or TrkWave.
            // ! this slider's events belong to Core
            int dLeft;
            m_iColSlider = iCol;
            m_iTrackSlider = iTrack;
            ref MixrColAttr col = ref m_rgColMixr[iCol];
            dLeft = MixrPict.Left - UiCtrl.GetCtrlWidth(SliderTmp);
            int left = col.left + (dLeft - UiCtrl.GetCtrlWidth(TextTmp));
            SliderTmp.Left = MDI.ScaleX(20) + left;
            SliderTmp.Top = iTop + MDI.ScaleY(84) + 2;
            // Column 7 edits volume, with a range from 0 to the user-scale equivalent of 127.
            // Every other column is treated as pan.
            if (iCol == 7)
            {
                // volume
                SliderTmp.Maximum = PageMgr.VolUserOfVol127(127);
                SliderTmp.Minimum = 0;
                UiCtrl.SetCtrlValue(SliderTmp, PageMgr.VolUserOfVol127(TrkUtil.TrackVol(iTrack)));
            }
            else
            {
                // pan
                if (RegUtilAs.TestRegBit((int) REG_BIT.PAN_INT_127))
                {
                    SliderTmp.Maximum = 127;
                    SliderTmp.Minimum = 0;
                }
                else
                {
                    SliderTmp.Maximum = 50;
                    SliderTmp.Minimum = -50;
                }
                UiCtrl.SetCtrlValue(SliderTmp, TrkUtil.TrackPanUser(iTrack));
            }
            PageMgr.ShowSliderWithText(SliderTmp, TextTmp); // leaves caption on, uses slider dimensions
        }

        private void CmdStartRewireSlaveApps_Click(object sender, System.EventArgs e)
        {
            RewireUtil.StartSlaveApps(false);
        }

        /// <summary>
        /// Commits the temporary slider's value to the stored track, but only when the track index
        /// is in 1..Count and the slider is still visible. Either way it then hides both controls
        /// and repaints the mixer. An invalid index triggers a debug assert.
        /// </summary>
        void SliderHide()
        {
            bool fValidTrack = false;
            if (m_iTrackSlider > 0)
            {
                int iTrackN;
                iTrackN = ((AsNative.ITracks)g.Tracks).Count();
                if (m_iTrackSlider <= iTrackN)
                {
                    fValidTrack = true;
                    if (SliderTmp.Visible)
                    {
                        SliderTmp.Visible = false;
                        TextTmp.Visible = false;
                        if (m_iColSlider == 7)
                        {
                            // volume
                            if (Wvm.WarnIfTrackPanVolEdited(m_iTrackSlider, false))
                            {
                                // Volume goes back to the 0–127 scale. The commit is skipped when
                                // WarnIfTrackPanVolEdited returns false.
                                TrkUtil.SetTrackVol(m_iTrackSlider, PageMgr.Vol127OfVolUser(SliderTmp.Value)); // if changed generates SetTrackVolume event
                            }
                        }
                        else
                        {
                            // pan
                            int iPan;
                            iPan = SliderTmp.Value;
                            if (Wvm.WarnIfTrackPanVolEdited(m_iTrackSlider, true))
                            {
                                // For a mono wave track outside stereo mix, a nonzero pan is
                                // forced to 0 before it is stored.
                                if (iPan != 0 && !Wvm.IsStereoMix() && TrkUtil.TrackKind(m_iTrackSlider) == TYPE_WAVE)
                                {
                                    iPan = 0; // to prevent dialog "Undo pan of track 1?" on every move of slider for mono audio track
                                }
                                // In −50..50 mode the value is shifted to 0..100 and then
                                // converted. For example, −50 becomes Vol127OfVolUser(0), and 0
                                // becomes Vol127OfVolUser(50).
                                if (!RegUtilAs.TestRegBit((int) REG_BIT.PAN_INT_127))
                                {
                                    iPan = PageMgr.Vol127OfVolUser((iPan + 50));
                                }
                                TrkUtil.SetTrackPan(m_iTrackSlider, iPan); // if changed generates SetTrackPan event
                            }
                        }
                    }
                }
            }
            if (!fValidTrack)
            {
                ErrMgr.DebugAssertFalseUlc(1442);
            }
            SliderTmp.Visible = false;
            TextTmp.Visible = false;
            InvalidateMixrPict();
        }

        /// <summary>
        /// While a modal dialog is open, the delayed page show waits. UPDATE1_DELAY_SHOWPAGE stays
        /// set so that a later call tries again.
        /// </summary>
        void DoDelayShowPage()
        {
            if (!MDI.InModalDialog)
            {
                m_maskUpdate1 &= ~UPDATE1_DELAY_SHOWPAGE;
                PageMgr.DoDelayShowPage();
            }
        }

        /// <summary>
        /// The main periodic tick. It runs only in states up to STATE_CONNECTED, with the MDI
        /// present and no modal dialog open. Order: deferred menu, mask-selected timer hooks, the
        /// wave editor and samples dialog, Rewire, VU meters, the one-second countdown, the play
        /// position, background errors, a deferred error dialog, pending updates and the script.
        /// </summary>
        void HandleTimer1()
        {
            string sz;
            int iErr;
            int iTrack;
            double dMsecClkPos;
            Latency latency;
            if (g.State() <= AsK.STATE_CONNECTED && g.MDI != null && !MDI.InModalDialog)
            {
                // The deferred menu is copied and m_iMenuBarLater is reset to −1 before DoMenu
                // runs. As a result it runs once, and a menu queued by DoMenu itself survives to
                // the next tick. It never runs while inside MyDoEvents.
                if (m_iMenuBarLater >= 0 && !PageMgr.g_InMyDoEvents)
                {
                    // *** DO LATER menu (not during DoMenu event processing)
                    int iMenuBarLater_0;
                    object oMenuItemLater_0;
                    iMenuBarLater_0 = m_iMenuBarLater;
                    oMenuItemLater_0 = m_oMenuItemLater;
                    m_iMenuBarLater = -1;
                    MDI.DoMenu(iMenuBarLater_0, oMenuItemLater_0);
                }
                if (m_maskTimerHook != 0)
                {
                    // NOTE: PERFORMER TIMER FIRST; IT CAN HANDLE MORE THAN ONE EVENT, THOUGH ONCE OR TWICE PER EXECUTION IS PROBABLY SUFFICIENT
                    if ((m_maskTimerHook & TIMER_PERFORMER) != 0 && Performer.IsActive())
                    {
                        Performer.Active().TimerHook();
                    }
                    if ((m_maskTimerHook & TIMER_DEVADDED_REMOVED) != 0)
                    {
                        // The device reset waits until more than 100 ms have passed since the
                        // add/remove. The bit is cleared only after the reset, so each tick
                        // retries until the delay has passed.
                        if (System.Environment.TickCount - m_msecDevAddedRemoved > 100)
                        {
                            // let other devices initialize first
                            AudSubsys.ResetIfDevCountsChanged(true, false); // changes in number of devices
                            InvalidateMixrPict();
                            m_maskTimerHook &= ~TIMER_DEVADDED_REMOVED;
                        }
                    }
                    if ((m_maskTimerHook & TIMER_WMM) != 0)
                    {
                        Wvm.TimerHook(m_timeGetTime);
                    }
                    if ((m_maskTimerHook & TIMER_SYNTH_PROMPT) != 0)
                    {
                        // The synth prompt is one-shot. Its bit is cleared right after the prompt.
                        PromptTrackSynth(m_iTrackActive);
                        ClearTimerHook(TIMER_SYNTH_PROMPT);
                    }
                    if ((m_maskTimerHook & TIMER_SCROLLSELECT) != 0)
                    {
                        if (TrkStaff.IsEditFormVisible())
                        {
                            TrkStaff.Active().ScrollSelectTimer();
                        }
                    }
                    if ((m_maskTimerHook & TIMER_US428) != 0)
                    {
                        US428.US428Timer();
                    }
                    if ((m_maskTimerHook & TIMER_CONTROLLER) != 0)
                    {
                        // Using Math.Abs means the hook runs once the two times are more than 200
                        // ms apart in either direction. The new time is then stored.
                        if (Math.Abs(m_timeGetTime - m_timePrevControllers) > 200)
                        { // every 200 ms
                            m_timePrevControllers = m_timeGetTime;
                            AutomationUtil.TimerHook();
                        }
                    }
                    // The fader commits only after it has held steady for three ticks. A move of
                    // more than 2 from the previous tick resets the countdown to 3. For example,
                    // readings 70→71→71→72 count 2, 1, 0, and then 72 is applied.
                    if ((m_maskTimerHook & TIMER_TRACKING_FADER) != 0)
                    {
                        if ((Math.Abs(m_iVal127TrackingFader - m_iVal127TrackingFaderPrev) > 2))
                        {
                            // moving fader
                            m_iFaderStableCountdown = 3;
                        }
                        else
                        {
                            m_iFaderStableCountdown--;
                            if (m_iFaderStableCountdown <= 0)
                            {
                                int iTrack1;
                                // The track number comes from the mixer row. If the row equals
                                // ABOVE_STAFF_ROWS__TRACK1_AT_ROW, the track is m_iTrackTopMixr.
                                iTrack1 = ((m_iRowTrackingFader - ABOVE_STAFF_ROWS__TRACK1_AT_ROW) + m_iTrackTopMixr);
                                if (m_iColTrackingFader == COL_VOLUME)
                                {
                                    TrkUtil.SetTrackVol(iTrack1, m_iVal127TrackingFader);
                                }
                                else if (m_iColTrackingFader == COL_PAN)
                                {
                                    TrkUtil.SetTrackPan(iTrack1, m_iVal127TrackingFader);
                                }
                                ClearTimerHook(TIMER_TRACKING_FADER);
                                m_iFaderStableCountdown = 3;
                            }
                        }
                        // The previous value is updated on every tick, so stability is measured
                        // between ticks rather than against the value at the start.
                        m_iVal127TrackingFaderPrev = m_iVal127TrackingFader;
                    }
                    if ((m_maskTimerHook & TIMER_SEQ) != 0)
                    {
                        SeqMgr.TimerHook();
                    }
                    if ((m_maskTimerHook & TIMER_LATENCY) != 0)
                    {
                        ((Latency) PageMgr.FormOf(PAGE_LANDMARK)).TimerHook();
                    }
                }
                if (TrkWave.Active() != null)
                {
                    TrkWave.Active().TimerHook();
                }
                if (DlgSamples.DlgSamplesVisible() != null)
                {
                    DlgSamples.DlgSamplesVisible().TimerHook();
                }
                RewireUtil.HandleTimer();

                // *** VU METERS BOUNCING UP DOWN
                if (RecPlay.IsPlayingAnyAudio() && RecPlay.IsPlayingAudioMix())
                {
                    // spot optimization: lighter load on processor in this case
                    if (!RecPlay.IsPlayingOnlyMonitoredTracks() || RegUtilAs.TestRegBit((int) REG_BIT.VU_DRAW_ON_REC_MON))
                    {
                        VuPlayDraw(null);
                    }
                }
                else if (m_fVuPlayDrawn)
                {
                    m_fVuPlayDrawn = false;
                    InvalidateMixrPict();
                }

                // ***** THIS, THE SLOW 1 SECOND TIMER **** (NOT EVERY TIMER CALL)
                m_OneSecondCountdown--;
                // The countdown is reset to 1000 / m_msecTimerInterval ticks, for example 20 ticks
                // at a 50 ms interval. With integer division, an interval above 1000 gives 0, so
                // the handler runs on every tick.
                if (m_OneSecondCountdown <= 0)
                {
                    HandleOneSecondTimer();
                    // If the one-second handler finds shutdown, the tick ends before the countdown
                    // is reset.
                    if (g.State() > AsK.STATE_CONNECTED)
                        return; // stop processing timer during shutdown

                    m_OneSecondCountdown = (1000 / m_msecTimerInterval);

                }

                // *** Show updated position when recording ****
                // don't call if stack in SyncOn, or else infinite loop.
                if (RecPlay.IsRecordingMoreThanVu() && !Met.IsSyncOnStack() && !SynthMgr.IgnoreMidiEvents && !Met.IsOn())
                {
                    UpdatePosText();
                }
                LogPlayRecState();
                if (!Met.IsSyncOnStack() && !SynthMgr.IgnoreMidiEvents) // SyncOn sees pos too late for some events so skip
                {
                    // During unmonitored, non-local playback, the clock position is clamped to a
                    // limiting end point. For example, an end of 5000 with a clock of 5030 stores
                    // 5000.
                    if (RecPlay.IsPlayingUnmonitored() && !RecPlay.IsRecordingMoreThanVu() && !RecPlay.IsPlayingLocal())
                    {
                        dMsecClkPos = PosMgr.ClkPosMsec();
                        if (RecPlay.MsecEndRecPlay() >= 0 && RecPlay.StartEndLimitsPlayback() && dMsecClkPos >= RecPlay.MsecEndRecPlay())
                        {
                            dMsecClkPos = RecPlay.MsecEndRecPlay();
                        }


                        PosMgr.SetPosMsecPlayPos(dMsecClkPos);
                    }
                    int iHresult;
                    // BackgroundErr returns an error code and, through out parameters, an HRESULT
                    // and a track number. Each branch below may set sz. An empty sz means nothing
                    // is shown, and iErrl becomes 2 only in the slow-output case.
                    iErr = ((AsNative.IHostSound)g.HSnd).BackgroundErr(out iHresult, out iTrack);
                    // *** NONFATAL ERRORS ***
                    if (iErr != 0)
                    {
                        sz = "";
                        int iErrl;
                        iErrl = 0;
                        if (iErr == -2147217404)
                        {
                            // The message depends on context. With active page 3, the performer
                            // program is also stopped. When neither this nor recording applies and
                            // the preview is open to wave out, sz stays empty.
                            if (PageMgr.PageActive() == 3)
                            {
                                sz = "The Performer program you are running is too complex.\r\n" + "The computer can't process events fast enough.";
                                Performer.StopProgram();
                            }
                            else if (RecPlay.IsRecordingMoreThanVu())
                            {
                                sz = ErrMgr.NotFastEnoughMsg(ERR_SLOW_RECORD);
                            }
                            else if (!Rtas.IsOpenToWaveOut())
                            {
                                sz = ErrMgr.NotFastEnoughMsg(ERR_SLOW_OUT);
                                iErrl = 2;
                            }
                        }
                        else if (iErr == -2147209214)
                        {
                            // This code is acted on only when an ASIO player exists and MIDI-out
                            // ports are open. The device-in-use handler then shows its own UI, so
                            // sz stays empty.
                            if (Wvm.g_PlayAsio != null && SynthMgr.AnyMidiOutPortsOpen())
                            {
                                AsioUtl.HandleAsioDeviceInUseError(false);
                                UpdateTapeButtons();
                                sz = "";
                            }
                        }
                        else if (iErr == -2147217395)
                        {
                            // handled below
                        }
                        else if (iErr == -2147216884)
                        {
                            // After the warning, a pause followed at once by a resume restarts
                            // playback.
                            ErrMgr.MsgWarning0("You have uncovered a problem in Anvil Studio.\r\n" + "The song file has changed since playing started.\r\n\r\n" + "We would appreciate it if you could please send email to " + AsK.G_STR_EMAIL + " and let us know if:\r\n" + "1) this error appears to occur infrequently and randomly, or\r\n" + "2) you are able to cause this error to occur repeatedly, in which case, could you please tell us what steps cause this to occur?");
                            RecPlay.DynPause(true);
                            RecPlay.DynPause(false);
                        }
                        else if (iErr == -2147217375)
                        {
                            // A low track number while track 1 is hidden produces the track-0
                            // message. Otherwise the message names the track.
                            if (iTrack < 2 && SeqMgr.g_fHideTrack1 != 0)
                            {
                                sz = "Track 0 contains MIDI events and that should be deleted or moved to another track.\r\n" + "To see and delete or move those events, select the menu View / Event List and\r\n" + "set the Active Track field to <none>.";
                            }
                            else
                            {
                                sz = "Track " + TrkUtil.TrackName(iTrack) + " contains MIDI events and must be assigned to a Synthesizer.";
                            }
                        }
                        else
                        {
                            // Unknown codes trigger a debug assert and a generic message that
                            // carries the HRESULT and track as ":hresult:track".
                            ErrMgr.DebugAssertFalseUlc(1462);
                            sz = ErrMgr.MsgOfHresult1(iErr, ":" + System.Convert.ToString(iHresult) + ":" + System.Convert.ToString(iTrack));
                        }

                        // While playing or recording, the message stops playback through
                        // ErrRecPlayStopped. Otherwise it is shown as a warning, unless the
                        // preview is open to wave out.
                        if (!string.IsNullOrEmpty(sz))
                        {
                            if (RecPlay.IsPlayingOrRecording())
                            {
                                ErrMgr.ErrRecPlayStopped(sz, iErrl, 0);
                            }
                            else if (!Rtas.IsOpenToWaveOut())
                            { // don't complain about errors in preview
                                ErrMgr.MsgWarning0(sz);
                            }
                        }
                        // This code's branch above left sz empty. The ASIO reset happens here,
                        // after the message step.
                        if (iErr == -2147217395)
                        {
                            AsioUtl.AsioDriverReset();
                        }
                    }
                }
                // A stored record/play error is shown only after playback and recording have
                // stopped. The landmark page shows it inline when its timer bit is set and the
                // form exists. Otherwise the error dialog opens.
                if (ErrMgr.WasErrRecPlayStoppedCalled() && !RecPlay.IsPlayingOrRecording())
                {
                    // PARANOID ABOUT SEEING MULTIPLE TIMES
                    latency = (Latency) PageMgr.FormOf(PAGE_LANDMARK);
                    if ((m_maskTimerHook & TIMER_LATENCY) != 0 && latency != null)
                    {
                        latency.ShowError(ErrMgr.GetAndClearRecPlayErrMsg());
                    }
                    else
                    {
                        ErrMgr.ShowRecPlayErrDlg();
                    }
                }
                if (m_maskUpdate1 != 0)
                {
                    DoUpdates();
                }
                if (Script.IsActive())
                {
                    Script.Timer();
                }
            }
        }

        /// <summary>
        /// The default is DEFAULT_VOL_MIX_WAVE_PLUS while the mix slider is shown, and 0 otherwise.
        /// ShowVolMix also updates the slider's visibility and caption. The mix is reset through
        /// the click handler only if it is more than 3 away from the default: with a default of 0,
        /// a mix of 3 is kept and 4 is reset.
        /// </summary>
        void CheckAutoMixVol_Click(object sender, System.EventArgs e)
        {
            int volDefault;
            LogUtil1.LogControlClick(CheckAutoMixVol);
            volDefault = 0;
            if (ShowVolMix())
            {
                volDefault = DEFAULT_VOL_MIX_WAVE_PLUS;
            }
            if (Math.Abs(SeqMgr.VolMix() - volDefault) > 3)
            {
                UiCtrl.SetCtrlValue(SliderVolAudioMix, volDefault);
                SliderVolAudioMix_Click(null, null);
            }
        }
        /// <summary>
        /// The slider is visible only when SHOW_VOLMIX is set in the field mask and the auto
        /// checkbox is unchecked. The checkbox caption swaps to match, and the same test is
        /// returned.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        bool ShowVolMix()
        {
            bool fVolMix;
            fVolMix = ((m_maskShowFields & SHOW_VOLMIX) != 0 && !UiCtrl.TestCheckBox(CheckAutoMixVol));
            SliderVolAudioMix.Visible = fVolMix;
            if (fVolMix)
            {
                Localize1.SetCtrlCaptionIds(CheckAutoMixVol, CAP_AUTOMIXVOL);
            }
            else
            {
                Localize1.SetCtrlCaptionIds(CheckAutoMixVol, CAP_VOLMIX);
            }
            return fVolMix;
        }

        void CheckRecordMonitor_Click(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(CheckRecordMonitor);
            SliderRecordMonitor.Visible = UiCtrl.TestCheckBox(CheckRecordMonitor);
        }

        void CheckAutoScale_Click(object sender, System.EventArgs e)
        {
            bool f;
            // The logic is inverted: a checked auto-scale box stores false in
            // DRAW_WAVES_NOT_AUTOSCALE.
            f = !UiCtrl.TestCheckBox(CheckAutoScale);
            RegUtilAs.SetRegBitTo((int) REG_BIT.DRAW_WAVES_NOT_AUTOSCALE, f);
            TrkNotesInvalidateAudioTracks();
        }

        void CmdAudioOut_Click(object sender, System.EventArgs e)
        {
            DlgAudioQuality dlg;
            dlg = new DlgAudioQuality();
            MDI.SetTopLeftWithinMDI(dlg, CmdAudioOut);
            int chans = 0;
            int sampsec = 0;
            int bits = 0;
            byte[] rgbRate = null;
            // The ref results are not used after the dialog returns.
            dlg.ShowDlg(FOR_MASTER_WAVE_QUALITY, ref chans, ref sampsec, ref bits, ref rgbRate);
        }

        /// <summary>
        /// The old mode is kept so that port flags are updated only when automation switches
        /// between off and on. That step, and the automation dialog position update, happen only
        /// when the state is STATE_CONNECTED. UpdateAutom runs in every state. In record modes from
        /// AUTOMATION_PLAYBACK_RECORD_MAN_2 upward, sliders follow the song position while nothing
        /// is playing.
        /// </summary>
        void ComboAutomation_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int modeAutomationOld;
            modeAutomationOld = AutomationUtil.ModeUI();
            AutomationUtil.SetModeUI(ComboAutomation.SelectedIndex);
            Wvm.InvalidateWaveMix();
            if (g.State() == AsK.STATE_CONNECTED)
            {
                bool fWasOff;
                fWasOff = modeAutomationOld == AUTOMATION_OFF_0;
                bool fIsOff = AutomationUtil.ModeUI() == AUTOMATION_OFF_0;
                if (fWasOff != fIsOff)
                {
                    SynthMgr.UpdatePortFlags();
                }
                // if automation editing dialog is open, then update position
                if (Autom.Active() != null)
                {
                    Autom.Active().UpdatePosition(false);
                }
            }
            UpdateAutom(); // important to try again here in any state or very confusing Automation stuff doesn't work when open dlg during shutdown
            if (AutomationUtil.ModeUI() >= AUTOMATION_PLAYBACK_RECORD_MAN_2 && !RecPlay.IsPlaying())
            {
                AutomationUtil.UpdateSlidersBasedOnSongPosition();
            }
            SynthMgr.SetMidiHandlerDefault();
        }

        /// <summary>
        /// Refreshes the scroll position and the start and duration captions, then clears
        /// UPDATE1_SCROLL_POS. The duration format follows the time unit: msec, ticks, or samples
        /// for any other unit.
        /// </summary>
        void DoUpdatePosScroll()
        {
            // scroll with new position
            PosMgr.SetScrollChange(PosScroll);
            // caption start and end when recording
            if (RecPlay.MsecStartRecPlay() >= 0)
            {
                // The start caption is set only when a start time exists, meaning it is at least
                // 0. The time is truncated to whole milliseconds.
                UiCtrl.SetCtrlCaption(LabelPosStartEnd, SeqMgr.FormatTimeOfMsec((int)RecPlay.MsecStartRecPlay()) + " ");
            }
            // caption selected duration (or duration of entire song
            if (SeqMgr.TimeUnits() == TIMEUNIT_MSEC_2)
            {
                // msec
                UiCtrl.SetCtrlCaption(LabelDur, SeqMgr.FormatTimeOfMsec(SeqMgr.MsecDuration()) + " ");
            }
            else if (SeqMgr.TimeUnits() == TIMEUNIT_TICK_0)
            {
                // tick
                UiCtrl.SetCtrlCaption(LabelDur, SeqMgr.FormatTimeOfTicks(SeqMgr.TicksDuration(), true) + " ");
            }
            else
            {
                UiCtrl.SetCtrlCaption(LabelDur, SeqMgr.FormatTimeOfSamples(SeqMgr.SamplesDuration()) + " ");
            }
            m_maskUpdate1 &= ~UPDATE1_SCROLL_POS;
        }

        void LabelBigPos_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            RecPlay.ShowDlgTimeProps(true); // FROM CLOCK POS TEXT
        }
        void LabelRamUsage2_DoubleClick(object sender, System.EventArgs e)
        {
            MDI.FlushWorkingSet();
        }

        void MixrScroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // The top mixer track is g_fHideTrack1 + scroll value + 1. For example, hiding track 1
            // with the scroll at 0 gives track 2.
            m_iTrackTopMixr = ((SeqMgr.g_fHideTrack1 + MixrScroll.Value) + 1);
            InvalidateMixrPict();
        }

        void CmdEditTrack_Click(object sender, System.EventArgs e)
        {
            PageMgr.ShowPageIfNotActive(PAGE_TRACK);
        }

        void LabelMousePosText_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MousePosTicks(-1);
        }

        void ComboListBox_DropDownClosed(object sender, System.EventArgs e)
        {
            // The selection is applied before the list is hidden.
            ComboListBox_Click();
            ComboListBoxHide(false);
        }

        /// <summary>
        /// IToolOfX maps X to a tool slot, and a negative result means no tool. Only the metronome
        /// and audio-effects tools react to a mouse-down here.
        /// </summary>
        void PictToolbar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            int iTool;
            iTool = IToolOfX(e.X);
            if (iTool >= 0)
            {
                var iToolId = m_rgToolIds[iTool];
                switch (iToolId)
                {
                    case (short) TOOL_ID.TOOBJ_METRONOME: // Metronome
                        // right click: show page

                        if (e.Button == MouseButtons.Right)
                        {
                            PageMgr.ShowPageIfNotActive(PAGE_AUDIO);
                        }
                        else
                        {
                            // left click: start-stop
                            Met.ToggleStartStop();
                            if (PageMgr.IsFormVisible(PAGE_METRONOME))
                            {
                                ((Met) PageMgr.FormOf(PAGE_METRONOME)).UpdateCtrls();
                            }
                        }
                        break;
                    case (short) TOOL_ID.TOOBJ_AUDIO_EFX: // DXFilters
                        // right click: pop up menu for effects
                        if (e.Button == MouseButtons.Right)
                        {
                            Point point1;
                            Point pt;
                            // The toolbar's Location is passed to MixrPict.PointToScreen, so it is
                            // treated as a point in MixrPict's client space when the effects menu
                            // is placed on screen.
                            pt = PictToolbar.Location;
                            point1 = MixrPict.PointToScreen(pt);
                            DXUtil.EditEffectsPopup(TOOLBAR_DX_FILTERS_ACTION_SHOW_MENU, point1);
                        }
                        else
                        {
                            // left click: show property box
                            DXUtil.ShowDlgDXFilter(TOOLBAR_DX_FILTERS_ACTION_SHOW_DLG);
                        }
                        // The toolbar is refreshed after either click on the effects tool.
                        UpdateToolbar();
                        break;
                }
            }
        }

        /// <summary>
        /// m_iToolMousePrev follows every move over a tool. The tooltip is rebuilt only when the
        /// tool differs from the one it was last built for. Tools not listed in the switch get an
        /// empty tooltip.
        /// </summary>
        void PictToolbar_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            int iTool;
            string sz = "";
            iTool = IToolOfX(e.X);
            if (iTool >= 0)
            {
                m_iToolMousePrev = iTool;
                if (iTool != m_iToolMouseTipPrev)
                {
                    m_iToolMouseTipPrev = iTool;
                    short iToolId = m_rgToolIds[iTool];
                    sz = "";
                    switch (iToolId)
                    {
                        case (int) TOOL_ID.TOOBJ_TEMPO:
                            sz = "Tempo in beats per minute. Click to change tempo for entire song or insert a tempo change at the current position.";
                            break;
                        case (int) TOOL_ID.TOOBJ_METRONOME:
                            sz = "Left-click turns metronome on or off. Right-click shows properties.";
                            break;
                        case (int) TOOL_ID.TOOBJ_TIME_UNITS:
                            sz = "Keep Recording and Playback of all MIDI and Audio devices in Sync";
                            break;
                        case (int) TOOL_ID.TOOBJ_AUDIO_EFX:
                            sz = "Left-click to edit Audio Effects to be applied to the master-mix.  Right-click to edit their settings.";
                            break;
                        case (int) TOOL_ID.TOOBJ_SYNTH:
                            sz = "View Synthesizers, MIDI, and Audio ports";
                            break;
                        case (int) TOOL_ID.TOOBJ_ZOOM:
                            // The text reads "hide" unless FULLSIZE_TRACKS_NOT_ZOOMED_OUT is set,
                            // in which case it reads "show".
                            sz = "hide";
                            if ((RegUtilAs.TestRegBit((int) REG_BIT.FULLSIZE_TRACKS_NOT_ZOOMED_OUT)))
                            {
                                sz = "show";
                            }
                            sz = "Press to " + sz + " zoomed-out notes for all tracks.";
                            break;
                        case (int) TOOL_ID.TOOBJ_ENABLE_SWIPE:
                            // When swiping is enabled, "do NOT " is inserted into the sentence.
                            if (SynthMgr.UIEnableSwipe)
                            {
                                sz = "do NOT ";
                            }
                            sz = "Press if you " + sz + "want to hear notes played when the mouse moves over the staff";
                            break;
                        case (int) TOOL_ID.TOOBJ_SYNTH_PROPS:
                            sz = "Active track's Synthesizer Settings";
                            break;
                        case (int) TOOL_ID.TOOBJ_ECHO_SYNTH:
                            sz = "echo";
                            // The wording flips to "STOP echoing" while echoing to the active
                            // track's synth is possible.
                            if (SynthMgr.CanEchoToActiveTracksSynth())
                            {
                                sz = "STOP echoing";
                            }
                            sz = "Press to " + sz + " incoming MIDI events to active track's synthesizer";
                            break;
                        case (int) TOOL_ID.TOOBJ_AUTOMATION:
                            // The text is "Hide" by default, and "Show" when AUTOMATION_SHOW is
                            // set.
                            sz = "Hide";
                            if ((RegUtilAs.TestRegBit((int) REG_BIT.AUTOMATION_SHOW)))
                            {
                                sz = "Show";
                            }
                            sz = sz + " Track Automation";
                            break;
                        case (int) TOOL_ID.TOOBJ_HELP:
                            sz = "Help";
                            break;
                    }
                    ToolTip1.SetToolTip(PictToolbar, sz);
                }
            }
        }
    }
}
