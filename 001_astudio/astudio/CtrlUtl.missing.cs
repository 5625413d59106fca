using System;
using System.Collections.Generic;
using AsBase;
using AsNative;

namespace astudio
{
   public sealed partial class CtrlUtl
   {
   //---------------------------------------------------------------------------------------------
   // CopyMidiCtrlDataFromTrack() - Reads a controller or effect parameter of a track into an array,
   //                               one value per point from ticksStart to ticksEnd; the inverse of
   //                               CopyMidiCtrlDataToTrack
   //---------------------------------------------------------------------------------------------
      public static void CopyMidiCtrlDataFromTrack(AsNative.ITrack trk, int iEffp, int iCtrl, int ticksStart, int ticksEnd,
                                                   int minData, int maxData, int[] rgi, ViewAutom viewClient) {
         int        iLast      = rgi.GetUpperBound(0);
         List<int>  rgEv       = CtrlEventsOfTrack(trk, iEffp, iCtrl, -1);
         int        valDefault = EffParmDefaultFileUnits(iEffp, iCtrl);

         for (int i = 0; i <= iLast; i++) {
            int ticks;
            if (viewClient != null)
               ticks = viewClient.TimeOfX(i);
            else if (iLast == 0)
               ticks = ticksStart;
            else
               ticks = (int)((long)(ticksEnd - ticksStart) * i / iLast) + ticksStart;

            int val = CtrlValOfEvents(rgEv, ticks, valDefault);
            if (iEffp == -1) {
               if (maxData == 1)
                  val = (val >= 64) ? 1 : 0;                 // switch, written as 127 for on
               else if (iCtrl == -3)                         // pitch bend: 0..16383 back onto the range
                  val = (val * (maxData - minData) + 8191) / 16383 + minData;
               else if (iCtrl != -2)                         // tempo is kept in BPM as it is
                  val += minData;
            }
            if (val < minData)
               val = minData;
            else if (val > maxData)
               val = maxData;
            rgi[i] = val;
         }
      }

   //---------------------------------------------------------------------------------------------
   // CopyNoteRampDataFromGraph() - Writes the ramp dialog's graph over the note span of the track;
   //                               the inverse of CopyNoteRampDataToGraph
   //---------------------------------------------------------------------------------------------
      public static void CopyNoteRampDataFromGraph(GraphCtrl gctrl, int iCtrl, int cData, int minData, int maxData) {
         int[] rgData = new int[cData];
         AsNative.ITrack trk = m_trkEvents;
         if (iCtrl == -2)
            trk = ((AsNative.ITracks)g.Tracks)[1];
         gctrl.GetDataArray(rgData, 0, cData - 1);
         int iChan = TrkUtil.TrackChan1(m_trkEvents);
         if (iChan < 0)
            iChan = 0;
         // The graph replaces what the note's span held.
         EraseTrackCtrlData1(trk, -1, iCtrl, m_ticksStartRamp, m_ticksEndRamp);
         CopyMidiCtrlDataToTrack(trk, -1, iCtrl, iChan, m_ticksStartRamp, m_ticksEndRamp, minData, maxData, rgData, null);
         LoopMgr.InvalidateTrack(LoopMgr.ITrackSaveOfTrackEvents(trk), false);
      }

   //---------------------------------------------------------------------------------------------
   // CompressParamRamp() - Turns cData values spread over cTicks into the compressed stream that
   //                       CopyMidiCtrlDataToTrack writes: value entries (24 bits, bit 30 ramp)
   //                       each followed by its length in ticks, the last value with bit 29.
   //                       Straight runs become one ramp: a segment is split at its worst point
   //                       until every point is within half a slider step of the line.
   //---------------------------------------------------------------------------------------------
      public static int[] CompressParamRamp(int cData, int cTicks, int[] rgData, bool fRamp, ViewAutom viewClient) {
         const double lSquareMax = 128d * 128d;              // half of 32766 / 127, squared
         int   i, iSplit;
         int[] rgTicks = new int[cData];
         for (i = 0; i < cData; i++) {
            if (viewClient != null)
               rgTicks[i] = viewClient.TimeOfX(i) - viewClient.TimeOfX(0);
            else if (cData > 1)
               rgTicks[i] = (int)((long)cTicks * i / (cData - 1));
         }

         m_cComp = 0;
         if (cData > 1) {
            AddCompSegment(0, cData - 1, CompSegmentError(rgData, rgTicks, 0, cData - 1, fRamp, out iSplit));
            while (true) {
               int iWorst = 0;
               for (i = 1; i < m_cComp; i++) {
                  if (m_rgComp[i].lSquare > m_rgComp[iWorst].lSquare)
                     iWorst = i;
               }
               if (m_rgComp[iWorst].lSquare <= lSquareMax)
                  break;
               int i1 = m_rgComp[iWorst].i1;
               int i2 = m_rgComp[iWorst].i2;
               CompSegmentError(rgData, rgTicks, i1, i2, fRamp, out iSplit);
               int iUnused;
               m_rgComp[iWorst].i2      = iSplit;
               m_rgComp[iWorst].lSquare = CompSegmentError(rgData, rgTicks, i1, iSplit, fRamp, out iUnused);
               AddCompSegment(iSplit, i2, CompSegmentError(rgData, rgTicks, iSplit, i2, fRamp, out iUnused));
            }
         }

         int[] rgStream = new int[m_cComp * 2 + 1];
         for (i = 0; i < m_cComp; i++) {
            rgStream[i * 2]     = (rgData[m_rgComp[i].i1] & 16777215) | (fRamp ? 1073741824 : 0);
            rgStream[i * 2 + 1] = rgTicks[m_rgComp[i].i2] - rgTicks[m_rgComp[i].i1];
         }
         rgStream[m_cComp * 2] = (rgData[cData - 1] & 16777215) | 536870912;
         return rgStream;
      }

