using System;
using AsNative;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace astudio {
public sealed partial class RecPlay {
   //
   // RecPlay module state
   //
   public static int   MIDISTART_None = 0; // initial value of m_iMidiStartCmd
   public static int   MIDISTART_Play = 1; // midi interface sent play command
   public static int   MIDISTART_Record = 2; // midi interface sent record command

   // Flags for param to Play()
   public static int   START_FLAGS_MonitorAudioTracks = 1;
   public static int   START_FLAGS_RenderingMixedAudio = 2;


   static int FL_ONSTACK_StartPlay = 1; // StartPlaying has control
   static int FL_ONSTACK_StopPlaying = 2; // StopPlaying has control
   static int FL_ONSTACK_DonePlaying = 4; // DonePlaying has control
   static int FL_ONSTACK_HandleMidiLongEvent = 8; // HandleMidiLongEvent has control

   static int m_flagsPlaying = 0; // zero when stopped, nonzero when playing
   static int m_flagsRecording = 0; // zero when stopped, nonzero when recording

   static int m_flagsOnStack = 0; // to prevent reentry. restart protection.
   static bool m_fStopping = false; // StopPlaying in progress
   static int m_maskClock = 0; // ClkSet bitvec for clock config vals

   // DynPause state, flagsPlaying nonzero while paused
   static DynPauseState m_stateDynPause = new DynPauseState();
   public static int   g_msecSmpteMWait; // JC1-1 time from READY to MIDI START

   static int m_iSeqSummaryPlaying = 0; // summary info about song at time
                                      //of last play command
   static int m_ticksPosPlay = 0; // posInSong when play started. used for
                                //dynpause.
   static int m_lSample1st = 0; // for waying (conversion) a wave
   static int m_cSamplesPlay = 0; // for waving (conversion) a wave
   static int m_msecLatencyMax = 0; // largest of wave out latency, midi out
                                  // latency
   static int m_msecLatencyWaveOut = 0; //wave out
   static int m_msecLatencyDelayWaveOut = 
         0; // delay due to wave out latency
   static double m_timeScaleRecording = 0; // from (actual time elapsed msec) to
                                       //(rec point in song (msec))

   static int m_iPortActiveTrack = 0; // midiInPort currently recording
   static sbyte[] m_rgfNote = new sbyte[128]; // recording notes

   static int RGF_NoteOn = 1; // on-off info for recording MIDI note
   static int RGF_NoteOff = 2;

   static int m_ticksRecNoRestLastNoteOff = 0; // when RecMidiNoRest flag on,
                                              //greatest serial time of note
                                              //off ever recorded since
                                              //beginning of recording
   static int m_ticksRecEvPrev = 0; // file pos right after last event.
                                   //used only when not negative.
   static int m_usecPerBeatPrev = 0; // previous tempo for recording
   static sbyte   m_fReportMidiTooSlow = 0; // try to report MIDI too slow only once per MIDI recording session/playback
   static sbyte   m_fIgnoreCantMixFastEnough = 0; // ignore report that MIDI can't be mixed fast enough: won't stop playing.

   static int m_ticksRecordingStarted = 0; // song position when REC was pressed
   static int m_msecPosRecordingStarted = 0; // song position when REC was pressed
   static int m_iNoteRecAudioToMidiPrev = 0; // note glissando test reference.
   static sbyte   m_iMidiStartCmd = 0; // zero if no MIDI interface start command
   static AsNative.MidiSequence m_seqRecMidi = null; // midi recording sequence where events are dropped before
                       //merging into secondary track, and also where SysEx and Meta Tempo events come.
   static bool   m_fRecSustainOn = false; // recording sustain pedal yet?
   static int m_ticksLastNoteOnRecorded = 0; // last note-on processed, song ticks

   static double m_msecStart = 0;
   static double m_msecEnd = 0;
   static int m_ticksEnd = 0;
   static int m_flagsStartEndRecPlayLoop = 0;
   static bool m_fPlayMoreRecentThanStop = false;
   static bool m_fRightPlayActive = false;


   // reg key names
   static string SZ_DxLatDev = "DxLatDev"; // wave out dev name used during calibration
   static string SZ_SmpteMWait = "SmpteMWait";

   // default reg setting value
   static int DEFAULT_SmpteMWait = 500;

   static bool   m_fShowTimeProps = false; // True when showing properties for the info (time display) readout window

   public static void Init() {
      m_fStopping = false;
      m_stateDynPause.flagsPlaying = 0;
      g_msecSmpteMWait = RegUtilAs.GetRegSettingLong(SZ_SmpteMWait, 500);
   }

   public static void Term()
   {
      m_seqRecMidi = null;
   }

   public static void  UpdateSmpteMWait( int msec) {
      g_msecSmpteMWait = msec;
      RegUtilAs.SetRegSettingLong(SZ_SmpteMWait, msec);
   }

   // Start playing, no interlock
   // If there are MIDI tracks, check they are assigned to ports
   // allow SMPTE start. Try to preroll MIDI. Try to set up wave playback.
   // Start wave playback and wait for it to start. Restart MIDI playback.
   public static void  StartPlaying() {
      Exception exc = null;
      LogUtil1.LogEntryCoded(211, 1);

      // Playing from at or past the end of the song would stop at once, so the position rewinds to
      // 0 first.
      if(PosMgr.GetPosTicks() >= 
               SeqMgr.TicksDuration1(6)
            || PosMgr.GetPosMsec() >= 
               SeqMgr.MsecDuration1(6))
         PosMgr.SetPosTicksFlags(0, 1);

      if(Kybd.Active() != null) {
         Kybd.ResetKeyState();
         PageMgr.InvalidateWinIfVisible1(Kybd.Active());
      }
      // The loop runs once unless StartPlaying3 succeeds yet leaves nothing playing from a nonzero
      // position. Then it rewinds to 0 and tries once more. The second pass cannot loop again
      // because the position is then 0.
      while(true) {
         try {
            SynthMgr.SyncPortChanProgs();
            CtrlUtl.FlushControllers();
            if(StartPlaying1(0) && StartPlaying2()) {
               if(m_flagsPlaying != 0) {
                  US428.US428Alert(3);
                  // As a clock slave, playback does not start here. SyncStartEvent finishes it
                  // when the interface sends START.
                  if(SyncMode.IsSlave()) {
                     // Wait for Midi Start message
                     SetMidiStartCmd(MIDISTART_Play);
                  } else {
                     if(SyncMode.IsMaster()) {
                        // Give our midi slaves a chance to get ready to start
                        int tick = Environment.TickCount;
                        // Busy-wait for g_msecSmpteMWait milliseconds so external slaves can get
                        // ready. The UI thread is blocked during this wait.
                        while(!SynthMgr.MsecElapsed(tick,
                                 g_msecSmpteMWait)) {
                           ;
                        }
                     }
                     if(StartPlaying3()) {
                        if(m_flagsPlaying == 0 && PosMgr.GetPosTicks()
                              > 0) {
                           PosMgr.SetPosTicksFlags(0, 1);
                           continue;
                        }
                        m_fIgnoreCantMixFastEnough = 0;
                        if(IsPlayingAnyAudio()) {
                           // Mix rendering OK. Flag it.
                           m_flagsPlaying |= 0x100;
                        }
                     }
                  }
               } else {
                  // Start playing failed early
                  Rtas.OpenMix();
                  if(SynthMgr.PortCount() == 0) {
                     ErrMgr.MsgWarning0("Select the menu View / Synthesizers and then"
                             + " select a MIDI Out port");

                  }

               }
            }
            break;
         } catch(Exception e) {
            exc = e;
            ErrMgr.ShowExceptionUlc(3716, exc);
            break;
         }
      }
   }


   // Playing but NOT recording, so we can open the wave out to
   // a different file.
   public static bool  StartPlayingMixedWave( AsNative.ISrcWave pSrcWave,
         int cChannels, int iPan, int iVol) {

      if(Wvm.WaveSendMixedWave(pSrcWave, cChannels, iPan, iVol)) {
         // 0x200 marks local wave playback and 2 marks wave playing; DonePlayingWave's flags
         // include both.
         m_flagsPlaying = 0x202;
         UpdateClockTransport(4, 4);
         return !ErrMgr.MsgIfHresult(WOut.SetPause(false));
      }
      return false;
   }


   public static bool  StartPlayingWave( AsNative.ISrcWave pSrcWave,
             int lSample1st, int cSamples) {
      // The mix is closed first because the wave out device is reused for this single wave.
      Rtas.CloseMix();
      if(Wvm.WaveSend(pSrcWave, lSample1st, cSamples)) {
         m_flagsPlaying = 0x202;
         UpdateClockTransport(4, 4);
         return !ErrMgr.MsgIfHresult(WOut.SetPause(false));
      }
      return false;
   }


   public static void  PlayButton() {
      // if not in playlist mode and not already playing
      if(m_flagsPlaying == 0) {
         if(SeqMgr.IsPlaylistActive()) {
            SeqMgr.PlaylistStartNextSong();
         } else if(TrkCompose.IsEditingLoop()) {
            LoopMgr.LoopPlay(TrkCompose.LoopBeingEdited(), 0, false);
         } else if((SeqMgr.SeqSummary() & 0x1003) == 0) {
            // An empty file
            ErrMgr.MsgWarning(0x1a7);
            Core.UpdateTapeButtons();
         } else {
            m_fPlayMoreRecentThanStop = true;
            StartPlaying();
         }
      }
   }


   // Stop recording or playing
   public static void  StopButton() {
      LogUtil1.LogEntryCoded(216, m_flagsPlaying, m_flagsRecording,
         Rtas.StateFlags());

      // Undo ad-hoc display of dest track during VU monitoring
      m_flagsRecording &= ~0x100;

      // stop player piano
      if(SeqMgr.IsPlaylistActive())
         SeqMgr.PlaylistEndAll();

      // update lyrics
      if(TrkCompose.IsEditFormVisible())
         TrkCompose.Active().CycleLyricsDone();

      if(m_flagsPlaying == 0 && m_flagsRecording == 0) {
         // Not playing or recording
         if(!Rtas.IsOpenToWaveOut()) 
            UpdateClockTransport(15, 0);
         Core.UpdateTapeButtons();
      } else {
         Rtas.CloseMix();

         // No encore playing
         m_fPlayMoreRecentThanStop = false;
         // for the next play command
         m_iMidiStartCmd = 0;
         StopPlaying(false);

         // Cancel the Start/End dialog if it was active
         if((m_flagsStartEndRecPlayLoop & 8) != 0)
            StartEndReset();

         if((SyncMode.Mode() & 15) == 2) {
            // end edit/monitor midi in mode
            int iPort = 0;
            if(iPort < SynthMgr.PortCount()) {
               // send reset MIDI message
               do {
                  if((SynthMgr.ISynthFirstOfPort(iPort) != -1) && SynthMgr
                     .PortIsExtMidi(iPort)) {
                     SynthMgr.MidiOutEvent( iPort, 0xFC00,
                           0, 0, 0, 0);
                  }
                  iPort = (iPort + 1);
               } while(iPort < SynthMgr.PortCount());
            }

         }

         // Close files if recording
         if((m_flagsRecording & 48) != 0) {
            Wvm.StopRecording(false);
            // No longer recording anything
            m_flagsRecording &= ~48;
         }
         Core.UpdateTapeButtons();
         Rtas.OpenMix();
      }
   }


   public static void  StopPlaying( bool fMightRestart) {
      int flagsRecPrev;
      int ticksWavePlayback;
      int siStatus;
      int flagRec;
      int flagsRecMisc;
      int siPosSmpte;
      int msecElapsed;
      Exception exc = null;

      // Once an error has stopped playback, a restart is never attempted.
      if(ErrMgr.WasErrRecPlayStoppedCalled())
         fMightRestart = false;
      if(!fMightRestart)
         m_fStopping = true;

      // Supress window updates
      flagsRecPrev = m_flagsRecording;
      // Recording flags are cleared at once so window updates during the stop see no recording.
      // flagsRecPrev keeps the old value for the steps that follow.
      m_flagsRecording = 0;
      if(flagsRecPrev == 0 && m_flagsPlaying == 0 && TrkWave.Active() != null) {
         // Update play position of the active track.
         TrkWave.Active().StopPlay();
      } else if((m_flagsOnStack & FL_ONSTACK_StopPlaying) != 0) {
         // we know its running on different thread
         ErrMgr.DebugAssertUlc(0x555,
            Wvm.IsRenderingMixedAudio() || WaveConv.IsExportSndCardMix());
      } else {
         // Close wave out

         try {
            m_flagsOnStack |= FL_ONSTACK_StopPlaying;

            // Stop recording wave even if midi recording fails because out of sync error
            flagRec = (flagsRecPrev & 6);
            // Wave recording is paused before MIDI is stopped so the audio is kept even if MIDI
            // recording fails out of sync.
            if(flagRec != 0)
               Wvm.PauseRecording();

            siStatus = SynthMgr.GetMidiStatus();

            flagsRecMisc = flagsRecPrev & 1;
            if(flagsRecMisc != 0)
               StopRecordingMidi();
            else if(!fMightRestart) {
               // DynPause won't work after open-close wave out
               m_stateDynPause.flagsPlaying = 0;

               // Not recording Midi. Stop the midi interface.
               if(siStatus > 0)
                  SynthMgr.SetMidiStatus(midiStatus.MS_Done);
            }

            // Zero device clock
            ((AsNative.IHostSound)g.HSnd).ClockSetParam(15, 0);

            if(siStatus >= 1)
               SynthMgr.SetMidiStatus(midiStatus.MS_Ready);

            // The wave position is read before WaveCloseOut, because it is no longer available
            // once the wave out is closed.
            ticksWavePlayback = 0;
            if(WOut.PlayWave() != null) 
               ticksWavePlayback = WOut.PlayWave().Position;
            bool bRewireRecord = Wvm.IsRecordingLoopback();
            Rtas.CloseMix();
            Wvm.WaveCloseOut();

            if((m_flagsPlaying & 32) != 0 || flagRec == 4)
               RewireUtil.SetStateAtMost(ASRWstate.S_Pause);

            // Recorded MIDI is merged only after the clock transport is reset and held notes are
            // flushed, so the flushed note-offs are included.
            if(flagsRecPrev != 0) {
               if(flagsRecMisc != 0) {
                  // Does not return to previous position
                  ResetClockTransportPlayRec();
                  RecMidiPause();
                  MergeSeqRecMidiIntoSong();
               }
               Core.UpdateTapeButtons();
               
               Wvm.StopRecording(bRewireRecord);
               m_flagsRecording &= ~48;
            }
            // Neither recording nor playing the wave
            m_flagsPlaying = 0;
            if(WaveConv.IsRecSndCardMixActive() && m_flagsPlaying == 0)
               WaveConv.FinishRecSoundcardMix();

            if(!fMightRestart) {
               SongHasStoppedPlaying();

               if(flagsRecPrev != 0) {
                  // The stop position is rebuilt from wall-clock time since REC. The later of this
                  // and the wave playback position wins, so the cursor never moves back before
                  // what was heard.
                  msecElapsed = Environment.TickCount
                        - PosMgr.MsecRecStarted();
                  // Reconstruct song recording/playing position so we can move the song position
                  // backward or forward from it.
                  siPosSmpte = SeqMgr.SamplesOfMsec(
                        m_msecPosRecordingStarted + msecElapsed);
                  if(siPosSmpte > ticksWavePlayback)
                     ticksWavePlayback = siPosSmpte;
                  if(ticksWavePlayback > 0)
                     PosMgr.SetPosSample(ticksWavePlayback, false);
               }
               if((flagsRecPrev & ~48) != 0) {
                  // Destination tracks have changed in more ways than just possibly
                  // monitoring during record.
                  g.Core.FileContentChanged();
               }
               // When StopPlaying is nested inside a start, the mix is left closed so the caller
               // can reopen it.
               if((m_flagsOnStack & FL_ONSTACK_StartPlay) == 0) { // Not nested in play
                  Rtas.OpenMix();
               }
            }
         } catch(Exception e) {
            exc = e;
            LogUtil.LogExceptionUlc(5236, exc);

         }
         // The reentry flag is cleared outside the try, so it is cleared even after a logged
         // exception.
         m_flagsOnStack &= ~FL_ONSTACK_StopPlaying;
      }
      // The stop is over unless another StopPlaying still has control
      if(!fMightRestart && (m_flagsOnStack & FL_ONSTACK_StopPlaying) == 0)
         m_fStopping = false;
   }


   // return whether we are running or not. so
   // caller can undo if neccessary.
   // fPause - do we pause or unpause?
   public static bool  DynPause(bool fPause) {
      int flagsPlayingPrev;
      int statePaused;
      bool bRunning;
      int summary;

      flagsPlayingPrev = m_flagsPlaying;

      bRunning = false;
      statePaused = 0;

      // Pausing saves the play flags, position and clock position. Resume only continues in place
      // if both positions are unchanged.
      if(fPause) {   // pausing
         if(m_flagsPlaying != 0) {
            if((m_flagsPlaying & 1) != 0)
               SynthMgr.SetMidiStatus(midiStatus.MS_Ready);

            // Pause the waveouts that are playing.
            if(WOut.PlayWave() != null && (m_flagsPlaying & 106) != 0) {
               ErrMgr.MsgIfHresult(WOut.SetPause(true));
            }

            if(SynthMgr.GetMidiStatus() >= 5) {
               // sanity check
               ErrMgr.DebugAssertFalseUlc(0x556);
               SynthMgr.SetMidiStatus(midiStatus.MS_Ready);
            }
            // Keeps bits 1 and 4 of the current clock mask and always sets bit 2. This mask is
            // restored on resume.
            m_stateDynPause.maskClockSet = (m_maskClock & 5) | 2;
            UpdateClockTransport(14, 0);

            m_flagsPlaying = 0;

            m_stateDynPause.flagsPlaying = (short)flagsPlayingPrev;
            m_stateDynPause.ticksPos = PosMgr.GetPosTicks();
            m_stateDynPause.ticksPosClk = PosMgr.ClkPosTicks();

            // Reports running only when no StopPlaying is on the stack, so the caller knows
            // whether to resume.
            bRunning = ((m_flagsOnStack & FL_ONSTACK_StopPlaying) == 0);
         }
         LogUtil1.LogEntryCoded(76, flagsPlayingPrev, m_stateDynPause.flagsPlaying,
               m_stateDynPause.ticksPos, bRunning);

      } else { // unpausing
         bool fRestart;
         fRestart = false;

         if(!m_fStopping && m_stateDynPause.flagsPlaying != 0) {
            SynthMgr.SyncPortChanProgs();
            if(m_stateDynPause.flagsPlaying != 0
                  && m_stateDynPause.ticksPos == PosMgr.GetPosTicks()
                  && m_stateDynPause.ticksPosClk == PosMgr.ClkPosTicks()) {
               // Then can restart from current position
               summary = SeqMgr.SeqSummary();
               if((summary & 16) != 0)
                  statePaused = 1;
               if((summary & 36) != 0)
                  statePaused |= 2;
               // Continue in place only if the song still has the same MIDI/audio content kinds as
               // when paused, and any audio mix is still up to date. Otherwise a full stop and
               // restart is needed.
               if((((m_stateDynPause.flagsPlaying ^ statePaused) & 3) == 0)
                     /* none to start or stop */&& (((statePaused & 2) == 0) || Wvm.IsWaveMixUpToDate())) {
                  fRestart = true;
               }
            }

            LogUtil1.LogEntryCoded(77, flagsPlayingPrev, m_stateDynPause.flagsPlaying,
                  m_stateDynPause.ticksPos, fRestart);

            bool fFailed = false;
            if(fRestart) {
               m_flagsPlaying = m_stateDynPause.flagsPlaying;
               if((m_stateDynPause.flagsPlaying & 1) != 0) { //  should we
                  // unpause Midi?
                  int maskClockSet = m_stateDynPause.maskClockSet;
                  UpdateClockTransport(maskClockSet, maskClockSet);
                  if(!SynthMgr.SetMidiStatus(midiStatus.MS_StartPending))
                     fFailed = true;
                  else {
                     UpdateClockTransport(2, 0);
                     fFailed = !SynthMgr.SetMidiStatus(midiStatus.MS_Running);
                  }
               }
               if(!fFailed && WOut.PlayWave() != null) {
                  short flagsPaused = m_stateDynPause.flagsPlaying;
                  // should we unpause waveouts?
                  if((flagsPaused & 110) != 0) {
                     if((flagsPaused & 1) == 0)
                        UpdateClockTransport(2, 0);
                     fFailed = ErrMgr.MsgIfHresult(WOut.SetPause(false));
                  }
               }

            } else {
               // The content kinds changed, so the paused wave buffers no longer match; the mix is
               // invalidated before restarting.
               if(((m_stateDynPause.flagsPlaying ^ statePaused) & 110) != 0) {
                  // we won't have wave to pause and unpause, must resend waves
                  Wvm.InvalidateWaveMix();
               }
               // Go to ticks position
               StopPlaying(true);
               StartPlaying();
            }
            // On failure the pause state is kept, so a later resume can try again.
            if(!fFailed) {
               m_stateDynPause.flagsPlaying = 0;
               m_fIgnoreCantMixFastEnough = 1;
            }
         }

         bRunning = (m_flagsPlaying != 0);
         LogUtil1.LogEntryCoded(77, bRunning);

      }
      return bRunning;
   }


   public static int GetDynPauseTicksPos() {
      if(m_stateDynPause.flagsPlaying != 0)
         return m_stateDynPause.ticksPos;
      ErrMgr.DebugAssertFalseUlc(0x557);
      return 0;
   }

   public static void  DonePlayingWave() {
      // parameter here is 256+2+4+8+32
      DonePlaying(302);
   }

   public static void  DonePlayingMidi() {
      DonePlaying(17);
   }

   // Playing or recording stopped, but actually because of playback EOF.
   static void  DonePlaying( int flagsDone) {
      LogUtil1.LogEntryCoded(208, flagsDone, m_flagsPlaying);

      // Called from the real-time mix callback while it owns wave out; no state is changed then.
      if(Rtas.IsOpenToWaveOut())
         return;  // called from fRtas callback

      m_flagsOnStack |= FL_ONSTACK_DonePlaying;

      bool fTemp;
      int flagsPlayingPrev;
      int posDiff; // to catch clicked too late bug.
      int posClk; // clock transport position
      int posClkTicks; // clock transport position placed at or earlier than ticksNow

      fTemp = false;

      flagsPlayingPrev = m_flagsPlaying;
      // flagsDone clears only the stream that finished, so for example MIDI ending does not stop
      // audio still playing.
      m_flagsPlaying &= ~flagsDone;
      // Only 64 left means nothing audible remains. The sound-card mix is given 500 ms to drain
      // before wave out closes.
      if(m_flagsPlaying == 64) {
         if(WaveConv.IsRecSndCardMixActive())
            PageMgr.WaitWithEvents(500);
         Wvm.WaveCloseOut();
         m_flagsPlaying = 0;
      }

      // No rewire state to change
      if((m_flagsPlaying & 3) == 0)
         m_flagsPlaying &= ~0x200;

      // If both stopped, change state and state related windows
      if(flagsPlayingPrev != m_flagsPlaying) {
         if(WaveConv.IsRecSndCardMixActive() && m_flagsPlaying == 0) {
            StopPlaying(false);
            if(WaveConv.IsRecSndCardMixActive()) {
               WaveConv.FinishRecSoundcardMix();
            }
         }

         // Synch to both wave stopping, so will not change state again
         if(m_flagsPlaying == 0 && m_flagsRecording == 0) { 
               // m_fStopping is set and the mix frozen across the teardown, so a resume or restart
               // cannot slip in; both are undone further down.
               m_fStopping = true;
               Rtas.Freeze();
               fTemp = true;
         }

         if((flagsDone & 1) != 0) {
            // Tell interface to stop playing
            SynthMgr.SetMidiStatus(midiStatus.MS_NotSet);
         }

         bool fMetOn = Met.IsOn();
         if(m_flagsPlaying == 0 && m_flagsRecording == 0) {
            if(Wvm.IsOpenToWaveOut()) {
               Wvm.WaveCloseOut();
               Wvm.MonitorDonePlaying();
               Wvm.WaveDonePlaying();
            }
            UpdateClockTransport(15, 0);

            if((flagsPlayingPrev & 0x200) == 0) {
               if((flagsDone & 2) != 0) {
                  // This so that waves with leading silence don't stop playing
                  // just before the end of the wave file is reached
                  posDiff = SeqMgr.MsecDuration1(6);
                  posClk = PosMgr.ClkPosMsec();
                  // Within 500 ms of the end counts as reaching the end, so the next Play rewinds
                  // instead of replaying a short tail.
                  if(posDiff - posClk < 500)
                     posClk = posDiff;
                  PosMgr.SetPosMsecPlayPos(posClk);
               } else if((flagsDone & 1) != 0) {
                  posDiff = SeqMgr.TicksDuration1(6);
                  posClkTicks = PosMgr.ClkPosTicks();
                  // if playback time has passed most of a quarter-note
                  if(posDiff - posClkTicks < SeqMgr.TicksPerQNote())
                     posClkTicks = posDiff;
                  PosMgr.SetPosTicks(posClkTicks);
               }
            }

            SongHasStoppedPlaying();

            // We can change our interlocked state
            m_fStopping = false;
            // Start the next song playing if playlist mode
            if(SeqMgr.IsPlaylistActive()) {
               SeqMgr.PlaylistStartNextSong();
            } else {
               // Encore: when loop playback or right-play is active, the last command was Play
               // rather than Stop, and no sound-card mix is recording, playback starts again from
               // the top.
               if(m_flagsPlaying == 0 && m_flagsRecording == 0
               && ((m_flagsStartEndRecPlayLoop & 4) != 0
               || m_fRightPlayActive) && m_fPlayMoreRecentThanStop && !WaveConv.IsRecSndCardMixActive()) {
                    if(TrkCompose.IsEditFormVisible())
                     TrkCompose.Active().CycleLyrics();
                  StartPlaying();
               }
            }

         // we are playing encore
         } else if((flagsPlayingPrev & 106) != 0) {
            // If the wave meter is running, clear it
            if((m_flagsPlaying & 106) == 0)
               if(m_flagsRecording == 0) {
                  g.Core.VuPlayDraw(null);
                  g.Core.ShowVuPlay(false);
               }
         }
         // fMetOn is read before teardown, because the metronome state may change during it.
         if(fMetOn) {
            // Don't allow MIDI metronome on/off to kill encore
            if((flagsPlayingPrev & 1) != 0 && (m_flagsPlaying & 1) == 0 && (m_flagsRecording | m_flagsPlaying) != 0) {
                  // Just stopped MIDI, but one of the other flags is on encore
                  Met.UpdateDevice();
            } else if((m_flagsRecording | m_flagsPlaying) == 0)
               fTemp = true;
         }
      // Not changing state
      }

      // Clear flag of what called us
      m_flagsOnStack &= ~FL_ONSTACK_DonePlaying;

      if(fTemp) {
         Rtas.Thaw();
         Rtas.OpenMix();
      }
   }


   // Final clean-up after stop or switching from play to record
   static void  SongHasStoppedPlaying() {
      // Disable dyn pause
      m_stateDynPause.flagsPlaying = 0;
      
      Core.UpdateTapeButtons();
      SynthMgr.SetPlayerPianoTrack(0);
      if(Kybd.IsEditFormVisible())
         Kybd.Active().PlayerPianoReset();

      // Ended some kind of tempo modification
      CtrlUtl.TempoModEnd();

      Wvm.WaveCloseOut();
      Wvm.MonitorDonePlaying();
      Wvm.WaveDonePlaying();
      UpdateClockTransport(15, 0);

      // if clock was ahead of the buffers, positionnow will reflect
      // furthest played point.
      double posClkMsec = PosMgr.ClkPosMsec();
      // The clock can run ahead of the buffered position. The position only moves forward to the
      // clock, never back.
      if(posClkMsec > PosMgr.GetPosMsec())
         PosMgr.SetPosMsec(posClkMsec, false);

      // Clear the VU meter

      g.Core.VuPlayDraw(null);
      g.Core.ShowVuPlay(false);

      if(TrkWave.Active() != null)
         TrkWave.Active().StopPlay();

      // Put volume/pan back to where it was stored...
      TrkUtil.RealtimeMidiPanVolFlush();
      Wvm.RealtimeAudioPanVolFlush();

      AutomationUtil.DonePlaying();

      SynthMgr.SetMidiHandlerDefault();

      Met.UpdateDevice();

      LoopMgr.DonePlaying();

      US428.US428Alert(3);

      // A too-slow report is shown at most once per session. It is suppressed by register bit 41,
      // or after a DynPause resume set the ignore flag.
      if(m_fReportMidiTooSlow != 0) {
         m_fReportMidiTooSlow = 0;
         if(!RegUtilAs.TestRegBit(41)
               && m_fIgnoreCantMixFastEnough == 0)
            ErrMgr.ErrRecPlayStopped(ErrMgr.NotFastEnoughMsg(2), 
                     2, 1);
         m_fIgnoreCantMixFastEnough = 0;
      }
      g.Core.InvalidateMixrPictTrack(0);

   }


   // Mark local wave playback started and unpause the wave out.
   static bool  StartPlayingLocalWave1() {
      m_flagsPlaying = 0x202;
      UpdateClockTransport(4, 4);
      return !ErrMgr.MsgIfHresult(WOut.SetPause(false));
   }


   // Set up the MIDI recording sequence and MIDI in for recording.
   static bool  StartRecordingMidi() {
      // Recording cannot start unless handler 6 takes effect.
      SynthMgr.SetMidiHandler(6);
      if(SynthMgr.GetMidiHandler() != 6)
         return false;

      int tracks, i, trk;
      AsNative.MidiInPort portIn;

      //Prepare and erase m_seqRecMidi
      if(m_seqRecMidi == null) {
        int hr = ((AsNative.IHostSound)g.HSnd).CreateSequence(out m_seqRecMidi);
        ((AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks).AddAt((short)(-1), out hr);
        ((AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks).AddAt((short)(-1), out hr);
         //  somewhat lazy hr not checked
      } else
         EraseSeqRecMidi();

      // Add a track per MIDI in channel, after the two fixed tracks.
      if(RegUtilAs.TestRegBit(11)) {
         // Two fixed tracks plus 16 per MIDI input device, matching the layout used by
         // TrackRecording.
         tracks = SynthMgr.MidiInDeviceCount() * 16 + 2;
         if(((AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks).Count() 
                  < tracks) {            
            int max = tracks - ((AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks).Count();
            // do-while is safe because this only runs when Count is below tracks, so max is at
            // least 1.
            do {
              // Its not so bad to continue the loop if this fails.
               ((AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks).AddAt((short)(-1), out trk);
            } while(--max > 0);
         }
      }

      if(SynthMgr.GetMidiHandler() != 6) {
         SynthMgr.SetMidiHandler(6);
      }
      SynthMgr.FlushMidiIn(m_iPortActiveTrack);

      // Prime sysex recording
      if(RegUtilAs.TestRegBit(38)) {
         for(i = 0; i < SynthMgr.MidiInDeviceCount(); i++) {
            portIn = SynthMgr.GetMidiInPort(i);
            // Only ports that have been started get SysEx buffers. When buffers cannot be added,
            // SysEx recording is switched off for later sessions through register bit 38.
            if(portIn.GetInStart() != 0
                    && portIn.SysexInAddBufs((short)20) == 0) {
               RegUtilAs.SetRegBitTo(38, false);
               ErrMgr.MsgWarning0("Out of memory - recording SysEx disabled");
            }
         }
      }
      return true;
   }


   // If latency is set to an unreasonable value or set with the wrong
   // device active then this can produce incredible time.
   // Usually during first time use.
   static bool  CheckAndPromptLatency() {
      int msecLatencyPlayMeasured = Latency.DevGetWaveOutLatency();

      // Prompts only when the stored latency and the measured latency differ by more than 10 ms
      // and no analysis is running.
      if(!Latency.IsAnalyzeActive() && Math.Abs(Latency
            .RegGetWaveOutLatency() - msecLatencyPlayMeasured)
               > 10) {

         DlgMsg pDlgMsg;
         string szDev;
         string szMsg;
         bool fSameDevice;

         szDev = Wvm.WaveNameOut(WOut.DevId());
         // A different device from the one last used clears the don't-show-again bit, so the user
         // is asked again for the new device.
         fSameDevice = szDev == RegUtilAs.GetRegSetting(SZ_DxLatDev);
         // Device changed.
         if(!fSameDevice)
            RegUtilAs.ClearRegBit(32);
         RegUtilAs.SetRegSetting(SZ_DxLatDev, szDev);

         // Scripts accept the measured value without a dialog.
         if(Script.IsActive()) {
            Latency.RegSetWaveOutLatency(msecLatencyPlayMeasured);
         } else if(!RegUtilAs.TestRegBit(32)) {
            int iIcon = 128;
            if(fSameDevice)
               iIcon = 130;

            pDlgMsg = new DlgMsg(iIcon);
            string szAsio;
            szAsio = "DirectX";
            if(AudSubsys.State() == 4)
               szAsio = AudSubsys.SZ_ASIO;
            szMsg = "When " + szAsio + " sends audio output to the device:\r\n"
               + new string(' ', 10) + szDev + "\r\nit adds a delay of "
               + Convert.ToString(msecLatencyPlayMeasured)
               + " milliseconds.\r\nDo you want to use this latency value"
               + " so that the played audio\r\nwill stay in sync with MIDI"
               + " tracks and recorded audio tracks?";
            pDlgMsg.AddLine(szMsg);
            if(pDlgMsg
                  .ShowFormCentered() == DialogResult.Yes) {
               // Accepting stops playback and returns false, so the current start is abandoned and
               // runs next time with the new latency.
               StopButton();
               Latency
                  .RegSetWaveOutLatency(msecLatencyPlayMeasured);
               return false;

            } else if(pDlgMsg.DontShowAgainPressed())
               RegUtilAs.SetRegBit(32);

            if(AudSubsys.State() == 3)
               return false;

         }
      }
      return true;
   }


   static bool  StartPlaying3() {
      int hr = 0;
      if(m_flagsRecording == 0) {
         Met.Sync();
         // If Met.Sync leaves nothing playing or recording, the start is undone.
         if((m_flagsRecording | m_flagsPlaying) == 0)
            return StartPlaying3Failed();
         if((m_iSeqSummaryPlaying & 16) != 0) { //  prog change
            SynthMgr.SetMidiHandler(7);
         } else {
            SynthMgr.SetMidiHandler(0);
         }
      }

      if((m_flagsPlaying & 106) != 0) {

         // Waits, while pumping UI events, until the DirectShow player leaves state 2 before wave
         // out is unpaused.
         if(AudSubsys.State() == 3
               && ((AsNative.IPlayDirShow)Wvm.g_PlayDirShow).DXState == 2) {
            do
               PageMgr.MyDoEvents();
            while(((AsNative.IPlayDirShow)Wvm.g_PlayDirShow).DXState == 2);
         }

         if((m_flagsPlaying & 32) != 0) {
            RewireUtil.SetStateAtLeast(ASRWstate.S_Play);
         }
      }

      Wvm.CaptureStartPlayingTime();

      // Unpause wave out
      if((m_flagsPlaying & 106) != 0 && (m_flagsRecording & 0x100) 
            == 0) {
         hr = WOut.SetPause(false);
         if(hr != 0) {
            // This HRESULT with Rewire active and a device reported means that device must be
            // restarted. Other failures only show the HRESULT.
            if(hr == -2147217390 && (m_flagsPlaying & 32) != 0
                  && RewireUtil.RewireServer() != null) {
               int iDev = RewireUtil.RewireServer().PropInt(-1, 13, out hr);
               if(iDev != -1) {
                  ErrMgr.MsgWarning0("Rewire device " + RewireUtil.DevName(iDev)
                        + " needs to be restarted.");
                  return StartPlaying3Failed();
               }
            }
            ErrMgr.MsgIfHresult(hr);
            return StartPlaying3Failed();
         }
      }
      int flagSyncUpdates = 0;
      // MIDI failing to preroll drops MIDI (bits 1 and 16) but keeps any audio. If nothing is
      // left, DonePlaying runs and bits 1 and 4 of the clock mask are cleared as well.
      if((m_flagsPlaying & 1) != 0 && !SynthMgr.WaitForMidiToGetPrerolled()) {
         m_flagsPlaying &= ~17;
         if(m_flagsPlaying == 0) {
            DonePlaying(17);
            flagSyncUpdates = 5;
         }
      }

      // With no audio playback to follow, the first recording wave becomes the clock master.
      if((m_flagsPlaying & 106) == 0 && (m_flagsRecording & 6) != 0) {
         // Neither is playing wave, so lets synch to the recording
         ((AsNative.iWave)
            Wvm.g_rgWave[Wvm.g_iwaveRec0]).SetClockMaster(1);
      }
      UpdateClockTransport(flagSyncUpdates | 2, 0);

      // Success needs MIDI running (or no MIDI playing, or MIDI recording) and, when audio state
      // is 3 with audio playing, the latency check to pass.
      if(((m_flagsPlaying & 1) == 0
            || SynthMgr.SetMidiStatus1(midiStatus.MS_Running)
            || (m_flagsRecording & 1) != 0)
            && (AudSubsys.State() != 3 || (m_flagsPlaying & 106) == 0
               || CheckAndPromptLatency())) {
         // Success
         m_stateDynPause.flagsPlaying = 0;
         return true;
      }
      return StartPlaying3Failed();
   }


   // Undo a failed start of playing
   static bool  StartPlaying3Failed() {
      SynthMgr.SetMidiHandlerDefault();
      SynthMgr.SetMidiStatusAtMost(midiStatus.MS_NotSet);
      Wvm.WaveCloseOut();
      m_flagsPlaying = 0;
      AutomationUtil.SetMode(0);
      return false;
   }


   // Check that MIDI tracks are assigned to synthesizers.
   static bool  StartPlayingMidiTracks( ref bool fPlayToInternalSynth) {
      // Starts after the hidden intro track; g_fHideTrack1 is added as a number, 0 or 1.
      int iTrk = (SeqMgr.g_fHideTrack1 
         + 1) /* skip intro track*/;
      if(iTrk <= ((AsNative.ITracks)g.Tracks).Count()) {
         do {
            if(TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(iTrk)) && 
               TrkUtil.TrackUiEnabled(iTrk)) {
               int portIntended = TrkUtil.TrackPortUltimate(iTrk);
               // A MIDI track with no synth stops the start, with a message naming what to change.
               if(TrkUtil.TrackSynth(iTrk) == -1) {
                  if(RewireUtil.GetTrackRewireDevMidiChan(iTrk) == -2) {
                     // failed to find this device
                     RewireUtil.ReportTrackDeviceNotFound(iTrk);
                  } else {
                     string szMsg = "Please "; // action in msg
                     string szEscape = ""; // shift msg to 2nd line because
                                         //this one's too long
                     if(PageMgr.PageActive() != 0) {
                        szMsg += "select the View / Mixer menu and ";
                        szEscape = "\r\n";
                     }
                     szMsg += "click the \"Device\" column " + szEscape
                        + "for Track \"" + TrkUtil.TrackNameNoTrackPrefix(iTrk)
                        + "\" to assign it to a synthesizer,\r\nor click its \"On\" column to " +
                        "change it from On to Mute.";  
   
                     ErrMgr.MsgWarning0(szMsg);
                  }
                  return false;
               }
               if(portIntended >= 0) { // track has specific port
                  // Under state 4 (ASIO), a port with flag bits 3072 that is reported as
                  // conflicting blocks the start.
                  if(AudSubsys.State() == 4
                        && SynthMgr.GetPortFlag(portIntended, 3072) 
                           && SynthMgr.ReportAsioPortConflict(portIntended, 
                              iTrk))
                     return false;
                  if(SynthMgr.PortIsInternalSynth(portIntended))
                     fPlayToInternalSynth = true;
               }
               if(TrkUtil.TrackSynth(iTrk) == -1) {
                  ErrMgr.MsgWarning0("Track " 
                        + TrkUtil.TrackNameNoTrackPrefix(iTrk)
                        + " must be assigned to a synthesizer.");
                  return false;
               }
            }
         } while(++iTrk <= ((AsNative.ITracks)g.Tracks).Count());
      }
      return true;
   }


   // Stop taking MIDI input for recording
   public static void  StopRecordingMidi() {
      bool fIgnoreTemp = SynthMgr.IgnoreMidiEvents;
      // Incoming MIDI is ignored during the 50 ms drain so late events are not recorded after the
      // handler is reset. The previous ignore setting is then restored.
      SynthMgr.IgnoreMidiEvents = true;
      SynthMgr.SetMidiHandlerDefault();
      PageMgr.WaitWithEvents(50);
      SynthMgr.FlushMidiIn(m_iPortActiveTrack);
      SynthMgr.IgnoreMidiEvents = fIgnoreTemp;

      g.Core.TrkNotesInvalidateActiveTrack();
      if((TrkUtil.TrkSummary(Core.TrackActive()) & 32) != 0)
         Wvm.InvalidateWaveMix();


   }

   // Stop VU monitoring
   public static void  VuMonitorStop() {

      if((m_flagsRecording & 48) != 0) {
         Wvm.StopRecording(false);
         m_flagsRecording &= ~48;
      }

   }


   // Rewind, erase, start recording.
   public static void  EraseRecordSong() {
      g.Core.RewindSong();

      TrkUtil.EraseTrack(Core.TrackActive(), -1);
      ((System.Windows.Forms.Control)g.Core).Refresh();

      PosMgr.SetPosTicks(m_ticksRecordingStarted);
      StartRecording(0);
   }


   // Handle midi event, which might be recorded
   public static void  HandleMidiEvent( int idevidIn, int msecSinceRecStarted,
         int evkind, int iChan, int iParm1, int iParm2) {

      // Timing clock, active sensing and local-control messages are never recorded. All other
      // system messages (0xF000 and up) are also ignored here; SysEx is handled by
      // HandleMidiLongEvent.
      switch(evkind) {
         case 0xF800:
         case 0xFE00:
         case 0xB07A:
            return;
      }
      if(evkind >= 0xF000)
         return;
      if(RegUtilAs.TestRegBit(189) 
            && iChan != SynthMgr.ChanActiveTrack()) {
         return;
      }
      int ticksRecEv, ticksFileIns;
      AsNative.ITrack trkRec;
      int evkindLow7;
      bool fSynthReplyOK;
      double iTemp1;

      // With separate-channel recording off, repeated sustain messages with the same on/off state
      // are dropped, so only transitions get recorded.
      if(evkind == 0xB040 && !RegUtilAs.TestRegBit(11)) {
         // Convert sustain pedal burst of events to value change event
         // only if arg changed
         bool fSustainOn = iParm2 != 0;
         if(m_fRecSustainOn == fSustainOn)
            return;
         m_fRecSustainOn = fSustainOn;
      }

      fSynthReplyOK = false;
      switch(evkind) {
         case 0xB000:
         case 0xB020:
         case 0xC000:
            if(!RegUtilAs.TestRegBit(197))
               return;
            fSynthReplyOK = true;
            break;
      }
      // Converts elapsed milliseconds since recording began into song ticks. The +0.5 rounds the
      // millisecond before scaling, and the result is truncated to an int.
      iTemp1 = m_timeScaleRecording 
         * (msecSinceRecStarted + 0.5);

      ticksRecEv = (int)(m_ticksRecordingStarted + iTemp1);
      if(LogUtil.IsLoggingActive())
         LogUtil1.LogEntryCoded(139, 28123, msecSinceRecStarted, ticksRecEv,
            evkind, iChan, iParm1);

      ticksFileIns = ticksRecEv;
      //  starting position?
      if(TrkUtil.IsStartOfTrackEvent(evkind, "") && !fSynthReplyOK) {
         ticksFileIns = 0;
      }
      trkRec = TrackRecording(idevidIn, iChan);

      if(trkRec == null) {
         LogUtil1.LogEntryCoded(139, 28125);
      } else if((evkind & 0xF0FF) == 0xB07B) {
         // All notes off
         RecMidiNoteOnOffFlush(trkRec, ticksRecEv, iChan, true);
      } else {
         // Despite the name, this keeps only the high nibble of the event kind, which removes the
         // channel bits.
         evkindLow7 = evkind & 0xF000; /* strip channel if any */
         bool fSkipEvent = false;
         if(evkindLow7 == 0x9000
               && (iParm2 != 0) /* velocity*/) {
            // A note-on with pitch 0 is treated as a flush of all held notes instead of being
            // recorded.
            if(iParm1 == 0) {
               // A note pitch 0 won't reach the merged track.
               RecMidiNoteOnOffFlush(trkRec, ticksRecEv, iChan, true);
               return;
            }
            RecNoteOn(trkRec, ticksRecEv, iChan, iParm1);
            m_ticksLastNoteOnRecorded = ticksRecEv;
         } else if(evkindLow7 == 0x8000 || (evkindLow7 
            == 0x9000 && iParm2 == 0 /* velocity*/)) {
            RecNoteOff(ticksRecEv, iParm1);
            // In no-rest mode (bit 36) note-offs after tick 0 are not written here. The held-note
            // table is flushed later by RecMidiNoteOnOffFlush.
            fSkipEvent = RegUtilAs.TestRegBit(36) && ticksRecEv > 0;
         }
         if(!fSkipEvent)
            RecordMidiEvent(trkRec, ticksFileIns, evkind,
               iChan, iParm1, iParm2);
         // Controller events are echoed with the controller number ORed into the event kind.
         if(evkindLow7 == 0xB000)
            evkind |= iParm1;
         SynthMgr.ActiveTrackEchoMidiEvent(evkind, iParm1, iParm2);
      }
   }


   // Doesn't care what kind of track is selected.
   public static void  RecordSong() {
      int mthWave, cMeasures;
      bool bStarted;

      mthWave = 0;
      cMeasures = 0;
      if(TrkWave.Active() != null) {
         TrkWave.Active().GetSelectedBytes(ref mthWave, ref cMeasures);
      }
      // Recording over a selection needs no confirmation. Otherwise the user is asked when wave
      // data would be overwritten.
      if(cMeasures > 0 || AreYouSureRecord()) {
         // Whether playback was running is saved before StopButton clears it, and passed to
         // StartRecording as flag 64.
         bStarted = m_flagsPlaying != 0;
         if(m_flagsPlaying != 0)
            StopButton();
         StartRecording(bStarted ? 64 : 0);
      }
   }


   // Flush notes still held in the active track
   public static void  RecMidiPause() {
      int ITrk;
      ITrk = Core.TrackActive();
      // Track numbers are 1-based; an out-of-range active track is skipped.
      if(ITrk > 0 && ITrk <= ((AsNative.ITracks)g.Tracks).Count()) {
         RecMidiNoteOnOffFlush(((AsNative.ITracks)g.Tracks)[ITrk], 
            m_ticksRecNoRestLastNoteOff, SynthMgr.ChanActiveTrack(), true);
         if(TrkUtil.TrackSynthIsVsti(ITrk))
            Wvm.InvalidateWaveMix();
      }
   }


   public static void  RecordInstEvent( AsNative.ITrack trk, int iClass, int iItem) {
      string szHex = null;
      switch(iClass) {
         case 1:
            // Synth change event; iItem is a synth number, and the wave mix is invalidated when
            // not recording.
            szHex = TrkUtil.SeqSpecific(31)
                  + AsBase.StrUtl.Str3fff(iItem);
            // iItem is synth num, not chan
            if(m_flagsRecording == 0)
               Wvm.InvalidateWaveMix();
            break;
         case 2: {
            szHex = TrkUtil.SeqSpecific(30)
                  + AsBase.StrUtl.Str3fff(LoopMgr.ILoopSave(iItem))
                  + AsBase.StrUtl.Str3fff(0) 
                  + AsBase.StrUtl.StrOfLong(0);
            break;
         }
         case 3:
            szHex = TrkUtil.SeqSpecific(32)
                  + RiffMgr.NameOfHriff(iItem);
            break;
         default:
            ErrMgr.DebugAssertFalseUlc(0x55e);
            break;
      }

      if(!string.IsNullOrEmpty(szHex)) {
         int ticksRecEv;
         // Same ms-to-ticks conversion as HandleMidiEvent, so instrument events line up with
         // recorded notes.
         double timeScaleRecording =
                  MsecDifference(Environment.TickCount,
                        PosMgr.MsecRecStarted()) + 0.5;
         timeScaleRecording = m_timeScaleRecording 
               * timeScaleRecording /* zero if not polywaving */;

         ticksRecEv = (int)(m_ticksRecordingStarted 
            + timeScaleRecording);

         TrkUtil.InsertSeqSpecificEvent1(trk, ticksRecEv, szHex);
      }
   }


   // Record raw tempo changes (meta events)
   public static void  RecTempoChanges() {
      int usecPerQNote;
      byte[] rgchTempoRaw;
      int ichByte;
      int ticksFile;

      int serialTimeCur = ((AsNative.IHostSound)g.HSnd)
         .ClockGetParam(13);
      int itimeCur = ((AsNative.IHostSound)g.HSnd)
         .ClockGetParam(14);

      // A tempo is only recorded when it differs from the last recorded one by more than 1000
      // microseconds per beat, which suppresses jitter from the clock reading.
      if(serialTimeCur != 0 && (Math.Abs(m_usecPerBeatPrev - serialTimeCur) > 1000) 
            && RegUtilAs.TestRegBit(198)) {
         m_usecPerBeatPrev = serialTimeCur;
         usecPerQNote = serialTimeCur;
         // Unsigned range check: accepts usecPerQNote from 200000 through 16777215 (200000 +
         // 16577215). The upper bound is the largest value a 3-byte tempo field can hold, and
         // anything below 200000 wraps to a huge unsigned value and is rejected.
         if((uint)(usecPerQNote - 200000) <= 16577215u) {
            double timeScaleRecording 
               = m_timeScaleRecording * (itimeCur + 0.5);
            ticksFile = (int)(m_ticksRecordingStarted + timeScaleRecording);
            LogUtil1.LogEntryCoded(139, 28124, serialTimeCur, itimeCur, ticksFile);
            rgchTempoRaw = new byte[3];
            ichByte = 2;
            // Writes the tempo big-endian into three bytes, lowest byte last. For example 500000
            // (0x07A120) becomes 07 A1 20.
            do {
               rgchTempoRaw[ichByte] = (byte)(usecPerQNote & 0xFF);
               usecPerQNote >>= 8;
            } while(--ichByte >= 0);
            // Tempo meta events always go to track 1 of the recording sequence, never to a
            // per-channel track.
            TrkUtil.InsertMetaEventRgb1(
                  ((AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks)[1],
                  0x1000001, ticksFile, 0xFF51, rgchTempoRaw);
         }
      }
   }


   // Copy SysEx bytes in.
   public static void  HandleMidiLongEvent() {
      AsNative.MidiInPort portIn = null;
      int hr, cb;
      IntPtr buf;
      int mcBuf;
      int ticksRecEv;
      byte[] rgch = null;
      Exception exc = null;

      // Guards against reentry. A nested call is reported and skipped, not run.
      if((m_flagsOnStack
               & FL_ONSTACK_HandleMidiLongEvent)!= 0)
         ErrMgr.DebugAssertFalseUlc(0x55f);
      else {
         m_flagsOnStack |= FL_ONSTACK_HandleMidiLongEvent;
         try {
            if(RegUtilAs.TestRegBit(38)
                  && ((m_flagsRecording & 1) != 0)) {
               int msecSinceRecStarted;
               double iTemp;
               msecSinceRecStarted = MsecDifference(Environment.TickCount,
                  PosMgr.MsecRecStarted());

               iTemp = m_timeScaleRecording * (msecSinceRecStarted + 0.5);

               ticksRecEv = (int)(m_ticksRecordingStarted + iTemp);

               for(int j = 0; j < SynthMgr.MidiInDeviceCount(); j++) {
                  portIn = SynthMgr.GetMidiInPort(j);
                  if(portIn.GetInStart() == 0)
                     continue;
                  // Each buffer is freed and replaced with a new one after every read, whether or
                  // not it held data, so the port always keeps a buffer queued for the next SysEx.
                  hr = portIn.SysexInGet();
                  if(hr == /*MMSYSERR_NOERROR*/0) {
                     cb = portIn.SysexInByteCount();
                     if(cb > 0) { // Insert evt
                        buf = (System.IntPtr)portIn.SysexInBytes((short)cb, out mcBuf, out hr);

                        if(!ErrMgr.MsgIfHresult(hr) && mcBuf > 0) {
                           rgch = AsBase.InteropUtil.RgbOfHandle(buf, mcBuf);
                           // SysEx goes to the shared track 2 (channel -1), never to a per-channel
                           // track.
                           TrkUtil.InsertMetaEventRgb1(TrackRecording(0, -1), 
                              0x1000001,
                              ticksRecEv,
                              0xF000, rgch);
                        }
                     }
                     // The buffer is freed only after its bytes have been copied into the track.
                     portIn.SysexInFreeBuf();
                     if(portIn.SysexInAddBufs((short)1) 
                           == 0) {
                        ErrMgr.MsgWarning0("Out of memory while recording" 
                           + " SysEx event");
                     }
                  } else {
                     portIn.SysexInFreeBuf();
                     ErrMgr.DebugAssertNoErrUlc(hr, 0x560);
                  }
               }
            }
         } catch(Exception e) {
            exc = e;
            LogUtil.LogExceptionUlc(5557, exc);
         }
         m_flagsOnStack &= ~FL_ONSTACK_HandleMidiLongEvent;
      }
   }


   public static void  SetMidiStartCmd( int iCmd) {
      m_iMidiStartCmd = (sbyte)iCmd;
      if(iCmd == MIDISTART_Record) {
         /* Nothing to do here for record */
      } else if(iCmd == MIDISTART_Play) {
         if(!SynthMgr.MidiInStarted())
            SynthMgr.SetMidiHandler(3);
      }
   }


   // Non-zero if START was received from the MIDI interface
   public static int  GetMidiStartCmd() {
      return m_iMidiStartCmd;
   }


   // Handle the event received from the MIDI Interface
   public static void  SyncStartEvent( int msecSinceRecStarted) {
      // START with no pending command comes from the interface on its own. Playback starts only if
      // the sync mode responds to it and nothing is already playing.
      if(m_iMidiStartCmd != MIDISTART_Play
            && m_iMidiStartCmd != MIDISTART_Record) {
         // Spontaneous msg receipt
         if(SyncMode.RespondToSlaveStartStop()
               && m_flagsPlaying == 0 && StartPlaying1(0) && StartPlaying2()
               && StartPlaying3()) {
            if((m_flagsPlaying & 106) != 0)
               m_flagsPlaying |= 0x100;
         }
      } else {
         if(StartPlaying3()) {
            if((m_flagsPlaying & 106) != 0)
               m_flagsPlaying |= 0x100;
         }
      }

      Core.UpdateTapeButtons();
      // The command is consumed either way, so a second START starts a new cycle.
      m_iMidiStartCmd = 0;

   }


   // Handle the event received from the MIDI interface
   public static void  SyncSongPositionEvent( int iParm1, int iParm2) {
      // see MIDI spec sect 2.1 table 1, sect 4.2.5
      int iCmdAhead;
      int tmpertQn;
      tmpertQn = SeqMgr.TicksPerQNote() / 4;
      // Song Position Pointer counts sixteenth notes as a 14-bit value with LSB in iParm1 and MSB
      // in iParm2. With 480 ticks per quarter note, iParm1=4 and iParm2=1 give 120 * (128 + 4) =
      // 15840 ticks.
      int ticksPos = tmpertQn * (iParm2 * 128 + iParm1);
      if(SyncMode.IsSlave()) {
         // The pending start command must be captured before StopButton, because StopButton clears
         // m_iMidiStartCmd.
         iCmdAhead = m_iMidiStartCmd;
         if(m_iMidiStartCmd != 0)
            StopButton();
         if(m_flagsPlaying == 0) {
            PosMgr.SetPosTicks(ticksPos);
         }

         if(iCmdAhead == MIDISTART_Play)
            StartPlaying();
         else if(iCmdAhead == MIDISTART_Record)
            RecordSong();
      }

   }

   // When start end or loop recording settings changed
   public static void  StartEndReset() {
      // Clears all four loop/limit bits, then sets the record-limit and play-limit bits from
      // registry settings.
      m_flagsStartEndRecPlayLoop &= ~15;
      if(RegUtilAs.TestRegBit(217)) {
         if(!RegUtilAs.TestRegBit(172))
            m_flagsStartEndRecPlayLoop |= 1;
         if(RegUtilAs.TestRegBit(75))
            m_flagsStartEndRecPlayLoop |= 2;

      }

      // -1 means no start/end point; StartEndTimesChanged then sets m_ticksEnd to -1 too.
      if(m_msecStart != -1 || m_msecEnd != -1) {
         m_msecStart = -1;
         m_msecEnd = -1;
         m_ticksEnd = -1;
         // Eliminate the start point.
         StartEndTimesChanged();

      }
   }

   // When end time loop setting etc changed in dlg
   // If fLooping is false, stops only at end of song
   public static void  StartEndSetLoopPlaybackTimes( double msecPosStart,
         double msecPosEnd, bool fLooping, bool fOnlyTillStop) {

      // Pauses around the change so the loop range is not replaced while audio is streaming, and
      // resumes only if it was running.
      bool fPaused = DynPause(true);
      if(!fLooping)
         StartEndReset();
      else { // looping
         // Looping replaces all flags: it limits playback (2) and loops (4), and does not limit
         // recording.
         m_flagsStartEndRecPlayLoop = 2;
         m_flagsStartEndRecPlayLoop |= 4;
         if(fOnlyTillStop) // repeat until user gets sick of it
            m_flagsStartEndRecPlayLoop |= 8;
         m_msecStart = msecPosStart;
         m_msecEnd = msecPosEnd;
      }
      if(fPaused)
         DynPause(false);
   }

   // When end time changed in dlg box
   public static void  StartEndTimesChanged() {
      if(m_msecStart >= 0 && m_msecEnd >= 0)
         m_ticksEnd = SeqMgr.TicksOfMsec(m_msecEnd);
      else
         m_ticksEnd = -1;

      LogUtil1.LogEntryCoded(60, m_msecStart, m_msecEnd,
            m_flagsStartEndRecPlayLoop);
      g.Core.StartEndTimesChanged();
      TrkStaff.InvalidateIfVisible();

      // Loop segment beginning and end might have changed
      ((AsNative.IHostSound)g.HSnd).ClockSetParam(7, 
         SeqMgr.Ppq15360OfMsec(m_msecStart));
      ((AsNative.IHostSound)g.HSnd).ClockSetParam(8, 
         SeqMgr.Ppq15360OfMsec(m_msecEnd));
      // Bit 4 (looping) is sent to the clock as 0 or 1.
      int index = (m_flagsStartEndRecPlayLoop >> 2) & 1;
      ((AsNative.IHostSound)g.HSnd).ClockSetParam(9, index);
      
      Wvm.InvalidateWaveMix();
   }


   // Allows playback to have different start time, end time repeat control,
   // independent of record
   public static void ShowDlgStartEndTime(int posCur, double msecStart, 
         double msecEnd, int msecDurActiveTrack) {
      DlgTime pDlgTime;
      DlgStartEndTime pDlgStartEndTime;

      int siTimeUnitsSaved = SeqMgr.TimeUnits();
      bool fAcceptedChg = false;

      if(m_fShowTimeProps) {
         pDlgTime = new DlgTime();
         MDI.SetTopLeftWithinMDI(pDlgTime, g.Core.LabelPosText
            /* Set the x,y where the dialog will appear.   */);
         pDlgTime
            .ShowDlg(ref siTimeUnitsSaved, ref posCur, ref fAcceptedChg, ref msecStart,
                  ref msecEnd, ref m_flagsStartEndRecPlayLoop, msecDurActiveTrack);
      } else {
         pDlgStartEndTime = new DlgStartEndTime();
         MDI.SetTopLeftWithinMDI(pDlgStartEndTime,
            g.Core.LabelPosText 
               /* Set the x,y where the dialog will appear.*/);

         fAcceptedChg = pDlgStartEndTime.ShowDlg(ref msecStart, ref msecEnd,
               ref m_flagsStartEndRecPlayLoop, msecDurActiveTrack);

      }
      if(fAcceptedChg) {
         m_msecStart = msecStart;
         m_msecEnd = msecEnd;
         // The registry keeps the flags so StartEndReset can rebuild them: 217 holds any limit, 75
         // the play limit, and 172 the opposite of the record limit.
         byte index = (byte)(((m_flagsStartEndRecPlayLoop & 3) != 0)
            ? 1 : 0);
         RegUtilAs.SetRegBitTo(217, index != 0);
         byte val = (byte)((m_flagsStartEndRecPlayLoop >> 1) & 1);
         RegUtilAs.SetRegBitTo(75, 
               val != 0);
         byte ind2 = (byte)(~m_flagsStartEndRecPlayLoop & 1);
         RegUtilAs
               .SetRegBitTo(172,
               ind2 != 0);
         StartEndTimesChanged();

      }

      // The dialog may switch time units; the previous format is restored.
      if(SeqMgr.TimeUnits() != siTimeUnitsSaved) {
         // Restore time format
         SeqMgr.SetTimeUnits(siTimeUnitsSaved);
         g.Core.UpdatePosition(false);
         Core.UpdatePosScroll();
      }
   }


   // Open the time properties dlg
   public static void  ShowDlgTimeProps(bool fBigPosLabel) {
      DlgTime pDlgTime = new DlgTime();

      m_fShowTimeProps = true;

      if(fBigPosLabel)
         MDI.SetTopLeftWithinMDI(pDlgTime, g.Core
               .LabelBigPos);
      else
         MDI.SetTopLeftWithinMDI(pDlgTime, g.Core.LabelPosText);

      MDI.DoEditMenu(24);

      m_fShowTimeProps = false;

   }

   // Return true if playing or recording.
   public static bool  IsPlayingOrRecording() {
      return (m_flagsRecording | m_flagsPlaying) != 0;

   }


   public static bool  IsPlaying() {
      return m_flagsPlaying != 0;
   }


   public static bool  IsPlayingMidi() {
      return (m_flagsPlaying & 1) != 0;

   }


   public static bool  IsPlayingWave() {
      return (m_flagsPlaying & 2) != 0
            && (m_flagsOnStack & FL_ONSTACK_StopPlaying) == 0;
   }


   /// <summary>
   /// Bits 1, 2, 8, 32 and 64 are playing streams; bit 4 means only monitored tracks.
   /// </summary>
   public static bool  IsPlayingUnmonitored() {
      return (m_flagsPlaying & 107) != 0
         && (m_flagsPlaying & 4) == 0;
   }


   public static bool  IsPlayingOnlyMonitoredTracks () {
      return (m_flagsPlaying & 4) != 0;
   }


   public static bool  IsPlayingAnyAudio() {
      return (m_flagsPlaying & 106) != 0;

   }


   public static bool  IsPlayingAudioMix() {
      return (m_flagsPlaying & 0x100) != 0;
   }


   public static bool  IsPlayingLocal() {
      return (m_flagsPlaying & 0x200) != 0;

   }


   public static bool  IsRecording() {
      return m_flagsRecording != 0;

   }


   public static bool  IsRecordingMidi() {
      return (m_flagsRecording & 1) != 0;

   }


   public static bool  IsRecordingWave() {
      return (m_flagsRecording & 2) != 0;
   }

   public static bool  IsRecordingRewire() {
      return (m_flagsRecording & 4) != 0;
   }


   // True if recording with no dst tracks, i.e. VU monitoring,
   // possibly with disk write.
   public static bool  IsRecordingVu() {
      return (m_flagsRecording & 48) != 0;
   }


   public static bool  IsRecordingMoreThanVu() {
      return (m_flagsRecording & ~48) != 0;
   }


   // used when vu monitoring
   public static bool  IsRecNoDstTrack() {
      return (m_flagsRecording & 0x100) != 0;
   }


   public static void  SetPlayState( int flagsPlaying) {
      m_flagsPlaying = flagsPlaying;
   }


   public static int  PlayState() {
      return m_flagsPlaying;
   }


   public static int  RecState() {
      return m_flagsRecording;
   }


   public static bool  StartEndLimitsPlayback() {
      return (m_flagsStartEndRecPlayLoop & 2) != 0;

   }


   public static bool  StartEndLimitsRecord() {
      return (m_flagsStartEndRecPlayLoop & 1) != 0;

   }


   public static bool  StartEndIsLooping() {
      return (m_flagsStartEndRecPlayLoop & 4) != 0;
   }


   public static bool  GetDynPaused() {
      return m_stateDynPause.flagsPlaying != 0;

   }


   public static double  MsecStartRecPlay() {
      return m_msecStart;
   }


   public static double  MsecEndRecPlay() {
      return m_msecEnd;
   }


   public static int  TicksEndRecPlay() {
      return m_ticksEnd;
   }


   public static int  MsecPosRecordingStarted() {
      return m_msecPosRecordingStarted;
   }


   public static void  SetPlayMoreRecentThanStop( bool fEnable) {
      m_fPlayMoreRecentThanStop = fEnable;
   }


   public static void  SetRightPlayActive( bool fRightPlayActive) {
      m_fRightPlayActive = fRightPlayActive;
   }


   public static bool  IsRightPlayActive() {
      return m_fRightPlayActive;
   }


   public static int  GetMsecLatencyMax() {
      return m_msecLatencyMax;
   }


   public static void  ReportMidiTooSlow() {
      m_fReportMidiTooSlow = 1;
   }


   public static int  StateFlagsStartEndRecPlayLoop() {
      return m_flagsStartEndRecPlayLoop;
   }


   public static int  StateFlagsRecording() {
      return m_flagsRecording;
   }


   public static int  StateFlagsPlaying() {
      return m_flagsPlaying;
   }


   public static int  ClockTransportState() {
      return m_maskClock;
   }


   public static bool  IsStopping() {
      return m_fStopping;

   }


   public static bool  IsStopPlayingOnStack() {
      return (m_flagsOnStack & FL_ONSTACK_StopPlaying) != 0;
   }


   public static bool  IsStartPlayOnStack() {
      return (m_flagsOnStack & FL_ONSTACK_StartPlay) != 0;

   }


   public static bool  IsDonePlayingOnStack() {
      return (m_flagsOnStack & FL_ONSTACK_DonePlaying) != 0;
   }


   public static bool  IsHandleMidiLongEventOnStack() {
      return (m_flagsOnStack & FL_ONSTACK_HandleMidiLongEvent) != 0;
   }


   public static void  UpdateClockTransport( int maskChange, int maskValues) {
      // Only bits in maskChange are replaced by maskValues, and the whole mask is always sent to
      // the clock. For example (15,0) clears everything.
      m_maskClock &= ~maskChange;
      m_maskClock |= maskValues;
      ((AsNative.IHostSound)g.HSnd).ClockSetParam(2, m_maskClock);
   }


   public static void  ResetClockTransportPlayRec() {
      UpdateClockTransport(15, 0);
   }


   // Milliseconds from msecSmall to msecLarge, at most Int32.MaxValue.
   public static int  MsecDifference( int msecLarge, int msecSmall) {
      // Handles Environment.TickCount values of either sign by widening to long before
      // subtracting, so no intermediate result overflows Int32. Any result outside
      // 0..Int32.MaxValue, including a negative one, is clamped to Int32.MaxValue.
      long iTemp;
      if(msecSmall >= 0) {
         if(msecLarge >= 0)
            /* normal case */iTemp = msecLarge - msecSmall;
         else
            iTemp = -(msecLarge + (long)msecSmall);

      } else if(msecLarge >= 0)
         iTemp = -msecLarge - (long)msecSmall;
      else
         iTemp = msecLarge - (long)msecSmall;
      // The cast to ulong turns a negative difference into a huge value, so this one test rejects
      // both negative and too-large results.
      if((ulong)(iTemp) <= Int32.MaxValue)
         return (int)(iTemp);
      return Int32.MaxValue;
   }


   // Empty every track of the MIDI recording sequence
   static void  EraseSeqRecMidi() {
      AsNative.ITracks tracksRec = (AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks;
      for(int iTrk = 1; iTrk <= tracksRec.Count(); iTrk++)
         tracksRec[iTrk].ByteCount = 0;
   }


   // Merge what was recorded into the song's tracks, then empty the
   // recording sequence.
   static void  MergeSeqRecMidiIntoSong() {
      if(m_seqRecMidi == null)
         return;

      AsNative.ITracks tracksRec = (AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks;
      bool fTrackAdded = false;
      bool fSepChans = RegUtilAs.TestRegBit(11);
      bool fRegBit0Prev = RegUtilAs.TestRegBit(0);
      int cTracksRec = 2;
      if(fSepChans)
         cTracksRec = tracksRec.Count();

      PageMgr.HourGlass(true);
      int iDevFirst = -1;
      for(int iTrkRec = 1; iTrkRec <= cTracksRec; iTrkRec++) {
         if(tracksRec[iTrkRec].ByteCount == 0)
            continue;
         int iTrk = 1;
         int iChan = -1;
         if(iTrkRec > 1) {
            if(!fSepChans) {
               iTrk = Core.TrackActive();
               iChan = SynthMgr.ChanActiveTrack();
            } else {
               bool fFound = false;
               if(iTrkRec != 2) {
                  // Inverse of the mapping in TrackRecording: track 21 gives device 1, channel 2.
                  // Only channels of the first device that has data are matched to existing song
                  // tracks; other devices always get new tracks.
                  int iDev = (iTrkRec - 3) / 16;
                  iChan = iTrkRec - iDev * 16 - 3;
                  if(iDevFirst == -1)
                     iDevFirst = iDev;
                  if(iDev == iDevFirst) {
                     iTrk = TrkUtil.TrackOfChan(iChan);
                     fFound = iTrk >= 0;
                  }
               }
               if(!fFound) {
                  // Add a destination track
                  fTrackAdded = true;
                  // Register bit 0 is forced on while tracks are inserted and restored afterwards
                  // from fRegBit0Prev.
                  RegUtilAs.SetRegBit(0);
                  SeqMgr.InsertTrack(0);
                  iTrk = ((AsNative.ITracks)g.Tracks).Count();
                  if(iTrkRec == 2)
                     TrkUtil.SetTrackAttr(iTrk, 0, "SysEx");
                  TrkUtil.SetTrackChan(iTrk, iChan);
               }
            }
            if(iTrk < 1) {
               ErrMgr.DebugAssertFalseUlc(0x55a);
               continue;
            }
         }
         if(tracksRec[iTrkRec].ByteCount <= 0)
            continue;
         if(TrkUtil.TrackKind(iTrk) == 2) {
            // Not a MIDI destination
            ErrMgr.DebugAssertFalseUlc(0x559);
            continue;
         }
         if(iChan != -1 && tracksRec[iTrkRec].Chan != iChan)
            TrkUtil.SetTrackChan1(tracksRec[iTrkRec], iChan);
         int flagsMerge;
         // Track 1 holds tempo and other meta events and is merged with different flags from the
         // note tracks.
         if(iTrkRec == 1)
            flagsMerge = 48;
         else
            flagsMerge = (TrkUtil.MERGETRACK_CopyAll & ~16) | 32;
         if(RegUtilAs.TestRegBit(197))
            flagsMerge |= 0x10000;
         int ticksFirst = 0;
         int ticksLast = int.MaxValue;
         int ticksDest = 0;
         // With bit 198 set, the merge into track 1 is cut off at the last recorded note-on, so
         // trailing tempo events are not kept.
         if(RegUtilAs.TestRegBit(198) && iTrk == 1)
            ticksLast = m_ticksLastNoteOnRecorded;
         else if(StartEndLimitsRecord()) {
            ticksFirst = SeqMgr.TicksOfMsec(m_msecStart);
            ticksLast = m_ticksEnd;
            ticksDest = ticksFirst;
         }
         TrkUtil.MergeTrack(m_seqRecMidi, iTrkRec, g.Seq, iTrk, ticksFirst, ticksLast,
            ticksDest, 0, 127, flagsMerge);
      }
      PageMgr.HourGlass(false);
      if(fTrackAdded) {
         RegUtilAs.SetRegBitTo(0, fRegBit0Prev);
         Core.FileTrackListChanged();
         g.Core.DoUpdates();
         SynthMgr.SyncPortChanProgs();
      }
      // The recording sequence is emptied after each merge so the next take starts empty.
      EraseSeqRecMidi();
   }


   // Ask before recording over the rest of a wave track
   static bool  AreYouSureRecord() {
      if(RegUtilAs.TestRegBit(19))
         return true;
      int iTrk = Core.TrackActive();
      if(iTrk < 1 || TrkUtil.TrackKind(iTrk) != 2
            || Wvm.SamplesDurationWaveTrack(iTrk) == 0)
         return true;
      int msecPos = PosMgr.GetPosMsecInt();
      // A defined end point, or fewer than 100 ms of wave after the cursor, needs no confirmation.
      if(m_msecEnd >= 0 || Wvm.MsecDurationWaveTrack(iTrk) - msecPos <= 100)
         return true;

      string szRemainder = "";
      if(msecPos > 0)
         szRemainder = " the remainder of";
      DlgMsg pDlgMsg = new DlgMsg(3);
      pDlgMsg.AddLine("Are you sure that you want to record over" + szRemainder
         + " this track?");
      bool fRecord = false;
      if(pDlgMsg.ShowFormCentered() != DialogResult.Cancel)
         fRecord = true;
      else
         Core.UpdateTapeButtons();
      // Don't-show-again is saved even when the user cancels.
      if(pDlgMsg.DontShowAgainPressed())
         RegUtilAs.SetRegBitTo(19, true);
      return fRecord;
   }


   static void  RecordMidiEvent( AsNative.ITrack trk, int ticksFileIns, int evkind,
         int iChan, int iParm1, int iParm2) {
      int iEvent = 0;
      // When the new event is not earlier than the previous insert point, insertion starts
      // searching from that point, which keeps appends in time order cheap. Out-of-order events
      // fall back to a general insert.
      if(m_ticksRecEvPrev >= 0 && ticksFileIns >= m_ticksRecEvPrev) {
         trk.InsertEventBefore(null, m_ticksRecEvPrev, ticksFileIns, evkind,
            (short)iParm1, (short)iParm2, ref iEvent);
         m_ticksRecEvPrev = ticksFileIns;
      } else
         TrkUtil.InsertMidiEvent1(trk, ticksFileIns, evkind, iChan, iParm1, iParm2);
   }


   // Track of the recording sequence that gets the event
   static AsNative.ITrack  TrackRecording( int idevidIn, int iChan) {
      if(m_seqRecMidi == null) {
         ErrMgr.DebugAssertFalseUlc(0x55c);
         return null;
      }
      int iTrk = 2;
      if(RegUtilAs.TestRegBit(11) && iChan != -1) {
         if(idevidIn < 0)
            idevidIn = 0;
         // Per-channel layout: tracks 1 and 2 are fixed, and device d, channel c maps to track 3 +
         // 16*d + c. For example device 1, channel 2 goes to track 21. Without separate channels,
         // or for channel -1, everything goes to track 2.
         iTrk = iChan + idevidIn * 16 + 3;
      }
      AsNative.ITracks tracksRec = (AsNative.ITracks)((AsNative.ISequence)m_seqRecMidi).Tracks;
      if(iTrk >= 1 && iTrk <= tracksRec.Count())
         return tracksRec[iTrk];
      ErrMgr.DebugAssertFalseUlc(0x55d);
      return null;
   }


   static void  RecMidiInit() {
      m_ticksLastNoteOnRecorded = 0;
      // -1 means no note-off has been recorded yet; RecMidiNoteOnOffFlush skips negative ticks.
      m_ticksRecNoRestLastNoteOff = -1;
      m_fRecSustainOn = false;
      for(int iNote = 0; iNote < 128; iNote++)
         m_rgfNote[iNote] = 0;
   }


   static void  RecNoteOff( int ticksFile, int iNote) {
      // The unsigned cast rejects negative notes and notes above 127 in a single comparison.
      if((uint)iNote <= 127) {
         m_ticksRecNoRestLastNoteOff = ticksFile;
         m_rgfNote[iNote] = (sbyte)(m_rgfNote[iNote] & ~RGF_NoteOn);
         m_rgfNote[iNote] = (sbyte)(m_rgfNote[iNote] | RGF_NoteOff);
      } else
         ErrMgr.DebugAssertFalseUlc(3176, iNote);
   }


   static void  RecAllNotesOff( AsNative.ITrack trk, int ticksFile, int iChan) {
      RecMidiNoteOnOffFlush(trk, ticksFile, iChan, true);
   }


   // Record note offs for held notes
   static void  RecMidiNoteOnOffFlush( AsNative.ITrack trk, int ticksFile, int iChan,
         bool fAllNotesOff) {
      bool fNoRest = RegUtilAs.TestRegBit(36);
      // Does nothing unless no-rest mode is on or a full flush was asked for. It also needs a
      // track, a channel of 0 or more and a tick of 0 or more; RecMidiInit sets the note-off tick
      // to -1, so flushing before any note-off is a no-op.
      if((fNoRest || fAllNotesOff) && trk != null && iChan >= 0 && ticksFile >= 0) {
         for(int iNote = 0; iNote < 128; iNote++) {
            // In a full flush, notes still held are closed. In no-rest mode, notes already
            // released but whose note-off was not written get their note-off now, all at the same
            // tick.
            if(((m_rgfNote[iNote] & RGF_NoteOn) != 0 && fAllNotesOff)
                  || ((m_rgfNote[iNote] & RGF_NoteOff) != 0 && fNoRest)) {
               RecordMidiEvent(trk, ticksFile, 0x8000, iChan, iNote, 0);
               m_rgfNote[iNote] = 0;
            }
         }
      }
   }
}
}
