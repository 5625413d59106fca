namespace astudio {
using System;
using AsNative;
public sealed class Rtas {
   //Port currently open for the track
   static int m_iPortTrack = -1;
   //Port currently open for the metronome
   static int m_iPortMet = -1;
   //Port kept open for the duration of a track
   public static int PORT_KeepMixOpen = -2;
   //True->using pmix, false->using wave out
   static bool m_fIsUsingPMix = false;
   //Bits for m_flags
   const int IS_OPEN_TO_WAVE_OUT = 1;
   //Track is out
   const int IS_OPEN_TO_TRACK = 2;
   //Met is out
   const int IS_OPEN_TO_MET   = 4;
   //PORT_KeepMixOpen is for the metronome
   const int KEEP_MIX_OPEN = 8;
   //Freeze: the track was open
   const int FROZEN_TRACK = 16;
   //Freeze: the mix was open
   const int FROZEN_MIX = 32;
   //Audio subsystem state when playing through the VST host
   const int ASS_PlayVst = 3;
   //Port flag that keeps a VSTi from being killed while it is orphaned
   const int PORTFL_VSTi_ChokingEnabled = 8;
   //Clock transport bit for an open wave out
   const int WAVEOUT_OPEN = 16;
   //Clock transport bits for playing or recording
   const int CT_PLAY_OR_RECORD = 14;
   //Log codes
   const int LOG_Ade = 219;
   const int LOG_Adc = 220;
   public static bool IsOpenToWaveOut() { return (m_flags & IS_OPEN_TO_WAVE_OUT) != 0;  }
   public static bool IsOpenToTrack(int iTrack) { return iTrack == m_iPortTrack; }
   public static bool IsUsingPMix() { return m_fIsUsingPMix; }
   //Bit   contents
   //0..5   IS_OPEN_TO_WAVE_OUT | IS_OPEN_TO_TRACK | IS_OPEN_TO_MET | KEEP_MIX_OPEN | freeze flags
   //     IS_OPEN_TO_TRACK == we're mixing in the track (in addition to the metronome)
   //     IS_OPEN_TO_MET   == we're mixing in the metronome (in addition to the track)
   static int m_flags = 0;
   //Freeze count
   static int m_cFrozen = 0;
   static AsNative.Mix m_pmix = null;
   public static int IsFrozen() { return m_cFrozen>0 ? 1 : 0; }
   //Returns flags for Ulc with the meanings of the bits in astudio.cpp
   public static int StateFlags() {
      // The freeze count goes in bits 16..23 above the flag bits; e.g. m_cFrozen 2 with m_flags 5
      // gives 0x20005. Counts above 255 wrap in this field.
      int cFrozen = (m_cFrozen&0xFF) << 16;
      return (int)m_flags | cFrozen;
   }
public static void OpenTrackActive() {
   OpenPortForTrack( TrkUtil.TrackPort(Core.TrackActive()) );
}

public static void CloseTrack() {
   if (-1!=m_iPortTrack) {
      // Close before clearing the port, because CloseMix uses m_iPortTrack to reset the choking
      // flag on that device.
      CloseMix();
      m_iPortTrack = -1;
      m_flags &= ~IS_OPEN_TO_TRACK;
      OpenMix();
   }
}

public static void OpenTrack(int iTrack) {
   OpenPortForTrack( TrkUtil.TrackPort(iTrack) );
}

public static void OpenVsti(IVstEffect pvst) {
   OpenPortForTrack( SynthMgr.PortOfVst(pvst) );
}

//For the metronome
//   idle->routed and open, close and reopen mix if it is open
public static void OpenPortForMet(int iPort) {
   if (iPort != m_iPortMet) {
      CloseMix();
      m_iPortMet = iPort;
      m_flags &= ~(IS_OPEN_TO_MET|KEEP_MIX_OPEN);
      if (iPort == PORT_KeepMixOpen)
         m_flags |= KEEP_MIX_OPEN;
      else if (iPort >= 0)
         m_flags |= IS_OPEN_TO_MET;
   }
   // The mix is opened even when the port did not change, unless wave out is already open.
   if ((m_flags & IS_OPEN_TO_WAVE_OUT) == 0)
      OpenMix();
}

//routed and open->idle, close and reopen mix if it is open
public static void ClosePortForMet() {
   if (m_iPortMet != -1) {
      CloseMix();
      m_iPortMet = -1;
      m_flags &= ~(IS_OPEN_TO_MET|KEEP_MIX_OPEN);
      OpenMix();
   }
}

public static bool IsOpenToVsti(IVstEffect pvst) {
   int iPort = SynthMgr.PortOfVst(pvst);
   return (((m_flags & IS_OPEN_TO_WAVE_OUT) != 0) && iPort == m_iPortTrack) || iPort == m_iPortMet;
}

//idle && have sounding port->sounding
public static void OpenMix() {
   int sc = 0;//status code
   AsNative.ISrcWave br = null, brMet = null;
   System.Exception exc = null;
   //No mix
   if ((m_flags&(IS_OPEN_TO_TRACK|IS_OPEN_TO_MET|KEEP_MIX_OPEN))==0 || Wvm.WaveOutDeviceCount()<=0 || null==WOut.PlayWave() || Latency.IsAnalyzeActive() || Wvm.IsRenderingMixedAudio() || WaveConv.IsRecSndCardMixActive() || Performer.IsActive() || m_cFrozen != 0)
      return;
   // A mix that is already open is closed first, so the new sources and format take over from the
   // old ones.
   CloseMix();
   //Not allowed while recording or playing since we will mess up the play wave
   if ((RecPlay.ClockTransportState()&CT_PLAY_OR_RECORD)==0 && !WOut.IsOpen() && !RecPlay.IsPlayingOrRecording()) {
      //If you knew why the sample rate is 44100 here you'd be smart
      if (Wvm.SamplesPerSec()==0) Wvm.ChangeSampleRate(44100);
      if (LogUtil.IsLoggingToFile())
         LogUtil1.LogEntryCoded(LOG_Ade, 1, System.Environment.TickCount, m_flags);
      Met.RtasChange(false);
      m_fIsUsingPMix = false;
      //--- If a mix is called for, get it setup ---
      int iDevVstTrack = -1, iDevVstMet = -1;
      AsNative.ISrcWave brTrack = SrcWaveOfVstPort(m_iPortTrack, ref iDevVstTrack);
      if (m_iPortMet != m_iPortTrack)
         brMet = SrcWaveOfVstPort(m_iPortMet, ref iDevVstMet);
      //true->close the mix again
      bool fFinish = false;
      // With one source, no keep-open request and no VST host playback, the source plays straight
      // to wave out and the mix object is skipped.
      if (m_iPortMet != PORT_KeepMixOpen && AudSubsys.State() != ASS_PlayVst && (brTrack == null || brMet == null)) {
         //Not PORT_KeepMixOpen and a single source, play it directly
         br = brTrack != null ? brTrack : brMet;
      }
      else {
         PMix();
         // The shared mix is reused across opens, so it is closed and emptied before the format is
         // set again.
         m_pmix.Close();
         int wBitsPerSample= Wvm.WaveOutBitsPerSample();
         br = (AsNative.ISrcWave)m_pmix;
         // Any depth above 16 bits is mixed as 32-bit; e.g. 24-bit output gives a 32-bit mix.
         if (Wvm.WaveOutBitsPerSample() > 16)
               wBitsPerSample= 32;
         sc = br.SetFormat((short)Wvm.WaveOutChannels(), Wvm.SamplesPerSec(), (short)wBitsPerSample, 0);
         if (sc != 0) {
            LogUtil1.LogEntryCoded(LOG_Adc, 23512, sc);
            fFinish = true;
         }
         else {
            // The metronome volume plus 127 sets the mix scale. With Met.Vol() 100 it is 227, so
            // AddWave2 gets 227*63 = 14301, and each source gets its own volume inside that.
            int cAudVol = Met.Vol() + 127;
            Met.PrepareToMixAudio(m_pmix, cAudVol);
            if (brTrack != null) AddToMix(brTrack, 127, cAudVol);
            if (brMet != null) AddToMix(brMet, Met.Vol(), cAudVol);
            m_fIsUsingPMix = true;
         }
      }
      //Don't set the wave if br has nothing to contribute
      if (!fFinish && br != null) {
         if (AudSubsys.State() == ASS_PlayVst) {
            AsNative.ISrcWave brx = null;
            // br is replaced only when the chain connects. A failing sc skips the rest and is
            // reported below.
            sc = DXUtil.EffConnectChain(13, 1, br, ref brx);
            if (sc == 0)
               br = brx;
         }
         if (sc == 0) {
            sc = WOut.PlayWave().SetSrcWave(br);
            if (sc == 0) {
               // Only ReWire sources (a channel other than -1) are released here, once the play
               // wave has taken them.
               if (iDevVstTrack != -1) PageMgr.ReleaseComObject(brTrack);
               if (iDevVstMet != -1) PageMgr.ReleaseComObject(brMet);
               //SetSrc changes the wave out bits per sample report to the engine rate.  Since buffer
               //underruns are more likely with 32 bits per sample we continue to request wave out at
               //the higher rate
               sc = WOut.PlayWave().SetBitsPerSample((short)Wvm.WaveOutBitsPerSample());
               if (sc == 0) {
                  if (!WOut.Open(256))
                     fFinish = true;
                  else {
                     m_flags |= IS_OPEN_TO_WAVE_OUT;
                     RecPlay.UpdateClockTransport(WAVEOUT_OPEN, WAVEOUT_OPEN);
                     try {
                        // An exception becomes a failure HRESULT, so it is handled like any other
                        // failing send.
                        sc = WOut.PlayWave().Send(0, 0x7FFFFFFE);
                     }
                     catch (System.Exception ex) { exc = ex; LogUtil.LogExceptionUlc(4531, exc); sc = unchecked((int)0x8004100C); }
                     //success: set VsPause choking flags, pause master, hope for the best
                     if (sc == 0) {
                        // After a good start, ports at 0 or above are marked so their VSTi is not
                        // killed while orphaned. CloseMix clears the mark again.
                        if (iDevVstTrack != -1 || iDevVstMet != -1) RewireUtil.SetStateAtLeast(ASRWstate.ReRouting);
                        int iDev;
                        if (m_iPortTrack >= 0 && -1 != (iDev = m_iPortTrack))
                           SynthMgr.CopyPortFlagsToDevice(iDev, PORTFL_VSTi_ChokingEnabled, PORTFL_VSTi_ChokingEnabled);
                        if (m_iPortMet >= 0 && -1 != (iDev = m_iPortMet))
                           SynthMgr.CopyPortFlagsToDevice(iDev, PORTFL_VSTi_ChokingEnabled, PORTFL_VSTi_ChokingEnabled);
                        sc = WOut.SetPause(false);
                     }
                  }
               }
            }
         }
         // A message is shown only for failures that have not already been logged and handled.
         if (!fFinish && sc != 0) {
            ErrMgr.MsgIfHresult(sc);
            fFinish = true;
         }
      }
      // Any failure undoes the wave-out clock bit and tears down whatever was partly opened.
      if (fFinish) {
         LogUtil1.LogEntryCoded(LOG_Ade, 2);
         RecPlay.UpdateClockTransport(WAVEOUT_OPEN, 0);
         CloseMix();
      }
   }
   // This runs whether or not the mix opened. The early return above skips it along with the
   // earlier RtasChange(false).
   Met.RtasChange(true);
}

//Closes mix, returns true if mix is closed, false if mix was not open
//open->idle
public static bool CloseMix() {
   // Callers close without checking first. When nothing is open this does nothing and returns
   // false.
   if ((m_flags&IS_OPEN_TO_WAVE_OUT)==0)
      return false;

   LogUtil1.LogEntryCoded(LOG_Ade, 3, System.Environment.TickCount, m_flags);

   Met.RtasChange(false);
   //Before close because that may cause HALT, and halted AudioSuite doesn't callback properly
   WOut.PlayWave().SetPause(0x01);
   int iDev;
   //VS go back to "kill if orphaned" on close
   if (m_iPortTrack >= 0 && -1 != (iDev = m_iPortTrack)) {
      SynthMgr.CopyPortFlagsToDevice(iDev, PORTFL_VSTi_ChokingEnabled, 0);
      if (-1 != SynthMgr.DevBusChanOfPort(iDev)) RewireUtil.SetStateAtMost(ASRWstate.ReConfigured);
   }
   if (m_iPortMet >= 0 && -1 != (iDev = m_iPortMet)) {
      SynthMgr.CopyPortFlagsToDevice(iDev, PORTFL_VSTi_ChokingEnabled, 0);
      if (-1 != SynthMgr.DevBusChanOfPort(iDev)) RewireUtil.SetStateAtMost(ASRWstate.ReConfigured);
   }
   // The flag is cleared before WOut.Close, so a close notification raised from there finds it
   // clear and does not enter CloseMix again.
   m_flags &= ~(IS_OPEN_TO_WAVE_OUT);
   WOut.Close();
   //- Update Clock Transport -
   RecPlay.UpdateClockTransport(WAVEOUT_OPEN, 0);
   ((AsNative.IHostSound)g.HSnd).ClockSetParam(4, PosMgr.GetPosSample());
   //If hs was instantiated, we need to disconnect PauseMaster from the vst tape
   if (AudSubsys.State()==ASS_PlayVst) DXUtil.EffDisconnect();
   return true;
}

//The wave out was closed elsewhere
public static void NotifyCloseOut() {
   if ((m_flags & IS_OPEN_TO_WAVE_OUT) != 0)
      CloseMix();
}

//Closes the mix, remembering what was open so Thaw() can reopen it
public static void Freeze() {
   // Only the first freeze records what was open. Nested freezes just count up.
   if (m_cFrozen == 0) {
      m_flags &= ~(FROZEN_TRACK|FROZEN_MIX);
      // The mix is remembered when wave out is open or a track is routed. FROZEN_TRACK is added
      // only if a track port is set.
      if ((m_flags & IS_OPEN_TO_WAVE_OUT) != 0 || (m_flags & IS_OPEN_TO_TRACK) != 0) {
         if (m_iPortTrack != -1)
            m_flags |= FROZEN_TRACK;
         m_flags |= FROZEN_MIX;
      }
      CloseTrackDontOpenMix();
   }
   m_cFrozen++;
}

public static void Thaw() {
   // A Thaw without a matching Freeze is ignored. Only the last Thaw reopens anything.
   if (m_cFrozen > 0) {
      m_cFrozen--;
      if (m_cFrozen == 0) {
         if ((m_flags & FROZEN_MIX) != 0) {
            if ((m_flags & FROZEN_TRACK) != 0)
               OpenTrackActive();
            else
               OpenMix();
         }
         m_flags &= ~(FROZEN_TRACK|FROZEN_MIX);
      }
   }
}

//Creates the mix on first use
public static AsNative.Mix PMix() {
   if (m_pmix == null)
      ((AsNative.IHostSound)g.HSnd).CreateMix(out m_pmix);
   return m_pmix;
}

public static void Term() {
   if (m_pmix != null) {
      m_pmix.Close();
      PageMgr.ReleaseComObject(m_pmix);
      m_pmix = null;
   }
}

//Opening the track's port again closes it unless it is a VSTi
static void OpenPortForTrack(int iPort) {
   // Opening the current non-VSTi port again acts as a toggle and closes the track.
   if (iPort == m_iPortTrack && !DXUtil.PortIsVstI(iPort))
      iPort = -1;
   if (iPort != m_iPortTrack) {
      CloseTrackDontOpenMix();
      // A port that is not a VSTi leaves the track closed, so only the metronome can still sound.
      if (DXUtil.PortIsVstI(iPort)) {
         m_iPortTrack = iPort;
         m_flags |= IS_OPEN_TO_TRACK;
      }
   }
   if ((m_flags & IS_OPEN_TO_WAVE_OUT) == 0)
      OpenMix();
}

static void CloseTrackDontOpenMix() {
   CloseMix();
   m_iPortTrack = -1;
   m_flags &= ~IS_OPEN_TO_TRACK;
}

static void SetKeepPortOpen(int iPort, bool fKeepOpen) {
   if (iPort >= 0) {
      SynthMgr.CopyPortFlagsToDevice(iPort, PORTFL_VSTi_ChokingEnabled, fKeepOpen ? PORTFL_VSTi_ChokingEnabled : 0);
      if (!fKeepOpen && SynthMgr.DevBusChanOfPort(iPort) != -1)
         RewireUtil.SetStateAtMost(ASRWstate.ReConfigured);
   }
}

//Adds a source to the mix, centered
static void AddToMix(AsNative.ISrcWave pSrcWave, int iVol, int cAudioVolumeUnits) {
   int iReserved, iWave;
   // Pan and volume are set only for a source the mix accepted. Pan 64 is the center.
   if (pSrcWave != null && m_pmix.AddWave2(pSrcWave, cAudioVolumeUnits * 63, 0, out iReserved, out iWave, 0) == 0)
      Wvm.SetMixPanVol(m_pmix, iWave, 64, iVol);
}

//Returns the audio source of a VSTi or ReWire port, iDevBusAudio is the ReWire audio channel or -1
static AsNative.ISrcWave SrcWaveOfVstPort(int iPort, ref int iDevBusAudio) {
   // The channel is reset first, so -1 after the call means the source is not ReWire and the
   // caller does not release it.
   iDevBusAudio = -1;
   AsNative.ISrcWave psw = null;
   try {
      if (iPort >= 0) {
         int sc;
         AsNative.IVstEffect pvst = SynthMgr.VstOfPort(iPort);
         if (pvst != null) {
            psw = (AsNative.ISrcWave)pvst;
            sc = psw.SetFormat((short)Wvm.WaveOutChannels(), Wvm.SamplesPerSec(), (short)Wvm.WaveOutBitsPerSample(), 0);
            if (sc != 0)
               psw = null;
         }
         else {
            AsNative.IAsRewire prw = RewireUtil.RewireServer();
            if (prw != null) {
               iDevBusAudio = RewireUtil.DefaultAudioChanOfDev(SynthMgr.DevBusChanOfPort(iPort));
               if (iDevBusAudio != -1) {
                  Wvm.InvalidateWaveMix();
                  sc = RewireUtil.SetStateAtLeast(ASRWstate.ReConfigured);
                  // If ReWire cannot be configured, the message is shown and no source is
                  // returned.
                  if (ErrMgr.MsgIfHresult(sc))
                     return null;
                  psw = prw.GetSrcWave(iDevBusAudio, out sc);
               }
            }
         }
      }
   }
   catch (System.Exception ex) {
      LogUtil.LogExceptionUlc(111, ex);
      psw = null;
   }
   return psw;
}
}
}
