using System;
using AsBase;
using AsNative;

namespace astudio {
partial class RecPlay {

   // Record a note held down: in no-rest mode (bit 36) the notes released before it end here.
   public static void  RecNoteOn( AsNative.ITrack trk, int ticksFile, int iChan, int iNote) {
      if((uint)iNote <= 127) {
         RecMidiNoteOnOffFlush(trk, ticksFile, iChan, false);
         m_rgfNote[iNote] = (sbyte)RGF_NoteOn;
      } else
         ErrMgr.DebugAssertFalseUlc(3176, iNote);
   }


   // Decide what plays from the song position: MIDI tracks (1), audio tracks (2), the metronome's
   // audio clicks (64), and with START_FLAGS_MonitorAudioTracks only the monitored tracks (4). True
   // with nothing to play means the start failed early; false means a message was already given.
   public static bool  StartPlaying1( int flagsStart) {
      if((m_flagsOnStack & FL_ONSTACK_StartPlay) != 0 || m_fStopping)
         return false;
      m_iSeqSummaryPlaying = SeqMgr.SeqSummary();
      // a start time that limits playing is where playing starts
      if(m_flagsRecording == 0 && StartEndLimitsPlayback() && m_msecStart >= 0)
         PosMgr.SetPosMsec(m_msecStart, false);
      m_ticksPosPlay = PosMgr.GetPosTicks();
      int flags = 0;
      if((m_iSeqSummaryPlaying & 1) != 0) {
         bool fPlayToInternalSynth = false;
         if(!StartPlayingMidiTracks(ref fPlayToInternalSynth))
            return false;
         if(SynthMgr.PortCount() > 0)
            flags |= 1;
      }
      if((m_iSeqSummaryPlaying & 2) != 0)
         flags |= 2;
      if(Met.IsOn() && Met.IsUsingAudio())
         flags |= 64;
      if((flagsStart & START_FLAGS_MonitorAudioTracks) != 0)
         flags |= 4;
      m_flagsPlaying = flags;
      return true;
   }


   // Put the clock at the song position, held (2) until StartPlaying3 lets it run, and preroll
   // MIDI from there.
   public static bool  StartPlaying2() {
      if(m_flagsPlaying == 0 && m_flagsRecording == 0)
         return true;
      m_flagsOnStack |= FL_ONSTACK_StartPlay;
      try {
         // the audio out plays the song now, no longer the idle mix of the metronome
         Rtas.CloseMix();
         ((AsNative.IHostSound)g.HSnd).ClockSetParam(HostSound.WE_CLK_SET_SAMPLE, PosMgr.GetPosSample());
         // the clock stops (or loops) at the end time only where that limits playing, not recording alone
         ((AsNative.IHostSound)g.HSnd).ClockSetParam(HostSound.WE_CLK_END,
               SeqMgr.Ppq15360OfMsec(StartEndLimitsPlayback() ? m_msecEnd : -1));
         m_msecLatencyWaveOut = 0;
         if((m_flagsPlaying & 106) != 0)
            m_msecLatencyWaveOut = Latency.RegGetWaveOutLatency();
         m_msecLatencyMax = m_msecLatencyWaveOut;
         m_msecLatencyDelayWaveOut = m_msecLatencyWaveOut;
         UpdateClockTransport(15, 2 | (m_flagsPlaying & 1) | 4);
         if(Kybd.IsEditFormVisible())
            SynthMgr.SetPlayerPianoTrack(Core.TrackActive());
         // the engine plays to the started ports of the synths, started for playing now, so that
         // SetMidiHandler no longer closes them as ports it started for MIDI in
         if((m_flagsPlaying & 1) != 0)
            for(int iPort = 0; iPort < SynthMgr.PortCount(); iPort++)
               if(SynthMgr.ISynthFirstOfPort(iPort) != -1 && (SynthMgr.IsMidiOutStarted(iPort) || SynthMgr.MidiOutStart(iPort)))
                  SynthMgr.SetPortFlag(iPort, SynthMgr.fMidiOutInput, false);
         Met.StartPlaying();
         AutomationUtil.StartPlaying();
         if((m_flagsPlaying & 1) != 0 && !SynthMgr.WaitForMidiToGetPrerolled()) {
            m_flagsPlaying &= ~17;
            if(m_flagsPlaying == 0 && m_flagsRecording == 0) {
               StartPlaying3Failed();
               return false;
            }
         }
      } finally {
         m_flagsOnStack &= ~FL_ONSTACK_StartPlay;
      }
      return true;
   }