   //---------------------------------------------------------------------------------------------
   // CompSegmentError() - Largest squared distance of a point inside i1..i2 from the segment (a
   //                      line, or the first value held when not fRamp); iSplit gets that point.
   //                      Points at the ticks of either end cannot be split off and do not count.
   //---------------------------------------------------------------------------------------------
      private static double CompSegmentError(int[] rgData, int[] rgTicks, int i1, int i2, bool fRamp, out int iSplit) {
         double lSquareWorst = 0;
         iSplit = -1;
         for (int i = i1 + 1; i < i2; i++) {
            if (rgTicks[i] <= rgTicks[i1] || rgTicks[i] >= rgTicks[i2])
               continue;
            double valLine = rgData[i1];
            if (fRamp)
               valLine += (double)(rgData[i2] - rgData[i1]) * (rgTicks[i] - rgTicks[i1]) / (rgTicks[i2] - rgTicks[i1]);
            double lSquare = (rgData[i] - valLine) * (rgData[i] - valLine);
            if (lSquare > lSquareWorst) {
               lSquareWorst = lSquare;
               iSplit = i;
            }
         }
         return lSquareWorst;
      }

   //---------------------------------------------------------------------------------------------
   // EraseTrackCtrlData1() - Deletes a controller's or effect parameter's events from ticksStart
   //                         through ticksEnd (int.MaxValue: to the end of the track)
   //---------------------------------------------------------------------------------------------
      public static unsafe void EraseTrackCtrlData1(AsNative.ITrack trk, int iEffp, int iCtrl, int ticksStart, int ticksEnd) {
         int val, ticks, iRpn, flagsWfx;
         AsNative.MidiEvent ev = TrkUtil.TrackFirstEventAtOrAfter1(trk, ticksStart);
         // ticksEnd itself goes too, since the copy functions write their last value there.
         int ticksLimit = (ticksEnd == int.MaxValue) ? int.MaxValue : ticksEnd + 1;
         // The delete leaves ev on the following event, which is looked at before moving on.
         while (NextCtrlEvent(ref ev, iEffp, iCtrl, false, ticksLimit, &val, &ticks, &iRpn, &flagsWfx))
            TrkUtil.EventDeleteKeepPtr(ref ev, true);
      }

   //---------------------------------------------------------------------------------------------
   // GetMidiCtrlValAt() - Value (file units) of a controller or effect parameter of a track at a
   //                      time: the last event at or before it, run on to the next one when that
   //                      event is a ramp; the default before the first event
   //---------------------------------------------------------------------------------------------
      public static int GetMidiCtrlValAt(int iTrack, int iEffp, int iParam, int iChan, int ticks) {
         if (iEffp == -1 && iParam == -2)
            iTrack = 1;                                      // tempo lives on track 1
         List<int> rgEv = CtrlEventsOfTrack(((AsNative.ITracks)g.Tracks)[iTrack], iEffp, iParam, iChan);
         return CtrlValOfEvents(rgEv, ticks, EffParmDefaultFileUnits(iEffp, iParam));
      }

