/*
 * Supplies static helpers that fill controller pickers, turn arrays of controller values into MIDI
 * or effect automation events, find those events again, and run the tap-along tempo map editor.
 * Values go from an array through CopyMidiCtrlDataToTrack, which writes MIDI events through
 * MyInsertEvent or effect events through InsertFxRampEvent. NextCtrlEvent walks them back out of a
 * track. The tempo tapper is a call sequence that shares static fields: TempoModStart resets the
 * counters, TempoModMidiEvent and TempoModKeyEvent feed TempoModTriggerBeat once per tapped beat,
 * and TempoModEnd rewrites event positions and/or tempo events and then clears the arrays.
 * NoteRampMenu likewise leaves the track and tick range in static fields for
 * CopyNoteRampDataToGraph to read.
 */
using System;
using System.Windows.Forms;

namespace astudio
{
   //=============================================================================================
   // CtrlUtl - MIDI controller, automation ramp and tempo map utilities
   //=============================================================================================
   public sealed partial class CtrlUtl
   {
      /// <summary>
      /// Bit flags ORed into the flags argument of FillTrackMidiCtrlList and FillMidiCtrlList,
      /// where they are tested by their raw values (1, 2, 4 and so on up to 1024).
      /// </summary>
      public static int    FILLMIDICTRL_Audio             = 1;
      public static int    FILLMIDICTRL_Continuous        = 2;
      public static int    FILLMIDICTRL_Switch            = 4;
      public static int    FILLMIDICTRL_IncludeNone       = 8;
      public static int    FILLMIDICTRL_IncludeRpn        = 16;
      public static int    FILLMIDICTRL_IncludeTempo      = 32;
      public static int    FILLMIDICTRL_SysExclusive      = 64;
      public static int    FILLMIDICTRL_IncludeAllEvents  = 128;
      public static int    FILLMIDICTRL_IncludeProgChange = 256;
      public static int    FILLMIDICTRL_StartStop         = 512;
      public static int    FILLMIDICTRL_Meta              = 1024;
      /// <summary>
      /// Equals the default that StdMidiControllerMinMaxDefault gives controller 128.
      /// </summary>
      public static int    DEFAULT_PITCHBEND_SENSITIVITY  = 256;
      public static string SZ_RCD                         = "rcd";
      public static string SZ_RCD1                        = "rcd1";
      /// <summary>
      /// Bits of m_flagsTempoMod. 1 makes TempoModEnd write tempo events, 2 makes it move event
      /// ticks, and 4 widens the tick move from the active track to every track.
      /// </summary>
      public static int    TEMPOMODFLAG_AlterTempo        = 1;
      public static int    TEMPOMODFLAG_AlterTicks        = 2;
      public static int    TEMPOMODFLAG_AllTracks         = 4;
      /// <summary>
      /// FXPARMF_SHIFT matches the bit 27 where EncodeFxParm stores the ramp flag and where
      /// DecodeFxParm and NextCtrlEvent read it back.
      /// </summary>
      public static int    FXPARMF_Ramp                   = 1;
      public static int    FXPARMF_MASK_ALL               = 1;
      public static int    FXPARMF_SHIFT                  = 27;

   // Private ---------------------------------------------------
      private static CompType[]      m_rgComp;
      /// <summary>
      /// m_cComp counts the used slots of m_rgComp, and m_ubComp is its highest index, so the array
      /// length is m_ubComp + 1.
      /// </summary>
      private static int             m_cComp;
      private static int             m_ubComp;
      private static bool            m_fVstParamRange;
      /// <summary>
      /// Track and tick range set by NoteRampMenu and read later by CopyNoteRampDataToGraph.
      /// </summary>
      private static AsNative.ITrack m_trkEvents;
      private static int             m_ticksStartRamp;
      private static int             m_ticksEndRamp;
      /// <summary>
      /// State of one tempo tapping session, written by TempoModStart and TempoModTriggerBeat and
      /// consumed and reset by TempoModEnd.
      /// </summary>
      private static int             m_flagsTempoMod;
      private static int             m_ticksPosStartTempoMod;
      private static int             m_ticksPosLastTempoModBeat;
      private static int             m_msecLastTempoModKeyEvent;
      /// <summary>
      /// Key handler that was active before tapping began, put back by TempoModEnd.
      /// </summary>
      private static int             m_iKeyFocusRestore;
      /// <summary>
      /// Toggled on each beat so the metronome image alternates between two pictures.
      /// </summary>
      private static bool            m_fMetRight;
      /// <summary>
      /// Tapped tempos in BPM. m_ubTempoMod is the highest index and m_cTempoMod is the count used.
      /// </summary>
      private static int[]           m_rgiTempoMod;
      private static int             m_ubTempoMod;
      private static int             m_cTempoMod;
      private static int             m_msecTempoModPrev;
      /// <summary>
      /// Song tick positions of the tapped beats, with the same upper-bound and count scheme as
      /// m_rgiTempoMod.
      /// </summary>
      private static int[]           m_rgTicksMod;
      private static int             m_ubTicksMod;
      private static int             m_cTicksMod;
      /// <summary>
      /// Cached data that InvalidateNextCtrlParm and ResetAutoStreamForTrack set to null so it is
      /// rebuilt after automation changes.
      /// </summary>
      private static CtrlParmEntry[] m_rgNextCtrlParm = null;
      private static int             m_iTrackNextCtrlParmPrev;

      /// <summary>
      /// Segment entry that AddCompSegment keeps ordered by ascending i1.
      /// </summary>
      private struct CompType
      {
         public int    i1;
         public int    i2;
         public double lSquare;
      }

   //---------------------------------------------------------------------------------------------
      public static void InvalidateNextCtrlParm() {
         // Dropping the cache forces whoever uses m_rgNextCtrlParm to rebuild it on next use.
         m_rgNextCtrlParm = null;
      }

   //---------------------------------------------------------------------------------------------
      public static void FlushControllers() {
         // Writes pending edits of the active automation view back, then marks the sequence
         // modified if the mixer add-in reports changes.
         if ((object)Autom.Active() != null)
            Autom.Active().Flush();
         if ((object)AddinMgr.g_handlerPmix != null && AddinMgr.g_handlerPmix.IsModified())
            SeqMgr.SetSeqModified();
      }

   //---------------------------------------------------------------------------------------------
   // FillTrackMidiCtrlList() - Fills a combo box with the controllers that apply to a track
   //---------------------------------------------------------------------------------------------
      public static void FillTrackMidiCtrlList(int iTrack, ComboBox cb, int flags) {
         int iSynth = -1;
         // Track -2 and ordinary tracks get 62 (Continuous, Switch, IncludeNone, IncludeRpn and
         // IncludeTempo). Tracks of kind 2 get 9 (Audio and IncludeNone), so FillMidiCtrlList
         // lists only None, volume and balance for them.
         if (iTrack == -2) {
            flags |= 62;
         }
         else if (TrkUtil.TrackKind(iTrack) == 2) {
            flags |= 9;
         }
         else {
            // Only ordinary tracks pass their own synth; otherwise iSynth stays -1 and
            // FillMidiCtrlList falls back to synth 0.
            iSynth = TrkUtil.TrackSynth(iTrack);
            flags |= 62;
         }
         // With this registry bit set, flag 128 lets SynthControllerNameFull keep names that would
         // otherwise be dropped.
         if (RegUtilAs.TestRegBit(109))
            flags |= 128;
         FillMidiCtrlList(cb, iSynth, flags);
      }

