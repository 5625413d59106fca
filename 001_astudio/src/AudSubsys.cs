/*
 * Tracks which audio output subsystem is active and switches between them. Init picks a starting
 * state from stored settings and hands it to SetState, which tears down the current players, tries
 * to open the requested one, falls back to state 1 on failure and then writes the choice back to
 * settings. m_iState holds the committed state and m_iStateChangingTo the target, and the two
 * differ while a switch is underway. ResetIfDevCountsChanged compares a device-count hash with the
 * stored one and refreshes audio or MIDI devices, using bit flags in m_stateReset to absorb
 * re-entrant calls. SetSamplesPerBuf and SamplesPerBuf manage the buffer size, deferring to the
 * ASIO player whenever one is open.
 */
using astudio;
using MarshalAs = System.Runtime.InteropServices.MarshalAsAttribute;
using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using System;

namespace astudio
{
    public sealed partial class AudSubsys
    {
        public static int State()
        {
            return m_iState;
        }

        /// <summary>
        /// Returns the target state, which matches State() except while SetState is switching or
        /// after it abandoned a switch.
        /// </summary>
        public static int StateChangingTo()
        {
            return m_iStateChangingTo;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsInTransition()
        {
            // True whenever the target differs from the committed state, as it does between
            // SetState publishing the target and committing it.
            return m_iState != m_iStateChangingTo;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsResetOnStack()
        {
            // True while a ResetIfDevCountsChanged call is running.
            return (m_stateReset & DEVSTATE_OnStack) != 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsResetDelayed()
        {
            // True when a nested call arrived during a running reset and its work is waiting for
            // the outer loop to repeat.
            return (m_stateReset & DEVSTATE_CalledRecursively) != 0;
        }

        public static void Init()
        {
            // Each later check overrides the earlier ones: a nonempty ASIO driver name wins over
            // bit 17, which wins over bit 187, and with none of them the start state is 1. For
            // example, bits 187 and 17 set with no driver name gives 3.
            int stateStart = 1;
            if (RegUtilAs.TestRegBit(187))
            {
                stateStart = 5;
            }
            if (RegUtilAs.TestRegBit(17))
            {
                stateStart = 3;
            }
            if (!string.IsNullOrEmpty(RegUtilAs.GetRegSetting(SZ_AsioDriver)))
            {
                stateStart = 4;
            }
            // Errors are not reported here, so a failed start falls back silently.
            SetState(stateStart, false);
            // Passing -1 makes SetSamplesPerBuf reapply the current size rather than taking its
            // early returns.
            SetSamplesPerBuf(-1);
            // Baseline hash that ResetIfDevCountsChanged compares against.
            m_hashDevCounts = g.HSnd.GetPropInt(12);
        }

        /// <summary>
        /// Returns true unless an ASIO or DirectX open failed during the loop, so it returns false
        /// even when the fallback to state 1 then succeeds.
        /// </summary>
        [
            return: MarshalAs(UnmanagedType.U1)
        ]
        public static bool SetState(int iStateNew, [MarshalAs(UnmanagedType.U1)] bool fReportErr)
        {
            Profile.FuncEnter(68, m_iState, iStateNew);
            // The target is published before any work so IsInTransition reports true during the
            // switch.
            m_iStateChangingTo = iStateNew;
            // Starts true only when the state is unchanged; the loop clears it when the open
            // device no longer matches the settings, which forces a full reopen.
            bool fNeedToQuery = iStateNew == m_iState;
            // Compared after the switch so that gaining or losing Core Audio triggers a device
            // recount.
            bool fWasCoreAudio = (null != Wvm.g_PlayCore);

            string rserr = null;
            int hr = 0;
            string szAsioSel = RegUtilAs.GetRegSetting(AudSubsys.SZ_AsioDriver);
            // Captured before the devices are reopened so the commit step can tell whether the
            // size changed.
            int cSamplesPerBuf = AudSubsys.SamplesPerBuf();
            bool wasFrozen = false;
            // When a Rewire server exists and cannot be ended before moving to state 4, the whole
            // switch is skipped and only logged, leaving m_iState as it was.
            if (RewireUtil.RewireServer() != null && iStateNew != m_iState && iStateNew == 4 && !RewireUtil.Term(false))
            {
                LogUtil1.LogEntryCoded(202, 1);
            }
            else
            {
                // Kept frozen for the whole switch; the matching Thaw is the last step of this
                // branch.
                Rtas.Freeze();
                bool fDevOpened = false;
                bool fOpenOther = false;
                // Each pass tries iStateNew. It breaks on success, on an unchanged state, or for
                // states other than 3 and 4; a failed ASIO or DirectX open falls to the bottom,
                // sets iStateNew to 1 and loops, so the next pass takes the fOpenOther route.
                for (; ; )
                {
                    int iDevIdOut = Wvm.WaveDevIdOut();
                    // revert to waveform if no output device is available
                    if (iStateNew != 4 && iDevIdOut == -1 && g.State() == g.GSTATE_Running && iStateNew >= 1)
                        iStateNew = 1;

                    // When the accessory check for ASIO returns true, the pass restarts as state 1
                    // without reaching the failure message.
                    if (iStateNew == 4 && AddinMgr.RequiresAccessory(130, SZ_ASIO))
                    {
                        LogUtil1.LogEntryCoded(202, 2);
                        iStateNew = 1;
                        continue;
                    }

                    if (iStateNew == 4)
                    {
                        int cBufferSize;
                        // Keeps fNeedToQuery only if an ASIO player exists, its selected driver
                        // matches the stored name, and the low bit of its property 20 matches
                        // setting bit 193.
                        if (Wvm.g_PlayAsio == null
                            || !fNeedToQuery
                            || AsioUtl.DriverAsio() != AsioUtl.AsioDriverOfName(Wvm.g_PlayAsio, szAsioSel)
                            || (Wvm.g_PlayAsio.PropInt(20, out cBufferSize) & 1) != (RegUtilAs.TestRegBit(193) ? 1 : 0))
                        {
                            fNeedToQuery = false;
                        }
                    }
                    else
                    {
                        if (iStateNew == 3 && Wvm.g_PlayDirShow == null)
                            fNeedToQuery = false;
                        // The stored ASIO driver name is cleared for non-ASIO states while the
                        // application state is at or below GSTATE_Running.
                        if (g.State() <= g.GSTATE_Running)
                        {
                            szAsioSel = "";
                            RegUtilAs.SetRegSetting(SZ_AsioDriver, szAsioSel);
                        }
                    }

                    // Nothing has been torn down yet and wasFrozen is still false, so no thaw is
                    // needed after this break.
                    if (fNeedToQuery)
                    {
                        LogUtil1.LogEntryCoded(202, 3);
                        break;
                    }

                    // The duplex test is frozen at most once per call even when the loop runs a
                    // second pass.
                    if (!wasFrozen)
                    {
                        wasFrozen = true;
                        SynthMgr.DuplexTestFreeze();
                    }
                    // close down all open DirectX things
                    RecPlay.StopButton();
                    SynthMgr.SetMidiHandler(0);
                    // Win32 wave out device
                    WOut.Close();
                    DXUtil.DxDisconnect();

                    DXUtil.DXDevOutRel();

                    // DirectX
                    if (Wvm.g_PlayDirShow != null)
                        hr = Wvm.g_PlayDirShow.DXInitPrimary(0);

                    LogUtil1.LogEntryCoded(202, 4);
                    // close down currently open ASIO driver
                    if (Wvm.g_PlayAsio != null)
                    {
                        // The player is detached from Wvm, its driver deselected with -1,
                        // terminated, and disposed if it implements IDisposable.
                        AsNative.PlayAsio paUnic = Wvm.g_PlayAsio;
                        Wvm.g_PlayAsio = null;
                        AsioUtl.AsioSelectDriver(paUnic, -1);
                        hr = paUnic.TermAsio();
                        System.IDisposable s = paUnic as System.IDisposable;
                        if (s != null)
                            s.Dispose();
                    }

                    // Reports whichever hr the teardown set last: TermAsio if an ASIO player was
                    // open, otherwise DXInitPrimary(0) or the value carried over.
                    ErrMgr.MsgIfHresult(hr);

                    LogUtil1.LogEntryCoded(202, 5);
                    // clear out pointers to audio devs
                    AsNative.IPlayWave wv = WOut.PlayWave();
                    Wvm.g_PlayWaveOut = null;
                    Wvm.g_PlayDirShow = null;
                    Wvm.g_PlayAsio = null;
                    Wvm.g_PlayCore = null;
                    WOut.SetPlayWave(null);
                    PageMgr.ReleaseComObject(wv);

                    LogUtil1.LogEntryCoded(202, 6);
                    // ASIO opening steps: create the player, init it with the MDI window handle,
                    // install it as the play wave, select the driver by name (falling back to the
                    // previous name), apply bit 193 to property 20 and ensure an output device id.
                    // Any failure leaves hr nonzero and drops to the cleanup below.
                    if (iStateNew == 4)
                    {
                        AsNative.PlayAsio paComNew = null;
                        hr = g.HSnd.CreatePlayAsio(out paComNew);
                        if (0 == hr)
                        {
                            System.IntPtr hWnd = g.MDI.Handle;
                            hr = paComNew.InitAsio((int)hWnd);
                            if (0 == hr)
                            {
                                Wvm.g_PlayAsio = paComNew;
                                WOut.SetPlayWave(Wvm.g_PlayAsio);
                                if (WOut.PlayWave() == null)
                                {
                                    hr = 1;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(szAsioSel))
                                        szAsioSel = RegUtilAs.GetRegSetting(SZ_AsioDriverPrev);
                                    int iAsioSel = AsioUtl.AsioDriverOfName(paComNew, szAsioSel);
                                    if (AsioUtl.AsioSelectDriver(paComNew, iAsioSel))
                                    {
                                        Wvm.g_PlayAsio.SetPropInt(20, RegUtilAs.TestRegBit(193) ? 1 : 0);
                                        // With no output id, the default device is tried; if that
                                        // is still -1 the open counts as failed.
                                        if (-1 == Wvm.WaveDevIdOut())
                                        {
                                            Wvm.SetWaveDevIdOut(Wvm.DefaultWaveDevice(false), false, false);
                                            if (-1 == Wvm.WaveDevIdOut())
                                                hr = 1;
                                        }
                                        if (0 == hr)
                                        {
                                            fDevOpened = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        hr = 1;
                                    }
                                }
                            }
                        }

                        // Reached only on failure, since success breaks out above.
                        Wvm.g_PlayAsio = null;
                        WOut.SetPlayWave(null);
                        if (paComNew != null)
                        {
                            paComNew.TermAsio();
                            System.IDisposable s = paComNew as System.IDisposable;
                            if (s != null)
                                s.Dispose();
                        }
                        LogUtil1.LogEntryCoded(202, 7);
                    }
                    else if (iStateNew == 3)
                    {
                        m_devidOutPrev = iDevIdOut;
                        // With no output device the loop ends without opening anything. State 3 is
                        // still committed below, and RewireUtil.Term runs because no player is
                        // set.
                        if (iDevIdOut == -1)
                        {
                            LogUtil1.LogEntryCoded(202, 8);
                            break;
                        }

                        hr = g.HSnd.CreatePlayDirShow(out Wvm.g_PlayDirShow);

                        WOut.SetPlayWave(Wvm.g_PlayDirShow);
                        LogUtil1.LogEntryCoded(56, -1);
                        if (0 == hr)
                            hr = Wvm.g_PlayDirShow.DXInitPrimary(-1);
                        // MsgIfHresult returning true means the DirectX init failed, so the
                        // half-built player is dropped.
                        if (ErrMgr.MsgIfHresult(hr))
                        {
                            Wvm.g_PlayDirShow = null;
                            WOut.SetPlayWave(null);
                            LogUtil1.LogEntryCoded(202, 9);
                        }
                        else if (!DXUtil.DXDevOutInit())
                        {
                            LogUtil1.LogEntryCoded(202, 11);
                        }
                        else if (DXUtil.DirectXDevice() == null)
                        {
                            LogUtil1.LogEntryCoded(202, 10);
                        }
                        else
                        {
                            fDevOpened = true;
                            break;
                        }
                    }
                    else
                    {
                        // Every other state is opened by the code after the loop.
                        fOpenOther = true;
                        break;
                    }

                    // Failure path for ASIO and DirectX. The message names the state that failed,
                    // it is shown only if fReportErr, and the non-null rserr makes the method
                    // return false before the retry as state 1.
                    ErrMgr.DebugAssertFalseUlc(1193);
                    if (iStateNew == 4)
                        rserr = "Unable to initialize ASIO";
                    else
                        rserr = "Unable to initialize DirectX";
                    if (fReportErr)
                        ErrMgr.MsgWarning0(rserr);
                    iStateNew = 1;
                }

                bool fStateSet = false;
                // On Vista or later, state 1 tries Core Audio first and falls back to classic
                // wave-out; state 5 uses classic directly. Any other state is committed here
                // without opening a device and skips the settings update below.
                if (fOpenOther)
                {
                    bool fOpenClassic = false;
                    if (iStateNew == 1 && FileVer.IsWinVistaOrLater())
                    {
                        hr = g.HSnd.CreatePlayCoreAudio(out Wvm.g_PlayCore);
                        if (ErrMgr.MsgIfHresult(hr))
                        {
                            Wvm.g_PlayCore = null;
                            LogUtil1.LogEntryCoded(202, 13);
                            // fall through to creating classic wave-out device
                            fOpenClassic = true;
                        }
                        else
                        {
                            WOut.SetPlayWave(Wvm.g_PlayCore);
                            fDevOpened = true;
                        }
                    }
                    else if (iStateNew == 1 || iStateNew == 5)
                    {
                        fOpenClassic = true;
                    }
                    else
                    {
                        m_iStateChangingTo = iStateNew;
                        m_iState = m_iStateChangingTo;
                        fStateSet = true;
                    }

                    if (fOpenClassic)
                    {
                        hr = g.HSnd.CreatePlayWaveOut(out Wvm.g_PlayWaveOut);
                        ErrMgr.MsgIfHresult(hr);

                        WOut.SetPlayWave(Wvm.g_PlayWaveOut);
                        fDevOpened = true;
                    }
                }

                if (fDevOpened)
                {
                    // Runs when moving into or out of state 4, or when Core Audio presence
                    // changed. Devices are recounted, each kind-2 track from g_fHideTrack1 + 1
                    // onward gets its input id written back through SetTrackWaveDevIn, and the
                    // mixer lines are reinitialized.
                    if ((m_iState == 4) != (iStateNew == 4) || fWasCoreAudio != (null != Wvm.g_PlayCore))
                    {
                        if (g.State() == g.GSTATE_Running)
                        {
                            Wvm.CountAudioInOutDevices(true);
                            int iTrk = SeqMgr.g_fHideTrack1 + 1;
                            if (iTrk <= g.Tracks.Count())
                            {
                                do
                                {
                                    if (TrkUtil.TrackKind(iTrk) == 2)
                                    {
                                        int iDevWaveIn = TrkUtil.TrackWaveDevIn(iTrk);
                                        TrkUtil.SetTrackWaveDevIn(iTrk, iDevWaveIn);
                                        Core.InvalidateMixrPict();
                                    }
                                    ++iTrk;
                                } while (iTrk <= g.Tracks.Count());
                            }
                        }
                        MxlineUtil.Init();
                    }
                    // If the output id is rejected, device 0 is tried, or ~0 = -1 when the output
                    // count is zero or less, and the id is set once more.
                    hr = WOut.SetDevId(Wvm.WaveDevIdOut());
                    if (0 != hr)
                    {
                        int iDev = 0;
                        if (Wvm.WaveOutDeviceCount() <= 0)
                            iDev = ~iDev;
                        Wvm.SetWaveDevIdOut(iDev, false, false);

                        hr = WOut.SetDevId(Wvm.WaveDevIdOut());
                    }
                }

                // Commit step: the buffer size is reapplied if the new device reports a different
                // one, bits 17 and 187 are rewritten so Init can rebuild this choice, and the ASIO
                // names are saved.
                if (!fStateSet)
                {
                    if (SamplesPerBuf() != cSamplesPerBuf)
                    {
                        // The current value is passed; SetSamplesPerBuf returns early if the sound
                        // property already holds it.
                        SetSamplesPerBuf(SamplesPerBuf());
                    }

                    m_iStateChangingTo = iStateNew;
                    RegUtilAs.SetRegBitTo(17, iStateNew == 3);
                    RegUtilAs.SetRegBitTo(187, iStateNew == 5 && FileVer.IsWinVistaOrLater());
                    if (iStateNew == 4)
                    {
                        // An existing driver name is kept, while the previous name is always
                        // overwritten.
                        if (string.IsNullOrEmpty(RegUtilAs.GetRegSetting(SZ_AsioDriver)))
                            RegUtilAs.SetRegSetting(SZ_AsioDriver, szAsioSel);
                        RegUtilAs.SetRegSetting(SZ_AsioDriverPrev, szAsioSel);
                    }

                    bool fWasAsio1 = m_iState == 4;
                    bool fIsAsio = iStateNew == 4;
                    // True only when moving into or out of state 4.
                    bool fEnableAudioCtrls = (fWasAsio1 ? 1 : 0) != (fIsAsio ? 1 : 0);

                    // After this IsInTransition is false.
                    m_iState = iStateNew;
                    if (wasFrozen)
                    {
                        SynthMgr.DuplexTestThaw();
                        SynthMgr.SetMidiHandlerDefault();
                        wasFrozen = false;
                    }

                    if (fEnableAudioCtrls)
                        SynthMgr.UpdatePortFlags();

                    if (g.Core != null)
                        g.Core.EnableAudioCtrlsIfNecessary();

                    if (WOut.PlayWave() != null)
                    {
                        RewireUtil.Init();
                    }
                    else
                    {
                        RewireUtil.Term(true);
                    }
                }
                // Thaws for the paths that skipped the commit step, since that step clears
                // wasFrozen after thawing.
                if (wasFrozen)
                {
                    SynthMgr.DuplexTestThaw();
                    SynthMgr.SetMidiHandlerDefault();
                }
                Rtas.Thaw();
            }
            Profile.FuncExit(68, m_iState);
            return rserr == null;
        }

        /// <summary>
        /// Only acts while the application state is GSTATE_Running. Caller options accumulate as
        /// flags. A nested call only sets CalledRecursively and returns, and the outer loop makes
        /// another pass for it.
        /// </summary>
        public static void ResetIfDevCountsChanged([MarshalAs(UnmanagedType.U1)] bool fOpenNewPorts, [MarshalAs(UnmanagedType.U1)] bool fEvenIfNoDevCountChange)
        {
            if (g.State() != g.GSTATE_Running)
                return;

            if (fOpenNewPorts)
                m_stateReset |= DEVSTATE_OpenNewPorts;

            if (fEvenIfNoDevCountChange)
                m_stateReset |= DEVSTATE_EvenIfNoDevCountChange;
            // was reentered?
            if ((m_stateReset & DEVSTATE_OnStack) != 0)
            {
                m_stateReset |= DEVSTATE_CalledRecursively;
                return;
            }

            m_stateReset |= DEVSTATE_OnStack;
            bool fMidiDevsChanged = false;
            bool fAudioDevsChanged = false;
            bool fEnableReset = false;
            System.Exception rsexc = null;
            try
            {
                int iOldHandler = SynthMgr.MidiHandler();
                bool fWasDevRecOpen = RegUtilAs.TestRegBit(28);
                int hashOldDevCounts;
                do
                {
                    // Cleared at the start of each pass so that a nested call during this pass
                    // triggers one more pass.
                    m_stateReset &= ~DEVSTATE_CalledRecursively;
                    hashOldDevCounts = m_hashDevCounts;
                    m_hashDevCounts = g.HSnd.GetPropInt(12);
                    // The low 12 bits of the hash track audio counts and bits 12 to 19 track MIDI
                    // counts. Old 0x01002 and new 0x02002 XOR to 0x03000, which flags MIDI only.
                    if (((m_hashDevCounts ^ hashOldDevCounts) & 0xfff) != 0)
                        m_stateReset |= DEVSTATE_AudioDevsChanged;
                    if (((m_hashDevCounts ^ hashOldDevCounts) & 0xff000) != 0)
                        m_stateReset |= DEVSTATE_MidiDevsChanged;
                    if ((m_stateReset & (DEVSTATE_MidiDevsChanged | DEVSTATE_AudioDevsChanged | DEVSTATE_EvenIfNoDevCountChange)) != 0)
                    {
                        // On the first pass that has work, the transport is stopped and bit 28 is
                        // set; bit 28 is restored to its earlier value afterwards.
                        if (!fEnableReset)
                        {
                            RecPlay.StopButton();
                            RegUtilAs.SetRegBit(28);
                            fEnableReset = true;
                        }
                        LogUtil1.LogEntryCoded(224, hashOldDevCounts, m_hashDevCounts, m_stateReset, System.Environment.TickCount);
                        if ((m_stateReset & DEVSTATE_AudioDevsChanged) != 0)
                        {
                            Wvm.CountAudioInOutDevices(true);
                            Wvm.InvalidateWaveMix();
                            fAudioDevsChanged = true;
                        }
                        if ((m_stateReset & DEVSTATE_MidiDevsChanged) != 0)
                        {
                            SynthMgr.SetMidiHandler(0);
                            SynthMgr.CloseMidiInOutDevs(true);
                            SynthMgr.CountMidiInOutDevs();
                            // With OpenNewPorts, ports are added for all MIDI outputs. MIDI input
                            // 0 becomes the default when inputs exist, no MIDI manager handler is
                            // set and no default input is chosen.
                            if ((m_stateReset & DEVSTATE_OpenNewPorts) != 0)
                            {
                                SynthMgr.AddPortsForAllMidiOutDevs();
                                if (SynthMgr.MidiInDeviceCount() > 0 && null == AddinMgr.g_handlerMidiMgr && SynthMgr.GetDefaultMidiDevIdIn() == -1)
                                    SynthMgr.SetDefaultMidiDevIdIn(0);
                            }
                            fMidiDevsChanged = true;
                        }
                    }
                } while ((m_stateReset & DEVSTATE_CalledRecursively) != 0);

                // OpenNewPorts clears every flag. Otherwise only the changed flags survive, so the
                // next call handles those devices again even without a count change. Both branches
                // clear OnStack.
                if ((m_stateReset & DEVSTATE_OpenNewPorts) != 0)
                    m_stateReset = 0;
                else
                    m_stateReset &= (DEVSTATE_AudioDevsChanged | DEVSTATE_MidiDevsChanged);

                if (fMidiDevsChanged)
                    SynthMgr.SetMidiHandler1(iOldHandler, 2);

                if (fEnableReset)
                    RegUtilAs.SetRegBitTo(28, fWasDevRecOpen);

                if (fAudioDevsChanged || fMidiDevsChanged)
                {
                    // The Ports view is refreshed if active, otherwise the synth add-in view.
                    if (Ports.Active() != null)
                        Ports.Active().UpdateLists();
                    else if (ViewSynthsAddin.Active() != null)
                        ViewSynthsAddin.Active().UpdateLists();
                    if (TestMidiConnections.Active() != null)
                        TestMidiConnections.Active().NotifyMidiDevsChanged();
                    if (fMidiDevsChanged && TestMidiConnections.Active() != null)
                        TestMidiConnections.Active().NotifyMidiDevsChanged();
                }
            }
            catch (System.Exception ex)
            {
                rsexc = ex;
                // Clears the re-entry flags so later calls are not swallowed after an exception.
                m_stateReset &= ~(DEVSTATE_OnStack | DEVSTATE_CalledRecursively);
                ErrMgr.ShowExceptionUlc(51673, rsexc);
            }
        }

        /// <summary>
        /// -1 reapplies the current size and bypasses the early returns. A size equal to sound
        /// property 3 returns true at once. With ASIO open, only ASIO's own size is accepted.
        /// Rewire may veto the change. Playback is stopped, the mix is closed and the MIDI handler
        /// is detached while property 3 is set. The setting is stored only without error and
        /// without ASIO.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetSamplesPerBuf(int cSamplesPerBuf)
        {
            if (-1 == cSamplesPerBuf)
            {
                cSamplesPerBuf = SamplesPerBuf();
            }
            else if (g.HSnd.GetPropInt(3) == cSamplesPerBuf)
            {
                return true;
            }
            else if (Wvm.g_PlayAsio != null && cSamplesPerBuf != SamplesPerBuf())
            {
                ErrMgr.MsgWarning0("When using the ASIO Audio Subsystem, ASIO controls the buffer size");
                return false;
            }

            if (!RewireUtil.ChangeBufferSize(cSamplesPerBuf))
                return false;

            RecPlay.StopButton();
            Rtas.CloseMix();
            int iOldHandler = SynthMgr.MidiHandler();
            SynthMgr.SetMidiHandler(0);
            int hr = g.HSnd.SetPropInt(3, cSamplesPerBuf);
            if (ErrMgr.MsgOfHresult(hr) == null && Wvm.g_PlayAsio == null)
                RegUtilAs.SetRegSettingLong(SZ_SampPerBuf, cSamplesPerBuf);
            SynthMgr.SetMidiHandler(iOldHandler);
            Rtas.OpenMix();
            return hr == 0;
        }

        /// <summary>
        /// An open ASIO player's size wins. Before the application reaches GSTATE_Running the
        /// stored setting is used (default 1024), and afterwards sound property 3.
        /// </summary>
        public static int SamplesPerBuf()
        {
            if (Wvm.g_PlayAsio != null)
                return Wvm.g_PlayAsio.GetBufSize();
            else if (g.State() < g.GSTATE_Running)
                return RegUtilAs.GetRegSettingLong(SZ_SampPerBuf, 1024);
            else
                return g.HSnd.GetPropInt(3);
        }

        /// <summary>
        /// Stays 0 until Init runs SetState.
        /// </summary>
        public static int m_iState = 0;
        public static int m_iStateChangingTo = 0;
        public static string SZ_AsioDriver = "AsioDriver";
        public static string SZ_AsioDriverPrev = "AsioDriverPrev";
        // DSERR_ALLOCATED is the error returned when resource conflict
        private static int DSERR_ALLOCATED = unchecked((int)0x8878000A);
        public static string SZ_ASIO = "ASIO";
        public static string SZ_SampPerBuf = "SampPerBuf";
        public static int m_devidOutPrev;
        /// <summary>
        /// Bit flags combined in m_stateReset.
        /// </summary>
        private static int DEVSTATE_OnStack = 0x1;
        private static int DEVSTATE_CalledRecursively = 0x2;
        private static int DEVSTATE_OpenNewPorts = 0x4;
        private static int DEVSTATE_EvenIfNoDevCountChange = 0x8;
        private static int DEVSTATE_AudioDevsChanged = 0x10;
        private static int DEVSTATE_MidiDevsChanged = 0x20;
        /// <summary>
        /// Device-count hash from sound property 12, last read by Init or ResetIfDevCountsChanged.
        /// </summary>
        private static int m_hashDevCounts = 0;
        private static int m_stateReset = 0;
    }
}
