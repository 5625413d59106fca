using System;
using System.Collections.Generic;

using AsBase;
using AsNative;

namespace astudio {

public sealed partial class AutomationUtil
{

/* Write types of AutoWrite(), made of the AUTOWRITEF_ bits: live values from the user interface
 * are echoed to the device, and the last write of a pass comes when playing is done. A write
 * type of 0 is a value the device itself already has (an effect's own editor, a control surface).
 */
public const int WTY_DURING_PLAY_LIVE = 1;  /* AUTOWRITEF_EchoToDevice */
public const int WTY_REMOTE_DONE      = 3;  /* AUTOWRITEF_EchoToDevice | AUTOWRITEF_DonePlaying */

/* The control was let go: the same value as TOUCH_OFF. */
public const int VAL_TOUCH_UP = -1000000;

/* Records one value of a registered handler at the song position while writing automation
 * (Write mode and up). In Touch mode, letting go (TOUCH_OFF) ends the stretch being written and
 * the track's own data comes back from there; in Write and Latch modes only the end of playing
 * ends it. AutoFlush puts what was recorded into the track.
 */
public static void AutoWrite(int irgHandler, int lVal, int wty)
{
    if (irgHandler < 0 || irgHandler >= C_AUTO_HANDLERS ||
        m_rglAutoHandler[irgHandler].Handler == null ||
        m_mode < AUTOMODE_Write)
    {
        return;
    }

    bool fDone = (wty & AUTOWRITEF_DonePlaying) != 0;

    if (lVal == TOUCH_OFF && m_mode != AUTOMODE_Touch && !fDone)
    {
        return;
    }

    int iTrackSave = m_rglAutoHandler[irgHandler].iTrackSave;
    int iEffp = m_rglAutoHandler[irgHandler].iEffp;
    int iParam = m_rglAutoHandler[irgHandler].iParam;
    int iChan = m_rglAutoHandler[irgHandler].iChan;
    bool fMidi = TrkUtil.IsTrackMidi(iTrackSave);

    /* Let the listener hear it now */
    if ((wty & AUTOWRITEF_EchoToDevice) != 0 && lVal != TOUCH_OFF)
    {
        if (iEffp != -1)
        {
            IEff peff = null;
            IVstEffect pvst = null;

            GetEffOrVst(iTrackSave, iEffp, ref peff, ref pvst);
            SetAutoStream(iTrackSave, peff, pvst, iEffp, iParam, lVal);
        }
        else if (fMidi && iParam != -2 && iChan >= 0 &&
                 SynthMgr.IsMidiOutStarted(TrkUtil.TrackPort(iTrackSave)))
        {
            int lFile = MidiCtrlFileUnits(iEffp, iParam, lVal);

            if (iParam >= 0)
                SynthMgr.MidiOutEvent(TrkUtil.TrackPort(iTrackSave), 0xB000 | iParam, iChan, iParam, lFile, 0);
            else if (iParam == -3)
                SynthMgr.MidiOutEvent(TrkUtil.TrackPort(iTrackSave), 0xE000, iChan, lFile & 0x7f, lFile >> 7, 0);
            else
                SynthMgr.MidiOutEvent(TrkUtil.TrackPort(iTrackSave), 0xD000, iChan, lFile, 0, 0);
        }
    }

    if (fMidi)
    {
        RecordMidiAutomationEvent(PosMgr.GetPosTicks(), irgHandler, lVal);
    }
    else
    {
        RecordWaveAutomationEvent(PosMgr.GetPosSample(), irgHandler, lVal);
    }

    m_iViewAutoWriteMask |= 1 << irgHandler;
}

/* Writes the recorded automation into the tracks (MIDI tracks as events, audio tracks as the
 * streams of the mixing add-in) and empties the record buffers. Each stretch of values replaces the data
 * it covers; where it was let go the old value is put back.
 */
public static void AutoFlush()
{
    int ii, i;
    int mask = m_iViewAutoWriteMask;

    m_iViewAutoWriteMask = 0;

    if (mask != 0 && Autom.Active() != null)
    {
        Autom.Active().Flush();
    }

    for (ii = 0; ii < C_AUTO_HANDLERS; ii++)
    {
        if ((mask & (1 << ii)) == 0 || m_rglAutoHandler[ii].Handler == null)
            continue;

        bool fMidi = TrkUtil.IsTrackMidi(m_rglAutoHandler[ii].iTrackSave);
        int[] rglCapture = fMidi ? m_rglMidiCapture : m_rglWaveCapture;
        int cCapture = fMidi ? m_cMidiCapture : m_cWaveCapture;
        List<int> rgPos = new List<int>();
        List<int> rgVal = new List<int>();

        for (i = 0; i < cCapture; i += 2)
        {
            if (((rglCapture[i + 1] >> 28) & 0xF) != ii)
                continue;

            /* 0x1000000 is TOUCH_OFF; the value is sign extended from 28 or 24 bits */
            int lVal = rglCapture[i + 1] & 0xFFFFFFF;

            if (lVal == 0x1000000)
            {
                if (rgPos.Count > 0)
                    AutoFlushStretch(ii, fMidi, rgPos, rgVal, rglCapture[i], true);
                rgPos.Clear();
                rgVal.Clear();
                continue;
            }

            rgPos.Add(rglCapture[i]);
            rgVal.Add(fMidi ? (lVal << 4) >> 4 : (lVal << 8) >> 8);
        }

        if (rgPos.Count > 0)
            AutoFlushStretch(ii, fMidi, rgPos, rgVal, rgPos[rgPos.Count - 1], false);
    }

    m_cMidiCapture = 0;
    m_cWaveCapture = 0;

    if (mask != 0)
    {
        g.Core.FileContentChanged();

        if (Autom.Active() != null)
            Autom.Active().CopyDataFromTrack();
    }
}

/* One stretch of handler ii from rgPos[0] to posEnd (ticks or samples). fTouchOff: it was let
 * go at posEnd, so the value the track had there goes back at posEnd.
 */
private static void AutoFlushStretch(int ii, bool fMidi, List<int> rgPos, List<int> rgVal, int posEnd, bool fTouchOff)
{
    int i;
    int iTrackSave = m_rglAutoHandler[ii].iTrackSave;
    int iEffp = m_rglAutoHandler[ii].iEffp;
    int iParam = m_rglAutoHandler[ii].iParam;
    int iChan = m_rglAutoHandler[ii].iChan;

    if (iChan < 0)
        iChan = 0;

    if (fMidi)
    {
        int lValEnd = CtrlUtl.GetMidiCtrlValAt(iTrackSave, iEffp, iParam, -1, posEnd);
        int lValPrev = int.MinValue;

        Undo.CaptureUndoTrack(iParam == -2 ? 1 : iTrackSave, "Automation");
        CtrlUtl.EraseTrackCtrlData1(g.Tracks[iParam == -2 ? 1 : iTrackSave], iEffp, iParam, rgPos[0], posEnd);

        for (i = 0; i < rgPos.Count; i++)
        {
            int lVal = MidiCtrlFileUnits(iEffp, iParam, rgVal[i]);

            /* At the let-go point the old value wins */
            if (lVal == lValPrev || (fTouchOff && rgPos[i] >= posEnd))
                continue;
            InsertMidiCtrlEvent(iTrackSave, rgPos[i], iChan, iEffp, iParam, lVal);
            lValPrev = lVal;
        }

        if (fTouchOff && lValEnd != lValPrev)
            InsertMidiCtrlEvent(iTrackSave, posEnd, iChan, iEffp, iParam, lValEnd);

        LoopMgr.InvalidateTrack(iTrackSave, false);
    }
    else if (AddinMgr.g_handlerPmix != null)
    {
        /* The stream as (position, value entry) points: the old ones before and after the
         * stretch, the recorded ones, and the old value again at the let-go point.
         */
        int[] rglOld = null;
        List<int> rgPt = new List<int>();
        List<int> rgPtAfter = new List<int>();
        long pos = 0;
        int lEntryEnd = 0;

        ReadCompressedWfxData(iTrackSave, iEffp, iParam, ref rglOld);

        for (i = 0; i < rglOld.Length; i += 2)
        {
            int lEntry = rglOld[i] & ~(1 << 29);

            if (pos <= posEnd)
                lEntryEnd = lEntry;
            if (pos < rgPos[0])
            {
                rgPt.Add((int)pos);
                rgPt.Add(lEntry);
            }
            else if (pos > posEnd)
            {
                rgPtAfter.Add((int)Math.Min(pos, Int32.MaxValue));
                rgPtAfter.Add(lEntry);
            }
            if ((rglOld[i] & (1 << 29)) != 0 || i + 1 >= rglOld.Length)
                break;
            pos += rglOld[i + 1];
        }

        for (i = 0; i < rgPos.Count; i++)
        {
            if (fTouchOff && rgPos[i] >= posEnd)
                continue;
            rgPt.Add(rgPos[i]);
            rgPt.Add(rgVal[i] & 0xFFFFFF);
        }
        if (fTouchOff)
        {
            rgPt.Add(posEnd);
            rgPt.Add(lEntryEnd);
        }
        rgPt.AddRange(rgPtAfter);

        int[] rglNew = new int[rgPt.Count - 1];

        for (i = 0; i + 2 < rgPt.Count; i += 2)
        {
            rglNew[i] = rgPt[i + 1];
            rglNew[i + 1] = rgPt[i + 2] - rgPt[i];
        }
        rglNew[i] = rgPt[i + 1] | (1 << 29);

        UndoWfx wfx = new UndoWfx("Automation");

        if (wfx.CaptureBeforeEdit(iTrackSave, iEffp, iParam))
            Undo.UndoRecord(wfx);
        AddinMgr.g_handlerPmix.WriteCompressedWfxData(iTrackSave, iEffp, iParam, 0, rglNew);
    }
}

/* Recorded MIDI values of standard controls are in slider units for tempo, pitch bend and
 * pressure (ViewAutom writes its slider); effect values are in file units already.
 */
private static int MidiCtrlFileUnits(int iEffp, int iParam, int lVal)
{
    if (iEffp == -1 && iParam < 0)
    {
        lVal = ConvertCtrlFromSliderToFileUnits(iEffp, iParam, lVal);
        if (iParam == -3 && lVal > 16383)
            lVal = 16383;
    }
    return lVal;
}

} // class

} // ns