   //---------------------------------------------------------------------------------------------
   // FillMidiCtrlList() - Fills a list box or combo box with controller names
   //---------------------------------------------------------------------------------------------
      public static void FillMidiCtrlList(ListControl cb, int iSynth, int flags) {
         // The control may be either a ListBox or a ComboBox. Exactly one of list and combo ends
         // up non-null, and that one is used when adding controller rows.
         ComboBox combo = null;
         ListBox  list  = AsBase.CastUtil.ListBoxOfObj((object)cb);
         if (list == null)
            combo = AsBase.CastUtil.ComboBoxOfObj((object)cb);

         // Fixed entries use negative item data so they never collide with controller numbers 0
         // and up: -1 none, -2 tempo, -3 and -4 the resources 524 and 525, -5 system exclusive, -6
         // program change, -7 to -9 transport, and -10 and below the meta entries.
         AsBase.UiCtrl.ListClear(cb);
         if ((flags & 8) != 0)
            AsBase.UiCtrl.CtrlAddItem(cb, PageMgr.g_szNone, -1);
         if ((flags & 64) != 0)
            AsBase.UiCtrl.CtrlAddItem(cb, "System Exclusive", -5);
         if ((flags & 32) != 0)
            AsBase.UiCtrl.CtrlAddItem(cb, RsrcUtl.StringRsrc0(523), -2);
         if ((flags & 256) != 0)
            AsBase.UiCtrl.CtrlAddItem(cb, "Program Change", -6);
         if ((flags & 512) != 0) {
            AsBase.UiCtrl.CtrlAddItem(cb, "Start", -7);
            AsBase.UiCtrl.CtrlAddItem(cb, "Stop", -8);
            AsBase.UiCtrl.CtrlAddItem(cb, "Continue", -9);
         }
         if ((flags & 1024) != 0) {
            // Each meta entry's data is -10 minus a low byte, the same rule AddMetaEvent uses.
            // TrackName at -13 corresponds to low byte 3.
            AsBase.UiCtrl.CtrlAddItem(cb, "SequenceNumber", -10);
            AsBase.UiCtrl.CtrlAddItem(cb, "Comments", -11);
            AsBase.UiCtrl.CtrlAddItem(cb, "Copyright", -12);
            AsBase.UiCtrl.CtrlAddItem(cb, "TrackName", -13);
            AsBase.UiCtrl.CtrlAddItem(cb, "InstrumentName", -14);
            AsBase.UiCtrl.CtrlAddItem(cb, "Lyric", -15);
            AsBase.UiCtrl.CtrlAddItem(cb, "Marker", -16);
            AsBase.UiCtrl.CtrlAddItem(cb, "CuePoint", -17);
            AsBase.UiCtrl.CtrlAddItem(cb, "MIDIDeviceName", -19);
            AsBase.UiCtrl.CtrlAddItem(cb, "ChannelPrefix", -42);
            AsBase.UiCtrl.CtrlAddItem(cb, "MidiPortPrefix", -43);
         }

         // The audio case lists only volume (0) and balance (1) and stops before any synth
         // controllers.
         if ((flags & 1) != 0) {
            AsBase.UiCtrl.CtrlAddItem(cb, TrkUtil.SZ_Volume, 0);
            AsBase.UiCtrl.CtrlAddItem(cb, "Left/Right Balance", 1);
            return;
         }

         // With no synth given, synth 0 is used, and nothing more is added when there are no
         // synths.
         if (iSynth == -1) {
            if (SynthMgr.SynthCount() == 0)
               return;
            iSynth = 0;
         }
         AsBase.UiCtrl.CtrlAddItem(cb, RsrcUtl.StringRsrc0(524), -3);
         AsBase.UiCtrl.CtrlAddItem(cb, RsrcUtl.StringRsrc0(525), -4);

         // Controllers 0..127 are always scanned. IncludeRpn extends the scan to 255 so that
         // registered parameters (128 and up) appear.
         int iCtrlLast = 127;
         if ((flags & 16) != 0)
            iCtrlLast = 255;
         bool fIncludeAll = ((flags >> 7) & 1) != 0;

         for (int iCtrl = 0; iCtrl <= iCtrlLast; iCtrl++) {
            // kind is the controller number ORed into 45056, so iCtrl 0 gives 45056 and iCtrl 32
            // gives 45088, the two skipped bank select entries.
            int kind = iCtrl | 45056;
            if (kind == 45056 || kind == 45088)          // bank select MSB / LSB
               continue;

            string name = SynthControllerNameFull(iSynth, iCtrl, fIncludeAll);
            // An empty name means SynthControllerNameFull filtered the controller out.
            if (string.IsNullOrEmpty(name))
               continue;

            bool fAdd;
            // Controllers 64..69 (kinds 45120..45125) and 122 (kind 45178) count as switches and
            // need flag 4. For example, iCtrl 64 gives 45120 and is added only with Switch; every
            // other controller needs flag 2.
            bool fSwitch = (kind >= 45120 && kind <= 45125) || kind == 45178;
            if (iCtrl < 128 && fSwitch)
               fAdd = (flags & 4) != 0;
            else
               fAdd = (flags & 2) != 0;
            if (!fAdd)
               continue;

            if (list != null)
               AsBase.UiCtrl.CtrlAddItem(list, name, iCtrl);
            else
               AsBase.UiCtrl.CtrlAddItem(combo, name, iCtrl);
         }
      }

   //---------------------------------------------------------------------------------------------
   // NoteRampMenu() - Shows the ramp dialog for the duration of a note
   //---------------------------------------------------------------------------------------------
      public static void NoteRampMenu(AsNative.MidiEvent evNote) {
         // A null note trips a debug assertion and shows no dialog.
         if ((object)evNote == null) {
            ErrMgr.DebugAssertFalseUlc(1210);
            return;
         }

         int err;
         int note = TrkUtil.NoteOfEvent(evNote);
         m_trkEvents      = ((AsNative.IMidiEvent)evNote).GetTrack(out err);
         m_ticksStartRamp = ((AsNative.IMidiEvent)evNote).GetTicks(out err);
         // The ramp covers the note's length, clamped to between 10 and 16383 ticks. A 5-tick note
         // at 480 gives the range 480..490.
         m_ticksEndRamp   = TrkUtil.NoteDuration(evNote) + m_ticksStartRamp;
         if (m_ticksEndRamp - m_ticksStartRamp < 10)
            m_ticksEndRamp = m_ticksStartRamp + 10;
         if (m_ticksEndRamp - m_ticksStartRamp > 16383)
            m_ticksEndRamp = m_ticksStartRamp + 16383;

         // The range and track stay in the static fields so CopyNoteRampDataToGraph can read the
         // same span when the dialog fills its graph.
         int iTrack = LoopMgr.ITrackSaveOfTrackEvents(m_trkEvents);
         // Flushing first makes pending automation edits visible in the track the dialog reads.
         if ((object)Autom.Active() != null)
            Autom.Active().Flush();
         new DlgRampProps().ShowDlg(m_trkEvents, iTrack, TrkUtil.TrackKey(iTrack, m_ticksStartRamp), note,
                                    m_ticksStartRamp, m_ticksEndRamp);
      }

   //---------------------------------------------------------------------------------------------
      public static void CopyNoteRampDataToGraph(GraphCtrl gctrl, int iCtrl, int cData, int minData, int maxData) {
         // The graph gets cData samples spread over the range NoteRampMenu stored.
         int[] rgData = new int[cData];
         AsNative.ITrack trk = m_trkEvents;
         // Tempo (-2) is read from track 1 rather than the note's track, the same track
         // TempoModStart and TempoModEnd use for tempo.
         if (iCtrl == -2)
            trk = ((AsNative.ITracks)g.Tracks)[1];
         CopyMidiCtrlDataFromTrack(trk, -1, iCtrl, m_ticksStartRamp, m_ticksEndRamp, minData, maxData, rgData, null);
         gctrl.SetDataArray(rgData, 0, cData - 1);
      }

   //---------------------------------------------------------------------------------------------
      public static void CopyMidiCtrlDataToAllTracks(int iCtrl, int ticksStart, int ticksEnd, int minData, int maxData,
                                                     int[] rgi, ViewAutom viewClient) {
         // The loop starts at track g_fHideTrack1 + 1 and skips kind 2 tracks and tracks with a
         // negative channel. Each remaining track gets the same values on its own channel.
         for (int iTrack = SeqMgr.g_fHideTrack1 + 1; iTrack <= ((AsNative.ITracks)g.Tracks).Count(); iTrack++) {
            AsNative.ITrack trk = ((AsNative.ITracks)g.Tracks)[iTrack];
            if (TrkUtil.TrackKind1(trk) != 2) {
               int iChan = TrkUtil.TrackChan1(trk);
               if (iChan >= 0) {
                  CopyMidiCtrlDataToTrack(trk, -1, iCtrl, iChan, ticksStart, ticksEnd, minData, maxData, rgi, viewClient);
                  LoopMgr.InvalidateTrack(iTrack, false);
               }
            }
         }
         // The staff view is redrawn once after all tracks are written.
         TrkStaff.InvalidateIfVisible();
      }