   //---------------------------------------------------------------------------------------------
   // CtrlEventsOfTrack() - The events of one controller or effect parameter of a track, in time
   //                       order, as ticks, value and ramp flag; iChan -1 takes every channel
   //---------------------------------------------------------------------------------------------
      private static unsafe List<int> CtrlEventsOfTrack(AsNative.ITrack trk, int iEffp, int iCtrl, int iChan) {
         int       val, ticks, iRpn, flagsWfx, err;
         bool      fAdvance = false;
         List<int> rgEv     = new List<int>();
         AsNative.MidiEvent ev = TrkUtil.TrackFirstEvent1(trk);
         while (NextCtrlEvent(ref ev, iEffp, iCtrl, fAdvance, int.MaxValue, &val, &ticks, &iRpn, &flagsWfx)) {
            fAdvance = true;
            if (iChan >= 0 && iEffp == -1 && iCtrl != -2 && ev.GetChan(out err) != iChan)
               continue;
            rgEv.Add(ticks);
            rgEv.Add(val);
            rgEv.Add(flagsWfx);
         }
         return rgEv;
      }

   //---------------------------------------------------------------------------------------------
      private static int CtrlValOfEvents(List<int> rgEv, int ticks, int valDefault) {
         // Last event at or before ticks; of several at one time the last one counts.
         int iLo = 0;
         int iHi = rgEv.Count / 3;
         while (iLo < iHi) {
            int iMid = (iLo + iHi) / 2;
            if (rgEv[iMid * 3] <= ticks)
               iLo = iMid + 1;
            else
               iHi = iMid;
         }
         int iEv = (iLo - 1) * 3;
         if (iEv < 0)
            return valDefault;
         int val = rgEv[iEv + 1];
         if (rgEv[iEv + 2] != 0 && iEv + 3 < rgEv.Count && rgEv[iEv + 3] > rgEv[iEv])
            val += (int)((long)(rgEv[iEv + 4] - val) * (ticks - rgEv[iEv]) / (rgEv[iEv + 3] - rgEv[iEv]));
         return val;
      }

   //---------------------------------------------------------------------------------------------
   // ReadCompressedWfxDataMidi() - Builds the automation stream (value, samples) of an effect
   //                               parameter from its ramp events in a MIDI track. Returns false
   //                               when the track holds none, and the caller uses the default.
   //---------------------------------------------------------------------------------------------
      public static unsafe bool ReadCompressedWfxDataMidi(int iTrackSave, int iEffp, int iParam, ref int[] rglAutomationStream) {
         List<int> rgEv = CtrlEventsOfTrack(((AsNative.ITracks)g.Tracks)[iTrackSave], iEffp, iParam, -1);
         if (rgEv.Count == 0)
            return false;

         int  iEntry      = 0;
         int  cEntries    = 0;
         int  lSamplePrev = 0;
         int  parmValPrev = AutomationUtil.GetDefaultWfxValue(iTrackSave, iEffp, iParam);
         bool fRampPrev   = false;
         rglAutomationStream = new int[0];
         for (int i = 0; i < rgEv.Count; i += 3) {
            // The ramp flag of an event ramps the segment that starts at it.
            AddFxParmRampEntry(ref rglAutomationStream, &iEntry, &cEntries, &lSamplePrev, &parmValPrev, rgEv[i],
                               rgEv[i + 1], fRampPrev);
            fRampPrev = rgEv[i + 2] != 0;
         }
         Array.Resize<int>(ref rglAutomationStream, iEntry + 1);
         rglAutomationStream[iEntry] = (parmValPrev & 16777215) | 536870912;
         return true;
      }

   //---------------------------------------------------------------------------------------------
   // SetTrackRPN1() - Sets a registered parameter (iCtrl 128 + RPN number) at the start of a track:
   //                  RPN select, then data entry MSB and LSB, replacing an earlier setting
   //---------------------------------------------------------------------------------------------
      public static unsafe void SetTrackRPN1(AsNative.ITrack trk, int iCtrl, int iVal) {
         bool fDefaulted;
         int  iRpn  = iCtrl - 128;
         int  iChan = TrkUtil.TrackChan1(trk);
         if (iChan < 0)
            iChan = 0;
         GetTrackRPN1(trk, iCtrl, true, &fDefaulted);
         TrkUtil.InsertMidiEvent1(trk, 0, 45056, iChan, 101, (iRpn >> 7) & 127);     // RPN MSB
         TrkUtil.InsertMidiEvent1(trk, 0, 45056, iChan, 100, iRpn & 127);            // RPN LSB
         TrkUtil.InsertMidiEvent1(trk, 0, 45056, iChan, 6, (iVal >> 7) & 127);       // data entry MSB
         TrkUtil.InsertMidiEvent1(trk, 0, 45056, iChan, 38, iVal & 127);             // data entry LSB
      }

