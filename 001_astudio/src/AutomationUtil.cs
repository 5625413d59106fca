/*
 * Keeps a fixed table of sixteen automation handler slots and the automation mode, and sends
 * transport, timer and MIDI remote events to the registered handlers. RegisterHandler and
 * UnRegisterHandler edit the table, and each edit calls RegListChanged, which rebuilds the shared
 * flags, marks the first slot of each handler instance and turns the timer hook on or off.
 * StartPlaying copies the UI mode into the active mode and DonePlaying sets it back to Off, so
 * writes only take effect between those two calls. The SetAutoStream family builds or reads an int
 * automation stream and passes it to a VST or effect through unmanaged memory. Init must run
 * first, because the handler array is null until then.
 */
using System;
using System.Runtime.InteropServices;

using AsBase;
using AsNative;

namespace astudio {

public sealed partial class AutomationUtil
{

const int C_AUTO_HANDLERS = 16;

/// <summary>
/// Modes are ordered, and the code compares them with &gt;= and &lt;=. Write and above count as
/// writing, and Touch and above drive the sliders from the timer during playback.
/// </summary>
public static int AUTOMODE_Off = 0;
public static int AUTOMODE_Play = 1;
public static int AUTOMODE_Write = 2;
public static int AUTOMODE_Touch = 3;
public static int AUTOMODE_Latch = 4;

/// <summary>
/// Value meaning "no touch value"; callers replace it with a default or with a marker bit.
/// </summary>
public static int TOUCH_OFF = -1000000;

/* When calling User_BeginWaveAutomation() */
public static int AUTOWRITEF_EchoToDevice = 1;
public static int AUTOWRITEF_DonePlaying  = 2;
/// <summary>
/// Fixed table of sixteen slots; a slot whose Handler is null is free for RegisterHandler to reuse.
/// </summary>
static AutomationHandler[] m_rglAutoHandler; // [16]

/// <summary>
/// Pairs of ints: a tick position, then a packed value whose top four bits hold the view index.
/// </summary>
static int[] m_rglMidiCapture;
/// <summary>
/// Mode picked in the UI; m_mode is the mode in effect while playing.
/// </summary>
static int   /* int 32bit */ m_modeUI = AUTOMODE_Play;
static int   /* int 32bit */ m_mode;

/// <summary>
/// Capacity counter; the array itself is allocated one int larger than this.
/// </summary>
static int m_cMidiCaptureAllocated;

static int m_cMidiCapture;

/// <summary>
/// Same pair layout as the MIDI capture, but the first int of each pair is a sample position.
/// </summary>
static int[] m_rglWaveCapture;

static int m_cWaveCaptureAllocated;

static int m_cWaveCapture;

static int m_iViewAutoWriteMask;
static bool m_fAskedReduceBufCount;
static bool m_fAnyCtrlsAssignedToMidiEvents;
static bool m_fAnyCtrlsRegistered;

//<automation_scriptable>
public static bool AnyCtrlsRegistered()
{
    return m_fAnyCtrlsRegistered;
}
//</automation_scriptable>

//<automation_scriptable>
public static bool AnyCtrlsAssignedToMidiEvents()
{
    return m_fAnyCtrlsAssignedToMidiEvents;
}
//</automation_scriptable>

public static int ModeUI()
{
    return m_modeUI;
}

public static int Mode()
{
    return m_mode;
}

public static void SetModeUI(int iMode)
{
    m_modeUI = iMode;
}

public static void SetMode(int /* AUTOMODE */ iMode)
{
    m_mode = iMode;
}

/// <summary>
/// Sets the UI mode back to Play and replaces the handler table with sixteen empty slots.
/// </summary>
public static void Init()
{
    m_modeUI = AUTOMODE_Play;
    m_fAnyCtrlsAssignedToMidiEvents = false;
    m_fAnyCtrlsRegistered = false;
    m_fAskedReduceBufCount = false;
    m_rglAutoHandler = new AutomationHandler[C_AUTO_HANDLERS];
}

public static int RegisterHandler(
        IAutomationHandler pHandler, // the handler object
                                     //  bSelect bit: E=tempo, 0-63=vol, 64-127=pan, 128-255=vst, F0-FF=route
        int /* int32_t */ iTrackOrLoop, /* track # or (-(loop+1)). Can -2 if methods UpdateSlidersBasedOnSongPosition() or StartPlaying()
                                            or DonePlaying() etc. will be called */
        int /* int32_t */ iEffp,
        int /* int32_t */ iParam, // -1 = volume, -2 = pan, -3 = synth
                                  // -4 = marker, -5 = loop-end, or eg -7 = gain
        int /* int32_t */ iMidiAutomation)
{
    // Returns the index of a matching slot, or the first free slot, which it fills; returns -1 if
    // all sixteen are taken and none match.
    int ii, iRslt, iTrackSave;
    int iAutomationEvent;

    iRslt = -1;

    /* Convert -Loop or Scratchpad to form where a value cannot be negative. */

    iTrackSave = LoopMgr.ITrackSaveOfITrackOrLoop((int)iTrackOrLoop);

    /* If already in list, return with pHandler position number
     *  where pHandler and iTrack match
     *    or
     *  if not in list, return new position number.
     */
    for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
    {
        // A slot matches only when handler, track or loop, effect and parameter are all equal, so
        // one handler can hold several slots.
        if (Object.Equals(m_rglAutoHandler[ii].Handler, pHandler) &&
            m_rglAutoHandler[ii].iTrackOrLoop == iTrackOrLoop &&
            m_rglAutoHandler[ii].iEffp == iEffp &&
            m_rglAutoHandler[ii].iParam == iParam)
        {
            iRslt = ii;
            break;
        }
        else if (m_rglAutoHandler[ii].Handler == null)
        {
            /* If a listed pHandler is subsequently released and the iTrack
             *  is released and re-used for a new iTrack, that isn't
             *  real bad.
             */
            iAutomationEvent = -1;

            // Values from -52 to -44 are turned into an event number from 8 down to 0 (for example
            // -52 gives 8 and -44 gives 0), and the stored MIDI value becomes -1.
            if (iMidiAutomation >= -50 - 2 && iMidiAutomation <= -50 + 6)
            {
                iAutomationEvent = -50 + 6 - iMidiAutomation;
                iMidiAutomation = -1;
            }

            m_rglAutoHandler[ii].Handler = pHandler;
            // Fields are stored as short, so track, effect and parameter values must fit in 16
            // bits.
            m_rglAutoHandler[ii].iTrackOrLoop = (short)iTrackOrLoop;
            m_rglAutoHandler[ii].iTrackSave = (short)iTrackSave;
            m_rglAutoHandler[ii].iEffp = (short)iEffp;
            m_rglAutoHandler[ii].iParam = (short)iParam;
            m_rglAutoHandler[ii].iMidiAutomation = (short)iMidiAutomation;
            short iKindTrack = (short)TrkUtil.TrackKind((int)iTrackSave);
            m_rglAutoHandler[ii].iKindTrack = iKindTrack;
            short iChan = (short)TrkUtil.TrackChan((int)iTrackSave);
            m_rglAutoHandler[ii].iChan = iChan;

            // Gets -1 when iMidiAutomation was outside the -52 to -44 range.
            US428.Us428AssignFaderAutomation(iAutomationEvent, ii);

            iRslt = ii;
            break;
        }
    }

    // Runs even when nothing changed, so the flags and timer hook always reflect the table.
    RegListChanged();

    return iRslt;
}

/// <summary>
/// Frees every slot that holds this handler, whatever its track or parameter; the other fields of
/// the slot are left as they were.
/// </summary>
public static void UnRegisterHandler(IAutomationHandler pHandler)
{
    int ii;

    /* If already in list, change it't pHandler to 0 (empty)
     */
    for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
    {
        if (Object.Equals(m_rglAutoHandler[ii].Handler, pHandler))
        {
            m_rglAutoHandler[ii].Handler = null;
        }
    }

    RegListChanged();
}

public static unsafe void GetRegisteredHandlerProps(
        int /* int32_t */ irgHandler,
        int /* int32_t */ *iTrackOrLoop,
        int /* int32_t */ *iTrackSave,
        int /* int32_t */ *iKindTrack,
        int /* int32_t */ *iEffp,
        int /* int32_t */ *iChan,
        int /* int32_t */ *iParam,
        int /* int32_t */ *iMidiAutomation)
{
    // An index outside 0 to 15 sets five outputs to -1 and does not write iKindTrack or iChan.
    if (irgHandler >= 0 && irgHandler < C_AUTO_HANDLERS)
    {
        *iTrackOrLoop = m_rglAutoHandler[irgHandler].iTrackOrLoop;
        *iTrackSave = m_rglAutoHandler[irgHandler].iTrackSave;
        *iKindTrack = m_rglAutoHandler[irgHandler].iKindTrack;
        *iEffp = m_rglAutoHandler[irgHandler].iEffp;
        *iChan = m_rglAutoHandler[irgHandler].iChan;
        *iParam = m_rglAutoHandler[irgHandler].iParam;
        *iMidiAutomation = m_rglAutoHandler[irgHandler].iMidiAutomation;
    }
    else
    {
        *iTrackOrLoop = -1;
        *iTrackSave = -1;
        *iEffp = -1;
        *iParam = -1;
        *iMidiAutomation = -1;
    }
}

/// <summary>
/// Uses the first slot holding this handler; if no slot holds it, the index -1 sends the lookup
/// down the out-of-range path.
/// </summary>
public static unsafe void GetRegisteredHandlerProps(
        IAutomationHandler pHandler,
        int /* int32_t */ *iTrackOrLoop,
        int /* int32_t */ *iTrackSave,
        int /* int32_t */ *iKindTrack,
        int /* int32_t */ *iEffp,
        int /* int32_t */ *iChan,
        int /* int32_t */ *iParam,
        int /* int32_t */ *iMidiAutomation)
{
    int ii; // register

    for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
    {
        if (Object.Equals(m_rglAutoHandler[ii].Handler, pHandler))
        {
            break;
        }
    }

    if (ii >= C_AUTO_HANDLERS)
    {
        ii = -1;
    }

    GetRegisteredHandlerProps(ii,
                              iTrackOrLoop,
                              iTrackSave,
                              iKindTrack,
                              iEffp,
                              iChan,
                              iParam,
                              iMidiAutomation);
}

/// <summary>
/// Runs from the timer hook that RegListChanged turns on. It updates sliders only while playing or
/// recording in Touch or Latch mode.
/// </summary>
public static void TimerHook()
{
    if (RecPlay.IsPlayingOrRecording() && m_mode >= AUTOMODE_Touch)
    {
        UpdateSlidersBasedOnSongPosition();
    }
}

public static void UpdatePosition()
{
    // Any UI mode other than Off.
    if (m_modeUI >= 1)
    {
        UpdateSlidersBasedOnSongPosition();
    }
}

public static void UpdateSlidersBasedOnSongPosition()
{
    int ii;

    for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
    {
        // f1stRefToInstance ensures a handler registered in several slots is called once.
        if (m_rglAutoHandler[ii].f1stRefToInstance &&
            (m_rglAutoHandler[ii].Handler != null))
        {
            m_rglAutoHandler[ii].Handler.UpdateSlidersBasedOnSongPosition();
        }
    }
}

public static void StartPlaying()
{
    int ii;

    // The UI mode is copied here, so a UI change made during playback has no effect until the next
    // start.
    m_mode = m_modeUI;
    if (m_mode >= AUTOMODE_Write)
    {

        for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
        {
            if (m_rglAutoHandler[ii].f1stRefToInstance &&
                (m_rglAutoHandler[ii].Handler != null))
            {
                m_rglAutoHandler[ii].Handler.StartPlaying();
            }
        }
    }
}

public static void DonePlaying()
{
    int ii;

    // Tests the mode in effect during playback, before it is reset to Off below.
    if (m_mode >= AUTOMODE_Write /* 2*/)
    {
        for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
        {
            if (m_rglAutoHandler[ii].f1stRefToInstance &&
                (m_rglAutoHandler[ii].Handler != null))
            {
                m_rglAutoHandler[ii].Handler.DonePlaying();
            }
        }
    }

    m_mode = AUTOMODE_Off;

    // Called after the mode is set to Off.
    AutoFlush();

    // Only Write mode changes the combo selection when playback ends.
    if (m_modeUI == AUTOMODE_Write)
    {
        /* Set UI check boxes back to UP */
        g.Core.ComboAutomation.SelectedIndex = 3;
    }
}

/// <summary>
/// Unlike RegisterHandler's lookup, this calls every slot with this MIDI value, each with its own
/// parameter. It returns true if at least one was called.
/// </summary>
public static bool OnMidiRemoteAutomation(int /* int32_t */ iParm1, int /* int32_t */ iParm2)
{
    int ii;
    bool fWasHandled = false;

    /* private that we turn -50-2 -> this iParm1 value when it is RegisterHandler()-ed. */
    for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
    {
        if (m_rglAutoHandler[ii].Handler != null &&
             m_rglAutoHandler[ii].iMidiAutomation == iParm1)
        {
            m_rglAutoHandler[ii].Handler
                    .OnMidiRemoteAutomation(
                            m_rglAutoHandler[ii].iParam,
                            iParm2);

            /* Some AutomationHandler objects need to listen to the same midi controller */

            fWasHandled = true;
        }
    }

    return fWasHandled;
}

public static int GetDefaultWfxValue(int /* CTrack* */ iTrackSave,
                                     int /* CEffHolder* */ iEffp,
                                     int /* int32_t */ iParam)
{
    IVstEffect pvst;
    int lValue = 0;

    // For iEffp -1, parameter 0 reads the track volume and any other parameter reads the pan.
    if (-1 == (int)iEffp)
    {
        if (iParam == 0)
        {
            lValue = TrkUtil.TrackVol(iTrackSave);
        }
        else
        {
            lValue = TrkUtil.TrackPan(iTrackSave);
        }
    }
    else
    {
        int lReserved;

        pvst = null;

        // -3 means the synth on the track's port; any other value is looked up as an effect
        // holder.
        if (-3 == (int)iEffp)
        {
            pvst = SynthMgr.VstOfPort(TrkUtil.TrackPort(iTrackSave));
        }
        else
        {
            CEffHolder pCEffHolder = DXUtil.EffOfIeffp(iEffp);

            if (null != pCEffHolder.PVst())
            {
                pvst = pCEffHolder.PVst();
            }
        }

        // An effect with no VST keeps the default of 0.
        if (null != pvst)
        {
            lValue = DXUtil.VstParamValR4toI4(
                pvst.FilterInfoR4(45, iParam, out lReserved ));
        }
    }

    return lValue;
}

public static void ReadCompressedWfxData(int iTrackSave, int /* CEffHolder* */ iEffp,
        int /* int32_t */ iParam, ref int[] rglAutomationStream)
{
    bool fRead;

    // MIDI tracks read controller data from the track. Audio tracks read only through the mix
    // handler, and only when the UI mode is not Off and no temporary sequence is active.
    if (TrkUtil.IsTrackMidi(iTrackSave))
    {
        fRead = CtrlUtl.ReadCompressedWfxDataMidi
            (iTrackSave, iEffp, iParam, ref rglAutomationStream);
    }
    else
    {
        if (AddinMgr.g_handlerPmix != null &&
            m_modeUI > AUTOMODE_Off &&
            ! SeqMgr.InTempSequence())
        {
            fRead = AddinMgr.g_handlerPmix.DoesWfxDataExist(iTrackSave, iEffp, iParam);

            if (fRead)
                rglAutomationStream = AddinMgr.g_handlerPmix.
                        ReadCompressedWfxData(iTrackSave, iEffp, iParam);
        }
        else
        {
            fRead = false;
        }
    }

    // Fallback is a flat three-entry stream. For a default of 100 it becomes [100, Int32.MaxValue,
    // 536871012], where the last entry is 100 with bit 29 set.
    if (! fRead)
    {
        System.Array.Resize<int>(ref rglAutomationStream, 3);

        rglAutomationStream[0] = GetDefaultWfxValue(iTrackSave, iEffp, iParam) & 0xFFFFFF;
        rglAutomationStream[1] = Int32.MaxValue;
        rglAutomationStream[2] = rglAutomationStream[0] | (1<<29);
    }
}

/// <summary>
/// Records a VST parameter change into the first slot matching this effect and parameter index, but
/// only when writing and the value is in -1 to 1.
/// </summary>
public static void Handle_EffectAutomation(int /* int32_t */ iEffp, int index, float value)
{
    int ii;
    CEffHolder pCEff;

    pCEff = DXUtil.EffOfIeffp(iEffp);

    // Index and value both -1 means do nothing.
    if (index != -1 || value != -1.0)
    {
        if (value >= -1.0 && value <= 1.0 && m_mode >= AUTOMODE_Write && null != pCEff)
        {
            for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
            {
                if (m_rglAutoHandler[ii].Handler != null &&
                    m_rglAutoHandler[ii].iEffp == (int)iEffp &&
                    m_rglAutoHandler[ii].iParam == (int)index)
                {
                    AutoWrite(ii, DXUtil.VstParamValR4toI4(value), 0);
                    break;
                }
            }
        }
    }
}

public static int SetAutoStream(int /* CTrack* */ iTrackSave, IEff peff, IVstEffect pvst, int /* CEffHolder* */ iEffp, int /* int32_t */ iParam, int /* int32_t */ lValue)
{
    int[] rglAutomationStream = null;
    int /* int32_t */ cEntries, iRslt;

    // Stored data is used for TOUCH_OFF on a MIDI track, or whenever the mix handler holds data
    // for this parameter. Otherwise the stream is built flat from lValue.
    if ((lValue == TOUCH_OFF && TrkUtil.IsTrackMidi(iTrackSave)) ||
        (AddinMgr.g_handlerPmix != null &&
         AddinMgr.g_handlerPmix.DoesWfxDataExist(iTrackSave, iEffp, iParam)))
    {
        ReadCompressedWfxData(iTrackSave, iEffp, iParam, ref rglAutomationStream);
    }
    else
    {
        System.Array.Resize<int>(ref rglAutomationStream, 3);

        // TOUCH_OFF on an audio track with no stored data falls back to the track or plugin
        // default.
        if (lValue == TOUCH_OFF)
        {
            lValue = GetDefaultWfxValue(iTrackSave, iEffp, iParam);
        }

        rglAutomationStream[0] = lValue & 0xFFFFFF;
        rglAutomationStream[1] = Int32.MaxValue;
        rglAutomationStream[2] = rglAutomationStream[0] | (1<<29);
    }

    // The entry count is the array length, so a stream read from storage keeps its own size.
    cEntries = rglAutomationStream.GetUpperBound(0) + 1;

    iRslt = SetAutoStream1(peff, pvst, iParam, rglAutomationStream, (int)cEntries);

    return 0;
}

/// <summary>
/// Picks the synth VST for iEffp -3, or else the holder's VST, or its plain effect when it has no
/// VST, and then builds the stream.
/// </summary>
public static int SetAutoStream(int /* CTrack* */ iTrackSave, int /* CEffHolder* */ iEffp, int /* int32_t */ iParam, int /* int32_t */ lValue)
{
    CEffHolder pCEff;

    IEff peff;
    IVstEffect pvst;

    peff = null;
    pvst = null;

    if (-3 == (int)iEffp)
    {
        pvst = SynthMgr.VstOfPort(TrkUtil.TrackPort(iTrackSave));
    }
    else
    {
        pCEff = DXUtil.EffOfIeffp(iEffp);

        if (null != pCEff.PVst())
        {
            pvst = pCEff.PVst();
        }
        else
        {
            peff = pCEff.PEff();
        }
    }

    return SetAutoStream(iTrackSave, peff, pvst, iEffp, iParam, lValue);
}

/// <summary>
/// Copies the stream to unmanaged memory, passes it to the VST if there is one, otherwise to the
/// effect, and frees the memory afterwards. It returns the default 0 when both are null.
/// </summary>
public static int SetAutoStream1(IEff peff, IVstEffect pvst, int /* int32_t */ iParam,
                                 int[] rglAutomationStream /* int32_t* */, int /* int32_t */ cEntries)
{
    nint /* int32_t* */ pAutomationStreamUnmanaged;
    int /* int32_t */ iRslt = default;

    /* In the usual way, we call the dynamic library with unmanaged memory. */

    pAutomationStreamUnmanaged = AsBase.InteropUtil.HandleOfRgi(rglAutomationStream, cEntries);

    if (pvst != null)
    {
        iRslt = pvst.AutoStream(iParam, (int)pAutomationStreamUnmanaged);
    }
    else if (peff != null)
    {
        iRslt = peff.AutoStream(iParam, (int)pAutomationStreamUnmanaged);
    }

    AsBase.InteropUtil.FreeHandleOfRgb(pAutomationStreamUnmanaged);

    return iRslt;
}

public static int SetAutoStream1(int /* CTrack* */ iTrackSave, int /* CEffHolder* */ iEffp, int /* int32_t */ iParam, int[] rglAutomationStream /* int32_t* */, int /* int32_t */ cEntries)
{
    CEffHolder pCEff;

    IEff peff;
    IVstEffect pvst;

    peff = null;
    pvst = null;

    if (-3 == (int)iEffp)
    {
        pvst = SynthMgr.VstOfPort(TrkUtil.TrackPort(iTrackSave));
    }
    else
    {
        pCEff = DXUtil.EffOfIeffp(iEffp);

        if (null != pCEff.PVst())
        {
            pvst = pCEff.PVst();
        }
        else
        {
            peff = pCEff.PEff();
        }
    }

    return SetAutoStream1(peff, pvst, iParam, rglAutomationStream, cEntries);
}

/// <summary>
/// Parameter -1 with a null pointer is the reset call to the plugin.
/// </summary>
public static void ResetAutoStream(IVstEffect pvst)
{
    pvst.AutoStream(-1, (int)System.IntPtr.Zero);
}

public static void ResetAutoStream(IEff peff)
{
    peff.AutoStream(-1, (int)System.IntPtr.Zero);
}

/// <summary>
/// For effects, slider 0 to 127 maps to -16383 to 16383; for example 127 gives 127*32766/127-16383
/// = 16383, and 0 gives -16383. Values for iEffp -1 other than iCtrl -2 and -3 pass through
/// unchanged.
/// </summary>
public static int ConvertCtrlFromSliderToFileUnits(int iEffp, int iCtrl, int lVal)
{
    if (iEffp != -1)
    {
        lVal = (int)((lVal * 32766 / 127 - 16383)); // smartertune
    }
    else
    {
        if (iCtrl == -2)            /* TempoTrack */
        {
            lVal = (4 - (int)(lVal * -2.3307087f));
        }
        else if (iCtrl == -3)        /* MetroTrack */
        {
            // For example 127 gives (127<<14)/127 = 16384.
            lVal = ((lVal << 14) / 127);          /* Convert from range 0-127 to 0-16383 */
        }
    }

    return lVal;
}

/// <summary>
/// Reverses the mapping above with integer division; for example 16383 gives 32766*127/32766 = 127.
/// </summary>
public static int ConvertCtrlFromFileToSliderUnits(int iEffp, int iCtrl, int lVal)
{
    if (iEffp != -1)
    {
        lVal = (lVal + 16383) * 127 / 32766;  /* convert from smartertune back to slider units */
    }
    else
    {
        if (iCtrl == -2)            /* TempoTrack */
        {
            lVal = (int)((lVal * 127 - 127) / 298);
        }
        else if (iCtrl == -3)        /* MetroTrack */
        {
            lVal = (lVal * 127 >> 14);
        }
    }

    return lVal;
}

public static void InsertMidiCtrlEvent(int iTrackSave, int /* int32_t */ ticks, int iChan,
                                int /* CEffHolder* */ iEffp, int /* int32_t */ iParam, int /* int32_t */ lParm)
{
    int ll;
    int lMsb;
    int lStatus;

    // Negative iEffp other than -3 writes MIDI events on the track; the synth (-3) and real
    // effects get an FX ramp event.
    if (iEffp < 0 && iEffp != -3)
    {
        /* Controller Change event */
        if (iParam >= 0)
        {
            // A non-negative parameter is used as the controller number.
            TrkUtil.InsertMidiEvent(
                    iTrackSave, ticks, 0xB000, iChan, (int)iParam, lParm);
        }
        else
        {
            if (iParam == -2)
            {
                // Tempo values are converted, then clamped to the range 200000 to 0xFFFFFF before
                // they are set.
                ll = SeqMgr.ConvertTempoUsecPerQNoteToBpq( (int)lParm );

                if (ll < 200000)
                {
                    ll = 200000;
                }
                else if (ll > 0xFFFFFF)
                {
                    ll = 0xFFFFFF;
                }
                SeqMgr.SetTempoAt((int)ticks, (int)ll);
            }
            /* TempoTrack */
            else
            {
                lMsb = 0;

                if (iParam == -4)
                {
                    lStatus = 0xD000;
                    ll = lParm;
                }
                else
                {
                    // Splits the value into a 7-bit low part and a high part; for example 8192
                    // gives ll 0 and lMsb 64.
                    lStatus = 0xE000;
                    ll = lParm & 0x7f;
                    lMsb = (int)(lParm / 128);
                }

                TrkUtil.InsertMidiEvent(iTrackSave, ticks, lStatus, iChan, ll, lMsb);
            }
        }
    }
    else
    {
        CtrlUtl.InsertFxRampEvent(g.Tracks[(int)iTrackSave], (int)ticks, (int)iEffp, (int)iParam, (int)lParm, 0);
    }
}

/* Midi automation on Vol and Pan tracks, lets you draw in controller events for channel.
 *   Fore effects automation, it lets you draw ramps events on selected effect or FxBus track.
 */
public static AsNative.ITrack /* CTrackPrc* */ TrkActiveForMidiCtrl(int iParam, int iTrackSave)
{
    // Parameter -2 always uses the track at index 1. Otherwise, if form 11 is visible, its active
    // track wins over iTrackSave.
    if (iParam == -2)
    {
        return g.Tracks[1];
    }
    else if (PageMgr.IsFormVisible(11))
    {
        return ((TrkRoll)PageMgr.FormOf(11)).TrkActive();
    }
    else if(iTrackSave <= g.Tracks.Count())
    {
        return g.Tracks[iTrackSave];
    }
    else
    {
        ErrMgr.DebugAssertFalseUlc(1618);
        return null;
    }
}

/// <summary>
/// Rebuilds every derived flag from scratch on each call, so the order of register and unregister
/// calls does not matter.
/// </summary>
private static void RegListChanged()
{
    int ii, jj;

    m_fAnyCtrlsRegistered = false;
    m_fAnyCtrlsAssignedToMidiEvents = false;

    for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
    {
        if (m_rglAutoHandler[ii].Handler != null)
        {
            m_fAnyCtrlsRegistered = true;

            if (m_rglAutoHandler[ii].iMidiAutomation != -1)
            {
                /* Don't check all the other handlers to see if there is another
                 * with the same handler and with a different iMidiAutomation value.
                 * Why would they do that?
                 */
                m_fAnyCtrlsAssignedToMidiEvents = true;
            }

            // Marked true here, then cleared below if an earlier slot holds the same instance, so
            // only the lowest slot of each instance is marked.
            m_rglAutoHandler[ii].f1stRefToInstance = true;

            /* Maybe the same instance was refgistered multiple times.
             *   Just iterate.
             */
            for (jj = 0; jj < ii; ++jj)
            {
                ref AutomationHandler pRef = ref m_rglAutoHandler[jj];

                if (m_rglAutoHandler[ii].Handler == pRef.Handler)
                {
                    m_rglAutoHandler[ii].f1stRefToInstance = false;
                    break;
                }
            }
        }
    }

    // Timer hook 8 drives TimerHook; it stays on while at least one slot is filled.
    if (m_fAnyCtrlsRegistered)
        Core.SetTimerHook( 8 );
    else
        Core.ClearTimerHook( 8 );
}

private static void RecordMidiAutomationEvent(int /* int32_t */ ticksPos,
                                              int /* int32_t */ iViewAutom, int /* int32_t */ lVal)
{
    // Grows by 20 ints at a time; the extra int keeps room for the value written at index count
    // plus one. A null array is created on the first call.
    if (m_cMidiCapture >= m_cMidiCaptureAllocated)
    {
        m_cMidiCaptureAllocated += 20;
        System.Array.Resize<int>(ref m_rglMidiCapture, m_cMidiCaptureAllocated + 1);
    }
    m_rglMidiCapture[m_cMidiCapture] = (int)ticksPos;

    // TOUCH_OFF is stored as bit 24 alone, outside the range of a normal value.
    if (lVal == TOUCH_OFF)
    {
        lVal = 0x1000000;
    }
    // & binds tighter than |, so the value keeps its low 28 bits and the view index fills bits 28
    // to 31. For example view 2 with value 100 gives 0x20000064.
    lVal = lVal & 0xFFFFFFF | (iViewAutom << 28);
    m_rglMidiCapture[m_cMidiCapture + 1] = (int)lVal;

    m_cMidiCapture += 2;
}

private static void RecordWaveAutomationEvent(int /* int32_t */ lSamplePos,
                                              int /* int32_t */ iViewAutom, int /* int32_t */ lValue)
{
    if (m_cWaveCapture >= m_cWaveCaptureAllocated)
    {
        m_cWaveCaptureAllocated += 20;
        System.Array.Resize<int>(ref m_rglWaveCapture, m_cWaveCaptureAllocated + 1);
    }
    m_rglWaveCapture[m_cWaveCapture] = (int)lSamplePos;

    // Like the MIDI capture, except a normal value is masked to 24 bits, so bit 24 marks only
    // TOUCH_OFF.
    if (lValue == TOUCH_OFF)
    {
        lValue = 0x1000000;
    }
    else
    {
        lValue = lValue & 0xFFFFFF;
    }
    lValue = lValue | (iViewAutom << 28);
    m_rglWaveCapture[m_cWaveCapture + 1] = (int)lValue;

    m_cWaveCapture += 2;
}

//private
static void GetEffOrVst(int /* int32_t */ iTrackSave, int /* int32_t */ iEffp,
                        ref AsNative.IEff peff, ref AsNative.IVstEffect pvst)
{
    peff = null;
    pvst = null;

    if (-3 == (int)iEffp)
    {
        pvst = SynthMgr.VstOfPort(TrkUtil.TrackPort(iTrackSave));
    }
    else
    {
        CEffHolder pCEff = DXUtil.EffOfIeffp(iEffp);

        if (null != pCEff.PVst())
        {
            pvst = pCEff.PVst();
        }
        else
        {
            peff = pCEff.PEff();
        }
    }
}

} // class

} // ns