   //---------------------------------------------------------------------------------------------
   // CopyMidiCtrlDataToTrack() - Writes an array of controller values into a track as events
   //---------------------------------------------------------------------------------------------
      public static void CopyMidiCtrlDataToTrack(AsNative.ITrack trk, int iEffp, int iCtrl, int iChan, int ticksStart,
                                                 int ticksEnd, int minData, int maxData, int[] rgi, ViewAutom viewClient) {
         // Effect parameters take a separate path. The values are compressed into a stream of
         // value words, each followed by a distance word that is added to ticks to place the next
         // entry.
         if (iEffp != -1) {
            int[] rgStream = CompressParamRamp(rgi.Length, ticksEnd - ticksStart, rgi, true, viewClient);
            int   cStream  = rgStream.Length;
            int   ticks    = ticksStart;
            int   iEntry   = 0;
            while (true) {
               int entry = rgStream[iEntry++];
               // The low 24 bits carry the value and bit 30 the ramp flag. Bit 29 in a value word,
               // or running out of stream, ends the loop.
               InsertFxRampEvent(trk, ticks, iEffp, iCtrl, entry & 16777215, (entry >> 30) & 1);
               if ((entry & 536870912) != 0 || iEntry >= cStream)
                  break;
               ticks += rgStream[iEntry++];
            }
            return;
         }

         // 32767 is the marker for no value pending. valPrev starts there, so the first element is
         // always treated as a change.
         int  ticksPrev    = -1;
         int  valPrev      = 32767;
         int  valPending   = 32767;
         int  iLast        = rgi.GetUpperBound(0);
         int  range        = maxData - minData;
         bool fTempoChange = false;
         // With a single element (upper bound 0) or a zero value range, nothing is written.
         if (iLast == 0 || range == 0)
            return;

         for (int i = 0; i <= iLast; i++) {
            int ticks;
            // When ticksEnd is int.MaxValue, the last element goes at the track's duration instead
            // of an interpolated tick.
            if (ticksEnd == int.MaxValue && i == iLast)
               ticks = TrkUtil.TrackDur1(trk);
            else if (viewClient == null)
               ticks = (ticksEnd - ticksStart) * i / iLast + ticksStart;
            else
               ticks = viewClient.TimeOfX(i);

            int val = rgi[i];
            // When maxData is 1 the data is on/off, and 1 becomes 127.
            if (maxData == 1) {
               if (val == 1)
                  val = 127;
            }
            else {
               // Values are stored relative to minData. Only tempo may go below 0 here, because
               // minData is added back before its event is written.
               val -= minData;
               if (val < 0 && iCtrl != -2) {
                  ErrMgr.DebugAssertFalseUlc(1211);
                  val = 0;
               }
            }
            if (val != valPrev)
               valPending = val;

            // A changed value stays pending while several elements fall on the same tick. It is
            // written only once ticks moves past the previous position, so each tick gets at most
            // one event.
            if (valPending != 32767 && ticks > ticksPrev) {
               // Only controller numbers below 128 and the special negative kinds are written. For
               // others, the loop still advances valPrev.
               if (iCtrl < 128) {
                  if (iCtrl >= 0) {
                     MyInsertEvent(trk, ticks, 45056, iChan, iCtrl, valPending);
                  }
                  else if (iCtrl == -2) {                     // tempo
                     // Tempo is clamped to 1..300 BPM, and the converted microseconds per quarter
                     // note are clamped to 200000..16777215.
                     valPending += minData;
                     if (valPending == 0)
                        valPending = 1;
                     else if (valPending > 300)
                        valPending = 300;
                     int usec = SeqMgr.ConvertTempoBpqToUsecPerQNote(valPending);
                     if (usec < 200000)
                        usec = 200000;
                     else if (usec > 16777215)
                        usec = 16777215;
                     ((AsNative.ISequence)g.Seq).SetTempoAt(ticks, usec);
                     // Remembered so the song flags are refreshed once after the loop rather than
                     // per event.
                     fTempoChange = true;
                  }
                  else {
                     int kind;
                     int parm1;
                     int parm2 = 0;
                     if (iCtrl == -4) {                       // channel pressure
                        kind  = 53248;
                        parm1 = valPending;
                     }
                     else {                                   // pitch bend
                        // Pitch bend is clamped to 0..range and rescaled to 0..16383, then split
                        // into its low 7 bits (parm1) and high 7 bits (parm2). With range 200, a
                        // value of 100 gives 8191, so parm1 is 127 and parm2 is 63.
                        if (valPending < 0)
                           valPending = 0;
                        if (valPending > range)
                           valPending = range;
                        kind  = 57344;
                        parm2 = valPending * 16383 / range;
                        parm1 = parm2 & 127;
                        parm2 = parm2 >> 7;
                     }
                     MyInsertEvent(trk, ticks, kind, iChan, parm1, parm2);
                  }
               }
               valPrev    = val;
               valPending = 32767;
            }
            ticksPrev = ticks;
         }

         if (fTempoChange) {
            // The play position is saved around UpdateSongFlags and then restored, so the song
            // keeps the same tick position after the tempo map changes.
            int ticksPos = PosMgr.GetPosTicks();
            SeqMgr.UpdateSongFlags(false);
            PosMgr.SetPosTicks(ticksPos);
         }
      }

   //---------------------------------------------------------------------------------------------
      public static void InsertFxRampEvent(AsNative.ITrack trk, int ticks, int iEffp, int iParam, int lValWfx, int flags) {
         // The effect event is a sequencer-specific event of type 50. The payload EncodeFxParm
         // builds is what NextCtrlEvent and DecodeFxParm parse.
         string strEv = TrkUtil.SeqSpecific(50) + EncodeFxParm(iEffp, iParam, flags, lValWfx);
         TrkUtil.InsertSeqSpecificEvent1(trk, ticks, strEv);
         TrkStaff.InvalidateIfVisible();
      }

   //---------------------------------------------------------------------------------------------
      public static void AddMetaEvent(ListControl lc, string strEvName, int evkind) {
         // Uses the same numbering as the meta entries in FillMidiCtrlList: a kind whose low byte
         // is 3 gets -13.
         AsBase.UiCtrl.CtrlAddItem(lc, strEvName, -10 - (evkind & 255));
      }

   //---------------------------------------------------------------------------------------------
   // ResetAutoStreamForTrack() - Erases automation data of one track, or all tracks if -1
   //---------------------------------------------------------------------------------------------
      public static void ResetAutoStreamForTrack(int iTrackParm, int iEffp, int iParam) {
         // Changing automation invalidates the cached next-parameter data.
         m_rgNextCtrlParm = null;
         int iTrackFirst = iTrackParm;
         int iTrackLast  = iTrackParm;
         // -1 means every track from 1 to Count.
         if (iTrackParm == -1) {
            iTrackFirst = 1;
            iTrackLast  = ((AsNative.ITracks)g.Tracks).Count();
         }

         int iEffpWfx = 0, iTrackWfx = 0, iParamWfx = 0;
         for (int iTrack = iTrackFirst; iTrack <= iTrackLast; iTrack++) {
            if (TrkUtil.IsTrackMidi(iTrack)) {
               EraseTrackCtrlData1(((AsNative.ITracks)g.Tracks)[iTrack], iEffp, iParam, 0, int.MaxValue);
               // When both iEffp and iParam are -1, events of effect 4096, channel pressure (-4)
               // and pitch bend (-3) are also erased. 4096 is the value that NextCtrlEvent matches
               // against every effect event.
               if (iEffp == -1 && iParam == -1) {
                  EraseTrackCtrlData1(((AsNative.ITracks)g.Tracks)[iTrack], 4096, -1, 0, int.MaxValue);
                  EraseTrackCtrlData1(((AsNative.ITracks)g.Tracks)[iTrack], -1, -4, 0, int.MaxValue);
                  EraseTrackCtrlData1(((AsNative.ITracks)g.Tracks)[iTrack], -1, -3, 0, int.MaxValue);
               }
            }
            if ((object)AddinMgr.g_handlerPmix != null) {
               // With iEffp -1, every mixer effect enumerated for this track is removed. Otherwise
               // only the single effect is removed, and only if the mixer holds data for that
               // parameter.
               if (iEffp == -1) {
                  int iEnum = 0;
                  while (AddinMgr.g_handlerPmix.NextWfx(ref iEnum, ref iTrackWfx, ref iEffpWfx, ref iParamWfx)) {
                     if (iTrackWfx == iTrack)
                        AddinMgr.g_handlerPmix.RemovedEffect(iTrack, iEffpWfx);
                  }
               }
               else if (AddinMgr.g_handlerPmix.DoesWfxDataExist(iTrack, iEffp, iParam)) {
                  AddinMgr.g_handlerPmix.RemovedEffect(iTrack, iEffp);
               }
            }
         }

         // After erasing, the active automation view reloads from the tracks, and the sliders and
         // wave mix are refreshed to match.
         if ((object)Autom.Active() != null)
            Autom.Active().CopyDataFromTrack();
         AutomationUtil.UpdateSlidersBasedOnSongPosition();
         Wvm.InvalidateWaveMix();
      }

