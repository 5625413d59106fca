/*
 * Holds the one IAsRewire server object in a static field and translates between its packed
 * integer addresses and the tracks, synth ports and picker controls that refer to its devices.
 * Init and Reinit create and configure the server (sample rate, buffer size, starting state) and
 * cache its device count. Term tears it down in a fixed order, and the state setters funnel state
 * changes through the same null check. A track stores its device binding by name in a
 * sequencer-specific record: SetTrackRewireDevBus writes it, GetTrackRewireDevBus parses it, and
 * DevMidiBusChanOfNames or DevChanAudioOfNames turn the names back into addresses. RewireEvent
 * reacts to server notifications by driving transport, loop range, position, tempo and track
 * rebinding, while FillTvDevices and TvDevicesSelectNode build and read the device picker.
 */
using System;
using System.Windows.Forms;
using AsBase;
using AsNative;
using System.Runtime.InteropServices;
namespace astudio
{
    public sealed partial class RewireUtil
    {
        /// <summary>
        /// Picker modes passed as iStyle. FillTvDevices adds audio channels for STYLE_AudioChannel
        /// and MIDI busses for the other two. Only STYLE_MidiChannel adds per-channel child nodes,
        /// and only STYLE_MidiBank fills the channel list box when a bus is picked.
        /// </summary>
        public static int STYLE_MidiBank;
        public static int STYLE_MidiChannel;
        public static int STYLE_AudioChannel;
        /// <summary>
        /// Tree-node tags keep the node kind in the top two bits and the packed address in the
        /// rest. TvDevicesSelectNode splits a tag with this mask and compares the top bits against
        /// the TAG_ values.
        /// </summary>
        private static int TAG_MASK;
        private static int TAG_Device;
        private static int TAG_AudioChannel;
        private static int TAG_MidiBus;
        private static int TAG_MidiBusChan;
        /// <summary>
        /// Null whenever no server is running. Nearly every method checks it first and either does
        /// nothing or returns an error code, -1 or -2.
        /// </summary>
        private static IAsRewire m_pRewire;
        /// <summary>
        /// Dialog told about server application changes from RewireEvent. It is set by
        /// RegisterDlgSelInstr and may be null.
        /// </summary>
        private static DlgSelInstr m_pDlgSelInstrNotify;
        /// <summary>
        /// Cached device count read once the server reaches eRewo. A value of zero makes DevCount
        /// and DevOfName call Reinit again, and Term resets it to zero.
        /// </summary>
        private static int m_cDevRewire;
        /// <summary>
        /// Reason text shown when there is no server. Reinit sets it on known failures.
        /// MsgIfWeAreNotRewireMixer fills it when it is still null and reads it only while
        /// m_pRewire is null.
        /// </summary>
        private static string m_strMsgWhyWeAreNotMixer;
        /// <summary>
        /// Reentrancy guard for HandleTimer, so PulseDrivers is not entered again while a call is
        /// already in progress.
        /// </summary>
        private static bool m_fHandleTimerOnStack;
        /// <summary>
        /// Loop end reported by the server, in 15360ths of a quarter note, as TicksDurSlaveApp's
        /// division by 15360 shows. It is zeroed by Init and by a forced Term.
        /// </summary>
        private static int m_ppq15360DurSlaveApp;

