/*
 * Probes which audio-in, audio-out, MIDI-in and MIDI-out devices can be open together, reports
 * conflicts and missing devices, and keeps the resulting conflict bits in m_flagsDuplex and the
 * registry. The same file also holds the synthesizer-manager helpers that use those results:
 * device naming, default synth and port lookup, per-port flag upkeep, and the registry of synth
 * classes. DuplexTest runs the costly probe only for flag 0 or the all-devices bit; other flags
 * just read the saved bits, which is how ReportDeviceInUse asks about one pair of devices. Port
 * flag 2048, set from DuplexTest's ASIO dialog, is later read by IsMidiOutDevDisabled and
 * UpdatePortFlags.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsNative;
using AsBase;

#pragma warning disable 414, 219

namespace astudio
{
public partial class SynthMgr
{
	// ---------------------------------------------------------------
	// Tests which audio and MIDI devices can be opened at the same time and
	// returns true if any bit of (flag) is set in the resulting duplex flags.
	//     flag == -1        treated as 0
	//     flag & 1048576    test all devices and report missing devices
	public static bool DuplexTest(int flag)
	{
		// These early exits return false before Profile.FuncEnter, so no matching FuncExit is
		// logged for them.
		if (g.State()>g.GSTATE_Running || m_fDuplexFreeze || null != Wvm.g_PlayCore)
		  return false;

		// A request with the all-devices bit always gets past this check; flag 0 is dropped only
		// before the running state.
		if ((flag & 1048576)==0
		  && (flag==0 && g.State()<g.GSTATE_Running || RegUtilAs.TestRegBit(28)))
		  return false; // suppress popup if this message is disabled

		Profile.FuncEnter(67, flag);
		
		if (flag==-1)
		  flag = 0;

		int conAll = flag & 1048576;
		// Any other flag (for example 2048 from ReportDeviceInUse) skips all probing and only
		// tests bits already in m_flagsDuplex.
		if (conAll!=0 || flag==0)
		{
		  bool fWvOpen=false, fPortOpen=false, fMidiOpen=false, fMidiOutCanOpen=false;
		  bool fMidiOpenErr=false, fWvMayDuplex=false, fWvInErr=false, fMidiMayDuplex=false;
		  int iPortConflict = -1;
		  int iPortDefault = GetDefaultPort();
		  int hr = 0;

		  string strMsg = "";
		  if (conAll != 0)
		  {
		    if (Wvm.WaveOutDeviceCount()== 0)
		      strMsg = strMsg + RsrcUtl.StringRsrc0(234) + "\r\n\r\n";

		    if (m_cMidiOutDevices==0)
		      strMsg = strMsg + RsrcUtl.StringRsrc0(433) + "\r\n\r\n";
		    else if (m_cPortsOut==0)
		      strMsg = strMsg + RsrcUtl.StringRsrc0(257) + "\r\n\r\n";

		    // The dialog appears unless the user chose "don't show again" earlier, which sets
		    // registry bit 128; a TestAll request shows it regardless.
		    if (!string.IsNullOrEmpty(strMsg) && (flag == Profile.TFLAG_TestAll || !RegUtilAs.TestRegBit(128)))
		    {
		      int iflag = 0;
		      if (flag != Profile.TFLAG_TestAll)
		        iflag = 2;

		      DlgMsg dlgMsg = new DlgMsg(iflag);
		      dlgMsg.AddLine(strMsg);
		      dlgMsg.ShowFormCentered();

		      if (dlgMsg.DontShowAgainPressed())
		        RegUtilAs.SetRegBit(128);
		    }
		  }

		  // If no device has changed, the saved flags are still OK.
		  bool fFlagsCurrent = false;
		  // Saved flags are reused only when every stored device id still matches; a missing
		  // setting reads back as -2, not the -1 used here for "no device".
		  if (conAll==0 && !Profile.TestFlag(Profile.TFLAG_TestAll)
		    && RegUtilAs.GetRegSettingLong(SZ_DupWaveIn, -2)==Wvm.WaveDevIdIn()
		    && RegUtilAs.GetRegSettingLong(SZ_DupWaveOut, -2)==Wvm.WaveDevIdOut())
		  {
		    // With an add-in MIDI handler the MIDI-in id is not compared, matching the branch at
		    // the next block that does not store it.
		    fFlagsCurrent = (null != AddinMgr.g_handlerMidiMgr
		        || RegUtilAs.GetRegSettingLong(SZ_DupMidiIn, -2) == m_iDevMidiInDefault)
		      && RegUtilAs.GetRegSettingLong(SZ_DupMidiOut, -2) == iPortDefault
		      && RegUtilAs.GetRegSettingLong(SZ_DupDX, -2) == AudSubsys.State();
		  }

		  if (fFlagsCurrent)
		    m_flagsDuplex = RegUtilAs.GetRegSettingLong(SZ_DupFlags, 0);
		  else
		  {  // Flags are recreated for the current devices
		    RegUtilAs.SetRegSettingLong(SZ_DupWaveIn, Wvm.WaveDevIdIn());
		    RegUtilAs.SetRegSettingLong(SZ_DupWaveOut, Wvm.WaveDevIdOut());
		    RegUtilAs.SetRegSettingLong(SZ_DupMidiOut, iPortDefault);
		    RegUtilAs.SetRegSettingLong(SZ_DupDX, AudSubsys.State());
		    // 3520 is 64|128|256|1024|2048, every conflict bit; it stays saved if the probe is
		    // skipped by a source error or an exception, and the write near the loop's end
		    // replaces it on a finished pass.
		    RegUtilAs.SetRegSettingLong(SZ_DupFlags, 3520);

		    if (null == AddinMgr.g_handlerMidiMgr)
		    {
		      int iDevMidiIn = m_iDevMidiInDefault;
		      RegUtilAs.SetRegSettingLong(SZ_DupMidiIn, iDevMidiIn);
		    }

		    Rtas.CloseMix();
		    try
		    {
		      // Close the devices that are open, so they can be tested
		      bool fMidiInOpen = MidiInStarted();
		      bool fMidiOutOpen = IsMidiOutStarted(iPortDefault);
		      if (fMidiInOpen)
		        HrMidiInStart(false);
		      if (fMidiOutOpen)
		        MidiOutStop(iPortDefault);

		      // spg is the recording wave used for every audio-in open attempt below.
		      AsNative.Wave spg = Wvm.g_rgWave[Wvm.g_iwaveRec0];
		      spg.SetDevIdIn((short) Wvm.WaveDevIdIn());

		      bool fSrcErr = false;
		      if (WOut.PlayWave()!=null)
		      {
		        // If there is no default output device, use the current one
		        if (WOut.DevId()==-1 && Wvm.WaveDevIdOut()!=-1)
		          Wvm.SetWaveDevIdOut(Wvm.WaveDevIdOut(), false, false);

		        if (WOut.IsOpen())
		        {
		          // One specific HRESULT is treated as success here; any other failure marks a
		          // source error and skips the whole probe loop, leaving the flags written above.
		          hr = WOut.PlayWave().SetSrcWave((AsNative.ISrcWave) Wvm.g_rgWave[Wvm.g_iwaveTmp0]);
		          if (hr==-2147217391)
		            hr = 0;
		          if (ErrMgr.MsgIfHresult(hr))
		            fSrcErr = true;
		          else
		          {
		            hr = WOut.PlayWave().SetBitsPerSample((short) Wvm.WaveOutBitsPerSample());
		            fSrcErr = ErrMgr.MsgIfHresult(hr);
		          }
		        }
		      }

		      if (!fSrcErr)
		      {
		        m_flagsDuplex = 0;

		        // One pass normally ends at the break; continue restarts the probe after the user
		        // disables ASIO or asks to try again.
		        while(true)
		        {
		          iPortConflict =  -1;

		          if (null != AddinMgr.g_handlerMidiMgr)
		          {
		            fMidiOpen=false;
		            fMidiOpenErr=false;
		          }
		          else
		          {
		            if (GetDefaultMidiDevIdIn() >= 0)
		            {
		              // Test mode opens MIDI-in only to see whether it can; a zero result means
		              // success, and the code -2147217378 (also checked for audio-in and
		              // audio-out) selects the in-use message.
		              int hrMidi = HrMidiInStart(true /*Test*/);
		              fMidiOpen = (hrMidi==0);
		              fMidiOpenErr = (hrMidi==-2147217378 && !fMidiOpen);

		              // Close this device, so we can test the devices we are dependent upon
		              HrMidiInStart(false);
		            }
		            // In state 1 the MIDI-out port is probed alone here; in state 4, which the
		            // dialog text ties to ASIO, it is probed only after audio-out has opened.
		            if (AudSubsys.State()==1 && AudSubsys.StateChangingTo()==1 && iPortDefault != -1)
		            {
		              fMidiOutCanOpen = CanOpenMidiOutPort(iPortDefault);
		              fMidiMayDuplex = !fMidiOutCanOpen;
		            }
		          }

		          if (spg.GetDevIdIn()!=-1)
		          {
		            // The audio-in device is opened and closed at once; only whether it opened
		            // matters here.
		            fWvOpen = Wvm.WaveOpenIn(spg, 784);

		            Wvm.WaveUnload(spg); // Close the device
		            fWvInErr = (Wvm.WaveOpenInErr()==-2147217378 && !fWvOpen);
		          }

		          if (Wvm.WaveDevIdOut()!=-1)
		          {
		            // Audio-out is left open on success so the other devices can be tested against
		            // it; WOut.Close further down ends that.
		            fPortOpen = WOut.Open(768);
		            fWvMayDuplex = (WOut.OpenErr()==-2147217378 && !fPortOpen);

		            if (AudSubsys.State()==4 ||
		                AudSubsys.StateChangingTo()==4)
		            { if (fPortOpen && iPortDefault != -1)
		              { fMidiOutCanOpen = CanOpenMidiOutPort(iPortDefault);
		                fMidiMayDuplex = !fMidiOutCanOpen;
		              }
		            }
		          }

		          if (fWvInErr || fWvMayDuplex || fMidiOpenErr || fMidiMayDuplex)
		          {
		            // The leading "T" lets each device line start with "he ..."; a later line
		            // first appends "t". Example: audio-in and MIDI-in both failing give "The
		            // audio-in device ..." then "the MIDI-in device ...".
		            strMsg = "T";
		            if (fWvInErr)
		              strMsg = "The audio-in device \""
		                + Wvm.WaveNameIn(spg.GetDevIdIn())
		                + "\"\r\n";

		            if (fWvMayDuplex)
		            {
		              if (strMsg != "T")
		                strMsg = strMsg + "t";
		              strMsg = strMsg + "he audio-out device \""
		                + Wvm.WaveNameOutCur()
		                + "\"\r\n";
		            }

		            if (fMidiOpenErr)
		            {
		              if (strMsg != "T")
		                strMsg = strMsg + "t";
		              strMsg = strMsg + "he MIDI-in device \""
		                + MidiNameIn(GetDefaultMidiDevIdIn())
		                + "\"\r\n";
		            }

		            if (iPortDefault != -1 && fMidiMayDuplex)
		            {
		              if (strMsg != "T")
		                strMsg = strMsg + "t";
		              strMsg = strMsg + "he MIDI-out device \""
		                + MidiNameOut(m_rgPortOut[iPortDefault].port.GetDevIdOut()+1)
		                + "\"\r\n";
		            }

		            strMsg = strMsg + "cannot be opened"
		              + " and may be in use by another application";

		            // The conflict of this port has been reported already
		            bool fReported = false;
		            // Under ASIO a port already marked with flag 1024 counts as reported, and no
		            // message is shown again.
		            if (fMidiMayDuplex)
		            {
		              if (AudSubsys.State()==4 || AudSubsys.StateChangingTo()==4)
		              { if (GetPortFlag(iPortDefault, 1024))
		                  fReported = true;
		                else
		                {
		                  iPortConflict = iPortDefault;
		                  strMsg = strMsg + "\r\nor it may be a Software Synthesizer "
		                    + "that requires an Audio Out device\r\n"
		                    + "that is in use by ASIO drivers.  Consider using a VST-Instrument instead";
		                }
		              }
		            }
		            else if (fWvMayDuplex)
		            {
		              strMsg = strMsg + "\r\nor by a MIDI Out software synthesizer";
		              if (AudSubsys.State()==4 || AudSubsys.StateChangingTo()==4)
		                strMsg = strMsg + " or by an ASIO driver";
		            }

		            if (!fReported)
		            {
		              strMsg = strMsg + ".\r\n";

		              // For the all-devices request with no port conflict, only an information box
		              // is shown and the loop goes on.
		              if (conAll!=0 && iPortConflict==-1)
		              {
		                ErrMgr.AddinMsgBox(strMsg);
		                if (fPortOpen)
		                  fPortOpen = WOut.Open(768);
		              }
		              else
		              {
		                if (AudSubsys.State()==4 || AudSubsys.StateChangingTo()==4)
		                {
		                  var dlgMsg = new DlgMsg();
		                  dlgMsg.AddText(strMsg);
		                  dlgMsg.AddButton("Disable ASIO audio");
		                  dlgMsg.AddButton("Disable the MIDI-out device");

		                  // Result 10 comes from the added "Disable ASIO audio" button; switching
		                  // to state 1 and continuing re-probes without ASIO. Otherwise port flag
		                  // 2048 is set, which IsMidiOutDevDisabled then reports as disabled.
		                  if (dlgMsg.ShowFormCentered()==(DialogResult) 10)
		                  {
		                    AudSubsys.SetState(1,true);
		                    continue;
		                  }
		                  SetPortFlag(iPortDefault, 2048, true);
		                }

		                if (iPortConflict==-1)
		                {
		                  strMsg = strMsg
		                    + "\r\nPress Yes if you want to try again, after you close other applications, or\r\n"
		                    + "\r\nPress No if you would like to continue.\r\nYou could try ";

		                  if (PageMgr.PageActive()!=PageMgr.PageOfCaption(PageMgr.PAGENAME_Synths))
		                    strMsg = strMsg + "selecting the menu View / Synthesizers, and "
		                      + "selecting different MIDI or Audio devices.\r\n";

		                  // Yes re-runs the whole probe after the user closes other applications.
		                  if (ErrMgr.AddinMsgBox(strMsg, MessageBoxButtons.YesNo)==DialogResult.Yes)
		                    continue;

		                  if (fPortOpen)
		                    fPortOpen = WOut.Open(768);
		                }
		                else
		                  SetPortFlag(iPortConflict, 1024, true);
		              }
		            }
		          }

		          // Each pair test runs only for devices that opened alone, so a bit means "fails
		          // only while the other device is open": 128 audio-in, 256 MIDI-out and 1024
		          // MIDI-in, each against audio-out.
		          if (fPortOpen)
		          {
		            // The audio-out is open: test the other devices against it.
		            if (fWvOpen)
		            {
		              if (!Wvm.WaveOpenIn(spg, 784) && Wvm.WaveOpenInErr()==-2147217378)
		                m_flagsDuplex |= 128;
		              Wvm.WaveUnload(spg);
		            }

		            if (fMidiOutCanOpen && !CanOpenMidiOutPort(iPortDefault))
		              m_flagsDuplex |= 256;

		            if (fMidiOpen)
		            { if (HrMidiInStart(true /*Test*/)!=0)
		                m_flagsDuplex |= 1024;
		              HrMidiInStart(false);
		            }
		          }

		          WOut.Close();

		          // Bit 2048 means MIDI-out fails while audio-in is open.
		          if (fWvOpen && fMidiOutCanOpen)
		          {
		            // The audio-in is open: test the MIDI-out against it.
		            if (Wvm.WaveOpenIn(spg, 784) && !CanOpenMidiOutPort(iPortDefault))
		              m_flagsDuplex |= 2048;
		            Wvm.WaveUnload(spg);
		          }

		          // Bit 64 means MIDI-out fails while MIDI-in is open.
		          if (fMidiOpen && fMidiOutCanOpen)
		          {
		            // The MIDI-in is open: test the MIDI-out against it.
		            HrMidiInStart(true /*Test*/);
		            if (!CanOpenMidiOutPort(iPortDefault))
		              m_flagsDuplex |= 64;
		            HrMidiInStart(false);
		          }

		          strMsg = MsgSoundCardDuplex(m_flagsDuplex);
		          if (!string.IsNullOrEmpty(strMsg))
		            ErrMgr.AddinMsgBox(strMsg);

		          // Devices closed before probing are restarted, and the temporary source wave is
		          // detached.
		          if (fMidiInOpen)
		            HrMidiInStart(true);
		          if (fMidiOutOpen)
		            MidiOutStart(iPortDefault);
		          if (WOut.PlayWave()!=null)
		            WOut.PlayWave().SetSrcWave(null);

		          RegUtilAs.SetRegSettingLong(SZ_DupFlags, m_flagsDuplex);
		          break;
		        }
		      }
		    }
		    catch (System.Exception ex)
		    {
		      ErrMgr.ShowExceptionUlc(7302, ex);
		    }
		  }
		}
		Rtas.OpenMix();
		Profile.FuncExit(67, m_flagsDuplex);
		// Example: flag 2048 with saved bits 2048|64 returns true; flag 0 returns false unless
		// other bits were read back from the registry.
		return 0 != (m_flagsDuplex & flag);
	}

  /// <summary>
  /// Ids here are one above the index passed to the MIDI interface, so the +1 at the MIDI-out
  /// message cancels this -1. Example: port device 3 gives MidiNameOut(4), which queries index 3.
  /// </summary>
  public static string MidiNameOut(int iDevMidiOut)
  { if (Profile.TestFlag(2) || iDevMidiOut<0)
      return PageMgr.g_szNone;

	string str;
	((IMidi) g.Midi).DevPropOutStr((short) (iDevMidiOut-1), 0, out str); return str;
  }
  public static string MidiNameIn(int iDevMidiIn)
  { string strDname;

    // Out-of-range ids give the "none" label, while profile flag 1 gives an empty name instead.
    if (iDevMidiIn<0 || iDevMidiIn >= m_cMidiInDevices)
      return PageMgr.g_szNone;


	  strDname = "";

    if (!Profile.TestFlag(1))
    {
  	  ((IMidi) g.Midi).DevPropInStr((short)iDevMidiIn, 0, out strDname); 
    }

    return strDname;
  }

  /// <summary>
  /// Shows one "device in use" dialog per kind, adding the duplex conflict text when DuplexTest's
  /// saved bits match a device that is currently open. Those DuplexTest calls only read saved flags
  /// and do not re-probe.
  /// </summary>
  public static void ReportDeviceInUse(int iDevkind, string strDevName)
  {
      // DevKind==0  Audio in device
      // DevKind==1  Audio out device
      // DevKind==2  MIDI in device
      // DevKind==3  MIDI out port; an empty strDevName means the default port

    bool fDontShowAgain = RegUtilAs.TestRegBit(27) || RegUtilAs.TestRegBit(4);
	  // The log records whether either audio dialog is suppressed, even for MIDI kinds.
	  LogUtil1.LogEntryCoded(36, iDevkind, strDevName, fDontShowAgain);

      int flags=0;


      var dlgMsg = new DlgMsg(6);

      if (iDevkind==0)
      {
		  if (!RegUtilAs.TestRegBit(27))
          {
            dlgMsg.AddLine("Unable to record to Audio through the Audio port \""
            + strDevName + "\".");

			// Each bit counts only if the matching other device is open now; for example 2048
			// needs a started default MIDI-out port.
			if (DuplexTest(2048) && IsMidiOutStarted(GetDefaultPort()))
              flags = 2048;
            if (DuplexTest(128) && Wvm.IsOpenToWaveOut())
              flags |= 128;
            if (flags!=0)
            { dlgMsg.AddLine(MsgSoundCardDuplex(flags));
              if ((flags & 2048)!=0)
                dlgMsg.AddLine("\r\n" + RsrcUtl.StringRsrc0(230));
            }
            else
            {
              dlgMsg.AddLineRsrc( 326);
              if (AudSubsys.State()==4 || AudSubsys.StateChangingTo()==4)
              {
                dlgMsg.AddLine("It might be in use by ASIO drivers - try again after");
                dlgMsg.AddLine("  selecting the menu View / Options and disabling ASIO on the Audio tab.");
          }

              dlgMsg.AddRsrc(327);
              dlgMsg.AddLine(" and select a different Audio In port.");
      }

            dlgMsg.ShowFormCentered();
            if (dlgMsg.DontShowAgainPressed())
              RegUtilAs.SetRegBit(27);

          }
      }
	  else if (iDevkind==1)
      {
		  // Registry bit 4 suppresses this dialog and is set by its "don't show again" answer.
		  if (!RegUtilAs.TestRegBit(4))
          {
            dlgMsg.AddLine("Unable to play Audio through the Audio port \""
            + strDevName + "\".");

			  if (DuplexTest(256) && IsMidiOutStarted(GetDefaultPort()))
              flags = 256;

          if (DuplexTest(1024) && MidiInStarted())
              flags |= 1024;

            if (DuplexTest(128) && Wvm.IsWaveInOpen())
              flags |= 128;

            if (flags!=0)
            { dlgMsg.AddLine(MsgSoundCardDuplex(flags));
              if ((flags & 1024)!=0)
              {
                dlgMsg.AddLine("\r\n" + RsrcUtl.StringRsrc0(230));
                dlgMsg.AddLine("You could also select the View / Options menu and uncheck the box named\r\n"
                 + "\"Echo incoming MIDI events to all synthesizers\"");
              }
            }
              else
            {
              dlgMsg.AddLineRsrc(326);
              dlgMsg.AddLine("It might be in use by a MIDI out Software Synthesizer installed on your system.");
              dlgMsg.AddRsrc(327);
              dlgMsg.AddLine(" and select a different Audio Out port.");
      }

            dlgMsg.AddLine("\r\n" + RsrcUtl.StringRsrc0(231));
            dlgMsg.ShowFormCentered();
            if (dlgMsg.DontShowAgainPressed())
              RegUtilAs.SetRegBit(4);
          }
      }
      else if (iDevkind==2)
      {
		  // The MIDI-in dialog is shown once per session, whatever the user answers.
		  if (!m_fDontReportMidiInIsInUseAgain)
		  {
            var dlgMsg2 = new DlgMsg(4);
            dlgMsg2.AddLine("Unable to listen to MIDI on the device " + strDevName);

			if (DuplexTest(64) && IsMidiOutStarted(GetDefaultPort()))
              flags = 64;

			  if (DuplexTest(1024) && Wvm.IsOpenToWaveOut())
              flags |= 1024;

          if (flags!=0)
          { dlgMsg2.AddLine(MsgSoundCardDuplex(flags));
              if ((flags & 1024)!=0)
                dlgMsg2.AddLine("\r\n" + RsrcUtl.StringRsrc0(231));
            }
          else
                dlgMsg2.AddLineRsrc(326);

            dlgMsg2.AddLine("\r\n" + RsrcUtl.StringRsrc0(230));

            dlgMsg2.ShowFormCentered();

           // Don't report again that this device is in use
           m_fDontReportMidiInIsInUseAgain = true;
    }
  }
	  else if (iDevkind==3)
	  {
		    // Unlike MIDI-in, this flag is set only when the user asks not to see the message
		    // again.
		    if (!m_fDontReportMidiOutInUseAgain)
		    {
              // An empty name means the default port; with an add-in MIDI handler it is described
              // as the sound card instead.
              string strc = string.IsNullOrEmpty(strDevName)
                ? ((null == AddinMgr.g_handlerMidiMgr)
								  ? "The MIDI Out port \"" + MidiNameOut(GetDefaultPort()) + "\""
								  : "Your Sound Card")
				      : "The MIDI Out port \"" + strDevName + "\"";

 		  dlgMsg.AddLine(strc + " cannot play Instrument/Rhythm tracks.");

		  if (DuplexTest(2048) && Wvm.IsWaveInOpen())
		    flags = 2048;
		  if (DuplexTest(256) && Wvm.IsOpenToWaveOut())
		    flags |= 256;
		  if (DuplexTest(64) && MidiInStarted())
		    flags |= 64;

		  if (flags!=0)
		  { dlgMsg.AddLine(MsgSoundCardDuplex(flags));
		    if ((flags & 64)!=0)
		      dlgMsg.AddLine("\r\n" + RsrcUtl.StringRsrc0(230));
		    }
               else
		  {
		    dlgMsg.AddLineRsrc(326);
		    if (AudSubsys.State()==4 || AudSubsys.StateChangingTo()==4)
                  dlgMsg.AddLine("It may need an audio device that is being used by an ASIO driver.");
              }

		  if (null == AddinMgr.g_handlerMidiMgr)
		    dlgMsg.AddLine("\r\nYou could select the View/Synthesizers menu and select a different MIDI Out Port.");
		  else
		    dlgMsg.AddLine("\r\nYou could select the View/Synthesizers menu and add synthesizers to MIDI Out ports, \r\n" +
		      "and then select the View/Mixer menu and change each track's device to a different synthesizer.");

		  dlgMsg.ShowFormCentered();
		  if (dlgMsg.DontShowAgainPressed())
		    m_fDontReportMidiOutInUseAgain = true;
	    }
	  }
	  else
	    ErrMgr.DebugAssertFalseUlc(1954); // DevKind is invalid
	  dlgMsg.Close();
  }


  /// <summary>
  /// The echo channel is kept both in the field and in the registry.
  /// </summary>
  public static void SetEchoChan(int iChan)
  {
	  m_iChanEcho = iChan;
	  RegUtilAs.SetRegSettingLong(SZ_ChanEcho, iChan);
  }

  /// <summary>
  /// Returns true when no synth exists, after warning that there are no MIDI-out devices or
  /// offering to open the synthesizer view.
  /// </summary>
  public static bool WarnIfNoSynth()
  { if (m_cSynths==0)
      { if (m_cMidiOutDevices<=0)
          ErrMgr.MsgWarning(433);
          else if (ErrMgr.MsgPrompt(279, MessageBoxButtons.YesNo)==DialogResult.Yes)
            MDI.DispatchViewSynthesizers();

        return true;
    }
    return false;
  }

  /// <summary>
  /// Only notes 35 to 81 get a name, from resource note+915; for example note 36 reads resource
  /// 951. Indexes at or past C_DRUMS give -1 and an empty name.
  /// </summary>
  public static void NoteInfoGmDrum(int iDrum, ref int iNoteGm, ref string strName)
  { if (iDrum >= C_DRUMS)
    { iNoteGm = -1;
    strName = ""; }
  else
  { int iNote; iNoteGm = iNote = m_mpDrumNote[iDrum];
    strName = (iNote>=35 && iNote<=81)
      ? (RsrcUtl.StringRsrc0(iNote + 915))
      : "";
  }
}
	/// <summary>
	/// Ranges: 0-19 and 64-95 come from tables, 20-31 are empty, 32-63 reuse the name of the
	/// controller 32 lower with a resource prefix (39 uses 7), 128-130 use resources, and 96-127
	/// are named only up to the end of g_rgNameOfCtrl120.
	/// </summary>
	public static string StrStdController(int iCtrl)
	{ string str = "";
 	if (iCtrl<=95)
	{
	  if (iCtrl>=64)
	    str = g_rgNameOfCtrl64[iCtrl-64];
	  else if (iCtrl>=32)
	  {
	    str = StrStdController(iCtrl-32);
	    if (str.Length != 0)
			    str = RsrcUtl.StringRsrc0(521) + " " + str;
	  }
	  else if (iCtrl>19)
	  {
	    // Undefined locations
	  }
	  else
	    str = g_rgNameOfCtrl[iCtrl];
	}
	else if (iCtrl>=128 && iCtrl<=130)
	{
	  if (iCtrl==128)
	    str = RsrcUtl.StringRsrc0(291);
	  else if (iCtrl==129)
	    str = RsrcUtl.StringRsrc0(292);
	  else if (iCtrl==130)
	    str = RsrcUtl.StringRsrc0(272);
  }
	else if (iCtrl>=120
	  && iCtrl<=g_rgNameOfCtrl120.GetUpperBound(0)+120)
	{
	  str = g_rgNameOfCtrl120[iCtrl-120];
	}

	// Table entries may be null, so a null becomes an empty string.
	if (str==null)
	  str = "";
	return str;
  }
  /// <summary>
  /// The first entry is "All" with data 16 or "None" with data 0, followed by families 1 to 15 with
  /// their own index as data.
  /// </summary>
  public static void FillFamilyList1(ComboBox c, bool fAll)
  {
    c.Items.Clear();

    if (fAll)
      UiCtrl.CtrlAddItem(c, PageMgr.g_szAll, 16);
    else
      UiCtrl.CtrlAddItem(c, PageMgr.g_szNone, 0);

    for (int iItem=1; iItem<=15; iItem++)
      UiCtrl.CtrlAddItem(c, m_rgFamily[iItem], iItem);
  }

  /// <summary>
  /// Lazily resolves the default synth; -1 means not yet resolved, so with no synths it stays -1
  /// and each call tries again.
  /// </summary>
  public static int GetDefaultSynth()
  { if (m_iSynthDefault==-1)
    {
	  m_iSynthDefault = SynthOfName((RegUtilAs.GetRegSetting(SZ_MainSynth)));
	  // The saved bank/program is loaded only when the synth named in the registry still exists.
	  if (m_iSynthDefault!=-1)
		  m_iBankProgDefault = (int) RegUtilAs.GetRegSettingLong(SZ_MainBankProg, 0);
	  else if (m_cSynths > 0)
	  {
	    // If the default synth is otherwise invalid, select first internal synth not
	    // assigned to a known invalid device (-1).
	    int iPort = PortOfDevice(DefaultMidiOutPort());
	    int iSynth;
	    // Searches for the first synth on the port of the default MIDI-out device.
	    for (iSynth=0; iSynth<m_cSynths
	        && ( ((iSynth==-1 || iSynth>=m_cSynths) ? -1 :  m_rgSynthInst[iSynth].iPort)
	            !=  iPort); iSynth++)
	      {}

	    // When no synth matches or the device has no port, the first internal synth is used, else
	    // synth 0.
	    if (iSynth>=m_cSynths || iPort==-1)
	    {
	      iSynth = SynthFirstInternal();
	      if (iSynth==-1)
		      iSynth = 0;
	    }
        SetDefaultSynth(iSynth);
	  }
	} // if m_iSynthDefault==-1
	return m_iSynthDefault;
  }

  public static string GetMyPatchLibPath()
  {
	string str = RegUtilAs.GetRegSetting(PageMgr.SZ_PathPLib);
	// A missing path or one under Program Files falls back to the user's music folder.
	if (string.IsNullOrEmpty(str) || ShellUtil.IsUnderProgramFiles(str))
    str = ShellUtil.GetMyMusicPath();

    return (BaseFileUtil.AddTerminator(str));
  }

  /// <summary>
  /// The registry is written only when the value changes.
  /// </summary>
  public static void SetDefaultBankProg(int iBankProg)
  { if (RegUtilAs.GetRegSettingLong(SZ_MainBankProg, 0) != iBankProg)
      RegUtilAs.SetRegSettingLong(SZ_MainBankProg, iBankProg);
    m_iBankProgDefault = iBankProg;
  }

  /// <summary>
  /// Returns -1 when there is no valid default synth, which DuplexTest uses to skip MIDI-out tests.
  /// </summary>
  public static int GetDefaultPort()
  { int iSynth=GetDefaultSynth();
    return ((iSynth != -1 && iSynth < m_cSynths) ? m_rgSynthInst[iSynth].iPort : -1);
  }

  /// <summary>
  /// Ports out of range or without a device count as enabled.
  /// </summary>
  public static bool IsPortDevDisabled(int iPort)
  { if (iPort >= 0 && iPort < m_cPortsOut && m_rgPortOut[iPort].iDevMidiOut != -1)
      return IsMidiOutDevDisabled
        ((iPort >= 0 && iPort < m_cPortsOut) ? m_rgPortOut[iPort].iDevMidiOut : -1);
    else
      return false;
  }

  /// <summary>
  /// Negative ids count as disabled; under ASIO, a device on a port depends on that port's flag
  /// 2048, and a device on no port on its name and type.
  /// </summary>
  public static bool IsMidiOutDevDisabled(int devidOut)
  { if (devidOut < 0)
      return true;

    if (AudSubsys.State()==4 || AudSubsys.StateChangingTo()==4)
    {
      int iPort = PortOfDevice(devidOut);
      if (iPort == -1)
        return MightMidiOutDevConflictWithAsioOrDirectX(devidOut);
      else if (GetPortFlag(iPort, 2048))
        return true;
    }
    return false;
  }

  public static bool MightMidiOutDevConflictWithAsioOrDirectX(int devidOut)
  { string strName = SynthMgr.MidiNameOut(devidOut);

    // A match on either of the two named software synthesizers counts as a conflict.
    if (StrUtl.StrEqualInvCulture(strName, SZ_MsftGsWavetableSwSynth1)
      || StrUtl.StrEqualInvCulture(strName, SZ_MsftGsWavetableSwSynth2))
      return true;

    if (devidOut>=0)
    {
      int iflg;
      ((IMidi) g.Midi).DevPropOutInt((short) (devidOut-1), (short) 4, out iflg);
      if (iflg==7)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Three passes: clear flag 256 on every port, set it where an enabled track uses the port, then
  /// rebuild the low three bits of each live port's device flags.
  /// </summary>
  public static void UpdatePortFlags()
  { int iPort, iTrkSeq;
    bool fFoundConnectedTrack;
    for (iPort=0; iPort < m_cPortsOut; iPort++)
        SetPortFlag(iPort, 256, false);

    for (iPort=0; iPort < m_cPortsOut; iPort++)
    { fFoundConnectedTrack = false;
      // Starting at g_fHideTrack1+1 skips track 1 when that value is 1.
      for (iTrkSeq=SeqMgr.g_fHideTrack1+1; iTrkSeq<=((ITracks) g.Tracks).Count(); iTrkSeq++)
      { if (TrkUtil.TrackUiEnabled(iTrkSeq)
          && (TrkUtil.TrackPort(iTrkSeq)==iPort
              || TrkUtil.TrackPortUltimate(iTrkSeq)==iPort))
        { fFoundConnectedTrack=true;
          break;
        }
      }

      // Under ASIO a port marked 2048 (bit 11) is treated as unconnected.
      if (fFoundConnectedTrack && AudSubsys.State()==4 && iPort>=0 && iPort < m_cPortsOut
        && 0 != ((m_rgPortOut[iPort].flags >> 11) & 1))
      {
        fFoundConnectedTrack = false;
      }

      SetPortFlag(iPort, 256, fFoundConnectedTrack);
		}

		for (iPort=0; iPort < m_cPortsOut; iPort++)
		{
		  if (m_rgPortOut[iPort].port!=null
		    && (ISynthFirstOfPort(iPort)!=-1
		      || (m_rgPortOut[iPort].port.Flags & 1)!=0))
		  { int flagMask = 7;
		    int flags = 0;

		    // Disable "close if idle" attribute if global preferences say to
		    if (RegUtilAs.TestRegBit(142))
		      flags = 4;

		    if (iPort>=0 && iPort < m_cPortsOut
		        && 0 != ((m_rgPortOut[iPort].flags >> 8) & 1))
              flags = flags | 1;


		    // In sync mode 2, port flag 2 also sets bit 1.
		    if ((SyncMode.Mode() & 15) == 2)
		    {
		      if (iPort>=0 && iPort < m_cPortsOut
		          && 0 != ((m_rgPortOut[iPort].flags >> 1) & 1))
                flags |= 1;
		    }

		    if (AutomationUtil.ModeUI() <= 0)
		      flags |= 2;

		    MidiOutPort port;
		    port = m_rgPortOut[iPort].port;
		    if (port!=null)
		    {
		      int f;
		      f = (port.Flags & ~flagMask) | flags;
		      port.Flags = f;
		    }

		  }
		}

  }

  /// <summary>
  /// Only the masked bits change. Example: mask 6, value 2, flags 5 gives (5 &amp; ~6) | 2 = 3.
  /// </summary>
  public static void CopyPortFlagsToDevice (int iPort, int flagsMask , int flagsValue)
  { MidiOutPort port = m_rgPortOut[iPort].port;
    if (port!=null)
    { int newFlags = (port.Flags & ~flagsMask) | flagsValue;
      port.Flags = newFlags; // copy new flags to the MidiOutPort object
    }
  }

  public static void SynthRegister
  (string SynthClassName, string SynthProgId, int iAddin, int flags)
  {
	// At most 15 classes are kept; later registrations are dropped without notice.
	if (m_cSynthClasses < 15)
    {
      m_rgSynthClass[m_cSynthClasses].strClassname = SynthClassName;
      m_rgSynthClass[m_cSynthClasses].progId = SynthProgId;
      m_rgSynthClass[m_cSynthClasses].iAddin = (short)iAddin;
      m_rgSynthClass[m_cSynthClasses].flags = (short)flags;
      m_cSynthClasses++;
  }
  }
  /// <summary>
  /// Reads bit 4 (value 16) of the class flags; a negative index gives false.
  /// </summary>
  public static bool SynthClassIsLoadOnly(int iClass)
  { return (iClass >= 0) ?
      0 != (int) (((uint) m_rgSynthClass[iClass].flags >> 4) & (uint) (short) 1)
        : false;
  }

  public static int IClassOfGenMidi()
  { return IClassOfProgId(AsK.STR_PROGID_GENMIDI); }

  public static int IClassOfGenMidi2()
  { return IClassOfProgId(AsK.STR_PROGID_GENMIDI2); }

/// <summary>
/// Returns the first matching class or -1; the General MIDI class also matches G_STR_GENMIDI.
/// </summary>
public static int IClassOfProgId(string progId)
{ int iClass;
	for (iClass=0; iClass<m_cSynthClasses; iClass++)
      { if (m_rgSynthClass[iClass].progId == progId
          || m_rgSynthClass[iClass].progId == AsK.STR_PROGID_GENMIDI && progId==AsK.G_STR_GENMIDI
          || m_rgSynthClass[iClass].progId == AsK.STR_PROGID_SFONT && progId==AsK.STR_PROGID_SFONT)
    {
        return iClass;
    }
    }
  return -1;
}

/// <summary>
/// A negative index gives null; SynthProgId has no such check.
/// </summary>
public static string SynthClassName(int iClass)
{ return (iClass >= 0) ? m_rgSynthClass[iClass].strClassname : null;
}

public static string SynthProgId(int iClass)
{ return m_rgSynthClass[iClass].progId;
}

}}