   //---------------------------------------------------------------------------------------------
      public static void EraseAllTracksCtrlData(int iCtrl, int ticksStart, int ticksEnd) {
         // Clears the controller in the tick range on every track from g_fHideTrack1 + 1, then in
         // loop data, then redraws the staff.
         for (int iTrack = SeqMgr.g_fHideTrack1 + 1; iTrack <= ((AsNative.ITracks)g.Tracks).Count(); iTrack++)
            EraseTrackCtrlData1(((AsNative.ITracks)g.Tracks)[iTrack], -1, iCtrl, ticksStart, ticksEnd);
         LoopMgr.EraseAllTracksCtrlData(iCtrl, ticksStart, ticksEnd);
         TrkStaff.InvalidateIfVisible();
      }

   //---------------------------------------------------------------------------------------------
   // NextCtrlEvent() - Moves ev to the next event holding the given controller or effect parameter.
   //                   Returns false when no such event exists before ticksEnd.
   //---------------------------------------------------------------------------------------------
      public static unsafe bool NextCtrlEvent(ref AsNative.MidiEvent ev, int iEffp, int iCtrl, bool fAlwaysAdvance,
                                              int ticksEnd, int* iResult, int* ticksCur, int* iRpn, int* flagsWfx) {
         // The result is written through the pointers only when true is returned, except ticksCur,
         // which may also be set on a false return.
         int err;
         *flagsWfx = 0;
         if ((object)ev == null)
            return false;

         while (true) {
            // There are three cases. iEffp below 0 other than -3 means a MIDI controller, which
            // stays in this loop unless iCtrl is a special negative kind. That kind breaks out to
            // the single-step search below. iEffp 0 and up, or -3, means effect events of type 50.
            if (iEffp < 0 && iEffp != -3) {
               if (iCtrl < 0 && iCtrl != -1)
                  break;                                     // tempo, pitch bend and channel pressure
               if (iCtrl >= 128) {
                  ErrMgr.DebugAssertFalseUlc(1214);
                  return false;
               }

               int kind;
               // For controller 0 the search steps one event at a time with filter 45056 until it
               // reaches kind 45056 or the end marker 65535.
               if (iCtrl == 0) {
                  kind = ((AsNative.IMidiEvent)ev).GetKind(out err);
                  if (fAlwaysAdvance || kind != 45056) {
                     do {
                        TrkUtil.EvAdvanceToNext(ref ev, 45056);
                        kind = ((AsNative.IMidiEvent)ev).GetKind(out err);
                        if (kind == 65535)
                           break;
                     } while (kind != 45056);
                  }
               }
               else {
                  // iCtrl -1 means any controller. The current event counts if its kind has 45056
                  // in the bits of mask 61440.
                  int kindWanted = (iCtrl == -1) ? 45056 : (iCtrl | 45056);
                  kind = ((AsNative.IMidiEvent)ev).GetKind(out err);
                  bool fAtEvent = false;
                  if (!fAlwaysAdvance) {
                     if (iCtrl == -1)
                        fAtEvent = (kind & 61440) == 45056;
                     else
                        fAtEvent = kind == kindWanted;
                  }
                  if (!fAtEvent) {
                     TrkUtil.EvAdvanceToNext(ref ev, kindWanted);
                     // If bit 16 of the event's State is clear after advancing, no matching event
                     // was found.
                     if ((((AsNative.IMidiEvent)ev).State & 16) == 0)
                        return false;
                     kind = ((AsNative.IMidiEvent)ev).GetKind(out err);
                  }
               }

               // Every later pass must move on, or the same non-matching event would be tested
               // forever.
               fAlwaysAdvance = true;
               int ticks = ((AsNative.IMidiEvent)ev).GetTicks(out err);
               *ticksCur = ticks;
               // Kind 65535 marks the end of the events. Reaching ticksEnd also stops the search.
               if (kind == 65535 || ticks >= ticksEnd)
                  return false;

               bool fFound;
               if (iCtrl != -1)
                  fFound = iCtrl == ((AsNative.IMidiEvent)ev).GetP1(out err);
               else
                  fFound = kind != 45056 && kind != 45062 && kind != 45088 && kind < 45152;
               if (fFound) {
                  *iResult = ((AsNative.IMidiEvent)ev).GetP2(out err);
                  return true;
               }
            }
            else {
               // Advancing is skipped only on the first pass when ev already is a type 50 event,
               // so a caller can start exactly on a match.
               if (fAlwaysAdvance || !TrkUtil.IsSeqSpecificEvent(ev, 50))
                  TrkUtil.NextSeqSpecificEventUpTo(((AsNative.IMidiEvent)ev).GetTrack(out err), ref ev, 50, ticksEnd);
               fAlwaysAdvance = true;

               if ((object)ev == null)
                  return false;
               *ticksCur = ((AsNative.IMidiEvent)ev).GetTicks(out err);
               if (((AsNative.IMidiEvent)ev).GetKind(out err) == 65535 || *ticksCur >= ticksEnd)
                  return false;

               string strParms = ((AsNative.IMidiEvent)ev).GetStringParam(out err);
               // The parsing matches DecodeFxParm: fields 3 and 4 are the effect and parameter,
               // and field 5 holds the value with the ramp flag in bit 27.
               int iEffpEv  = AsBase.StrUtl.IffIn(strParms, 3);
               int iParamEv = AsBase.StrUtl.IffIn(strParms, 4);
               int val      = AsBase.StrUtl.LongIn(strParms, 5);
               if (iEffpEv == 253)
                  iEffpEv = -3;
               *flagsWfx = (val >> 27) & 1;
               // The low 16 bits are sign-extended, so a stored 65535 yields -1.
               val &= 65535;
               if ((val & 32768) != 0)
                  val |= -65536;
               // iEffp 4096 accepts every effect event; otherwise both the effect and parameter
               // must match.
               if (iEffp == 4096 || (iEffp == iEffpEv && iCtrl == iParamEv)) {
                  *iResult = val;
                  return true;
               }
            }
         }

         int kindSpecial;
         // Tempo (-2) looks for kind 65361 and pitch bend (-3) for 57344. Any other negative iCtrl
         // uses 53248, the channel pressure kind.
         if (iCtrl == -2)
            kindSpecial = 65361;
         else if (iCtrl != -3)
            kindSpecial = 53248;
         else
            kindSpecial = 57344;

         int kindCur = ((AsNative.IMidiEvent)ev).GetKind(out err);
         if (kindCur == 65535)
            return false;
         // Unlike the loops above, this path advances at most once, to the next event of the
         // chosen kind.
         if (fAlwaysAdvance || kindCur != kindSpecial)
            TrkUtil.EvAdvanceToNext(ref ev, kindSpecial);
         *ticksCur = ((AsNative.IMidiEvent)ev).GetTicks(out err);
         if (((AsNative.IMidiEvent)ev).GetKind(out err) == 65535 || *ticksCur >= ticksEnd)
            return false;

         // Tempo is converted from microseconds per quarter note to BPM units.
         if (iCtrl == -2) {
            int usec = TrkUtil.EvTempo(ev);
            *iResult = SeqMgr.ConvertTempoUsecPerQNoteToBpq(usec);
         }
         else if (iCtrl == -3) {
            // Pitch bend is rebuilt as 14 bits, P1 + P2 * 128: P1 0 and P2 64 give 8192.
            int msb = ((AsNative.IMidiEvent)ev).GetP2(out err) * 128;
            *iResult = ((AsNative.IMidiEvent)ev).GetP1(out err) + msb;
         }
         else {
            *iResult = ((AsNative.IMidiEvent)ev).GetP1(out err);
         }
         return true;
      }