        static RewireUtil()
        {
            // TAG_MidiBusChan has both top bits set and equals TAG_MASK. TAG_MidiBus is bit 31
            // alone, TAG_AudioChannel is bit 30 alone, and TAG_Device is zero, so a device node's
            // tag is just its index.
            TAG_MidiBusChan = unchecked((int)0xc0000000);
            TAG_MidiBus = unchecked((int)(1 << 31));
            TAG_AudioChannel = 1 << 30;
            TAG_Device = 0;
            TAG_MASK = unchecked((int)0xc0000000);
            STYLE_AudioChannel = 2;
            STYLE_MidiChannel = 1;
            STYLE_MidiBank = 0;
            m_pRewire = null;
            m_pDlgSelInstrNotify = null;
            m_cDevRewire = 0;
            m_fHandleTimerOnStack = false;
        }
        /// <summary>
        /// Returns the live server object, or null when none is running. Callers must check before
        /// use.
        /// </summary>
        public static IAsRewire RewireServer()
        {
            return m_pRewire;
        }
        /// <summary>
        /// Clears the loop span on every call but creates a server only when none exists, so
        /// calling Init again keeps a running server and its device count.
        /// </summary>
        public static void Init()
        {
            m_ppq15360DurSlaveApp = 0;
            if (null == m_pRewire)
                Reinit();
        }
        public static void Reinit()
        {
            // When registry bit 199 is clear, Reinit creates nothing and leaves the reason text
            // untouched, so MsgIfWeAreNotRewireMixer later builds its own message.
            if (!RegUtilAs.TestRegBit(199))
                return;
            // Without AddinMgr.g_handlerPmix no server is created; only the reason text is stored
            // for later display.
            if (null == AddinMgr.g_handlerPmix)
            {
                m_strMsgWhyWeAreNotMixer = "ReWire support requires Anvil Studio's optional Pro-Mix accessory.";
            }
            else
            {
                try
                {
                    // An existing server object is reused, so Reinit can be called again to
                    // reconfigure it without a new instance.
                    if (null == m_pRewire)
                    {
                        m_pRewire = AsRewireModule.NewAsRewire();
                    }
                    int hr;
                    // The steps run in order and each runs only if the one before returned 0:
                    // sample rate, then buffer size, then state eRewo. SetGlobalProp uses device
                    // index -1 for server-wide properties.
                    hr = SetGlobalProp(ASRW.PropNominalSamplesPerSec, Wvm.SamplesPerSec());
                    int cSamplesPerBuf = AudSubsys.SamplesPerBuf();
                    if (0 == hr)
                    {
                        hr = SetGlobalProp(ASRW.PropNominalSamplesPerBuf, cSamplesPerBuf);
                        if (0 == hr)
                        {
                            hr = SetState(ASRWstate.eRewo);
                            if (0 == hr)
                            {
                                ((AsNative.IHostSound)g.HSnd).SetRewire(m_pRewire);
                                int iX;
                                m_cDevRewire = m_pRewire.PropInt(-1, (int)ASRW.PropCDev, out iX);
                                // Success jumps past the failure handling so the server reference
                                // is kept; every other path falls through and drops it.
                                goto LBreakReinit;
                            }
                        }
                    }
                    // Two specific failure codes get their own reason text. Any other code goes to
                    // ErrMgr.MsgIfHresult and leaves the reason text as it was.
                    if (unchecked((int)0x80041012) == hr)
                        m_strMsgWhyWeAreNotMixer = "Another application is already ReWire Mixer for this computer.\r\nYou need to start Anvil Studio before that application for it to be the designated ReWire Mixer.";
                    else if (unchecked((int)0x80070002) == hr)
                        m_strMsgWhyWeAreNotMixer = "ReWire is disabled because Pro-Mix accessory's file ReWire.dll was not found.";
                    else
                        ErrMgr.MsgIfHresult(hr);
                    // A failed setup leaves m_pRewire null, so the rest of the class treats the
                    // server as absent.
                    m_pRewire = null;
                LBreakReinit:;
                }
                catch (DllNotFoundException)
                {
                    // A missing native library is reported through the reason text rather than as
                    // an error dialog. Any partly built object is disposed before the reference is
                    // dropped.
                    m_strMsgWhyWeAreNotMixer = "ReWire is disabled because Pro-Mix accessory's file asRewire.dll was not found.";
                    IDisposable pDisp1 = m_pRewire as IDisposable;
                    if (null != pDisp1)
                        pDisp1.Dispose();
                    m_pRewire = null;
                }
                catch (Exception eX)
                {
                    // Any other exception is shown with message id 1655, and the partly built
                    // object is disposed and dropped in the same way.
                    ErrMgr.ShowExceptionUlc(1655, eX);
                    IDisposable pDisp = m_pRewire as IDisposable;
                    if (null != pDisp)
                        pDisp.Dispose();
                    m_pRewire = null;
                }
            }
            // Track bindings are pushed to the server only when at least one device was found. A
            // failed setup can still reach here with a device count left from an earlier run.
            if (m_cDevRewire > 0)
                UpdateTrackProps();
        }
        /// <summary>
        /// Without fForce this only reports whether a close is allowed: it returns false after the
        /// prompt if client applications are active, otherwise true, and nothing is torn down. With
        /// fForce the server is shut down whatever the client count.
        /// </summary>
        public static bool Term([MarshalAs(UnmanagedType.U1)] bool fForce)
        {
            if (null != m_pRewire)
            {
                if (!fForce)
                {
                    int iX;
                    // A nonzero count makes this refuse the close and show the "still active"
                    // prompt, and a count of zero allows it.
                    int cSlavesActive = m_pRewire.PropInt(-1, (int)ASRW.PropCActiveApps, out iX);
                    if (0 != cSlavesActive)
                    {
                        ShowMsgCantCloseYet();
                        return false;
                    }
                    return true;
                }
                // Forced shutdown runs in this order: clear the loop span, close the mix, step the
                // state down to at most eRewo, pump pending UI events, drop to eOff, then dispose
                // and detach from host sound.
                m_ppq15360DurSlaveApp = 0;
                Rtas.CloseMix();
                if (null != m_pRewire)
                    m_pRewire.SetStateAtMost((short)ASRWstate.eRewo);
                PageMgr.MyDoEvents();
                if (null != m_pRewire)
                    m_pRewire.SetStateAtMost((short)ASRWstate.eOff);
                // Zeroing the count means the next DevCount or DevOfName call goes through Reinit
                // again.
                m_cDevRewire = 0;
                IDisposable pDisp1 = m_pRewire as IDisposable;
                if (null != pDisp1)
                    pDisp1.Dispose();
                m_pRewire = null;
                ((AsNative.IHostSound)g.HSnd).SetRewire(null);
            }
            return true;
        }
        /// <summary>
        /// Returns true after showing a warning when there is no server, and false when one is
        /// running.
        /// </summary>
        public static bool ShowMsgIfWeAreNotRewireMixer()
        {
            string sz1 = null;
            if (MsgIfWeAreNotRewireMixer(ref sz1))
            {
                ErrMgr.MsgWarning0(sz1);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true with a reason in strMsg only when m_pRewire is null. The first reason
        /// chosen is cached in m_strMsgWhyWeAreNotMixer and returned on later calls.
        /// </summary>
        public static bool MsgIfWeAreNotRewireMixer(ref string strMsg)
        {
            if (null == m_pRewire)
            {
                if (null == m_strMsgWhyWeAreNotMixer)
                {
                    // With neither ASIO nor wave-out playback set, the audio path is taken to be
                    // DirectShow, and that case is reported before the registry check.
                    if (null == Wvm.g_PlayAsio
                         && null == Wvm.g_PlayWaveOut)
                    {
                        m_strMsgWhyWeAreNotMixer =
                            "ReWire cannot be enabled when Anvil Studio's Audio subsystem is set to DirectShow.\r\n"
                            + @"Please contact " + AsK.G_STR_EMAIL + " if you have any questions.";
                    }
                    else
                    {
                        if (!RegUtilAs.TestRegBit(199))
                        {
                            m_strMsgWhyWeAreNotMixer =
                            "You need to select the menu View / Options and enable ReWire mixing\r\n"
                            + "and then start Anvil Studio before starting other ReWire apps."
                            ;
                        }
                        else
                        {
                            m_strMsgWhyWeAreNotMixer = "Unable to enable ReWire.";
                        }
                    }
                }
                strMsg = m_strMsgWhyWeAreNotMixer;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Server-wide property write at device index -1. It returns 0x80041010 when there is no
        /// server, so callers that test for 0 treat a missing server as failure.
        /// </summary>
        public static int SetGlobalProp(ASRW iProp, int iVal)
        {
            if (null == m_pRewire)
                return unchecked((int)0x80041010);
            return m_pRewire.SetPropInt(-1, (int)iProp, iVal);
        }
        /// <summary>
        /// A missing server reads as eOff, so state comparisons elsewhere need no separate null
        /// check.
        /// </summary>
        public static ASRWstate GetState()
        {
            if (null == m_pRewire)
                return ASRWstate.eOff;
            int iX;
            return (ASRWstate)m_pRewire.PropInt(-1, (int)ASRW.PropState, out iX);
        }
        /// <summary>
        /// These three setters return 0x80041011 when there is no server, a different code from the
        /// one SetGlobalProp returns.
        /// </summary>
        public static int SetState(ASRWstate iState)
        {
            if (null != m_pRewire)
                return m_pRewire.SetState((short)iState);
            return unchecked((int)0x80041011);
        }
        public static int SetStateAtLeast(ASRWstate iState)
        {
            if (null != m_pRewire)
                return m_pRewire.SetStateAtLeast((short)iState);
            return unchecked((int)0x80041011);
        }
        public static int SetStateAtMost(ASRWstate iState)
        {
            if (null != m_pRewire)
            {
                return m_pRewire.SetStateAtMost((short)iState);
            }
            return unchecked((int)0x80041011);
        }
        /// <summary>
        /// Returns true when nothing needed changing, including when there is no server, when the
        /// state is eOff, or when the size already matches. Returns false after showing a message
        /// if a step failed or clients are active.
        /// </summary>
        public static bool ChangeBufferSize(int cSamples)
        {
            if (null != m_pRewire)
            {
                int hr, cSamplesCurr;
                ASRWstate iState;
                int iX;
                iState = (ASRWstate)m_pRewire.PropInt(-1, (int)ASRW.PropState, out iX);
                // The buffer size is touched only while the server is above eOff. When it is off,
                // the new size is not stored here, and Reinit reads AudSubsys.SamplesPerBuf
                // itself.
                if (iState > ASRWstate.eOff)
                {
                    cSamplesCurr = m_pRewire.PropInt(-1, (int)ASRW.PropNominalSamplesPerBuf, out hr);
                    if (ErrMgr.MsgIfHresult(hr))
                        return false;
                    if (cSamplesCurr != cSamples)
                    {
                        int cSlavesActive = m_pRewire.PropInt(-1, (int)ASRW.PropCActiveApps, out hr);
                        // Same active-client refusal as Term. Returning false leaves the buffer size
                        // unchanged.
                        if (0 != cSlavesActive)
                        {
                            ShowMsgCantCloseYet();
                            return false;
                        }
                        // The size is changed with the server stepped down to at most eOff and
                        // then raised back to eRewo. Raising the state again is skipped if setting
                        // the size failed, which leaves the server off.
                        hr = SetStateAtMost(ASRWstate.eOff);
                        if (ErrMgr.MsgIfHresult(hr))
                            return false;
                        hr = SetGlobalProp(ASRW.PropNominalSamplesPerBuf, cSamples);
                        if (ErrMgr.MsgIfHresult(hr))
                            return false;
                        hr = SetState(ASRWstate.eRewo);
                        if (ErrMgr.MsgIfHresult(hr))
                            return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// When the cached count is zero and the server is already at eRewo or above, zero is
        /// returned as is. Otherwise Reinit runs, which may create the server and refresh the
        /// count.
        /// </summary>
        public static int DevCount()
        {
            if (0 == m_cDevRewire)
            {
                if (null != m_pRewire)
                {
                    ASRWstate iState;
                    int iX;
                    iState = (ASRWstate)m_pRewire.PropInt(-1, (int)ASRW.PropState, out iX);
                    if (iState >= ASRWstate.eRewo)
                        goto LDoneGetDevCount;
                }
                Reinit();
            }
        LDoneGetDevCount:
            return m_cDevRewire;
        }
        /// <summary>
        /// Masks the address to its device bits, so any packed bus or channel address for a device
        /// returns that device's name.
        /// </summary>
        public static string DevName(int iDev)
        {
            if (null == m_pRewire)
                return "";
            int iX;
            return m_pRewire.PropStr(iDev & 0x0fff, (int)ASRW.PropName, out iX);
        }
        /// <summary>
        /// Linear, case-insensitive search over device names. It returns the device index, or -2
        /// when no device matches or none exist.
        /// </summary>
        public static int DevOfName(string strDevName)
        {
            int iD;
            for (iD = 0; true; iD++)
            {
                // The same refresh logic as DevCount runs on every iteration, so with zero devices
                // and no server Reinit is attempted on each pass before the loop exits.
                if (0 == m_cDevRewire)
                {
                    if (null != m_pRewire)
                    {
                        ASRWstate iState;
                        int iX;
                        iState = (ASRWstate)m_pRewire.PropInt(-1, (int)ASRW.PropState, out iX);
                        if (iState >= ASRWstate.eRewo)
                            goto LDoneGetDevCount;
                    }
                    Reinit();
                }
            LDoneGetDevCount:
                if (iD >= m_cDevRewire)
                    goto LNoDev;
                else
                {
                    string sz;
                    int iX;
                    if (null == m_pRewire)
                        sz = "";
                    else
                        sz = m_pRewire.PropStr(iD & 0x0fff, (int)ASRW.PropName, out iX);
                    // string.Compare with ignoreCase true, so "Synth" and "SYNTH" match the same
                    // device.
                    if (string.Compare(sz, strDevName, true) == 0)
                        goto LFoundDev;
                }
            }
        LFoundDev:
            return iD;
        LNoDev:
            return -2;
        }
        /// <summary>
        /// Warns only for tracks whose stored binding is a MIDI one. The message names the stored
        /// device, bus and channel, then picks one of three reasons from whether the device exists
        /// and whether its application has started.
        /// </summary>
        public static void ReportTrackDeviceNotFound(int iTrack)
        {
            bool fMidi = false;
            String sz, strAnd;
            String strDevName = null;
            String szMidiBusName = null, szMidiChanName = null;
            if (GetTrackRewireDevBus(iTrack, ref strDevName, ref szMidiBusName, ref szMidiChanName, ref fMidi) && fMidi)
            {
                strAnd = ", ";
                sz = "The track \"" + TrkUtil.TrackNameNoTrackPrefix(iTrack)
                    + "\" refers to ReWire device \""
                    + strDevName + strAnd
                    + szMidiBusName + strAnd
                    + szMidiChanName
                    + "\".";
                // DevOfName returns -2 for a missing device, so any negative value means the
                // device name is not present on this machine.
                int iD = DevOfName(strDevName);
                if (iD < 0)
                    sz += "\r\nThe application for that device does not appear to be installed on this computer.\r\nPlease install it";
                else
                {
                    int iX;
                    // A zero application-started value selects the start-the-app advice. A nonzero
                    // value means the device is running but the stored bus or channel names no
                    // longer match.
                    if (0 == m_pRewire.PropInt(iD, (int)ASRW.PropDevAppStart, out iX))
                        sz += "\r\nThe application for that device does not appear to have been started.\r\nPlease start the app";
                    else
                        sz += "\r\nThe application now appears to be configured with different MIDI channels.\r\nPlease reconfigure the app";
                }
                sz += ", or assign the track to another device, or Mute this track.";
                ErrMgr.MsgWarning0(sz);
            }
        }
        /// <summary>
        /// Returns an empty string when there is no server, otherwise the name the server reports
        /// for the packed audio channel address.
        /// </summary>
        public static string ChanAudioName(int iDevChanAudio)
        {
            string sz = "";
            if (null != m_pRewire)
            {
                int iX;
                sz = m_pRewire.PropStr(iDevChanAudio, (int)ASRW.PropChanAudioName, out iX);
            }
            return sz;
        }
        public static void SetChanAudioEnabled(int iDevChanAudio, [MarshalAs(UnmanagedType.U1)] bool fEnabled)
        {
            if (null != m_pRewire)
            {
                // The enabled flag is sent as 1 or 0.
                m_pRewire.SetPropInt(iDevChanAudio, (int)ASRW.PropChanAudioEnabled, fEnabled ? 1 : 0);
            }
        }
        public static void SetChanAudioVol(int iDev, int iVol127Left, int iVol127Right)
        {
            if (null != m_pRewire)
            {
                // Right level goes in bits 8 to 15 and left in bits 0 to 7. For example, left 127
                // and right 64 pack to 64*256+127 = 16511.
                int vol127Both
                    = ((iVol127Right << 8)
                            | (iVol127Left << 0));
                m_pRewire.SetPropInt(iDev, (int)ASRW.PropChanAudioVol127Both, vol127Both);
            }
        }
        /// <summary>
        /// Sends the track's pan and volume to its bound audio channel as two 0 to 127 levels.
        /// Tracks without an audio binding are skipped, and UI-disabled tracks are sent silence.
        /// </summary>
        public static void UpdateTrackPanVol(int iTrack)
        {
            int vol127Left, vol127Right, iEncodePanVol;
            // -1 means the track has no audio-channel record or its names no longer resolve to a
            // channel.
            int iDevRewire = GetTrackRewireDevAudioChan(iTrack);
            if (-1 != iDevRewire)
            {
                if (TrkUtil.TrackUiEnabled(iTrack))
                {
                    int iVol = TrkUtil.TrackVol(iTrack);
                    iEncodePanVol = Wvm.EncodePanVol(TrkUtil.TrackPan(iTrack), iVol, 127);
                    // EncodePanVol returns two 15-bit levels, left in the low half and right in
                    // the high half. The divisor (32768/128) works out to 256 in integer math,
                    // so 32767 becomes 127, which fits the 8-bit field when packed.
                    vol127Left = ((iEncodePanVol >> 0) & 0x7fff) / (32768 / 128);
                    vol127Right = ((iEncodePanVol >> 16) & 0x7fff) / (32768 / 128);
                }
                else
                {
                    // A disabled track is muted on the server side by sending zero for both sides
                    // rather than by disabling the channel.
                    vol127Left = 0;
                    vol127Right = 0;
                }
                if (null != m_pRewire)
                {
                    int vol127Both
                        = ((vol127Right << 8)
                                | (vol127Left << 0));
                    m_pRewire.SetPropInt(iDevRewire, (int)ASRW.PropChanAudioVol127Both, vol127Both);
                }
            }
        }
        /// <summary>
        /// Dispatches a bit mask of server notifications. Each bit is handled on its own and in
        /// this order: transport, loop range, clock source, position, tempo, then application
        /// changes.
        /// </summary>
        public static void RewireEvent(int maskEvents)
        {
            if (null != m_pRewire)
            {
                bool fPlaying;
                // With bit 2 set, playback stops if running, even when bit 1 is also set. With
                // only bit 1 set, playback starts if stopped.
                if (0 != (maskEvents & 3))
                {
                    fPlaying = RecPlay.IsPlaying();
                    if (0 != (maskEvents & 2))
                    {
                        if (fPlaying)
                            RecPlay.StopButton();
                    }
                    else
                    {
                        if (!fPlaying)
                            RecPlay.StartPlaying();
                    }
                }
                int tempoBpq;
                double tempoBpqXtra;
                int iX;
                // Bit 8 copies the server's loop flag, start and end into playback, converting
                // from 15360ths of a quarter note to milliseconds. The end value is also kept for
                // TicksDurSlaveApp.
                if (0 != (maskEvents & 8))
                {
                    int fRepeat;
                    if (0 == m_pRewire.PropInt(-1, (int)ASRW.PropPlayLoop, out iX))
                        fRepeat = 0;
                    else
                        fRepeat = 1;
                    int start = m_pRewire.PropInt(-1, (int)ASRW.PropPlayStart, out iX);
                    m_ppq15360DurSlaveApp = m_pRewire.PropInt(-1, (int)ASRW.PropPlayEnd, out iX);
                    RecPlay.StartEndSetLoopPlaybackTimes(
                          SeqMgr.MsecOfPpq15360(start)
                        , SeqMgr.MsecOfPpq15360(m_ppq15360DurSlaveApp)
                        , fRepeat != 0, false);
                    RecPlay.StartEndTimesChanged();
                }
                // Bit 32 forwards the server's clock source value to the host sound object as
                // clock parameter 10.
                if (0 != (maskEvents & 32))
                {
                    int clockSource;
                    clockSource = m_pRewire.PropInt(-1, (int)ASRW.PropClockSource, out iX);
                    ((AsNative.IHostSound)g.HSnd).ClockSetParam(10, clockSource);
                }
                // Bit 4 moves the song position to the server's play position, converted to this
                // sequence's ticks.
                if (0 != (maskEvents & 4))
                {
                    PosMgr.SetPosTicks(SeqMgr.TicksOfPpq15360(m_pRewire.PropInt(-1, (int)ASRW.PropPlayPosition, out iX)));
                }
                // Bit 16 applies the server tempo only while nothing is playing or recording, so
                // tempo changes during playback are ignored.
                if (0 != (maskEvents & 16))
                {
                    if (!RecPlay.IsPlayingOrRecording())
                    {
                        tempoBpqXtra = m_pRewire.PropInt(-1, (int)ASRW.PropMasterTempo, out iX);
                        // The server value is scaled down by 1000 before conversion, so 120000
                        // becomes 120, and the fraction is dropped by the int cast.
                        tempoBpq = SeqMgr.ConvertTempoBpqToUsecPerQNote((int)(tempoBpqXtra * (1.0 / 1000.0)));
                        g.Core.SetTempo(tempoBpq, false);
                    }
                }
                // Bit 64 notifies the picker dialog and then rebinds MIDI tracks that have no
                // synth to their server channels.
                if (0 != (maskEvents & 64))
                {
                    if (null != m_pDlgSelInstrNotify)
                        m_pDlgSelInstrNotify.PanelAppStateChange();
                    RebindRewireMidiTracks();
                }
                // The mask 0x340 covers bits 64, 256 and 512, so an event carrying bit 64 notifies
                // the dialog a second time here.
                if (0 != (maskEvents & 0x340))
                {
                    if (null != m_pDlgSelInstrNotify)
                        m_pDlgSelInstrNotify.PanelAppStateChange();
                }
            }
        }
        /// <summary>
        /// Adds a port carrying the packed address and, if the port was created, one synth on it.
        /// The synth class is the single-channel one or the whole-synth one depending on
        /// fSingleChannel. Returns the port, or -1 when no port was added.
        /// </summary>
        public static int CreatePortAndSynth(int iDevBus, string strSynthName, [MarshalAs(UnmanagedType.U1)] bool fSingleChannel)
        {
            int iPort = SynthMgr.PortAdd1(-1, null, iDevBus, false);
            if (-1 != iPort)
            {
                string szSynthClass;
                if (fSingleChannel)
                    szSynthClass = AsK.STR_PROGID_ReWireMidiChannel;
                else
                    szSynthClass = AsK.STR_PROGID_ReWireMidiSynth;
                SynthMgr.SynthAddInstance(SynthMgr.IClassOfProgId(szSynthClass), strSynthName, iPort, "");
            }
            return iPort;
        }
        /// <summary>
        /// Like CreatePortAndSynth with an unnamed single-channel synth, but returns the port's
        /// first synth instead of the port.
        /// </summary>
        public static int CreateSynth(int iDevBusChan)
        {
            int iPort;
            string strSynthName = "";
            iPort = SynthMgr.PortAdd1(-1, null, iDevBusChan, false);
            if (-1 != iPort)
            {
                SynthMgr.SynthAddInstance(SynthMgr.IClassOfProgId(AsK.STR_PROGID_ReWireMidiChannel), strSynthName, iPort, "");
            }
            return SynthMgr.ISynthFirstOfPort(iPort);
        }
        /// <summary>
        /// Linear scan of the port table for the port carrying this exact packed address. Returns
        /// -1 when none does.
        /// </summary>
        public static int PortOfDevBusChan(int iDevBusChan)
        {
            int iPort;
            for (iPort = 0; iPort < SynthMgr.PortCount(); iPort++)
            {
                if (iDevBusChan == SynthMgr.DevBusChanOfPort(iPort))
                    goto LFoundIt;
            }
            return -1; // None found
        LFoundIt:
            return iPort;
        }
        /// <summary>
        /// Same scan as PortOfDevBusChan, but returns the first synth of the matching port. When
        /// nothing matches it passes -1 to ISynthFirstOfPort.
        /// </summary>
        public static int SynthOfDevBusChan(int iDevBusChan)
        {
            int iPort;

            for (iPort = 0; iPort < SynthMgr.PortCount(); iPort++)
            {
                if (iDevBusChan == SynthMgr.DevBusChanOfPort(iPort))
                    goto LFoundIt;
            }
            iPort = -1;
        LFoundIt:
            return SynthMgr.ISynthFirstOfPort(iPort);
        }
        /// <summary>
        /// A port counts as a server device when its stored address is anything other than -1.
        /// </summary>
        public static bool SynthIsRewireDev(int iSynth)
        {
            return -1 != SynthMgr.DevBusChanOfPort(SynthMgr.PortOfSynth(iSynth));
        }
        public static bool PortIsRewireDev(int iPort)
        {
            return -1 != SynthMgr.DevBusChanOfPort(iPort);
        }
        public static int DevBusChanOfSynth(int iSynth)
        {
            return SynthMgr.DevBusChanOfPort(SynthMgr.PortOfSynth(iSynth));
        }

        /// <summary>
        /// Pulses the server's drivers from a timer. It does nothing when WOut.PlayWave() is null
        /// or when a pulse is already in progress.
        /// </summary>
        public static void HandleTimer()
        {
            if (null == WOut.PlayWave())
                return;
            if (m_fHandleTimerOnStack)
                return;
            m_fHandleTimerOnStack = true;
            if (null != m_pRewire)
                m_pRewire.PulseDrivers();
            m_fHandleTimerOnStack = false;
        }
        /// <summary>
        /// Rewrites the track's binding record, a sequencer-specific event of kind 46, from the
        /// server's current names for the address. Returns false when the device name or the needed
        /// names are empty.
        /// </summary>
        public static bool SetTrackRewireDevBus(int iTrack, int iDevBus, [MarshalAs(UnmanagedType.U1)] bool fMidi)
        {
            // The old record is deleted before any check, so a false return leaves the track with
            // no binding record at all.
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 46);
            string szDevName;
            string strMsgData;
            String szMidiBusName, szAudioChanName;
            String szMidiChanName;
            int cbDev, cbMidiBus, cbMidiChan;
            int iX;
            if (null == m_pRewire)
                szDevName = "";
            else
            {
                szDevName = m_pRewire.PropStr(iDevBus & 0x0fff, (int)ASRW.PropName, out iX);
            }
            if (string.IsNullOrEmpty(szDevName))
                return false;
            if (fMidi)
            {
                szMidiBusName = MidiBusName(iDevBus);
                szMidiChanName = m_pRewire.PropStr(iDevBus, (int)ASRW.PropMidiChanName, out iX);
                if (string.IsNullOrEmpty(szMidiBusName) && string.IsNullOrEmpty(szMidiChanName))
                    return false;
                // Each name is written as its length value followed by its text. A MIDI binding
                // carries the bus name then the channel name, and an audio binding carries only
                // the channel name.
                strMsgData
                    = AsBase.StrUtl.Str((cbMidiBus = szMidiBusName.Length)) + szMidiBusName
                    + AsBase.StrUtl.Str((cbMidiChan = szMidiChanName.Length)) + szMidiChanName
                    ;
            }
            else
            {
                szAudioChanName = ChanAudioName(iDevBus);
                if (string.IsNullOrEmpty(szDevName))
                    return false;
                strMsgData
                    = AsBase.StrUtl.Str((cbDev = szAudioChanName.Length)) + szAudioChanName
                    ;
            }

            // Records of kinds 17 and 0 are also removed from the track before the new record is
            // inserted.
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 17);
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 0);
            int nPass;
            // The kind flag is 1 for a MIDI binding and 0 for an audio binding.
            // GetTrackRewireDevBus tests only its low bit.
            if (fMidi)
                nPass = 1;
            else
                nPass = 0;
            // Full record: kind-46 header, kind flag, device name length and text, the bus or
            // channel fields, and a zero terminator. For device "Abc", bus "Bus 1" and channel
            // "Ch", this is header, 1, 3, "Abc", 5, "Bus 1", 2, "Ch", 0.
            strMsgData
                = TrkUtil.SeqSpecific(46)
                + AsBase.StrUtl.Str(nPass)
                + AsBase.StrUtl.Str((cbDev = szDevName.Length)) + szDevName
                + strMsgData
                + AsBase.StrUtl.Str(0)
                ;
            TrkUtil.InsertSeqSpecificEventStartOfTrack(iTrack, strMsgData);
            return true;
        }
        /// <summary>
        /// Parses the track's first kind-46 record into names. All three outputs are reset to empty
        /// first, so they are empty rather than stale whenever false is returned. fMidi is written
        /// only once the record is long enough to hold it.
        /// </summary>
        public static bool GetTrackRewireDevBus(int iTrack, ref string strDevName, ref string strName1, ref string strName2, ref bool fMidi)
        {
            strDevName = "";
            strName1 = "";
            strName2 = "";
            string sz;
            int cb, cbDev, cbName1, cbName2, cbExpected, ib;
            // Valid track numbers run from 1 to g.Tracks.Count(); anything else returns false
            // without reading events.
            if (iTrack <= 0 || iTrack > g.Tracks.Count())
            {
                goto LNotDevice;
            }
            MidiEvent pEv = null;
            TrkUtil.NextSeqSpecificEvent(iTrack, ref pEv, 46);
            if (null == pEv)
            {
                goto LNotDevice;
            }

            sz = TrkUtil.EvStringParm(pEv);
            cb = sz.Length;
            // A record of three characters or fewer cannot hold the kind flag at index 3, so it is
            // rejected.
            if (cb <= 3)
                goto LNotDevice;

            fMidi = (AsBase.StrUtl.IffIn((sz), (3)) & 1) != 0;
            // The device length sits at index 4 and the name starts at 5. The name plus at least
            // one more length value must fit, so cbDev + 5 must be less than the record length.
            if ((cbDev = AsBase.StrUtl.IffIn((sz), (4))) + 5 >= cb)
                goto LNotDevice;
            cbExpected = cbDev + 5;
            // ib records the index of the length just read, and cbExpected moves past it to where
            // the text begins. Each name must end within the record.
            if ((cbName1 = AsBase.StrUtl.IffIn((sz), (ib = cbExpected++))) + cbExpected > cb)
                goto LNotDevice;
            strDevName = AsBase.StrUtl.Mid(sz, 5, cbDev);
            strName1 = AsBase.StrUtl.Mid(sz, cbExpected, cbName1);
            cbExpected += cbName1;
            if (fMidi)
            {
                if ((cbName2 = AsBase.StrUtl.IffIn((sz), (ib = cbExpected++))) + cbExpected > cb)
                    goto LNotDevice;
                strName2 = AsBase.StrUtl.Mid(sz, cbExpected, cbName2);
                cbExpected += cbName2;
            }
            // The value after the last name must be zero and must be the final character. Tracing
            // "Abc", "Bus 1", "Ch": cbExpected goes 8, 9, 14, 15, 17, so the record must be
            // exactly 18 long.
            if (AsBase.StrUtl.IffIn((sz), (cbExpected)) != 0 || cbExpected + 1 != cb)
                goto LNotDevice;
            return true;
        LNotDevice:
            return false;
        }
        public static bool SetTrackRewireDevAudioChan(int iTrack, int iDevBus)
        {
            return SetTrackRewireDevBus(iTrack, iDevBus, false);
        }
        /// <summary>
        /// For an audio record the first name field is the audio channel name. Returns true only
        /// when a record exists and is not a MIDI binding.
        /// </summary>
        public static bool GetTrackRewireDevAudioChan(int iTrack, ref string strDevName, ref string strChanAudioName)
        {
            bool fMidi = false;
            String szMidiBusName = null;
            if (GetTrackRewireDevBus(iTrack, ref strDevName, ref strChanAudioName, ref szMidiBusName, ref fMidi))
                return !fMidi;
            return false;
        }
        /// <summary>
        /// Resolves the track's audio record to a packed channel address by name. Returns -1 for no
        /// record, a MIDI record, or names that no longer match.
        /// </summary>
        public static int GetTrackRewireDevAudioChan(int iTrack)
        {
            bool fMidi = false;
            String strDevName = null, szMidiBusName = null, szMidiChanName = null;
            if (GetTrackRewireDevBus(iTrack, ref strDevName, ref szMidiBusName, ref szMidiChanName, ref fMidi))
            {
                if (!fMidi)
                    return DevChanAudioOfNames(strDevName, szMidiBusName);
            }
            return -1;
        }
        /// <summary>
        /// Writes a MIDI binding and then sets the track's MIDI channel from bits 12 to 15 of the
        /// address. The track channel is left alone when the record could not be written.
        /// </summary>
        public static bool SetTrackRewireDevMidiChan(int iTrack, int iDevBusChan)
        {
            if (!SetTrackRewireDevBus(iTrack, iDevBusChan
                , true
                ))
                return false;
            // For address 0x23005, (0x23005 >> 12) & 0xf gives channel 3, while bus 2 and device 5
            // live in the other fields.
            TrkUtil.SetTrackChan(iTrack, ((iDevBusChan >> 12) & 0x0f));
            return true;
        }
        public static bool GetTrackRewireDevMidiChan(int iTrack, ref string strDevName, ref string strMidiBusName, ref string strMidiChanName)
        {
            bool fMidi = false;
            if (GetTrackRewireDevBus(iTrack, ref strDevName, ref strMidiBusName, ref strMidiChanName, ref fMidi))
                return fMidi;
            return false;
        }
        /// <summary>
        /// Resolves the track's MIDI record to a packed bus and channel address. Returns -1 for no
        /// record or an audio record, and -2 when the names are not found.
        /// </summary>
        public static int GetTrackRewireDevMidiChan(int iTrack)
        {
            bool fMidi = false;
            String strDevName = null, szMidiBusName = null, szMidiChanName = null;
            if (GetTrackRewireDevBus(iTrack, ref strDevName, ref szMidiBusName, ref szMidiChanName, ref fMidi))
            {
                if (fMidi)
                    return DevMidiBusChanOfNames(strDevName, szMidiBusName, szMidiChanName);
            }
            return -1;
        }
        /// <summary>
        /// Requires m_pRewire to be set, since it is not checked here. An empty server name falls
        /// back to "Bus N" with N one more than bits 16 to 23, so bus field 2 shows "Bus 3".
        /// </summary>
        public static String MidiBusName(int iDevBusChan)
        {
            int iX;
            String szMidiBusName = m_pRewire.PropStr(iDevBusChan, (int)ASRW.PropMidiBusName, out iX);
            if (string.IsNullOrEmpty(szMidiBusName))
                szMidiBusName = "Bus " + Convert.ToString(((iDevBusChan >> 16) & 0xff) + 1);
            return szMidiBusName;
        }
        /// <summary>
        /// Requires m_pRewire to be set. Returns the server's name for the channel at this packed
        /// address.
        /// </summary>
        public static String MidiChanName(int iDevBusChan)
        {
            int iX;
            return m_pRewire.PropStr(iDevBusChan, (int)ASRW.PropMidiChanName, out iX);
        }
        /// <summary>
        /// Looks up a packed bus and channel address by device, bus and channel names. It raises
        /// the server state to at least eRewl first, and returns -2 when the server is missing, the
        /// state change failed, or no names match.
        /// </summary>
        public static int DevMidiBusChanOfNames(string strDevName, string strMidiBusName, string strMidiChanName)
        {
            int iX;
            if (null != m_pRewire)
                iX = m_pRewire.SetStateAtLeast((short)ASRWstate.eRewl);
            else
            {
                iX = unchecked((int)0x80041011);
                goto LStartedOk;
            }
            // This specific failure shows a start-order warning and forces Term, which nulls
            // m_pRewire, so the following check returns -2.
            if (unchecked((int)0x8004100C) == iX)
            {
                ErrMgr.MsgWarning0("Unable to start ReWire. Must start Anvil Studio before any other ReWire applications.");
                Term(true);
            }
        LStartedOk:
            if (null == m_pRewire)
                return -2;
            if (ErrMgr.MsgIfHresult(iX))
                return -2;

            int iD, iBus, iMidiBus, iMidiBusLim, iMidiChan;
            int iDevBus, iDevBusChan, iHrBus;
            iD = DevOfName(strDevName);
            // Devices are searched in up to 8 groups of 32 busses. A group is scanned only if its
            // channel-count property, read at group<<16 plus the device, is nonzero.
            if (iD != -1 && iD != -2)
            {
                iHrBus = SetStateAtLeast(ASRWstate.eRewl);
                iMidiBus = 0;
                iBus = iD;
                iDevBus = iD;
                do
                {
                    if (0 != m_pRewire.PropInt(iBus, (int)ASRW.PropCChan, out iHrBus))
                    {
                        int iMidiBusCurr = iMidiBus;
                        iMidiBusLim = iMidiBus + 32;
                        if (iMidiBus < iMidiBusLim)
                        {
                            int iDevBusCurr = iDevBus;
                            do
                            {
                                // Bus and channel names are compared with ==, which is
                                // case-sensitive, unlike the case-insensitive device lookup in
                                // DevOfName.
                                if (MidiBusName(iDevBusCurr) == strMidiBusName)
                                {
                                    iMidiChan = 0;
                                    iDevBusChan = iDevBusCurr;
                                    do
                                    {
                                        String sz = m_pRewire.PropStr(iDevBusChan, (int)ASRW.PropMidiChanName, out iX);
                                        if (sz == strMidiChanName)
                                            goto LDevBusChanMatch;
                                        iMidiChan++;
                                        // Each of the 16 channels in a bus is 1<<12 apart, and
                                        // each bus in a group is 1<<16 apart.
                                        iDevBusChan += (1 << 12);
                                    } while (iMidiChan < 16);
                                }
                                iMidiBusCurr++;
                                iDevBusCurr += (1 << 16);
                            } while (iMidiBusCurr < iMidiBusLim);
                        }
                    }
                    // A failing read of a group's channel count ends the whole search, so later
                    // groups are not examined.
                    if (0 != iHrBus)
                        break;
                    iBus += (1 << 16);
                    iMidiBus += 32;
                    // 1<<21 equals 32<<16, so group g bus b gets bus field g*32+b. For example,
                    // group 1 bus 3 is field 35.
                    iDevBus += (1 << 21);
                } while (iMidiBus < (8 * 32));
            }
            return -2; // None found
        LDevBusChanMatch:
            return iDevBusChan;
        }
        /// <summary>
        /// Returns the stored device name, or an empty string when the track has no binding record,
        /// because the parser clears its outputs first.
        /// </summary>
        public static String DevNameOfTrack(int iTrack)
        {
            String strDevName = null;
            bool fMidi = false;
            String szMidiBusName = null, szMidiChanName = null;
            GetTrackRewireDevBus(iTrack, ref strDevName, ref szMidiBusName, ref szMidiChanName, ref fMidi);
            return strDevName;
        }
        /// <summary>
        /// Returns the audio channel name of an audio binding, and an empty string for a MIDI
        /// binding or no binding.
        /// </summary>
        public static String ChanAudioNameOfTrack(int iTrack)
        {
            bool fMidi = false;
            String szMidiBusName = null;
            String szMidiChanName = null, strDevName = null;
            if (GetTrackRewireDevBus(iTrack, ref strDevName, ref szMidiBusName, ref szMidiChanName, ref fMidi))
            {
                if (fMidi)
                    return "";
            }
            return szMidiBusName;
        }
        /// <summary>
        /// Pushes the bindings of all tracks to the server, or winds the server down when the
        /// sequence does not need it. It does nothing without a server or once g.State() is past
        /// GSTATE_Running.
        /// </summary>
        public static void UpdateTrackProps()
        {
            int iX;
            int iDevRewire;
            bool fNeedSetState;
            int iChanAudio;
            int byteTrackKind;
            string strMsg = null;
            if (null == m_pRewire)
                return;
            if (g.State() > g.GSTATE_Running)
                return;
            fNeedSetState = false;
            // Either bit in 0x1400 of the sequence summary selects the path that binds tracks.
            // Otherwise the state is lowered and ports are synced.
            if ((SeqMgr.SeqSummary() & 0x1400) != 0)
            {
                if (!MsgIfWeAreNotRewireMixer(ref strMsg))
                {
                    // The state is first capped at eRewl. It is raised to at least eRapp only once
                    // a track that actually needs a device or channel is found.
                    iX = SetStateAtMost(ASRWstate.eRewl);
                    if (!ErrMgr.MsgIfHresult(iX))
                    {
                        int cTrack;
                        for (
                            cTrack = SeqMgr.g_fHideTrack1 + 1;
                            cTrack <= g.Tracks.Count();
                            cTrack++)
                        {
                            if (TrkUtil.IsTrkKindMidi(byteTrackKind = TrkUtil.TrackKind(cTrack)))
                            {
                                if (-1 != (iDevRewire = GetTrackRewireDevMidiChan(cTrack)))
                                {
                                    // -2 means the stored names did not resolve. Such tracks are
                                    // skipped without raising the state or enabling anything.
                                    if (-2 != iDevRewire)
                                    {
                                        if (!fNeedSetState)
                                        {
                                            iX = SetStateAtLeast(ASRWstate.eRapp);
                                            fNeedSetState = true;
                                        }
                                        // A device is enabled only if it currently reads as
                                        // disabled, so tracks sharing a device do not repeat the
                                        // write.
                                        if (0 == m_pRewire.PropInt(iDevRewire, (int)ASRW.PropDevEnabled, out iX))
                                            iX = m_pRewire.SetPropInt(iDevRewire, (int)ASRW.PropDevEnabled, 1);
                                    }
                                }
                            }
                            else if (byteTrackKind == 3)
                            {
                                // Audio channels are enabled only for ASIO or wave-out output.
                                if ((null != Wvm.g_PlayAsio)
                                    || (null != Wvm.g_PlayWaveOut)
                                    )
                                {
                                    // An audio track with a resolved channel gets that channel
                                    // enabled and its current pan and volume sent.
                                    iChanAudio = GetTrackRewireDevAudioChan(cTrack);
                                    if (-1 != iChanAudio)
                                    {
                                        if (!fNeedSetState)
                                        {
                                            iX = SetStateAtLeast(ASRWstate.eRapp);
                                            fNeedSetState = true;
                                        }
                                        SetChanAudioEnabled(iChanAudio, true);
                                        UpdateTrackPanVol(cTrack);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no active client applications the state is capped at eRewl; with some it is
                // capped only at eRewo. In both cases ports are then synced with the track
                // bindings.
                if (0 == m_pRewire.PropInt(-1, (int)ASRW.PropCActiveApps, out iX))
                    iX = SetStateAtMost(ASRWstate.eRewl);
                else
                    iX = SetStateAtMost(ASRWstate.eRewo);
                SyncPortsWithRewireMidiTracks();
            }
        }
        /// <summary>
        /// Rebuilds the device tree for the chosen style. Returns false with a warning when there
        /// is no server or no devices. Nodes whose address equals iDevBusChanSelected are selected
        /// while the tree is filled.
        /// </summary>
        public static bool FillTvDevices(TreeView TvDevices, int iStyle, int iDevBusChanSelected, ref String strWarning)
        {
            TvDevices.Nodes.Clear();
            if (MsgIfWeAreNotRewireMixer(ref strWarning))
                return false;
            int cDevRewire = DevCount();
            if (0 == cDevRewire)
            {
                strWarning = "There appear to be no ReWire apps with devices on your computer.";
                return false;
            }
            // The MIDI styles raise the server to at least eRewl before busses and channels are
            // read. The audio style reads the channels at the current state.
            if (STYLE_AudioChannel != iStyle)
            {
                SetStateAtLeast(ASRWstate.eRewl);
            }
            int iDevRewire;

            Rtas.CloseMix();

            for (iDevRewire = 0; iDevRewire < cDevRewire; iDevRewire++)
            {
                string szDevName;
                if (null == m_pRewire)
                    szDevName = "";
                else
                {
                    int iX;
                    szDevName = m_pRewire.PropStr(iDevRewire & 0x0fff, (int)ASRW.PropName, out iX);
                }

                TreeNode tNodeDevice = new TreeNode(szDevName);

                // TAG_Device is zero, so a device node's tag is simply its index 0, 1, 2 and so
                // on.
                tNodeDevice.Tag = iDevRewire + TAG_Device;
                TvDevices.Nodes.Add(tNodeDevice);
                if (STYLE_AudioChannel == iStyle)
                    AddAudioChannels(iDevRewire, tNodeDevice, iDevBusChanSelected);
                else
                    AddMidiBusses(iDevRewire, tNodeDevice, iStyle, iDevBusChanSelected);
            } // for (iDevRewire = 0; iDevRewire < cDevRewire; iDevRewire++)
            TvDevices.ExpandAll();
            return true;
        }
        /// <summary>
        /// Decodes the clicked node's tag into iDevBusChanSelected and builds a warning text.
        /// iDevBusChanSelected stays -1 unless the node's kind fits the style. Tags must be ints,
        /// since they are cast directly.
        /// </summary>
        public static void TvDevicesSelectNode(TreeNode tNode, int iStyle, ListBox LbChannels, ref String strWarning, ref int iDevBusChanSelected)
        {
            int iDev;
            int iTag;
            string strCannotShow = "";
            iDevBusChanSelected = -1;
            strWarning = "";
            if (null != LbChannels)
                LbChannels.Items.Clear();
            if (tNode != null)
            {
                // A tag of TAG_MidiBus | 0x20005 splits into kind TAG_MidiBus and address 0x20005,
                // which is bus field 2 of device 5.
                iTag = (int)tNode.Tag;
                int iTagChoice = iTag & TAG_MASK;
                iDev = iTag & ~TAG_MASK;

                int iX;
                if (iTagChoice == TAG_MidiBus)
                {
                    // A bus node selects something only in bank style with a list box. In that
                    // case its 16 channels are listed and the bus address becomes the selection.
                    if (iStyle != STYLE_MidiBank || null == LbChannels)
                        goto LNotReady;
                    iDevBusChanSelected = iDev;
                    FillChannels(LbChannels, iDev);
                    if (LbChannels.Items.Count > 0)
                        goto LNotReady;
                    strCannotShow = tNode.Parent.Text;
                    strWarning = strCannotShow + " is showing no MIDI Busses.";
                    // Just use device tag
                    iDev = iTag & 0x0fff;
                }
                else if (iTagChoice == TAG_MidiBusChan)
                {
                    // A channel node sets the selection only in channel style, and never adds the
                    // app-start hint.
                    if (iStyle == STYLE_MidiChannel)
                    {
                        iDevBusChanSelected = iDev;
                    }
                    goto LNotReady;
                }
                else if (iTagChoice == TAG_AudioChannel)
                {
                    if (iStyle != STYLE_AudioChannel)
                        goto LNotReady;
                    iDevBusChanSelected = iDev;

                    int iDevRewire = iDev & 0x0fff;
                    // An audio channel node is selected in audio style. The app-start hint is
                    // added only when the device's application has not started.
                    if (0 != m_pRewire.PropInt(iDevRewire, (int)ASRW.PropDevAppStart, out iX))
                        goto LNotReady;
                    strCannotShow = tNode.Parent.Text;
                    iDev = iDevRewire;
                }
                else
                {
                    // A device node selects nothing and warns when it has no child entries. The
                    // warning names the device and uses the style to say whether audio channels or
                    // MIDI inputs are missing.
                    iDev = iTag & 0x0fff;
                    if (0 == tNode.Nodes.Count)
                    {
                        string strChoices;
                        if (iStyle == STYLE_AudioChannel)
                            strChoices = "Audio Channels.";
                        else
                            strChoices = "MIDI Inputs.";
                        strCannotShow = tNode.Text;
                        strWarning = strCannotShow + " is showing no " + strChoices;
                    }
                }


                // Appends the start-the-application hint whenever the device at iDev reports it
                // has not been started.
                if (iDev != -1)
                {
                    if (0 == m_pRewire.PropInt(iDev, (int)ASRW.PropDevAppStart, out iX))
                        strWarning += "\r\nIf you have not already started the \"" + strCannotShow + @""" application, please do so now.";
                }

            LNotReady:
                ; // Do nothing
            }
        }
        /// <summary>
        /// Stores the dialog that RewireEvent notifies. A later call replaces the earlier one.
        /// </summary>
        public static void RegisterDlgSelInstr(DlgSelInstr pDlgSelInstrNotify)
        {
            m_pDlgSelInstrNotify = pDlgSelInstrNotify;
        }
        /// <summary>
        /// Makes the synth ports match the MIDI tracks' stored bindings. It moves tracks to ports
        /// for their resolved addresses, creating ports as needed, and then removes device ports no
        /// track uses, while keeping the sequence's modified flag from being set by this work.
        /// </summary>
        public static void SyncPortsWithRewireMidiTracks()
        {
            bool fModificationSave;
            bool fDone, fMaster;
            int iPort, iTblDev;
            int iTrack, iSynth, iDevBusChan, iPortMax;
            uint flagPortUsed;
            String szMidiBusName = null, szMidiChanName = null;
            if (null == m_pRewire)
                goto LExit;
            flagPortUsed = 0;
            fModificationSave = SeqMgr.IsSeqModified();
            fDone = false;
            fMaster = false;
            for (
                iTrack = SeqMgr.g_fHideTrack1 + 1;
                iTrack <= g.Tracks.Count();
                iTrack++)
            {
                if (TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(iTrack)))
                {
                    iPort = TrkUtil.TrackPort(iTrack);
                    iTblDev = SynthMgr.DevBusChanOfPort(iPort);
                    string strDevNameT = null;
                    fMaster = false;
                    // The parser's fMidi output is collected in fMaster here. A track with no
                    // record or an audio record wants no device, which is marked as -1.
                    if (!GetTrackRewireDevBus(iTrack, ref strDevNameT, ref szMidiBusName, ref szMidiChanName, ref fMaster)
                            || !fMaster
                            )
                        iDevBusChan = -1;
                    else
                        iDevBusChan = DevMidiBusChanOfNames(strDevNameT, szMidiBusName, szMidiChanName);
                    // If the track's current port already carries the wanted address, or both are
                    // -1, that port is simply marked as used.
                    if (iDevBusChan == iTblDev)
                    {
                        flagPortUsed |= (1u << iPort);
                    }
                    else if (iDevBusChan != -2
                        && iDevBusChan != -1)
                    {
                        // Otherwise the track is moved to the first synth of the port for the
                        // wanted address, with a port and single-channel synth created when none
                        // exists. A -2 result leaves the track where it is.
                        iPort = PortOfDevBusChan(iDevBusChan);
                        if (-1 == iPort)
                        {
                            iPort = CreatePortAndSynth(iDevBusChan, "", true);
                            fDone = true;
                        }
                        iSynth = SynthMgr.ISynthFirstOfPort(iPort);
                        TrkUtil.SetTrackSynth(iTrack, iSynth);
                        flagPortUsed |= (1u << iPort);
                    }
                }
            }

            // Used ports are tracked as bits of a 32-bit mask, and removal checks only ports 0 to
            // 30.
            iPortMax = SynthMgr.PortCount() - 1;
            if (iPortMax > 30)
                iPortMax = 30;

            for (iPort = 0; iPort <= iPortMax; iPort++)
            {
                // A port is removed only if no track marked it and it carries a device address.
                // Ports with address -1 are never removed here.
                if (0 != ((1u << iPort) & flagPortUsed))
                {
                }
                else if (-1 == SynthMgr.DevBusChanOfPort(iPort))
                {
                }
                else
                {
                    SynthMgr.RemovePort(iPort, true);
                    fDone = true;
                }
            }
            if (fDone)
            {
                SynthMgr.UpdatePortFlags();
            }
            // If the sync changed the sequence's modified state, the flag is set back to false.
            if (SeqMgr.IsSeqModified() != fModificationSave)
                SeqMgr.SetSeqModifiedTo(false);
        LExit:
            ;
        }
        /// <summary>
        /// Returns the first primary input found across 8 groups, packed with the device. The group
        /// property is read with the group index packed with the device.
        /// </summary>
        public static int DefaultAudioChanOfDev(int iDevBus)
        {
            if (-1 != iDevBus)
            {
                int auChanGroup, iGroup, bitsChanAudio, ibitChanAudio;
                int iDev = iDevBus & 0x0fff;
                for (iGroup = 0; iGroup < 8; iGroup++)
                {
                    int iX;
                    // Requires m_pRewire to be set. Each group's property is a 32-bit mask of
                    // primary inputs within that group.
                    bitsChanAudio = m_pRewire.PropInt(iGroup * (1 << 16) + iDev, (int)ASRW.PropGroupInputsIdPrimary, out iX);
                    if (0 != bitsChanAudio)
                    {
                        // Scans the mask from bit 0 upward and jumps out at the first set bit,
                        // leaving iGroup and ibitChanAudio at that channel.
                        for (auChanGroup = 0x1, ibitChanAudio = 0; ;)
                        {
                            if (0 != (auChanGroup & bitsChanAudio))
                                goto LFoundOneChan;
                            auChanGroup *= 2;
                            ibitChanAudio += 1;
                            if (ibitChanAudio >= 32)
                                break;
                        }
                    }
                } // for (iGroup = 0; iGroup < 8; iGroup++)
                return -1;
            LFoundOneChan:
                return 65536 * (iGroup * 32 + ibitChanAudio) + iDev;
            }
            return -1;
        }

        /// <summary>
        /// Tells the server which device the given track is bound to, using the MIDI or audio
        /// binding according to the track kind. Nothing is sent when the binding resolves to -1.
        /// </summary>
        public static void SetTrack(int iTrack)
        {
            if (null != m_pRewire && -1 != iTrack)
            {
                int iDevBus;
                if (TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(iTrack)))
                {
                    iDevBus = GetTrackRewireDevMidiChan(iTrack);
                }
                else
                {
                    iDevBus = GetTrackRewireDevAudioChan(iTrack);
                }
                if (null != m_pRewire && -1 != iDevBus)
                {
                    m_pRewire.SetPropInt(-1, (int)ASRW.PropDevController, iDevBus);
                }
            }
        }
        /// <summary>
        /// Sends a known packed address straight to the server as the current controller device,
        /// skipping -1.
        /// </summary>
        public static void RevealDevice(int iDevBusChan)
        {
            if (null != m_pRewire && -1 != iDevBusChan)
            {
                m_pRewire.SetPropInt(-1, (int)ASRW.PropDevController, iDevBusChan);
            }
        }
        /// <summary>
        /// Walks the tracks and starts the application of each bound device whose application is
        /// not running. With fTest it starts nothing and returns true at the first such device.
        /// Returns false in every other case, including after starting applications.
        /// </summary>
        public static bool StartSlaveApps([MarshalAs(UnmanagedType.U1)] bool fTest)
        {
            bool fMaster = false;
            int iTrack, iDevBus;
            int iX;
            String strDevName = null, szMidiBusName = null, szMidiChanName = null, strChanAudioName = null;
            String szMidiBusNameSlice = null;
            bool fMidi = false;
            if (null == m_pRewire)
                return false;
            for (
               iTrack = SeqMgr.g_fHideTrack1 + 1;
               iTrack <= g.Tracks.Count();
               iTrack++)
            {
                if (TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(iTrack)))
                {
                    if (!GetTrackRewireDevBus(iTrack, ref strDevName, ref szMidiBusName, ref szMidiChanName, ref fMidi) || !fMidi)
                    {
                        goto LNextTrack;
                    }
                    else
                        iDevBus = DevMidiBusChanOfNames(strDevName, szMidiBusName, szMidiChanName);
                }
                else
                {
                    // Non-MIDI tracks are considered only when their record is an audio binding.
                    // The MIDI flag lands in fMaster and sends MIDI records to the next track.
                    if (!GetTrackRewireDevBus(iTrack, ref strDevName, ref strChanAudioName, ref szMidiBusNameSlice, ref fMaster) || fMaster)
                    {
                        goto LNextTrack;
                    }
                    else
                        iDevBus = DevChanAudioOfNames(strDevName, strChanAudioName);
                }
                // Devices that did not resolve (-1 or -2), whose application already reports
                // started, or whose status read failed are skipped.
                if (iDevBus == -1)
                {
                }
                else if (iDevBus == -2)
                {
                }
                else if (0 != (m_pRewire.PropInt(iDevBus, (int)ASRW.PropDevAppStart, out iX))
                    || 0 != iX)
                {
                }
                else
                {
                    if (fTest)
                        goto LAppsAreReady;
                    SetStateAtLeast(ASRWstate.eRewl);
                    // The state is raised to at least eRewl before the device's application-start
                    // property is written.
                    m_pRewire.SetPropInt(iDevBus, (int)ASRW.PropDevAppStart, 1);
                }
            LNextTrack:
                ;
            } // for (iTrack = SeqMgr.g_fHideTrack1 + 1; iTrack <= g.Tracks.Count(); iTrack++)
            goto LNotAllAppsReady;
        LAppsAreReady:
            return true;
        LNotAllAppsReady:
            return false;
        }
        /// <summary>
        /// With a server running, exactly one of these two is true: this one when ASIO playback is
        /// set, IsMixingAsSrcWave otherwise.
        /// </summary>
        public static bool IsMixingInPlayWav()
        {
            if (null != m_pRewire && null != Wvm.g_PlayAsio)
            {
                return true;
            }
            return false;
        }
        public static bool IsMixingAsSrcWave()
        {
            return null != m_pRewire && null == Wvm.g_PlayAsio;
        }
        /// <summary>
        /// Example: 480 ticks per quarter note and a span of 30720 gives 480*30720/15360 = 960. The
        /// product is computed in long so long spans do not overflow.
        /// </summary>
        public static int TicksDurSlaveApp()
        {
            return (int)((long)SeqMgr.TicksPerQNote() * m_ppq15360DurSlaveApp / 15360);
        }
        /// <summary>
        /// Packs controller into bits 24 and up, bus into 16 to 23, channel into 12 to 15 and
        /// device into 0 to 11. Device 5, bus 2, channel 3, controller 0 gives (35&lt;&lt;12)+5 =
        /// 0x23005.
        /// </summary>
        public static int DevBusOfMidiBusChanCtrl(int iDev, int iMidiBus, int iMidiChan, int iCtrl)
        {
            return ((((iCtrl * 256) + iMidiBus) * 16 + iMidiChan) << 12) + iDev;
        }
        public static int DevBusOfMidiBusChan(int iDev, int iMidiBus, int iMidiChan)
        {
            // In C#, + binds tighter than <<, so this is (iMidiBus*16 + iMidiChan) << 12 and
            // matches the controller form with controller 0.
            return (iMidiBus * 16 + iMidiChan << 12) + iDev;
        }
        public static int DevBusOfMidiBus(int iDev, int iMidiBus)
        {
            // Leaves the channel field at zero, so the result addresses channel 0 of the bus.
            return (iMidiBus << 16) + iDev;
        }
        public static int DevBusOfAudioChan(int iDev, int iChanAudio)
        {
            return (iChanAudio << 16) + iDev;
        }
        /// <summary>
        /// Reads the same bits 16 to 23 as MidiBusOfDevBus, since audio channel and MIDI bus share
        /// that field.
        /// </summary>
        public static int ChanAudioOfDevBus(int iDevBus)
        {
            return (iDevBus >> 16) & 0xff;
        }
        /// <summary>
        /// The device field is the low 12 bits, so device indexes range from 0 to 4095.
        /// </summary>
        public static int DevOfDevBus(int iDevBus)
        {
            return iDevBus & 0x0fff;
        }
        public static int MidiBusOfDevBus(int iDevBus)
        {
            return (iDevBus >> 16) & 0xff;
        }
        public static int MidiChanOfDevBusChan(int iDevBusChan)
        {
            return (iDevBusChan >> 12) & 0xf;
        }
        /// <summary>
        /// Reads seven bits from bit 24, matching the controller field that DevBusOfMidiBusChanCtrl
        /// writes.
        /// </summary>
        public static int MidiCtrlOfDevBusChan(int iDevBusChan)
        {
            return (iDevBusChan >> 24) & 0x7f;
        }
        ////////////////////////////////////////////////////////////////////////
        // PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE
        // PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE
        // PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE
        // PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE
        // PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE PRIVATE
        private static int DevChanAudioOfNames(string strDevName, string strChanAudioName)
        {
            // Finds the audio channel whose name matches case-insensitively among the device's
            // input channels. Returns its packed address, device plus channel<<16, or -1 for an
            // empty device name or no match.
            if (!string.IsNullOrEmpty(strDevName))
            {
                int iDev;
                iDev = DevOfName(strDevName);
                if (-1 != iDev)
                {
                    if (null != m_pRewire)
                    {
                        string sz;
                        int iDevBus, cChanAudio, cX,
                            iChanAudio, iX;
                        cChanAudio = m_pRewire.PropInt(iDev, (int)ASRW.PropCChanInputs, out iX);
                        for (iChanAudio = 0; iChanAudio < cChanAudio; iChanAudio++)
                        {
                            iDevBus = iDev + iChanAudio * (1 << 16);
                            sz = "";
                            if (null != m_pRewire)
                                sz = m_pRewire.PropStr(iDevBus, (int)ASRW.PropChanAudioName, out cX);
                            if (string.Compare(strChanAudioName, sz, true) == 0)
                            {
                                return iDevBus;
                            }
                        }
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Adds one node per input channel under the device node, with " - primary" and " - stereo"
        /// suffixes taken from the group masks. Requires m_pRewire to be set.
        /// </summary>
        private static void AddAudioChannels(int iDev, TreeNode tNodeParent, int iDevBusChanSelected)
        {
            int iChanAudio, iX;
            int cChanAudio;
            string sz;
            TreeNode tNode;
            TreeView tView;
            int iDevBus;
            int iuChanGroup, iGroupId, iuChanTwoGroup, iGroupIdPair;
            int bitGroupIdPri = 0, bitGroupIdPairI = 0;
            cChanAudio = m_pRewire.PropInt(iDev, (int)ASRW.PropCChanInputs, out iX);
            iDevBus = iDev;
            for (iChanAudio = 0; iChanAudio < cChanAudio; iChanAudio++)
            {
                sz = m_pRewire.PropStr(iDevBus, (int)ASRW.PropChanAudioName, out iX);
                // Primary masks cover 32 channels, so the mask is re-read at channels 0, 32, 64
                // and so on. Pair masks cover 64 channels and are re-read at 0, 64 and so on.
                if (0 == (iChanAudio & 0x1f))
                {
                    iuChanGroup = iChanAudio >> 5;
                    iGroupId = iuChanGroup * (1 << 16) + iDev;
                    bitGroupIdPri = m_pRewire.PropInt(iGroupId, (int)ASRW.PropGroupInputsIdPrimary, out iX);
                    if (0 == (iChanAudio & 0x3f))
                    {
                        iuChanTwoGroup = iChanAudio >> 6;
                        iGroupIdPair = iuChanTwoGroup * (1 << 16) + iDev;
                        bitGroupIdPairI = m_pRewire.PropInt(iGroupIdPair, (int)ASRW.PropGroupInputsIdPairI, out iX);
                    }
                }
                // C# uses only the low five bits of an int shift count, so channel 37 tests bit 5
                // of its group's primary mask.
                if (0 != (bitGroupIdPri & (1 << iChanAudio)))
                    sz += " - primary";
                // Channels 2k and 2k+1 share pair bit k, so channels 4 and 5 both test bit 2.
                if (0 != (bitGroupIdPairI & (1 << ((iChanAudio >> 1) % 32))))
                    sz += " - stereo";
                tNode = new TreeNode(sz);
                // The audio tag is the channel address with bit 30 set, which TvDevicesSelectNode
                // later splits back apart.
                tNode.Tag = iDevBus | TAG_AudioChannel;
                tNodeParent.Nodes.Add(tNode);
                if (iDevBus == iDevBusChanSelected)

                {
                    tView = tNode.TreeView;
                    // Clearing the selection first makes the assignment a change even when this
                    // node was already selected.
                    tView.SelectedNode = null;
                    tView.SelectedNode = tNode;
                    tView.Focus();
                }
                iDevBus += (1 << 16);
            }
        }

        /// <summary>
        /// Adds one node per bus that has at least one channel with a nonzero MIDI id, using the
        /// same 8-group, 32-bus layout as DevMidiBusChanOfNames. Requires m_pRewire to be set.
        /// </summary>
        private static void AddMidiBusses(int iDev, TreeNode tNodeParent, int iStyle, int iDevBusChanSelected)
        {
            int iMidiBus, iMidiBusCurr, iMidiBusLim, iX;
            TreeNode tNode;
            int iBus, iDevBusBase, iDevBus, iDevBusChan, cBusses;
            string strBus;
            TreeView tView;
            iMidiBus = 0;
            iBus = iDev;
            iDevBusBase = iDev;

            do
            {
                if (0 != m_pRewire.PropInt(iBus, (int)ASRW.PropCChan, out iX))
                {
                    iMidiBusCurr = iMidiBus;
                    iMidiBusLim = iMidiBus + 32;
                    if (iMidiBus < iMidiBusLim)
                    {
                        iDevBus = iDevBusBase;
                        do
                        {
                            // Tests up to 16 channels of the bus and stops at the first with an
                            // id. A bus with none is skipped without a node.
                            cBusses = 0;
                            iDevBusChan = iDevBus;
                            do
                            {
                                if (0 != m_pRewire.PropInt(iDevBusChan, (int)ASRW.PropChanMidiId, out iX))
                                    goto LDevBusChanHasName;
                                cBusses++;
                                iDevBusChan += (1 << 12);
                            } while (cBusses < 16);
                            goto LNextBus;
                        LDevBusChanHasName:
                            strBus = MidiBusName(iDevBusChan);
                            if (string.IsNullOrEmpty(strBus))
                                strBus = "Bus " + Convert.ToString(iMidiBusCurr + 1);
                            tNode = new TreeNode(strBus);
                            // The node tag uses the bus address with channel 0, not the first used
                            // channel's address.
                            tNode.Tag = iDevBus | TAG_MidiBus;
                            tNodeParent.Nodes.Add(tNode);
                            // Channel style hangs the channels under the bus. The other styles
                            // instead select the bus when its first used channel matches the
                            // selection.
                            if (STYLE_MidiChannel == iStyle)
                            {
                                AddMidiChannels(iDev, iMidiBusCurr, tNode, iDevBusChanSelected);
                            }
                            else if (iDevBusChan == iDevBusChanSelected)
                            {
                                tView = tNode.TreeView;
                                tView.SelectedNode = null;
                                tView.SelectedNode = tNode;
                                tView.Focus();
                            }
                        LNextBus:
                            iMidiBusCurr++;
                            iDevBus += (1 << 16);
                        } while (iMidiBusCurr < iMidiBusLim);
                    }
                }
                iBus += (1 << 16);
                iMidiBus += 32;
                iDevBusBase += (1 << 21);
            } while (iMidiBus < (8 * 32));
        }
        /// <summary>
        /// Adds a node for each of the 16 channels of one bus that has a nonzero MIDI id and a
        /// non-empty name. iBus here is the bus field value, not a packed address.
        /// </summary>
        private static void AddMidiChannels(int iDev, int iBus
            , TreeNode tNodeParent, int iDevBusChanSelected)
        {
            int iDevBus = iBus * (1 << 16) + iDev;
            TreeNode tNode;
            TreeView tView;
            // iBit only counts the 16 passes, while iDevBus steps through the channel field 1<<12
            // at a time.
            for (uint iBit = 16; iBit > 0; iDevBus += (1 << 12), --iBit)
            {
                int iuMidiChannelReadIfObscure;
                int iX;
                string strChannel;
                if (0 == m_pRewire.PropInt(iDevBus, (int)ASRW.PropChanMidiId, out iX))
                {
                    goto LNextBit;
                }
                strChannel = m_pRewire.PropStr(iDevBus, (int)ASRW.PropMidiChanName, out iuMidiChannelReadIfObscure);
                if (!string.IsNullOrEmpty(strChannel))
                {
                    tNode = new TreeNode(strChannel);
                    tNode.Tag = iDevBus | TAG_MidiBusChan;
                    tNodeParent.Nodes.Add(tNode);
                    if (iDevBus == iDevBusChanSelected)
                    {
                        tView = tNode.TreeView;
                        tView.SelectedNode = null;
                        tView.SelectedNode = tNode;
                        tView.Focus();
                    }
                }
            LNextBit:
                ;
            }
        }
        /// <summary>
        /// Lists all 16 channels of a bus, numbered 1 to 16, with the packed channel address stored
        /// as each item's data. iDevBus is expected to have a zero channel field, since channel
        /// bits are ORed in.
        /// </summary>
        private static void FillChannels(ListBox LbChannels, int iDevBus)
        {
            LbChannels.Items.Clear();
            string strChannel;
            int iChannel = 1;
            int iDevBusChan;
            int iX;
            for (int iBit = 0, iMidiChan = 16; iMidiChan > 0; iMidiChan -= 1)
            {
                // On the third pass iBit is 0x2000, so the item is labeled "3: ..." and carries
                // iDevBus | 0x2000.
                iDevBusChan = iBit | iDevBus;
                if (0 == m_pRewire.PropInt(iDevBusChan, (int)ASRW.PropChanMidiId, out iX))
                {
                    // Channels without a MIDI id are still listed, as "<unused>", so the list
                    // always has 16 items.
                    strChannel = "<unused>";
                }
                else
                {
                    strChannel = m_pRewire.PropStr(iDevBusChan, (int)ASRW.PropMidiChanName, out iX);
                    if (string.IsNullOrEmpty(strChannel))
                        strChannel = "Channel " + Convert.ToString(iChannel);
                }
                strChannel = Convert.ToString(iChannel) + ": " + strChannel;
                UiCtrl.CtrlAddItem(LbChannels, strChannel, iDevBusChan);
                iBit += (1 << 12);
                iChannel += 1;
            }
        }
        /// <summary>
        /// Selects the node the same way the fill methods do inline, clearing the selection first
        /// and then focusing the tree.
        /// </summary>
        private static void SelectNode(TreeNode tNodeChild)
        {
            TreeView tView = tNodeChild.TreeView;
            tView.SelectedNode = null;
            tView.SelectedNode = tNodeChild;
            tView.Focus();
        }
        private static void ShowMsgCantCloseYet()
        {
            ErrMgr.MsgPromptStr("ReWire client applications are still active and need to be closed first.");
        }
        /// <summary>
        /// Gives each enabled MIDI track that has a MIDI binding but no synth (-1) the synth for
        /// its resolved address, creating a single-channel synth when none exists. VST instruments
        /// are synced once if any track changed.
        /// </summary>
        private static void RebindRewireMidiTracks()
        {
            int iTrack, iDevBusChan, iSynth;
            bool fMaster, fNeedVSTiSync;
            String strDevName = null, szMidiBusName = null, szMidiChanName = null;
            fMaster = false;
            fNeedVSTiSync = false;
            for (
                iTrack = SeqMgr.g_fHideTrack1 + 1;
                iTrack <= g.Tracks.Count();
                iTrack++)
            {
                if (TrkUtil.TrackUiEnabled(iTrack)
                    && TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(iTrack))
                    && -1 == TrkUtil.TrackSynth(iTrack)
                    && GetTrackRewireDevBus(iTrack, ref strDevName, ref szMidiBusName, ref szMidiChanName, ref fMaster)
                    && fMaster)
                {
                    iDevBusChan = DevMidiBusChanOfNames(strDevName, szMidiBusName, szMidiChanName);
                    if (-1 != iDevBusChan && -2 != iDevBusChan)
                    {
                        iSynth = SynthOfDevBusChan(iDevBusChan);
                        // If a synth cannot be created, that track is left without a synth and the
                        // loop moves on to the next track.
                        if (-1 == iSynth)
                        {
                            iSynth = CreateSynth(iDevBusChan);
                            if (-1 == iSynth)
                                continue;
                        }
                        TrkUtil.SetTrackSynth(iTrack, iSynth);
                        fNeedVSTiSync = true;
                    }
                }
            }
            if (fNeedVSTiSync)
            {
                DXUtil.SyncPortsAndSynthsWithVstis();
            }
        }
    }
}