   // Record to the active track from the song position while the rest of the song plays: MIDI
   // from the MIDI in ports into m_seqRecMidi (merged at stop), audio from the audio input.
   // flagsStart 64: the song was playing when REC was pressed.
   public static bool  StartRecording( int flagsStart) {
      if(IsRecordingMoreThanVu() || (m_flagsOnStack & FL_ONSTACK_StartPlay) != 0)
         return false;
      int iTrk = Core.TrackActive();
      bool fWave = iTrk > SeqMgr.g_fHideTrack1 && TrkUtil.TrackKind(iTrk) == 2;

      m_ticksRecordingStarted = PosMgr.GetPosTicks();
      m_msecPosRecordingStarted = PosMgr.GetPosMsecInt();
      ((AsNative.IHostSound)g.HSnd).ClockSetParam(HostSound.WE_CLK_SET_SAMPLE, PosMgr.GetPosSample());
      int usecPerQNote = ((AsNative.IHostSound)g.HSnd).ClockGetParam(12);
      if(usecPerQNote <= 0)
         usecPerQNote = 500000;
      m_timeScaleRecording = SeqMgr.TicksPerQNote() * 1000.0 / usecPerQNote;
      m_usecPerBeatPrev = usecPerQNote;
      m_ticksRecEvPrev = m_ticksRecordingStarted;
      RecMidiInit();

      if(fWave) {
         if(Wvm.WarnIfNoAudioIn(false))
            return false;
         int cWaveRecActive = 0, bitsPerSample = 0;
         int iWaveRec = Wvm.AllocWaveIndexForRecording(Wvm.WaveDevIdIn(),
               Convert.ToInt32(Wvm.BitsPerSampleNewTracks()), ref cWaveRecActive, ref bitsPerSample);
         if(iWaveRec < 0 || !Wvm.StartRecordingWave(iWaveRec, iTrk, -1, false))
            return false;
         m_flagsRecording |= 2;
      } else {
         if(!StartRecordingMidi())
            return false;
         m_flagsRecording |= 1;
      }
      if(!StartPlaying1(0) || !StartPlaying2()) {
         StopPlaying(false);
         return false;
      }
      // Times of what arrives from the MIDI in ports count from here (PosMgr.MsecRecStarted).
      ((AsNative.IHostSound)g.HSnd).ClockSetParam(HostSound.WE_CLK_REC_START, Environment.TickCount);
      if(StartPlaying3()) {
         if(IsPlayingAnyAudio())
            m_flagsPlaying |= 0x100;
         US428.US428Alert(3);
         Core.UpdateTapeButtons();
         return true;
      }
      StopPlaying(false);
      return false;
   }


   // VU monitoring records the audio input with no destination track (16), so its meter shows;
   // with fMonitorAudioTracks the monitored audio tracks play along.
   public static bool  VuMonitorStart( object fMonitorAudioTracks, bool fUserPressed) {
      if(IsRecordingMoreThanVu() || (m_flagsPlaying & ~4) != 0)
         return false;
      VuMonitorStop();
      if(Wvm.WarnIfNoAudioIn(!fUserPressed))
         return false;
      int cWaveRecActive = 0, bitsPerSample = 0;
      int iWaveRec = Wvm.AllocWaveIndexForRecording(Wvm.WaveDevIdIn(),
            Convert.ToInt32(Wvm.BitsPerSampleNewTracks()), ref cWaveRecActive, ref bitsPerSample);
      if(iWaveRec < 0 || !Wvm.StartRecordingWave(iWaveRec, Core.TrackActive(), -1, true))
         return false;
      m_flagsRecording |= 16;
      if(Convert.ToBoolean(fMonitorAudioTracks) && StartPlaying1(START_FLAGS_MonitorAudioTracks)
            && StartPlaying2())
         StartPlaying3();
      Core.UpdateTapeButtons();
      return true;
   }
}
}