   //---------------------------------------------------------------------------------------------
      public static string EncodeFxParm(int iEffp, int iParam, int flags, int paramVal) {
         // Only the low 16 bits of paramVal are kept, with the flag at bit 27. -1 is stored as
         // 65535, which DecodeFxParm sign-extends back to -1.
         return AsBase.StrUtl.Str(iEffp) + AsBase.StrUtl.Str(iParam) +
                AsBase.StrUtl.StrOfLong(((flags & 1) << 27) | (paramVal & 65535));
      }

   //---------------------------------------------------------------------------------------------
      public static unsafe void DecodeFxParm(string strEvParms, int* iEffp, int* iParam, int* flags, int* paramVal) {
         *iEffp    = AsBase.StrUtl.IffIn(strEvParms, 3);
         *iParam   = AsBase.StrUtl.IffIn(strEvParms, 4);
         *paramVal = AsBase.StrUtl.LongIn(strEvParms, 5);
         // An effect read as 253 maps to -3, the same mapping NextCtrlEvent applies.
         if (*iEffp == 253)
            *iEffp = -3;
         *flags = (*paramVal >> 27) & 1;
         *paramVal &= 65535;
         if ((*paramVal & 32768) != 0)
            *paramVal |= -65536;
      }

   //---------------------------------------------------------------------------------------------
      public static void SetTrackRPN(int iTrack, int iCtrl, int iVal) {
         // Tracks numbered g_fHideTrack1 or below only raise a debug assertion and are not
         // changed.
         if (iTrack <= SeqMgr.g_fHideTrack1)
            ErrMgr.DebugAssertFalseUlc(1215);
         else
            SetTrackRPN1(((AsNative.ITracks)g.Tracks)[iTrack], iCtrl, iVal);
      }

   //---------------------------------------------------------------------------------------------
   // GetTrackRPN1() - Reads (and optionally deletes) a registered parameter set at the start of a track
   //---------------------------------------------------------------------------------------------
      public static unsafe int GetTrackRPN1(AsNative.ITrack trk, int iCtrl, bool fDelete, bool* fDefaulted) {
         // Registered parameters are numbered from 128 here, so iCtrl 128 is parameter 0 and 129
         // is parameter 1. The result is in offset units with iMin subtracted.
         int iMin = 0, iMax = 0, iDefault = 0;
         *fDefaulted = true;
         AsNative.MidiEvent ev = TrkUtil.TrackFirstEvent1(trk);
         int rpnCur = 0;
         StdMidiControllerMinMaxDefault(iCtrl, ref iMin, ref iMax, ref iDefault);
         // Without a data entry event, the result is the default minus the minimum. That is 256
         // for iCtrl 128 and 8192 for the other registered parameters, whose range is -8192..8191.
         int val        = iDefault - iMin;
         int ticksFound = -1;
         // An empty track returns the default with *fDefaulted left true.
         if ((object)ev == null)
            return val;

         while (true) {
            int err;
            int kind = ((AsNative.IMidiEvent)ev).GetKind(out err);
            if (kind == 65535)
               break;
            if ((kind & 61440) != 45056) {
               TrkUtil.EvAdvanceToNext(ref ev, 45056);
               kind = ((AsNative.IMidiEvent)ev).GetKind(out err);
            }
            int ticks = ((AsNative.IMidiEvent)ev).GetTicks(out err);
            // Only events at tick 0 are examined, and scanning ends at the first later event.
            if (kind == 65535 || ticks > 0 || (ticksFound >= 0 && ticks > ticksFound))
               break;

            if (kind == 45156) {                             // RPN LSB
               if (ticksFound >= 0)
                  break;
               // The selected parameter number is built from both select events as MSB * 128 |
               // LSB, each select event replacing its own half.
               rpnCur = ((AsNative.IMidiEvent)ev).GetP2(out err) | (rpnCur & 65280);
               // When deleting, EventDeleteKeepPtr leaves ev on the following event, so the loop
               // continues without advancing again.
               if (fDelete && rpnCur == iCtrl - 128) {
                  TrkUtil.EventDeleteKeepPtr(ref ev, false);
                  continue;
               }
            }
            else if (kind == 45157) {                        // RPN MSB
               // Once a value has been found, a new selection ends the scan so a later selection
               // cannot overwrite it.
               if (ticksFound >= 0)
                  break;
               rpnCur = (((AsNative.IMidiEvent)ev).GetP2(out err) * 128) | (rpnCur & 255);
               if (fDelete && rpnCur == iCtrl - 128) {
                  TrkUtil.EventDeleteKeepPtr(ref ev, false);
                  continue;
               }
            }
            else if (kind == 45062) {                        // data entry MSB
               if (rpnCur == iCtrl - 128) {
                  // Data entry MSB sets bits 7..13 of the result and keeps the low 7 bits. The LSB
                  // branch below replaces the low 7 bits and keeps the rest through mask 16256.
                  val = (((AsNative.IMidiEvent)ev).GetP2(out err) * 128) | (val & 127);
                  *fDefaulted = false;
                  if (fDelete) {
                     TrkUtil.EventDeleteKeepPtr(ref ev, false);
                     continue;
                  }
                  ticksFound = ticks;
               }
            }
            else if (kind == 45094 && rpnCur == iCtrl - 128) { // data entry LSB
               val = ((AsNative.IMidiEvent)ev).GetP2(out err) | (val & 16256);
               *fDefaulted = false;
               if (fDelete) {
                  TrkUtil.EventDeleteKeepPtr(ref ev, false);
                  continue;
               }
               ticksFound = ticks;
            }
            // Moves to the next event whose kind passes filter 45056 before the next pass.
            TrkUtil.EvAdvanceToNext(ref ev, 45056);
         }
         return val;
      }

   //---------------------------------------------------------------------------------------------
   // EditTempoMapMenu() - Explains tempo tapping and starts it
   //---------------------------------------------------------------------------------------------
      public static void EditTempoMapMenu() {
         string strSlow = "";
         if (SeqMgr.TempoUsecPerQnote() >= SeqMgr.ConvertTempoBpqToUsecPerQNote(60))
            strSlow = "\r\nThis is easier if you first set the song's tempo to 60 Beats per Minute or lower.\r\n\r\n";

         string strMsg =
            "This is used to sync all MIDI (Instrument / Rhythm) tracks to an audio source\r\n" +
            "such as a metronome, an audio track, or a song playing outside of Anvil Studio.\r\n" +
            "It alters the tempo of the MIDI tracks so they will play in sync with the audio source.\r\n\r\n" +
            "When you press the OK button, the song will play while you control its tempo.\r\n" +
            "While the song is playing, press any note on an external MIDI keyboard or\r\n" +
            "press the CTRL key at the start of each quarter note beat, NOT including the first beat.\r\n" +
            "Pressing MIDI notes results in more accurate timing than pressing the Ctrl key.\r\n\r\n" +
            strSlow +
            "Note that the Pro-Mix accessory allows you to graphically edit the tempo map.\r\n" +
            "If you don't like the results, select Undo from the Edit menu.\r\n\r\n" +
            "Press the OK button when you are ready to start playing the song.";

         // Any answer except Cancel saves undo for track 1, where tempo events are kept, and
         // starts tapping with flags 5 (AlterTempo and AllTracks).
         if (DlgMsg.ShowDlgMsg(strMsg, 1) != DialogResult.Cancel) {
            Undo.CaptureUndoTrack(1, "Tempo");
            TempoModStart(5);
         }
      }