   //---------------------------------------------------------------------------------------------
   // NextCtrlParm() - Moves iEffp / iParam on to the next control that has data in the track, in
   //                  the order the track first uses them. Returns false after the last one.
   //---------------------------------------------------------------------------------------------
      public static unsafe bool NextCtrlParm(int iTrack, ref int iEffp, ref int iParam) {
         CtrlParmEntry entry;
         entry.iEffp  = iEffp;
         entry.iParam = iParam;
         int iFound = -1;
         if (m_rgNextCtrlParm != null && m_iTrackNextCtrlParmPrev == iTrack)
            iFound = Array.IndexOf(m_rgNextCtrlParm, entry);

         // The list is made again for another track, or when a round starts from a control not in it.
         if (iFound < 0) {
            List<CtrlParmEntry> rg = new List<CtrlParmEntry>();
            int err, iEffpEv, iParamEv, flags, val;
            for (AsNative.MidiEvent ev = TrkUtil.TrackFirstEvent(iTrack); ev != null;
                 ev = TrkUtil.EvAdvanceToNextEvent(ref ev) ? ev : null) {
               int kind = ev.GetKind(out err);
               CtrlParmEntry e;
               e.iEffp = -1;
               if ((kind & 61440) == 45056) {
                  // bank select, data entry and the RPN / NRPN controllers are not sound controls
                  if (kind == 45056 || kind == 45062 || kind == 45088 || kind >= 45152)
                     continue;
                  e.iParam = kind & 127;
               }
               else if ((kind & 61440) == 57344)
                  e.iParam = -3;
               else if ((kind & 61440) == 53248)
                  e.iParam = -4;
               else if (kind == 65361)
                  e.iParam = -2;
               else if (TrkUtil.IsSeqSpecificEvent(ev, 50)) {
                  DecodeFxParm(ev.GetStringParam(out err), &iEffpEv, &iParamEv, &flags, &val);
                  e.iEffp  = iEffpEv;
                  e.iParam = iParamEv;
               }
               else
                  continue;
               if (!rg.Contains(e))
                  rg.Add(e);
            }
            if (AddinMgr.g_handlerPmix != null) {
               int iEnum = 0, iTrackWfx = 0, iEffpWfx = 0, iParamWfx = 0;
               while (AddinMgr.g_handlerPmix.NextWfx(ref iEnum, ref iTrackWfx, ref iEffpWfx, ref iParamWfx)) {
                  CtrlParmEntry e;
                  e.iEffp  = iEffpWfx;
                  e.iParam = iParamWfx;
                  if (iTrackWfx == iTrack && !rg.Contains(e))
                     rg.Add(e);
               }
            }
            m_rgNextCtrlParm         = rg.ToArray();
            m_iTrackNextCtrlParmPrev = iTrack;
            iFound = Array.IndexOf(m_rgNextCtrlParm, entry);
         }

         if (iFound + 1 >= m_rgNextCtrlParm.Length)
            return false;
         iEffp  = m_rgNextCtrlParm[iFound + 1].iEffp;
         iParam = m_rgNextCtrlParm[iFound + 1].iParam;
         return true;
      }

   //---------------------------------------------------------------------------------------------
   // EffConnectChainForVsti() - Hands the VST instrument of a MIDI track the automation streams of
   //                            its parameters (ramp events with effect -3 in the track)
   //---------------------------------------------------------------------------------------------
      public static unsafe void EffConnectChainForVsti(int iTrack) {
         AsNative.IVstEffect pvst = SynthMgr.VstOfPort(TrkUtil.TrackPort(iTrack));
         if (pvst == null)
            return;
         AutomationUtil.ResetAutoStream(pvst);

         List<int> rgParam = new List<int>();
         int err, iEffp, iParam, flags, val;
         for (AsNative.MidiEvent ev = TrkUtil.FirstSeqSpecificEvent(iTrack, 50); ev != null;
              TrkUtil.NextSeqSpecificEvent(iTrack, ref ev, 50)) {
            DecodeFxParm(ev.GetStringParam(out err), &iEffp, &iParam, &flags, &val);
            if (iEffp != -3 || rgParam.Contains(iParam))
               continue;
            rgParam.Add(iParam);
            // TOUCH_OFF reads the stream back from the track (ReadCompressedWfxDataMidi).
            AutomationUtil.SetAutoStream(iTrack, null, pvst, -3, iParam, AutomationUtil.TOUCH_OFF);
         }
      }

