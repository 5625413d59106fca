/*
 * Decodes incoming MIDI messages and routes each one to whatever part of the program the current
 * input mode (m_iMidiHandler) selects. It also changes the MIDI engine's transport state, reads
 * and sets the internal synth's volume, plays preview notes, looks up ports and synths by name and
 * fills drum-name lists. Raw input enters HandleMidiEvent0, which unpacks a packed short message,
 * echoes it to MIDI-thru ports, answers clock-sync messages, and passes the rest to
 * HandleMidiEvent1. HandleMidiEvent1 holds a reentrance flag while it calls the mode's handler.
 * SetMidiStatus wraps SetMidiStatus1, which may call WaitForMidiToGetPrerolled, which in turn
 * calls SetMidiStatus again to request prerolling.
 */
using System;
using AsBase;
using AsNative;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace astudio
{
    public partial class SynthMgr
    {
        /// <summary>
        /// Modes 0 through 4 are reported as -1, so callers only see the higher mode numbers; for
        /// example, mode 6 returns 6 and mode 2 returns -1.
        /// </summary>
        public static int GetMidiHandler()
        {
            if (m_iMidiHandler == 0 || m_iMidiHandler == 1 ||
                m_iMidiHandler == 2 || m_iMidiHandler == 3 ||
                m_iMidiHandler == 4)
            {
                return -1;
            }
            return m_iMidiHandler;
        }
        public static void HandleMidiEvent(int evkind, int iChan, int iParm1, int iParm2)
        {
            // The timestamp is made relative to the start of recording, so it matches what
            // HandleMidiEvent0 passes on. The device index -1 means the event has no input device.
            int ms = Environment.TickCount;
            HandleMidiEvent1(ms - PosMgr.MsecRecStarted(), evkind, iChan, iParm1, iParm2, -1);
        }
        /// <summary>
        /// dwEvent is a packed short MIDI message: the status byte is in bits 0-7, the first data
        /// byte in bits 8-15 and the second in bits 16-23. The first data byte goes into iParm2 and
        /// the second into iParm1, and the two are swapped back when passed on, so downstream
        /// iParm1 is the note or controller number.
        /// </summary>
        public static void HandleMidiEvent0(int iDevMidiIn, int msecSinceRecStarted, int dwEvent)
        {
            if (Profile.IsLoggingActive()) {
                LogUtil1.LogEntryCoded(20, iDevMidiIn, msecSinceRecStarted, dwEvent);
            }

            // Example: dwEvent 0x00403C91 gives iParm2 = 0x3C (60), iParm1 = 0x40 (64), iChan = 1
            // and iCmd = 0x9100, which is then masked to 0x9000.
            int iParm2 = dwEvent >> 8 & 0xff;
            int iParm1 = dwEvent >> 16 & 0xff;
            int iChan = dwEvent & 15;
            // The status byte is moved into the high byte so that commands are compared as 0x8000,
            // 0x9000, 0xB000 and so on.
            int iCmd = (dwEvent & 0xff) << 8;

            // Channel messages keep only the command nibble. System messages (status 0xF0 and
            // above) keep the whole status, such as 0xF800, and get channel -1 because they have
            // no channel.
            if (iCmd < 0xf000) {
                iCmd = iCmd & 0xf000;
            } else {
                iChan = -1;
            }
            if (iCmd == 0x9000) {
                // A note-on with velocity 0 is treated as a note-off, as the MIDI standard allows,
                // so every later handler only has to recognise 0x8000.
                if (iParm1 == 0) {
                    iCmd = 0x8000;
                }
            } else if (iCmd == 0xb000) {
                // Control changes carry the controller number in the command, so controller 64
                // becomes 0xB040. The range 0xB040-0xB045 covers controllers 64 to 69.
                iCmd = iParm2 | 0xb000;
                if (iCmd >= 0xb040 && iCmd <= 0xb045 && iParm1 != 0 && iParm1 != 127)
                {
                    //  Pedal switches accept only fully on or fully off
                    ErrMgr.DebugAssertFalseUlc(51921, dwEvent);
                    // Example: dwEvent 0x005040B0 (controller 64, value 80) is snapped to 127; a
                    // value of 30 would be snapped to 0.
                    int iValueNew = (iParm1 >= 64) ? 127 : 0;
                    iParm1 = iValueNew;
                }
            }

            // Mode 13 sends everything to the connection tester and skips thru and all other
            // processing. HandleMidiEvent1 asserts if it ever sees mode 13, so this return has to
            // stay ahead of it.
            if (m_iMidiHandler == 13) {
                if (TestMidiConnections.Active() != null) {
                    TestMidiConnections.Active().HandleMidiEvent(iDevMidiIn,
                        msecSinceRecStarted, iCmd, iChan, iParm2, iParm1);
                }
                return;
            }

            // Events from the US428 input device are consumed here and are neither echoed nor
            // recorded.
            if (US428.IsUS428Active() && iDevMidiIn == US428.DevMidiIn()) {
                US428.US428HandleMidiEvent(iCmd, iParm2, iParm1, iDevMidiIn);
                return;
            }

            // Thru is sent before the ignore flag is checked, so thru ports keep echoing even
            // while input is being ignored. Clock and active-sensing messages are echoed too.
            SendMidiThru(iCmd, iChan, iParm2, iParm1);

            switch (iCmd) {
                // Timing clock (0xF8) and active sensing (0xFE) are dropped once they have been
                // echoed.
                case 0xf800:
                case 0xfe00:

                    break;

                default:
                    if (!m_fIgnoreMidiEvents) {
                        // Sync messages are acted on only in slave mode and only from an input
                        // device whose flag bit 1 is set. A negative device index never qualifies.
                        bool fSlaveUs = SyncMode.IsSlave() &&
                            iDevMidiIn >= 0 && (GetDevInFlags(iDevMidiIn) & 1) != 0;
                        if (iCmd == 0xfa00) {
                            if (fSlaveUs) {
                                RecPlay.SyncStartEvent(msecSinceRecStarted);
                            }
                        } else if (iCmd == 0xfb00) {
                            // Continue (0xFB) is handled the same way as Start (0xFA).
                            if (fSlaveUs) {
                                RecPlay.SyncStartEvent(msecSinceRecStarted);
                            }
                        } else if (iCmd == 0xf200) {
                            if (fSlaveUs && !RecPlay.IsRecording()) {
                                // Song position pointer: iParm2 holds the first data byte (LSB)
                                // and iParm1 the second (MSB). The position is ignored while
                                // recording.
                                RecPlay.SyncSongPositionEvent(iParm2, iParm1);
                            }
                        } else if (iCmd == 0xfc00) {
                            if (fSlaveUs) {
                                // Stop is answered by stopping playback and arming it again:
                                // as a clock slave StartPlaying only waits for the next START. This
                                // happens only when already playing and the sync mode says to respond.
                                if (RecPlay.IsPlaying() && SyncMode.RespondToSlaveStartStop()) {
                                    RecPlay.StopButton();
                                    RecPlay.StartPlaying();
                                }
                            }
                        } else {
                            // Holding Shift while playing a key with the compose form open sets
                            // the note volume from that key's velocity.
                            if (UiCtrl.IsShiftKeyPressed() && iCmd == 0x9000 && iParm1 > 0 && TrkCompose.IsEditFormVisible()) {
                                TrkCompose.Active().SetNoteVolume(iParm1);
                            }
                            // When no recording start time exists and the event carries no
                            // timestamp, the absolute tick count is used so the event still gets a
                            // nonzero time.
                            if (PosMgr.MsecRecStarted() == 0 && msecSinceRecStarted == 0 && !RecPlay.IsRecording()) {
                                msecSinceRecStarted = System.Environment.TickCount;
                            }
                            // iParm2 and iParm1 are passed in swapped order here; this is what
                            // makes HandleMidiEvent1's iParm1 the note or controller number.
                            HandleMidiEvent1(msecSinceRecStarted, iCmd, iChan, iParm2, iParm1, iDevMidiIn);
                        }
                    } else {
                        // While input is ignored, the event is only logged, and only a note-off
                        // with note 1 and velocity 122 has any effect: it clears
                        // m_fWaitingForEchoedNoteOff.
                        if (Profile.IsLoggingActive()) {
                            LogUtil1.LogEntryCoded(108, msecSinceRecStarted, iCmd, iChan, iParm2, iParm1);
                        }
                        if (m_fWaitingForEchoedNoteOff &&
                            iCmd == 0x8000 && iParm2 == 1 && iParm1 == 122) {
                            m_fWaitingForEchoedNoteOff = false;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Called from HandleMidiEvent0 and HandleMidiEvent. The call is dropped entirely if a
        /// previous call is still on the stack, or if the message pump (PageMgr.g_InMyDoEvents) is
        /// running, unless the mode is 12.
        /// </summary>
        public static void HandleMidiEvent1(int msecEvent, int evkind, int iChan, int iParm1, int iParm2, int iDevMidiIn)
        {
            if (Profile.IsLoggingActive()) {
                LogUtil1.LogEntryCoded(20, msecEvent, evkind, iChan, iParm1, iParm2,
                    m_fHandleMidiEvent1OnStack);
            }
            if (!m_fHandleMidiEvent1OnStack) {
                if (!PageMgr.g_InMyDoEvents || m_iMidiHandler == 12) {
                    bool fDisplay;
                    Exception exc = null;
                    /*  One entering MyDoEvents, don't allow any more invocations of
                     this routine, to eliminate reentrance problems
                    */
                    try {
                        // The flag is set before any handler runs, so a handler that pumps
                        // messages cannot re-enter this method. It is cleared after the catch, so
                        // a handler that throws still releases the guard.
                        m_fHandleMidiEvent1OnStack = true;

                        //  Kybd or any other front-end to piano keybd
                        if (Kybd.IsEditFormVisible()) {
                            // The on-screen keyboard sees every event before the macro filter and
                            // the mode switch, so it lights keys in all modes.
                            Kybd.Active().HandleMidiEvent(evkind, iParm1, iDevMidiIn);
                        }

                        // When MidiMacroFilter returns true, the event has been used as a macro
                        // and no mode handler receives it.
                        if (!MidiMacroFilter(evkind, iParm1, iParm2)) {
                            switch (m_iMidiHandler) {
                                case 0:
                                    break;
                                case 1:
                                    // In mode 1 the event is performed only when no routings are
                                    // defined; otherwise it is dropped here.
                                    if (MidiRoute.HasMidiRoutings()) {
                                        break;
                                    }
                                    PerformMidiEvent(evkind, iChan, iParm1, iParm2);
                                    break;
                                case 2:
                                    ActiveTrackEchoMidiEvent(evkind, iParm1, iParm2);
                                    break;
                                case 3:
                                    break;
                                case 4:
                                    break;
                                case 5:
                                    // In mode 5, echoing to the active track is switched off while
                                    // the copy page is active and registry bit 205 is set, or when
                                    // no active track port or channel exists. The add-in handler
                                    // below receives the event in every case; fDisplay only
                                    // controls the echo.
                                    if (CopyMePage.IsActive() && RegUtilAs.TestRegBit(205))
                                    {
                                        fDisplay = false;       //  off
                                    }
                                    else
                                    {
                                        fDisplay = true;
                                    }

                                    if (m_iPortActiveTrack == -1 || m_iChanActiveTrack < 0)
                                    {
                                        fDisplay = false;       //  ignore if no track is active
                                    }
                                    else if (fDisplay)
                                    {
                                        MidiOutEvent(m_iPortActiveTrack,
                                            evkind, m_iChanActiveTrack, iParm1, iParm2, 0);
                                    }
                                    AddinMgr.g_handlerMidiEvent.HandleMidiEvent(
                                        msecEvent, evkind, iChan, iParm1, iParm2);
                                    break;
                                case 6:
                                    RecPlay.HandleMidiEvent(iDevMidiIn,
                                        msecEvent, evkind, iChan, iParm1, iParm2);
                                    break;
                                case 7:
                                    ActiveTrackEchoMidiEvent(evkind, iParm1, iParm2);
                                    // In mode 7 the event is echoed and, when the key handler is
                                    // 4, also fed to tempo modification with its timestamp.
                                    if (PageMgr.GetKeyHandler() == 4) {
                                        CtrlUtl.TempoModMidiEvent(msecEvent, evkind);
                                    }
                                    break;
                                case 8:
                                    // The compose form takes priority over the piano roll. The
                                    // roll gets the channel but not the second data byte.
                                    if (TrkCompose.IsEditFormVisible()) {
                                        TrkCompose.Active().HandleMidiEvent(iDevMidiIn,
                                            msecEvent, evkind, iParm1, iParm2);
                                    } else if (TrkRoll.Active() != null) {
                                        TrkRoll.Active().HandleMidiEvent(iDevMidiIn,
                                            msecEvent, evkind, iChan, iParm1);
                                    }
                                    break;
                                case 9:
                                    // Mode 9 checks only the port, so the event may be echoed with
                                    // whatever m_iChanActiveTrack holds, and is always passed to
                                    // the practice notes.
                                    if (m_iPortActiveTrack != -1) {
                                        MidiOutEvent(m_iPortActiveTrack, evkind, m_iChanActiveTrack, iParm1, iParm2, 0);
                                    }
                                    PracNotes.HandleMidiEvent(evkind, iParm1);
                                    break;
                                case 10:
                                    if (Performer.IsActive()) {
                                        Performer.HandleMidiEvent(msecEvent, evkind, iParm1, iParm2);
                                    }
                                    break;
                                case 11:
                                    ((Options)PageMgr.FormOf(1)).HandleMidiEvent(evkind, iParm1);
                                    break;
                                case 12:
                                    // The split dialog is stored in m_pdlgKybdSplit only while
                                    // ShowDlgKybdSplit is showing it, so outside that window
                                    // events are dropped.
                                    if (m_pdlgKybdSplit != null) {
                                        m_pdlgKybdSplit.HandleMidiEvent(evkind, iParm1);
                                    }
                                    break;
                                case 14:
                                    if (DlgSelControl.Active() != null) {
                                        DlgSelControl.Active().HandleMidiEvent(evkind, iParm1);
                                    }
                                    break;
                                case 15:
                                    MidiRoute.HandleMidiEvent(evkind, iParm1);
                                    break;
                                case 13:
                                default:
                                    ErrMgr.DebugAssertFalseUlc(1938);
                                    break;
                            }   //  switch
                        }
                    } catch (Exception e) {
                        exc = e;
                        ErrMgr.ShowExceptionUlc(7316, exc);
                    }
                    m_fHandleMidiEvent1OnStack = false;
                }
            }   //  !on stack
        }
        /// <summary>
        /// Only modes 6 (recording and playback) and 13 (connection test) have a consumer; in every
        /// other mode the event is dropped.
        /// </summary>
        public static void HandleMidiLongEvent()
        {
            if (m_iMidiHandler == 6) {
                RecPlay.HandleMidiLongEvent();
            } else if (m_iMidiHandler == 13) {
                if (TestMidiConnections.Active() != null) {
                    TestMidiConnections.Active().HandleMidiLongEvent();
                }
            }
        }
        /// <summary>
        /// Ports flagged as thru already received this event from SendMidiThru in HandleMidiEvent0,
        /// so they are skipped to avoid sending it twice. Both the channel and the port must be
        /// set.
        /// </summary>
        public static void ActiveTrackEchoMidiEvent(int evkind, int iParm1, int iParm2)
        {
            if (m_iChanActiveTrack != -1 && m_iPortActiveTrack != -1 && !PortMidiThru(m_iPortActiveTrack)) {
                MidiOutEvent(m_iPortActiveTrack, evkind, m_iChanActiveTrack, iParm1, iParm2, 0);
            }
        }

        public static int GetMidiStatus()
        {
            // Returns -1 when no MIDI engine exists. This sorts below every real state, which
            // SetMidiStatusAtMost relies on.
            return (g.Midi != null) ? g.Midi.GetStatus() : -1;
        }

        //  Returns success
        public static bool SetMidiStatusAtMost(midiStatus iState)
        {
            int iStateCur = (g.Midi != null) ? GetMidiStatus() : -1;
            if (iStateCur > (int)iState) {
                return SetMidiStatus(iState);
            }
            return true;
        }
        //  Returns success
        public static bool SetMidiStatus(midiStatus iState)
        {
            Profile.FuncEnter(49, (int)iState);
            // The previous state must be read before SetMidiStatus1 runs, because that call
            // overwrites m_iMidiStatePrev on success.
            midiStatus iStatePrev = m_iMidiStatePrev;
            bool fRtn = SetMidiStatus1(iState);
            Core.UpdateTapeButtons();

            //  After stopping, wait if coming from playing or recording for events to finish
            //   being handled
            if (iStatePrev > midiStatus.STATUS_paused && iState <= midiStatus.STATUS_paused) {
                // This waits only when the state moves from above paused to paused or below,
                // giving queued playback events time to be handled before the caller continues.
                PageMgr.WaitIgnoreEvents(5);
            }

            //  If we set it to stop, make sure next idle starts at beginning of song
            if (iState <= midiStatus.STATUS_stopped) {
                // The channel map is reset whenever the requested state is stopped or lower, even
                // if the change failed.
                InitChanMap();
            }
            Profile.FuncExit(49);
            return fRtn;
        }
        //  Returns success
        public static bool SetMidiStatus1(midiStatus iStateNewWithFlags)
        {
            int rtn;
            short iState;
            bool fRetriedWithDefaultSynth = false;

            // The flag bits are stripped to get the bare state. A negative request maps to
            // STATUS_badState, but the full value, flags included, is what is sent to the engine.
            midiStatus iStateNew = (iStateNewWithFlags >= 0) ? (iStateNewWithFlags & midiStatus.STATUS_mask) : midiStatus.STATUS_badState;
            if (g.Midi == null) {
                return false;
            }

            // Requests are refused once the application has passed the running state.
            if (g.State() > g.GSTATE_Running)     //  ignore if application is closing
            {
                return false;
            }
            // States below paused are sent once; a failure code shows a message and the method
            // returns false.
            if (iStateNew < midiStatus.STATUS_paused) {
                if (ErrMgr.MsgIfHresult(g.Midi.SetStatus((short)iStateNewWithFlags))) {
                    return false;
                }
            }

            if (iStateNew >= midiStatus.STATUS_playing) {
                // For playing or higher, prerolling must finish first. If the engine is already
                // past prerolled, for example already playing, the wait returns false and the
                // request fails.
                if (!WaitForMidiToGetPrerolled()) {
                    return false;
                }
            }

            //  Start playing
            if (iStateNew >= midiStatus.STATUS_paused) {
                // The loop runs again only through the one-time default-synth retry further down;
                // every other path breaks out or returns.
                while (true) {
                    // With profile flag 256 set, an open wave-out device blocks MIDI playback and
                    // is reported as a device in use.
                    if (Profile.TestFlag(256) && Wvm.IsOpenToWaveOut()) {
                        ReportDeviceInUse(3, null);
                        return false;
                    }
                    iState = (short)iStateNewWithFlags;
                    rtn = g.Midi.SetStatus(iState);
                    if (rtn == 0) {
                        break;
                    }
                    LogUtil1.LogEntryCoded(5, rtn);
                    // For this one code the method waits 100 and tries once more. If the same code
                    // comes back, the user is told to attach a MIDI out port.
                    if (rtn == -2147217387) {
                        PageMgr.WaitIgnoreEvents(100);
                        rtn = g.Midi.SetStatus(iState);
                    }
                    if (rtn == 0) {
                        break;
                    }

                    if (rtn == -2147217387) {
                        ErrMgr.MsgWarning0("Error:  MIDI port needs to be attached.\r\n"
                            + "Please select the View/Synthesizers menu item and change the setting for MIDI Out");
                        return false;
                    }

                    if (rtn == -2147217388) {
                        ErrMgr.MsgWarningFileFormat();
                        return false;
                    }

                    // For this code, when track 1 is hidden and has no patch library, the default
                    // synth is assigned once and the request is retried. fRetriedWithDefaultSynth
                    // stops a second retry, and any later failure shows the unassigned-track
                    // message.
                    if (rtn == -2147217375) {
                        //  In the event of an error, try setting first Track's synth
                        //   to the default synth
                        if (SeqMgr.g_fHideTrack1 > 0 && g.Tracks[1].PatchLib == null &&
                            !fRetriedWithDefaultSynth) {
                            g.Tracks[1].PatchLib = SynthPatchLib(GetDefaultSynth());
                            fRetriedWithDefaultSynth = true;
                            continue;
                        }
                        ErrMgr.MsgWarning0("Error:  One or more Instrument or Rhythm tracks in this song is not assigned to a synthesizer.");
                        return false;
                    }

                    if (rtn == -2147217378) {
                        ReportDeviceInUse(3, null);
                    } else {
                        ErrMgr.MsgIfHresult(rtn);
                    }
                    return false;
                }
            }   //  play/record

            // m_iMidiStatePrev is updated only on success, so SetMidiStatus compares against the
            // last state that was actually reached.
            m_iMidiStatePrev = iStateNew;
            return true;
        }
        /// <summary>
        /// Works only before Windows Vista; on later systems a read always yields 64 and a write
        /// does nothing. A write is sent to every internal-synth port that has a synth. A read
        /// stops at the first port that answers.
        /// </summary>
        public static void GetSetVolInternalSynth(ref int iVol127, bool fSet)
        {
            bool fFoundGoodVol = false;
            if (!FileVer.IsWinVistaOrLater()) {
                int iVol = 0;
                MidiOutPort midiout;
                int i;
                int rtn;
                bool fOpenWasPaused = false;
                short iVolLeft = 0, iVolRight = 0;
                bool b;

                if (fSet) {
                    // Maps 0..127 onto -32768..32767. Example: 127 gives 32767, 0 gives -32768,
                    // and 64 gives 64*65535/127 - 32768 = 257.
                    iVol = (iVol127 * 0xffff / 127) - 0x8000;       //  4 bil to 2 bil
                }
                for (i = 0; i < m_cPortsOut; i++) {
                    // Ports with no port object, ports that are not the internal synth,
                    // VST-instrument ports and ports with no synth assigned are skipped.
                    if (m_rgPortOut[i].port == null || !PortIsInternalSynth(i) || DXUtil.PortIsVstI(i)) {
                        continue;
                    }

                    if (ISynthFirstOfPort(i) == -1) {
                        continue;
                    }
                    midiout = GetMidiOutPort(i);
                    if (fSet && GetMidiStatus() >= (int)midiStatus.STATUS_playing) {
                        // Writing while playing first pauses playback; the playback is resumed
                        // once, after the loop.
                        fOpenWasPaused = RecPlay.DynPause(true);
                    }

                    LogUtil1.LogEntryCoded(90, i, iVol);
                    b = IsMidiOutStarted(i);
                    // A port that was not started is opened only for this call and closed again
                    // right after. If opening fails, the whole loop stops.
                    if (!b) {
                        if (!MidiOutStart(i)) {
                            break;
                        }
                    }
                    if (fSet) {
                        rtn = midiout.SetVolumeOut((short)iVol, (short)iVol);
                    } else {
                        rtn = midiout.GetVolumeOut(out iVolLeft, out iVolRight);
                    }
                    if (!b) {
                        MidiOutStop(i);
                    }
                    if (rtn != 0) {
                        // The listed result codes are passed over silently; any other failure
                        // shows a message and the loop moves on to the next port.
                        if (rtn != -2147213304 && rtn != -2147217102 &&
                            rtn != -2147217394 && rtn != -2147213311 &&
                            rtn != -2147213304 && rtn != -2147216890) {
                            ErrMgr.MsgIfHresult(rtn);
                        }
                    } else {
                        if (!fSet) {
                            // This is the inverse of the write scaling. Example: a stored 257
                            // gives (257 + 32768) * 127 / 65536 = 63, so a write of 64 reads back
                            // as 63.
                            iVol127 = ((iVolLeft + iVolRight) / 2 + 0x8000) * 127 / 0x10000;
                            fFoundGoodVol = true;
                            break;
                        }
                    }
                }
                if (fOpenWasPaused) {
                    RecPlay.DynPause(false);
                }
            }
            if (!fSet && !fFoundGoodVol) {
                iVol127 = 64;       //  assume default
            }
        }
        /// <summary>
        /// Returns true only if the engine reaches exactly the prerolled state within about 500 ms.
        /// Prerolling is requested only when the state is below prerolling; if prerolling is
        /// already under way, the method just waits for it.
        /// </summary>
        public static bool WaitForMidiToGetPrerolled()
        {
            midiStatus iState;
            const int msecWaitForStatusChange = 500;
            int ms;
            bool fStartPreroll = true;

            if (g.Midi != null) {
                iState = (midiStatus)g.Midi.GetStatus();
                // A state above prerolled, such as playing, counts as failure, not success.
                if (iState >= midiStatus.STATUS_prerolled) {
                    return iState == midiStatus.STATUS_prerolled;
                }
                fStartPreroll = iState < midiStatus.STATUS_prerolling;
            }
            if (fStartPreroll && !SetMidiStatus(midiStatus.STATUS_prerolling)) {
                return false;
            }
            ms = Environment.TickCount;
            // Busy-polls the engine without yielding. MsecDifference is used so the 500 ms limit
            // still holds across tick-count wrap-around.
            do {
                //  possible (but improbable) deadlock thing here .. we'll just error out after half a second
                if (g.Midi != null) {
                    iState = (midiStatus)g.Midi.GetStatus();
                    if (iState >= midiStatus.STATUS_prerolled) {
                        return iState == midiStatus.STATUS_prerolled;
                    }
                }
            } while (RecPlay.MsecDifference(Environment.TickCount, ms) < msecWaitForStatusChange);
            return false;
        }

        //  Note:  Safe version of ms elapsed, that can handle wrap-around in
        //  timestamps.
        public static bool MsecElapsed(int msecStart, int msecDelta)
        {
            return RecPlay.MsecDifference(Environment.TickCount, msecStart) >= msecDelta;
        }

        /// <summary>
        /// An input device counts as enabled when bit 1 (value 2) of its flags is set; the first
        /// such device ends the search.
        /// </summary>
        public static bool MidiInEnabled()
        {
            int i;
            if (m_rgPortOut != null) {
                for (i = 0; i < m_cMidiInDevices; i++) {
                    if (i >= 0 && i < m_cMidiInDevices && m_rgPortIn != null) {
                        byte bFlags = (byte)(m_rgPortIn[i].Flags >> 1 & 1);
                        if (bFlags != 0) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True if any input device reports a nonzero start state.
        /// </summary>
        public static bool MidiInStarted()
        {
            int i;
            if (m_rgPortOut != null) {
                for (i = 0; i < m_cMidiInDevices; i++) {
                    if (m_rgPortIn[i].GetInStart() != 0) {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool AnyMidiOutPortsOpen()
        {
            int i;
            for (i = 0; i < m_cPortsOut; i++) {
                if (IsMidiOutStarted(i)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The range is clamped to 0..127 and saved to the registry. Min and max are not checked
        /// against each other. The keyboard is re-laid out only when it is visible in keyboard
        /// rather than fretboard view.
        /// </summary>
        public static void SetKybdRange(int iNoteMin, int iNoteMax)
        {
            if (iNoteMin < 0) {
                iNoteMin = 0;
            }
            if (iNoteMax > 127) {
                iNoteMax = 127;
            }

            m_iNoteKybdMin = iNoteMin;
            RegUtilAs.SetRegSettingLong(SZ_vkLow, m_iNoteKybdMin);
            m_iNoteKybdMax = iNoteMax;
            RegUtilAs.SetRegSettingLong(SZ_vkHigh, m_iNoteKybdMax);

            if (Kybd.IsEditFormVisible() && Kybd.IsKybdNotFret()) {
                Kybd.Active().Resized();
            }
        }
        /// <summary>
        /// Every started thru port receives the event unchanged. A thru port that was never started
        /// gets nothing; that case is only logged and asserted.
        /// </summary>
        public static void SendMidiThru(int evkind, int iChan, int iParm1, int iParm2)
        {
            int i;
            for (i = 0; i < m_cPortsOut; i++) {
                if (PortMidiThru(i)) {
                    if (IsMidiOutStarted(i)) {
                        MidiOutEvent(i, evkind, iChan, iParm1, iParm2, 0);
                    } else {
                        LogUtil1.LogEntryCoded(37, i, evkind, iChan);
                        ErrMgr.DebugAssertFalseUlc(1942);
                    }
                }
            }
        }
        
        /// <summary>
        /// Flag 4 enables player-piano events; registry bit 38 adds flags 1 and 2.
        /// EnableDisablePlayerPianoEvents builds the same value after recomputing
        /// m_fEnablePlayerPianoEvents.
        /// </summary>
        public static void SetMidiFlags()
        {
            int iFlags = 0;
            if (m_fEnablePlayerPianoEvents) {
                iFlags |= 4;
            }

            if (RegUtilAs.TestRegBit(38)) {
                iFlags |= 3;
            }

            g.Midi.SetFlags(iFlags);
        }
        public static void SetPlayerPianoTrack(int iTrack)
        {
            // The track is passed to the engine before the flags are recomputed, so the engine
            // already knows the track when player-piano events are turned on.
            m_iTrackPlayerPiano = iTrack;
            g.Midi.PlayerPianoStatus = iTrack;
            EnableDisablePlayerPianoEvents();
        }
        public static void EnableDisablePlayerPianoEvents()
        {
            // Example: with g_fHideTrack1 at 1, track 1 never enables player-piano events but
            // track 2 does, and only while the keyboard form is visible.
            m_fEnablePlayerPianoEvents = Kybd.IsEditFormVisible() &&
                m_iTrackPlayerPiano > SeqMgr.g_fHideTrack1;

            int iFlags = 0;
            if (m_fEnablePlayerPianoEvents) {
                iFlags |= 4;
            }

            if (RegUtilAs.TestRegBit(38)) {
                iFlags |= 3;
            }

            g.Midi.SetFlags(iFlags);
        }
        public static void HandlePlayerPianoEvent()
        {
            if (Kybd.IsEditFormVisible()) {
                // Drains the engine's queue: each read of PlayerPianoStatus yields the next value,
                // and a negative value ends the loop. Bits 0-6 give the note and bit 7 gives key
                // down. Example: 0xBC means note 60, key down.
                for (int iStatus = g.Midi.PlayerPianoStatus; iStatus >= 0; iStatus = g.Midi.PlayerPianoStatus) {
                    int bKeyDown = iStatus >> 7 & 1;
                    Kybd.Active().PlayerPiano(iStatus & 127, bKeyDown != 0);
                }
            }
        }
        public static void TrackPlayNotes(int iTrack, ITrack trk, int ticksStart, int ticksEnd)
        {
            // Module1.okk prevents a nested call from starting a second preview while one is
            // running.
            if (Module1.okk) {
                return;
            }
            Module1.okk = true;

            int iChan = TrkUtil.TrackChan(iTrack);
            int iVol = TrkUtil.TrackVol(iTrack);
            MidiEvent ev;
            // Starts from the first note-on at or after ticksStart and plays every note-on before
            // ticksEnd, each for 500 ms. Playback stops early at an event of kind 0xFFFF or when
            // state bit 16 is cleared.
            ev = TrkUtil.TrackFirstNoteOnAtOrAfter(trk, ticksStart, false, false);
            if (ev != null && (ev.State & 16) != 0) {
                int ixBuf;
                while (ev.GetKind(out ixBuf) != 0xffff && ev.GetTicks(out ixBuf) < ticksEnd) {
                    // Velocity is scaled by track volume with a floor of 16. Example: velocity 100
                    // at volume 64 gives 50, and velocity 20 at volume 64 gives 10, which is
                    // raised to 16.
                    int iVolEv = ev.GetP2(out ixBuf) * iVol / 127;
                    if (iVolEv < 16) iVolEv = 16;
                    PlayNote(ev.GetP1(out ixBuf), iChan, iTrack, iVolEv, 500);
                    TrkUtil.EvAdvanceToNext(ref ev, 0x9000);

                    //  If at end of events
                    if ((ev.State & 16) == 0) {
                        break;
                    }
                }
            }
            Module1.okk = false;
        }
        public static void TrackPlayNotes(int iTrack, int ticksStart, int ticksEnd)
        {
            // Tracks are numbered from 1; out-of-range indexes do nothing.
            if (iTrack > 0 && iTrack <= g.Tracks.Count()) {
                TrackPlayNotes(iTrack, g.Tracks[iTrack], ticksStart, ticksEnd);
            }
        }

        public static bool SynthPatchPlayNote(IAddins.ISynth synth, int iPatch, int msecDurNote)
        {
            int iProg, iBank = 0, iPort;
            // Input events are ignored while the preview plays. MyDoEvents runs before the old
            // flag is restored, so MIDI input that arrives while messages are pumped is also
            // ignored.
            bool OldIgnore = m_fIgnoreMidiEvents;
            m_fIgnoreMidiEvents = true;
            PageMgr.HourGlass(true);

            int iSynth = SynthIndex(synth);
            // Without a valid synth instance the port is -1. PlayNote1 then returns early if that
            // port cannot be started.
            if (iSynth != -1 && iSynth < m_cSynths) {
                iPort = m_rgSynthInst[iSynth].iPort;
            } else {
                iPort = -1;
            }
            SyncPortChanProgs();
            iProg = MapPatchToProg(synth, iPatch, ref iBank);
            if (iProg != -1) {
                // The patch is previewed as note 60, velocity 96, on channel 0. The result is true
                // even if the patch could not be mapped.
                PlayNote1(iPort, TrkUtil.BankProg(iBank, iProg), 0,
                    60, 96, msecDurNote);
            } else {
                ErrMgr.DebugAssertFalseUlc(1424);
            }

            PageMgr.HourGlass(false);
            PageMgr.MyDoEvents();
            m_fIgnoreMidiEvents = OldIgnore;
            return true;
        }
        public static void PlayNote(int iNote, int iChan, int iTrack, int iVol127, int msecDur)
        {
            if (g.Tracks != null && iTrack >= 1 && iTrack <= g.Tracks.Count()) {
                ITrack trk = g.Tracks[iTrack];
                // The unsigned cast rejects both negative channels and channels above 15 with a
                // single comparison.
                if ((uint)iChan <= 15) {
                    int iPort = PortOfSynth(TrkUtil.TrackSynth1(trk));
                    if (iPort != -1) {
                        bool fDrums = false;
                        int iProg = TrkUtil.TrackBankProg1(trk, false, ref fDrums, 0);
                        PlayNote1(iPort, iProg, iChan, iNote, iVol127, msecDur);
                    }
                }
            }
        }
        public static void PlayNote1(int iPort, int iBankProgParm, int iChan, int iNote, int iVol127, int msecDur)
        {
            int iBankProg;

            if (m_rgPortOut == null) {
                return;
            }

            // Nothing is sent for a zero or negative duration, or if the port cannot be started.
            if (msecDur <= 0 || !MidiOutStart(iPort)) {
                return;
            }
            SyncPortChanProgs();

            iBankProg = GetPortChanBankProg(iPort, iChan);
            // If the requested bank/program differs from the channel's current one, it is forced,
            // and the method waits 30 before sending the note so the change takes effect first.
            if (iBankProgParm >= 0 && iBankProgParm != iBankProg) {
                DynSetPortChanBankProgForce(iPort, iChan, iBankProgParm, 0);
                PageMgr.WaitWithEvents(30);
            }

            // Notes are sent only when the port's property 0 is at least 4; the program switch and
            // restore still happen without them.
            if (m_rgPortOut[iPort].port.GetPropInt(0) >= 4) {
                MidiOutEvent(iPort, 0x9000, iChan, iNote, iVol127, 0);
                MidiOutEventLater(iPort, msecDur, 0x8000, iChan, iNote, 0);
                // Along with the note-off, controller 120 (All Sound Off in the MIDI standard) is
                // scheduled for the same moment, so nothing keeps sounding after the preview.
                MidiOutEventLater(iPort, msecDur, 0xb078, iChan, 120, 0);
            }
            if (iBankProgParm >= 0 && iBankProgParm != iBankProg) {
                // The channel's previous bank/program is restored when the note ends, so a preview
                // does not change the track's sound.
                DynSetPortChanBankProg(iPort, iChan, iBankProg, msecDur);
            }

            // A final event of kind -1 is queued 45 ms after the note ends.
            MidiOutEventLater(iPort, msecDur + 45, -1, 0, 0, 0);
        }
        public static int PortOfName(string szDevMidiOut, bool fHidden)
        {
            int iDevice;
            for (iDevice = 0; iDevice < m_cMidiOutDevices; iDevice++) {
                // A matching device name ends the search even if the device has no port. In that
                // case the result is -1 unless fHidden adds a port, which is then marked with flag
                // 128. The port-name search below runs only when no device name matches.
                if (MidiNameOutUnique(iDevice) == szDevMidiOut) {
                    int iPort = PortOfDevice(iDevice);
                    if (iPort < 0 && fHidden) {
                        if (-1 != PortAdd1(iDevice, null, -1, false)) {
                            iPort = PortOfDevice(iDevice);
                        }
                        if (iPort >= 0) {
                            SetPortFlag(iPort, 128, true);
                        }
                    }
                    return iPort;
                }
            }

            for (int iPort = 0; iPort < m_cPortsOut; iPort++) {
                if (PortName(iPort) == szDevMidiOut) {
                    return iPort;
                }
            }
            return -1;
        }
        public static int SynthOfName(string szSynth)
        {
            for (int i = 0; i < m_cSynths; i++) {
                // Names are compared after trimming and with exact case; the first match wins and
                // -1 means none.
                string sz = (i >= 0 && i < m_cSynths) ? m_rgSynthInst[i].synth.SynthName.Trim() : PageMgr.g_szNone;
                if (sz == szSynth) {
                    return i;
                }
            }
            return -1;
        }
        public static void ShowDlgKybdSplit()
        {
            // The dialog is stored in m_pdlgKybdSplit while it is shown, so input mode 12 can
            // route events to it. A nonnegative result is the track to split.
            m_pdlgKybdSplit = new DlgKybdSplit();
            int iTrackNew = m_pdlgKybdSplit.ShowDlg();
            m_pdlgKybdSplit = null;
            if (iTrackNew >= 0) {
                TrkUtil.SplitTrack(iTrackNew);
            }
        }
        public static void ShowLoadedVstiTip()
        {
            // Registry bit 143 suppresses the tip; it is set when the user presses
            // don't-show-again.
            if (RegUtilAs.TestRegBit(143)) {
                return;
            }
            DlgMsg pdlg = new DlgMsg(2);
            pdlg.AddLine(//Load VST-Instrument Tip
                "For some VST-Instruments, you need to press the Edit VSTi Properties... button to set properties for each channel used.\r\n" +
                "\r\n" +
                "Also, after adding a VST-Instrument, to keep all instruments in sync and avoid any notes being silent,\r\n" +
                "select the View / Latency menu and then press the Analayze and Start buttons.");
            pdlg.ShowFormCentered();
            if (pdlg.DontShowAgainPressed()) {
                RegUtilAs.SetRegBit(143);
            }
        }

        /// <summary>
        /// The control must be a ListBox or ComboBox; it is cleared first, and stays empty when
        /// synth is null. With fAllNotes, all 128 notes are listed as numbers counted from 1, and a
        /// drum name is appended to the note the synth reports. Example: a name reported for note
        /// 36 appears as item 36 with text "37: " and the name. Without fAllNotes, only named drums
        /// are added, each with its note as the item data.
        /// </summary>
        public static void FillDrumNames(ListControl lc, IAddins.ISynth synth, int iBankProg, bool fAllNotes)
        {
            ListBox lb = CastUtil.ListBoxOfObj(lc);
            ComboBox cb = null;
            string[] rgsz = null;
            if (lb != null) {
                lb.Items.Clear();
            } else {
                cb = CastUtil.ComboBoxOfObj(lc);
                cb.Items.Clear();
            }
            if (synth != null) {
                int iNote = 0;
                string sz = null;
                if (fAllNotes) {
                    rgsz = new string[128];
                    for (int i = 0; i < 128; i++) {
                        rgsz[i] = Convert.ToString(i + 1);
                    }
                }
                for (int iDrumNote = 0; iDrumNote < 128; iDrumNote++) {
                    synth.DrumInfo(iBankProg, iDrumNote, ref iNote, ref sz);
                    if (!String.IsNullOrEmpty(sz)) {
                        if (fAllNotes) {
                            rgsz[iNote] += ": " + sz;
                        } else if (lb != null) {
                            UiCtrl.CtrlAddItem(lb, sz, iNote);
                        } else {
                            UiCtrl.CtrlAddItem(cb, sz, iNote);
                        }
                    }
                }
                if (fAllNotes) {
                    for (int i = 0; i < 128; i++) {
                        string szT = rgsz[i];
                        if (lb != null) {
                            UiCtrl.CtrlAddItem(lb, szT, i);
                        } else {
                            UiCtrl.CtrlAddItem(cb, szT, i);
                        }
                    }
                }
            }
        }
        public static void FillDrumNames(ListControl lc, ITrack trk, bool fAllNotes)
        {
            int iSynth = TrkUtil.TrackSynth1(trk);
            // An out-of-range synth index leaves the synth null, so the list is only cleared.
            IAddins.ISynth synth = (iSynth >= 0 && iSynth < m_cSynths) ? m_rgSynthInst[iSynth].synth : null;
            FillDrumNames(lc, synth, TrkUtil.TrackBankProg1(trk), fAllNotes);
        }
        public static void FillDrumNames(ListControl cb, int iTrack, bool fAllNotes)
        {
            // Tracks are numbered from 1; an out-of-range index leaves the list unchanged, not
            // even cleared.
            if (iTrack >= 1 && iTrack <= g.Tracks.Count()) {
                FillDrumNames(cb, g.Tracks[iTrack], fAllNotes);
            }
        }
    }
}