   //---------------------------------------------------------------------------------------------
      public static unsafe void EffParmMinMaxDefaultUserUnits(int iEffp, int iParam, double* dMin, double* dMax,
                                                              double* dDefault) {
         int iMin = 0, iMax = 0, iDefault = 0;
         // MIDI values use the standard controller range, and pitch bend is shown as -100..100.
         // Effect parameters are shown on 0..1, the scale of ConvertEffParmFromFileToUserUnits.
         if (iEffp == -1) {
            StdMidiControllerMinMaxDefault(iParam, ref iMin, ref iMax, ref iDefault);
            if (iParam == -3) {
               iMin = -100;
               iMax = 100;
            }
            *dMin     = iMin;
            *dMax     = iMax;
            *dDefault = iDefault;
         }
         else {
            *dMin = 0d;
            *dMax = 1d;
         }
      }

   //---------------------------------------------------------------------------------------------
      public static int EffParmDefaultFileUnits(int iEffp, int iParam) {
         // Effect parameters have a file-unit default of 0, the middle of their -16383..16383
         // span.
         int iMin = 0, iMax = 0, iDefault = 0;
         if (iEffp == -1)
            StdMidiControllerMinMaxDefault(iParam, ref iMin, ref iMax, ref iDefault);
         else
            iDefault = 0;
         return iDefault;
      }

   //---------------------------------------------------------------------------------------------
      public static int EffParmMinFileUnits(int iEffp, int iParam) {
         int iMin = 0, iMax = 0, iDefault = 0;
         // Effect parameters are stored in the file on -16383..16383.
         if (iEffp == -1)
            StdMidiControllerMinMaxDefault(iParam, ref iMin, ref iMax, ref iDefault);
         else
            iMin = -16383;
         return iMin;
      }

   //---------------------------------------------------------------------------------------------
   // StdMidiControllerMinMaxDefault() - Range and default of a standard controller
   //---------------------------------------------------------------------------------------------
      public static void StdMidiControllerMinMaxDefault(int iCtrl, ref int iMin, ref int iMax, ref int iDefault) {
         // The base range is a switch (0..1, default 0). Everything outside 64..69, including
         // negative and registered numbers, is widened to 0..127 before the special cases below.
         iMin     = 0;
         iMax     = 1;
         iDefault = 0;
         if (iCtrl < 64 || iCtrl > 69)
            iMax = 127;

         // Controller 7 returns early with default 127. Controllers 8 and 10 default to the middle
         // value 64.
         if (iCtrl == 7) {
            iDefault = 127;
            return;
         }
         if (iCtrl == 8 || iCtrl == 10)
            iDefault = 64;

         if (iCtrl == -2) {                                  // tempo
            iMin     = 4;
            iMax     = 300;
            // The tempo default is the song's current tempo rounded to the nearest whole BPM.
            iDefault = (int)(SeqMgr.TempoBPQ() + 0.5);
         }
         else if (iCtrl == -3) {                             // pitch bend
            iMax     = 16383;
            iDefault = 8192;
         }
         else if (iCtrl == -4) {                             // channel pressure
            iMax     = 127;
            iDefault = 0;
         }
         else if (iCtrl > 127) {                             // RPN
            iMin = -8192;
            iMax = 8191;
            if (iCtrl == 128) {
               iMin     = 0;
               iMax     = 16383;
               iDefault = 256;
            }
         }
      }

   //---------------------------------------------------------------------------------------------
      public static string SynthControllerNameFull(int iSynth, int iCtrl, bool fIncludeAll) {
         string name = SynthControllerName(iSynth, iCtrl);
         int    kind = iCtrl | 45056;
         // Names the synth reports as starting with "Unk" are replaced by the generic event name
         // for the controller.
         if (AsBase.StrUtl.Left(name, 3) == "Unk")
            name = TrkUtil.EventName(kind);

         // Without include-all, names containing "LSB" or "Event:" become empty, and
         // FillMidiCtrlList then skips them.
         if (!fIncludeAll) {
            if (name.IndexOf("LSB") >= 0)
               name = "";
            if (name.IndexOf("Event:") >= 0)
               name = "";
         }
         else {
            // With include-all, a name that equals the kind's hex string (case-insensitive) gets
            // the hex appended after " - ".
            string strHex = AsBase.StrUtl.HexStr(kind);
            if (string.Compare(name, strHex, true) == 0)
               name = name + " - " + strHex;
         }
         return name;
      }

   //---------------------------------------------------------------------------------------------
      public static string SynthControllerName(int iSynth, int iCtrl) {
         string name;
         // Negative kinds come from string resources, and controllers below 128 come from the
         // synth or, without one, the standard table. Numbers 128 and up always come from the
         // synth at iSynth.
         if (iCtrl < 128) {
            if (iCtrl == -2) {
               name = RsrcUtl.StringRsrc0(523);
            }
            else if (iCtrl == -3) {
               name = RsrcUtl.StringRsrc0(524);
            }
            else if (iCtrl == -4) {
               name = RsrcUtl.StringRsrc0(525);
            }
            else {
               IAddins.ISynth synth = SynthMgr.SynthOfIndex(iSynth);
               if ((object)synth != null)
                  name = synth.ControllerName(iCtrl);
               else
                  name = SynthMgr.StrStdController(iCtrl);
            }
         }
         else {
            name = SynthMgr.SynthOfIndex(iSynth).ControllerName(iCtrl);
         }
         // An empty name falls back to resource 323 followed by the number in parentheses.
         if (string.IsNullOrEmpty(name))
            name = RsrcUtl.StringRsrc0(323) + "(" + iCtrl + ")";
         return name;
      }

   //---------------------------------------------------------------------------------------------
      public static double ConvertEffParmFromFileToUserUnits(int iEffp, int iParam, int lVal) {
         if (iEffp == -1) {
            // Pitch bend maps 8192..16383 to 0..100 and 0..8191 to -100..-1. 16383 gives 100, 0
            // gives -100 and 8191 gives -1.
            if (iParam == -3) {
               if (lVal >= 8192)
                  lVal = (lVal - 8192) * 100 / 8191;
               else
                  lVal = lVal * 99 / 8191 - 100;
            }
            return lVal;
         }
         // Effect values map -16383..16383 linearly onto 0..1, since the factor is 1/32766.
         return (lVal + 16383) * 3.051944088384301e-05;
      }

   //---------------------------------------------------------------------------------------------
      public static int ConvertEffParmFromUserToFileUnits(int iEffp, int iParam, double dVal) {
         if (iEffp == -1)
            return (int)dVal;
         // This is the inverse of the effect mapping: 0.5 gives -16383 - (-16383) = 0.
         return -16383 - (int)(dVal * -32766d);
      }

   //---------------------------------------------------------------------------------------------
      public static unsafe void ScalePitchBendFrom8192To100(int* lVal) {
         // Uses the same formula as the pitch bend case of ConvertEffParmFromFileToUserUnits, but
         // in place.
         int val = *lVal;
         if (val >= 8192)
            *lVal = (val - 8192) * 100 / 8191;
         else
            *lVal = val * 99 / 8191 - 100;
      }

   //---------------------------------------------------------------------------------------------
      public static int GetWfxValAt(int iTrack, int iEffp, int iParam, int lSamplePos) {
         // Uses the mixer's stored data when it has any for this parameter, and otherwise the
         // automation default.
         if ((object)AddinMgr.g_handlerPmix != null && AddinMgr.g_handlerPmix.DoesWfxDataExist(iTrack, iEffp, iParam))
            return AddinMgr.g_handlerPmix.GetWfxValAt(iTrack, iEffp, iParam, lSamplePos);
         return AutomationUtil.GetDefaultWfxValue(iTrack, iEffp, iParam);
      }