   //---------------------------------------------------------------------------------------------
   // InsertDelete() - Moves a track's controller data after audio was inserted (cSamples > 0) or
   //                  deleted (cSamples < 0) at lSampleStart: data after that point moves by the
   //                  same time; data in a deleted stretch ends up at its start
   //---------------------------------------------------------------------------------------------
      public static void InsertDelete(int iTrack, int lSampleStart, int cSamples) {
         int err;
         if (cSamples == 0)
            return;
         // Edits still in the automation view are written first; it reads the track again later.
         if (Autom.Active() != null)
            Autom.Active().InsertDelete(iTrack, lSampleStart, cSamples);

         int lSampleEnd = lSampleStart + Math.Abs(cSamples);
         int ticksStart = SeqMgr.TicksOfSamplesMap(lSampleStart);
         int dTicks     = SeqMgr.TicksOfSamplesMap(lSampleEnd) - ticksStart;
         if (cSamples < 0)
            dTicks = -dTicks;

         // Controller, pressure, pitch bend and effect ramp events are taken out and put back moved.
         AsNative.ITrack trk = ((AsNative.ITracks)g.Tracks)[iTrack];
         List<object[]> rgMove = new List<object[]>();
         AsNative.MidiEvent ev = TrkUtil.TrackFirstEventAtOrAfter1(trk, ticksStart);
         while (ev != null) {
            int kind  = ev.GetKind(out err);
            int ticks = ev.GetTicks(out err);
            if (kind == 65535)
               break;
            int kindClass = kind & 61440;
            bool fSeqFx = TrkUtil.IsSeqSpecificEvent(ev, 50);
            if (kindClass == 45056 || kindClass == 53248 || kindClass == 57344 || fSeqFx) {
               rgMove.Add(new object[] { Math.Max(ticksStart, ticks + dTicks), kindClass, ev.GetChan(out err),
                                         ev.GetP1(out err), ev.GetP2(out err), fSeqFx ? ev.GetStringParam(out err) : null });
               TrkUtil.EventDeleteKeepPtr(ref ev, true);
            }
            else if (!TrkUtil.EvAdvanceToNextEvent(ref ev))
               break;
         }
         foreach (object[] rgEv in rgMove) {
            if (rgEv[5] != null)
               TrkUtil.InsertSeqSpecificEvent1(trk, (int)rgEv[0], (string)rgEv[5]);
            else
               TrkUtil.InsertMidiEvent1(trk, (int)rgEv[0], (int)rgEv[1], (int)rgEv[2], (int)rgEv[3], (int)rgEv[4]);
         }

         // Audio automation streams (value, length in samples): the segment at the insert point
         // grows, and the deleted stretch is cut out of the segments it overlaps.
         if (AddinMgr.g_handlerPmix != null) {
            List<int> rgWfx = new List<int>();
            int iEnum = 0, iTrackWfx = 0, iEffpWfx = 0, iParamWfx = 0;
            while (AddinMgr.g_handlerPmix.NextWfx(ref iEnum, ref iTrackWfx, ref iEffpWfx, ref iParamWfx)) {
               if (iTrackWfx == iTrack) {
                  rgWfx.Add(iEffpWfx);
                  rgWfx.Add(iParamWfx);
               }
            }
            for (int iWfx = 0; iWfx < rgWfx.Count; iWfx += 2) {
               int[]     rgStream = AddinMgr.g_handlerPmix.ReadCompressedWfxData(iTrack, rgWfx[iWfx], rgWfx[iWfx + 1]);
               List<int> rgNew    = new List<int>();
               long      pos      = 0;
               for (int i = 0; i < rgStream.Length; i += 2) {
                  if ((rgStream[i] & 536870912) != 0 || i + 1 >= rgStream.Length) {
                     rgNew.Add(rgStream[i]);
                     break;
                  }
                  long posNext = pos + rgStream[i + 1];
                  long cLen    = rgStream[i + 1];
                  if (cSamples > 0 && lSampleStart >= pos && lSampleStart < posNext)
                     cLen += cSamples;
                  else if (cSamples < 0)
                     cLen -= Math.Max(0, Math.Min(posNext, lSampleEnd) - Math.Max(pos, lSampleStart));
                  if (cLen > 0) {
                     rgNew.Add(rgStream[i]);
                     rgNew.Add((int)Math.Min(cLen, int.MaxValue));
                  }
                  pos = posNext;
               }
               AddinMgr.g_handlerPmix.WriteCompressedWfxData(iTrack, rgWfx[iWfx], rgWfx[iWfx + 1], 0, rgNew.ToArray());
            }
         }
         LoopMgr.InvalidateTrack(iTrack, false);
         SeqMgr.SetSeqModified();
      }
   }
}