   //---------------------------------------------------------------------------------------------
   // TempoModStart() - Starts playback while the user taps the beats
   //---------------------------------------------------------------------------------------------
      public static void TempoModStart(int flags) {
         // Flags use the TEMPOMODFLAG bits: 1 for tempo events, 2 for tick moves and 4 for all
         // tracks.
         m_flagsTempoMod = flags;
         if (PageMgr.PageActive() == 1)
            PageMgr.ShowMixer();
         // Key handler 4 routes keys to TempoModKeyEvent while tapping. TempoModEnd also checks it
         // to tell whether a session is running.
         m_iKeyFocusRestore = PageMgr.GetKeyHandler();
         PageMgr.SetKeyHandler(4);
         // Counters reset but the arrays are kept. TempoModTriggerBeat grows them as beats arrive.
         m_ubTempoMod = 0;
         m_cTempoMod  = 0;
         m_ubTicksMod = 0;
         m_cTicksMod  = 0;
         m_ticksPosStartTempoMod = PosMgr.GetPosTicks();
         // Starting at or past the song's end restarts tapping from tick 0.
         if (m_ticksPosStartTempoMod >= SeqMgr.TicksDuration1(6))
            m_ticksPosStartTempoMod = 0;
         // When tapping tempo, the old tempo events on track 1 are erased first, and sync mode is
         // set to 3 until TempoModEnd sets it back to 0.
         if ((flags & 1) != 0) {
            EraseTrackCtrlData1(((AsNative.ITracks)g.Tracks)[1], -1, -2, 0, int.MaxValue);
            SyncMode.SetMode(3);
            SyncMode.UpdateIfChanged();
         }
         RecPlay.StartPlaying();
         // Starting time for the first key-tapped beat interval.
         m_msecTempoModPrev = Environment.TickCount;
      }

   //---------------------------------------------------------------------------------------------
      public static void TempoModMidiEvent(int msecEvent, int evkind) {
         if (evkind == 36864) {                              // note on
            // Before the first tempo entry the previous time is zeroed, so the first interval is
            // the event's own time stamp.
            if (m_cTempoMod == 0)
               m_msecTempoModPrev = 0;
            TempoModTriggerBeat(msecEvent);
         }
      }

   //---------------------------------------------------------------------------------------------
      public static void TempoModKeyEvent(int keyCode, int iShiftAltCtrl) {
         int msecNow = Environment.TickCount;
         // Key events arriving within 10 ms of the last one are ignored, and key-up events do
         // nothing.
         if (msecNow - m_msecLastTempoModKeyEvent < 10)
            return;
         m_msecLastTempoModKeyEvent = msecNow;
         if ((AsBase.KMASK.KeyUp & iShiftAltCtrl) != 0)
            return;

         // Esc stops playback without recording a beat. Ctrl records a beat timed at the key
         // event.
         if (keyCode == 27) {                                // Esc
            RecPlay.StopPlaying(false);
         }
         else if (keyCode == 17 && (AsBase.KMASK.Ctrl & iShiftAltCtrl) != 0) {
            ((AsNative.IMidi)g.Midi).SetFlags(8);
            TempoModTriggerBeat(m_msecLastTempoModKeyEvent);
         }
      }

   //---------------------------------------------------------------------------------------------
   // TempoModEnd() - Applies the tapped beats to the tempo map and / or the event positions
   //---------------------------------------------------------------------------------------------
      public static void TempoModEnd() {
         int    shift       = 0;                         // ticks removed so far
         int    shiftAtBeat = 0;
         int    iBeat       = 0;
         // Runs only while key handler 4 is set. It is replaced straight away, so a second call
         // does nothing.
         if (PageMgr.GetKeyHandler() != 4)
            return;

         PageMgr.SetKeyHandler(m_iKeyFocusRestore);
         SynthMgr.SetMidiHandlerDefault();
         if ((m_flagsTempoMod & 1) != 0) {
            SyncMode.SetMode(0);
            SyncMode.UpdateIfChanged();
         }
         // With no tapped beats, a warning is shown and the song is left unchanged.
         if (m_cTicksMod == 0 && m_cTempoMod == 0) {
            ErrMgr.MsgWarning0("No MIDI events or Ctrl Key presses were detected, so no change was made.");
            return;
         }

         int ticksPos      = PosMgr.GetPosTicks();
         int ticksPerQNote = SeqMgr.TicksPerQNote();
         int ticksDuration = SeqMgr.TicksDuration1(6);
         // If playback stopped more than half a quarter note after the last tap, a final entry is
         // appended. The stop position is added for ticks, and the last tempo is repeated for
         // tempo, so the tail is handled too.
         if (ticksPos - m_ticksPosLastTempoModBeat > ticksPerQNote / 2) {
            if (m_cTicksMod > 0) {
               if (m_cTicksMod >= m_ubTicksMod) {
                  m_ubTicksMod = m_cTicksMod + 1;
                  Array.Resize<int>(ref m_rgTicksMod, m_ubTicksMod + 1);
               }
               m_rgTicksMod[m_cTicksMod] = ticksPos;
               m_cTicksMod++;
            }
            if (m_cTempoMod > 0) {
               if (m_cTempoMod >= m_ubTempoMod) {
                  m_ubTempoMod = m_cTempoMod + 1;
                  Array.Resize<int>(ref m_rgiTempoMod, m_ubTempoMod + 1);
               }
               m_rgiTempoMod[m_cTempoMod] = m_rgiTempoMod[m_cTempoMod - 1];
               m_cTempoMod++;
            }
         }

         if ((m_flagsTempoMod & 2) != 0 && m_cTicksMod > 0) {
            // Event moves need nonzero first and last tap positions and a target track inside the
            // visible track range.
            if (m_rgTicksMod[0] != 0 && m_rgTicksMod[m_cTicksMod - 1] != 0) {
               int iTrackFirst = Core.TrackActive();
               int iTrackLast  = iTrackFirst;
               if ((m_flagsTempoMod & 4) != 0) {
                  iTrackFirst = SeqMgr.g_fHideTrack1 + 1;
                  iTrackLast  = ((AsNative.ITracks)g.Tracks).Count();
               }
               if (iTrackFirst >= SeqMgr.g_fHideTrack1 + 1 && iTrackFirst <= ((AsNative.ITracks)g.Tracks).Count()) {
                  bool fAbort = false;
                  for (int iTrack = iTrackFirst; iTrack <= iTrackLast; iTrack++) {
                     // Tracks of kind 2 and tracks with loops are left as they are.
                     if (TrkUtil.TrackKind(iTrack) == 2 || LoopMgr.DoesTrackHaveLoops(iTrack))
                        continue;
                     shift       = 0;
                     shiftAtBeat = 0;
                     iBeat       = 0;

                     AsNative.MidiEvent ev = TrkUtil.TrackFirstEvent(iTrack);
                     // If any track has no events, or the first tap is not after the start, the
                     // whole tick move stops for the remaining tracks.
                     if ((object)ev == null || m_rgTicksMod[0] <= m_ticksPosStartTempoMod) {
                        fAbort = true;
                        break;
                     }

                     int    ticksBeat = m_ticksPosStartTempoMod;
                     // Each span between taps is rescaled to one quarter note. With 480 ticks per
                     // quarter note and the first tap 600 ticks after the start, scale is 0.8.
                     double scale     = (double)ticksPerQNote / (double)(m_rgTicksMod[0] - m_ticksPosStartTempoMod);
                     int    err;
                     if (((AsNative.IMidiEvent)ev).GetKind(out err) == 65535)
                        continue;
                     do {
                        int ticks = ((AsNative.IMidiEvent)ev).GetTicks(out err);
                        // shift is the total delta time already removed on this track, so original
                        // positions are compared after subtracting it. The continue jumps to the
                        // while condition, so the event is still passed.
                        if (ticks < m_ticksPosStartTempoMod - shift)
                           continue;
                        if (ticks > ticksPos - shift)
                           break;
                        // After an event passes the current tap, the next span's start and length
                        // take over. The last tap has no following span.
                        if (ticks > m_rgTicksMod[iBeat] - shift && iBeat < m_cTicksMod - 1) {
                           ticksBeat   = m_rgTicksMod[iBeat];
                           shiftAtBeat = shift;
                           iBeat++;
                           int ticksBeatLen = m_rgTicksMod[iBeat] - m_rgTicksMod[iBeat - 1];
                           if (ticksBeatLen > 0)
                              scale = (double)ticksPerQNote / (double)ticksBeatLen;
                        }
                        // delta is how far the event must move earlier. Starting at 0 with scale
                        // 0.8, an event at 300 goes to 240, so delta is 60.
                        int delta = ticks - (int)((ticks - ticksBeat + shift) * scale + (ticksBeat - shiftAtBeat));
                        if (delta != 0) {
                           int ticksBefore = ((AsNative.IMidiEvent)ev).GetTicksBefore(out err);
                           // The cut is capped at the event's own delta time so it never goes
                           // negative. Shortening it moves this and all later events.
                           if (delta > ticksBefore)
                              delta = ticksBefore;
                           ((AsNative.IMidiEvent)ev).SetTicksBefore(ticksBefore - delta);
                           shift += delta;
                        }
                     } while (TrkUtil.EvAdvanceToNextEvent(ref ev) && ((AsNative.IMidiEvent)ev).GetKind(out err) != 65535);
                  }

                  if (!fAbort && (m_flagsTempoMod & 2) != 0) {
                     // The stop position is moved back by the last track's total shift, and the
                     // song duration is recomputed.
                     ticksPos -= shift;
                     if (SeqMgr.TicksDuration1(6) != ticksDuration - shift)
                        SeqMgr.TicksDuration1(6);
                  }
               }
            }
            m_rgTicksMod = null;
            m_ubTicksMod = 0;
            m_cTicksMod  = 0;
         }

         if ((m_flagsTempoMod & 1) != 0 && m_cTempoMod > 0) {
            // The last tempo is duplicated so the array holds m_cTempoMod + 1 entries.
            // CopyMidiCtrlDataToTrack then spaces them exactly one quarter note apart: with 4 taps
            // and 480 ticks per quarter note, entries land at 0, 480, 960, 1440 and 1920 past the
            // start.
            Array.Resize<int>(ref m_rgiTempoMod, m_cTempoMod + 1);
            m_rgiTempoMod[m_cTempoMod] = m_rgiTempoMod[m_cTempoMod - 1];
            int ticksEnd = m_ticksPosStartTempoMod + m_cTempoMod * ticksPerQNote;
            // The span never runs past where playback stopped.
            if (ticksEnd > ticksPos)
               ticksEnd = ticksPos;
            EraseTrackCtrlData1(((AsNative.ITracks)g.Tracks)[1], -1, -2, m_ticksPosStartTempoMod, ticksEnd);
            // minData 1 and maxData 300 match the BPM clamp in TempoModTriggerBeat.
            // CopyMidiCtrlDataToTrack subtracts 1 and adds it back before writing each tempo.
            CopyMidiCtrlDataToTrack(((AsNative.ITracks)g.Tracks)[1], -1, -2, 0, m_ticksPosStartTempoMod, ticksEnd,
                                    1, 300, m_rgiTempoMod, null);
            m_rgiTempoMod = null;
            m_ubTempoMod  = 0;
            m_cTempoMod   = 0;
         }
         // Marks the file changed whether or not either branch modified anything.
         g.Core.FileContentChanged();
      }

   //---------------------------------------------------------------------------------------------
   // MyInsertEvent() - Inserts a MIDI event into a track, or into all MIDI tracks if trk is null
   //---------------------------------------------------------------------------------------------
      private static void MyInsertEvent(AsNative.ITrack trk, int ticks, int evkind, int iChan, int iParm1, int iParm2) {
         // A null track writes to every track from g_fHideTrack1 + 1 that has a channel, using
         // each track's own channel instead of iChan.
         if ((object)trk == null) {
            for (int iTrack = SeqMgr.g_fHideTrack1 + 1; iTrack <= ((AsNative.ITracks)g.Tracks).Count(); iTrack++) {
               iChan = TrkUtil.TrackChan(iTrack);
               if (iChan >= 0)
                  TrkUtil.InsertMidiEvent(iTrack, ticks, evkind, iChan, iParm1, iParm2);
            }
         }
         else {
            TrkUtil.InsertMidiEvent1(trk, ticks, evkind, iChan, iParm1, iParm2);
         }
         TrkStaff.InvalidateIfVisible();
      }

   //---------------------------------------------------------------------------------------------
   // TempoModTriggerBeat() - Records one tapped beat
   //---------------------------------------------------------------------------------------------
      private static void TempoModTriggerBeat(int msecEvent) {
         // The clock position is recorded for every beat and used by TempoModEnd to decide whether
         // a final entry is needed.
         m_ticksPosLastTempoModBeat = PosMgr.ClkPosTicks();
         if ((m_flagsTempoMod & 1) != 0) {
            int msecBeat = msecEvent - m_msecTempoModPrev;
            m_msecTempoModPrev = msecEvent;
            // A non-positive interval gets 86400000 added before conversion.
            if (msecBeat <= 0)
               msecBeat += 86400000;
            // A 500 ms interval gives 120 BPM. Results are clamped to 5..300.
            int bpm = 60000 / msecBeat;
            if (bpm < 5)
               bpm = 5;
            else if (bpm > 300)
               bpm = 300;
            // Both arrays grow 100 slots at a time, and their length stays one more than the
            // stored upper bound.
            if (m_cTempoMod >= m_ubTempoMod) {
               m_ubTempoMod += 100;
               Array.Resize<int>(ref m_rgiTempoMod, m_ubTempoMod + 1);
            }
            m_rgiTempoMod[m_cTempoMod] = bpm;
            m_cTempoMod++;
         }
         if ((m_flagsTempoMod & 2) != 0) {
            if (m_cTicksMod >= m_ubTicksMod) {
               m_ubTicksMod += 100;
               Array.Resize<int>(ref m_rgTicksMod, m_ubTicksMod + 1);
            }
            m_rgTicksMod[m_cTicksMod] = m_ticksPosLastTempoModBeat;
            m_cTicksMod++;
         }
         m_fMetRight = !m_fMetRight;
         // Each beat flips the metronome between images 29 and 30.
         int img = 29;
         if (m_fMetRight)
            img = 30;
         g.Core.MetronomeDrawImg(img);
      }

   //---------------------------------------------------------------------------------------------
   // AddFxParmRampEntry() - Appends a value / sample distance pair to an automation stream
   //---------------------------------------------------------------------------------------------
      private static unsafe void AddFxParmRampEntry(ref int[] rglAutomationStream, int* iEntry, int* cEntries,
                                                    int* lSamplePrev, int* parmValPrev, int ticksCur, int parmValCur,
                                                    bool fRamp) {
         // Stream positions are in samples, converted from ticks through the tempo map.
         int lSample = SeqMgr.SamplesOfTicksMap(ticksCur);
         // The entry written is the previous value, with its distance in samples from the previous
         // written entry. It is written only when a later sample brings a different value, or when
         // int.MaxValue is passed to flush the last one.
         if ((lSample > *lSamplePrev && *parmValPrev != parmValCur) || parmValCur == int.MaxValue) {
            int cOld = *cEntries;
            // The stream grows by 10 when fewer than 3 slots remain, and *cEntries tracks the new
            // length.
            if (*iEntry + 3 > cOld) {
               *cEntries = cOld + 10;
               Array.Resize<int>(ref rglAutomationStream, cOld + 10);
            }
            *parmValPrev &= 16777215;
            if (fRamp)
               *parmValPrev |= 1073741824;
            rglAutomationStream[*iEntry] = *parmValPrev;
            *iEntry = *iEntry + 1;
            // With value 50 at sample 0 and then value 70 at sample 4410, the pair [50, 4410] is
            // appended.
            rglAutomationStream[*iEntry] = lSample - *lSamplePrev;
            *iEntry = *iEntry + 1;
            *lSamplePrev = lSample;
         }
         *parmValPrev = parmValCur;
      }

   //---------------------------------------------------------------------------------------------
   // AddCompSegment() - Inserts a segment into m_rgComp, kept sorted by i1
   //---------------------------------------------------------------------------------------------
      private static void AddCompSegment(int i1, int i2, double lSquare) {
         // The array grows 20 slots at a time, and m_ubComp stays its highest index.
         if (m_cComp >= m_ubComp) {
            m_ubComp += 20;
            Array.Resize<CompType>(ref m_rgComp, m_ubComp + 1);
         }
         m_cComp++;
         int iDst = m_cComp - 1;
         if (iDst >= 1) {
            int iSrc = iDst - 1;
            // Entries whose i1 is greater than or equal to the new one shift up one slot. A new
            // segment therefore goes before existing ones with the same i1, and index 0 is also
            // reached because the break comes after the copy.
            while (m_rgComp[iSrc].i1 >= i1) {
               m_rgComp[iDst] = m_rgComp[iSrc];
               iDst--;
               iSrc--;
               if (iDst < 1)
                  break;
            }
         }
         m_rgComp[iDst].i1      = i1;
         m_rgComp[iDst].i2      = i2;
         m_rgComp[iDst].lSquare = lSquare;
      }
   }
}
