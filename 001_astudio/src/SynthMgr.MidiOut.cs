/*
 * Manages MIDI output ports and MIDI input devices through shared static tables: m_rgPortOut,
 * counted by m_cPortsOut, and m_rgPortIn, counted by m_cMidiInDevices. CountMidiInOutDevs probes
 * the native layer g.Midi to size both device lists. PortAdd1 fills or grows an output slot for a
 * hardware device, a VST instrument or a ReWire bus, and CloseMidiInOutDevs removes ports or
 * rebinds them by name. Output-device indices here are one higher than the native ids handed to
 * g.Midi. Playback goes through MidiOutStart, then MidiOutEvent, MidiOutEventLater or
 * MidiOutBankProg, while ResyncPort clears per-port sync state that FlushMidiIn sets again.
 */
using System;
using System.Runtime.InteropServices;
using AsNative;

namespace astudio
{
	public partial class SynthMgr
	{


		///////////////////////////////////////////////////////
		// Vst and synth utilities
		//
		public static int PortOfVst(IVstEffect pvst)
		{
			int iPort;
		
			// Linear search over the active ports; a port matches when its pvst is the same
			// reference. A null argument matches the first port that has no VST, and no match
			// yields -1.
			for (iPort = 0; iPort < m_cPortsOut; ++iPort)
			{
				if (m_rgPortOut[iPort].pvst == pvst)
					break;
			}
			if (iPort >= m_cPortsOut)
				return -1;
			return iPort;
		}

		/// <summary>
		/// Chains the port lookup into ISynthFirstOfPort, so a VST with no port passes -1 through
		/// to that call.
		/// </summary>
		public static int ISynthOfVst(IVstEffect pvst)
		{
			return(ISynthFirstOfPort(PortOfVst(pvst)));
		}

		/// <summary>
		/// Yields null for any index outside 0..m_cPortsOut-1 as well as for ports that carry no
		/// VST.
		/// </summary>
		public static IVstEffect VstOfPort(int iPort)
		{
			return((iPort >= 0 && iPort < m_cPortsOut) ? m_rgPortOut[iPort].pvst : null);
		}


		///////////////////////////////////////////////////////
		// Controlling and playing the synths
		//
        [return: MarshalAs(UnmanagedType.Bool)]
        public static bool UnbindTracksFromPort(int iPort)
		{
			bool	fAnyTrackChanged = false;
			int		iTrack;
		
			LogUtil1.LogEntryCoded(Res.LogPort_UnbindTracksFromPort, iPort);

			// The loop starts just past SeqMgr.g_fHideTrack1 and includes g.Tracks.Count() itself,
			// so track numbers run up to and including the count.
			for (iTrack = SeqMgr.g_fHideTrack1 + 1; iTrack <= g.Tracks.Count(); iTrack++)
			{
				ITrack	trackT;
				int		iPortT = TrkUtil.TrackPort(iTrack);

				// VST bus tracks stay bound even when they report this port; only the other track
				// kinds lose their patch library. The result is true if at least one track was
				// changed.
				if (TrkUtil.TrackKind(iTrack) != TrackKind.kTrackVstBus && iPortT == iPort)
				{
					trackT = g.Tracks[iTrack];
					trackT.PatchLib = null;

					fAnyTrackChanged = true;
				}
			}

			return fAnyTrackChanged;
		}

		/// <summary>
		/// Clears the "synced" state so the next start or flush rebuilds it. A negative iChan
		/// selects all 16 channels (mask 0xFFFF), and a negative iPort selects every port; for
		/// example, iPort 2 with iChan 3 clears only bit 0x0008 of port 2's chanMaskSynced.
		/// </summary>
		public static void ResyncPort(int iPort, int iChan)
		{
			int	iPortThru;
			int	iPortFrom;
			int	maskChan;
			int	i;

			iPortFrom = iPort;
			iPortThru = iPort;
			if (iChan < 0)
				maskChan = 0xFFFF;
			else
				maskChan = 1 << iChan;
			if (iPort < 0)
			{
				iPortFrom = 0;
				iPortThru = m_cPortsOut - 1;
			}
			for (i = iPortFrom; i <= iPortThru; ++i)
			{
				int	flags;
				short	wFlags;
			
				flags = m_rgPortOut[i].flags;
				flags &= ~(int)MidiDeviceFlags.kfPortJustSynced;
				m_rgPortOut[i].flags = flags;
				wFlags = m_rgPortOut[i].chanMaskSynced;
				// The mask is stored as a short; with mask 0xFFFF the AND leaves 0, which clears
				// all 16 channel bits.
				wFlags = (short)(wFlags & ~maskChan);
				m_rgPortOut[i].chanMaskSynced = wFlags;
			}
			m_fSynced = false;
		}

		/// <summary>
		/// Sends a note-off on the current channel and waits up to about 30 ms, pumping UI events,
		/// for the echoed note-off to clear m_fWaitingForEchoedNoteOff. If it arrives in time, the
		/// port is marked kfPortSynced. An out-of-range index or a missing port does nothing.
		/// </summary>
		public static void FlushMidiIn(int iPort)
		{
			MidiOutPort				port;
			int						iChanT;
			int						msTimeout;
			bool					fPortKnownSynched;

			if (iPort >= 0 && iPort < m_cPortsOut)
				port = m_rgPortOut[iPort].port;
			else
				port = null;
			if (port != null)
			{
				m_fWaitingForEchoedNoteOff = true;
				// Feedback elimination is switched off during the test so the echo can come back,
				// and the old setting is remembered so it can be restored afterwards.
				fPortKnownSynched = port.EliminateFeedback != 0;
				port.EliminateFeedback = 0;

				// While a temporary sequence is running, channel 0 is used; otherwise the channel
				// is that of the active track.
				if (SeqMgr.InTempSequence())
					iChanT = 0;
				else
					iChanT = m_iChanActiveTrack;
				if (port != null && iChanT >= 0)
				{
					// The note-off is sent only if output on the port is already started.
					if (port.GetOutStart() != 0)
						port.OutEvent((short)(0x80 | iChanT), 1, 122);
					// Note right before silence to kill last note? (GM shows it's ok)
				}
				else
					ErrMgr.DebugAssertFalseUlc(Res.Err_DebugAssertFalse_null_prt);

				// If TickCount is close to int.MaxValue, adding 30 wraps to a negative number, so
				// the test below fails and the wait is skipped entirely.
				msTimeout = System.Environment.TickCount + 30;
				if (System.Environment.TickCount < msTimeout)
				{
					while (m_fWaitingForEchoedNoteOff)
					{
						// Inside the loop only MyDoEvents runs, so the wait ends early only if the
						// flag is cleared while events are being pumped.
						PageMgr.MyDoEvents();
						if (System.Environment.TickCount >= msTimeout)
							break;
					}
				}
				// Restores the feedback setting that was saved before the test note was sent.
				port.EliminateFeedback = (sbyte)(fPortKnownSynched ? 1 : 0);
				// If the flag was cleared, the echo arrived, which counts as proof that the port
				// is synced; a timeout leaves the port flags unchanged.
				if (!m_fWaitingForEchoedNoteOff)
					SetPortFlag(iPort, MidiDeviceFlags.kfPortSynced, true);
				m_fWaitingForEchoedNoteOff = false;
			}
		}

        /// <summary>
        /// Reports false for an index out of range or a slot with no port object; otherwise it asks
        /// the port whether output is started.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Bool)]
        public static bool IsMidiOutStarted(int iPort)
		{
			if (iPort >= 0 && iPort < m_cPortsOut)
			{
				if (m_rgPortOut[iPort].port == null)
					return false;
				return(m_rgPortOut[iPort].port.GetOutStart() != 0);
			}
			else
				return false;
		}

		/// <summary>
		/// Returns an HRESULT-style int, where 0 means started. iPort is used as an index with no
		/// range check, so the caller must pass a valid slot. A null port yields the same error
		/// code as a device that cannot be used.
		/// </summary>
		public static int HrMidiOutStart(int iPort)
		{
			MidiOutPort	port = m_rgPortOut[iPort].port;
			int			hr;
		
			if (port == null)
				return unchecked((int)0x80041015);
			if (Profile.IsLoggingActive())
				LogUtil1.LogEntryCoded(Res.LogPort_HrMidiOutStart, iPort);
			// GetDevIdOut() + 1 >= 0 accepts any native id of -1 or higher.
			if (m_cPortsOut > 0 && port.GetDevIdOut() + 1 >= 0)
			{
				// Each enabled debug flag adds one conflict check: MIDI input already started,
				// wave out open, wave in open, or a port that uses the mapper (native id -1). Any
				// conflict returns early, before output is started.
				if (Profile.TestFlag(DebugFlags.kfFEnableMidiInWithSynthAndRewire |
						DebugFlags.kfFEnableWaveOutWithSynthAndRewire |
						DebugFlags.kfFEnableWaveInWithSynthAndRewire |
						DebugFlags.kfFEnableMapperWithSynthAndRewire))
				{
                    if (Profile.TestFlag(DebugFlags.kfFEnableMidiInWithSynthAndRewire) &&
						MidiInStarted())
					{
						return unchecked((int)0x8004101E);
					}
					if (Profile.TestFlag(DebugFlags.kfFEnableWaveOutWithSynthAndRewire) &&
						Wvm.IsOpenToWaveOut())
					{
						return unchecked((int)0x8004101E);
					}
					if (Profile.TestFlag(DebugFlags.kfFEnableWaveInWithSynthAndRewire) &&
						Wvm.IsWaveInOpen())
					{
						return unchecked((int)0x8004101E);
					}
					if (Profile.TestFlag(DebugFlags.kfFEnableMapperWithSynthAndRewire) &&
						port.GetDevIdOut() == -1)
					{
						return unchecked((int)0x8004100E);
					}
				}
				// A stopped internal or external MIDI port has all its channels resynced before it
				// starts, so later sync checks start from a clean mask.
				if (port.GetOutStart() == 0 && PortIsIntOrExtMidiPort(iPort))
					ResyncPort(iPort, -1);
				hr = port.SetOutStart((sbyte)1);
				if (Profile.IsLoggingActive() && hr != 0)
					LogUtil1.LogEntryCoded(Res.LogAPI_hr2_iPort, Res.MsgErr_HResultNamed, hr, iPort);
				return hr;
			}
			else
				return unchecked((int)0x80041015);
		}

        /// <summary>
        /// A boolean wrapper around HrMidiOutStart that also reports failures to the user. Like
        /// HrMidiOutStart, it indexes m_rgPortOut without a range check.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Bool)]
        public static bool MidiOutStart(int iPort)
		{
			int		hr;

			if (m_rgPortOut[iPort].port == null)
				return false;

			// While the sequencer is starting or about to start, ports flagged
			// kfPortFDisableSeqPlayback are refused without any message.
			if (AudSubsys.State() == AudSubsys.kiStateSeqStart || AudSubsys.StateChangingTo() == AudSubsys.kiStateSeqStart)
			{
				if (GetPortFlag(iPort, MidiDeviceFlags.kfPortFDisableSeqPlayback))
					return false;
			}

			hr = HrMidiOutStart(iPort);
			if (hr == Misc.S_OK)
				return true;
            if ((hr == AsCore.Misc.AS_E_ASIO_IN_USE_BY_ANOTHER_PROGRAM) &&
                    ((AudSubsys.State() == AudSubsys.kiStateSeqStart) ||
                    (AudSubsys.StateChangingTo() == AudSubsys.kiStateSeqStart)))
                hr = unchecked((int)0x8004101E);  // playback, not manual start/stop, so warn msg 
			// The warning appears only once per port. Setting kfPortJustBumped silences later
			// failures until that flag is cleared somewhere else, and ports flagged
			// kfPortFBypassPlayback are never warned about.
			if ((m_rgPortOut[iPort].flags &
					(int)(MidiDeviceFlags.kfPortJustBumped |
					MidiDeviceFlags.kfPortFBypassPlayback)) == 0)
			{
				SetPortFlag(iPort, MidiDeviceFlags.kfPortJustBumped, true);
				// Device-in-use results, including the remapped ASIO case, go to
				// ReportDeviceInUse; every other code is turned into text and shown as a
				// port-disabled warning.
				if (hr != unchecked((int)0x8004101E) &&
						hr != Misc.AS_HRESULT_FROM_WIN32_DEVICE_IN_USE)
				{
					string szError;
					szError = ErrMgr.MsgOfHresult(hr);
					ErrMgr.MsgWarning2(Res.MsgWarn_hr_PortDisabled, PortName(iPort), szError);
				}
				else
					ReportDeviceInUse(DeviceType.kDtMidiOutDevice, PortName(iPort));
			}
			return false;
		}

		/// <summary>
		/// Ignores invalid indices and empty slots without any error; otherwise it tells the port
		/// to stop output.
		/// </summary>
		public static void MidiOutStop(int iPort)
		{
			if (iPort >= 0 && iPort < m_cPortsOut && m_cPortsOut > 0 &&
					m_rgPortOut[iPort].port != null)
			{
				if (Profile.IsLoggingActive())
					LogUtil1.LogEntryCoded(Res.LogPort_MidiOutStop, iPort);
				m_rgPortOut[iPort].port.SetOutStart((sbyte)0);
			}
		}

		/// <summary>
		/// evkind packs the status in its high byte and, for control changes, the controller number
		/// in its low byte. For example, evkind 0xB020 on channel 5 sends status 0xB5 with data1
		/// 0x20 and data2 iParm2, whatever iParm1 was. A negative iParm1 only raises a debug
		/// assert, and nothing is sent.
		/// </summary>
		public static void MidiOutEvent(int iPort, int evkind, int iChan, int iParm1, int iParm2, int msecDelayAfter)
		{
			MidiOutPort	port;
			int			evType;
		
			if (iParm1 < 0)
				ErrMgr.DebugAssertFalseUlc(Res.Err_DebugAssertFalse_dn_error);
			else
			{
				port = m_rgPortOut[iPort].port;
				if (port != null && iChan >= 0)
				{
					if (port.GetOutStart() != 0)
					{
						// Below 0xF0 the low nibble of the status is dropped, so the channel comes
						// only from iChan; statuses of 0xF0 and above are kept as they are.
						evType = evkind >> 8;
						if (evType < 0xF0)
							evType &= 0xF0;
						// 0xB0 is a MIDI control change, so the controller number is taken from
						// evkind rather than from iParm1.
						if (evType == 0xB0)
							iParm1 = evkind & 0xFF;
						port.OutEvent((short)(evType | iChan), (short)iParm1, (short)iParm2);
						// send a certain number of msec after sending midi event
						if (msecDelayAfter > 0)
							PageMgr.WaitIgnoreEvents(msecDelayAfter);
					}
				}
				else
					ErrMgr.DebugAssertFalseUlc(Res.Err_DebugAssertFalse_null_prt);
			}
		}

		/// <summary>
		/// Hands the event to the port's delayed-send queue instead of sending it now. It does
		/// nothing if the channel is negative or the port has not started. An evkind of -1 is
		/// passed through as status -1.
		/// </summary>
		public static void MidiOutEventLater(int iPort, int msecDelayBefore, int evkind, int iChan, int iParm1, int iParm2)
		{
			int hr;
            int evType;
		
			if (iChan >= 0 && IsMidiOutStarted(iPort))
			{
				if (evkind == -1)
					evType = -1;
				else
				{
					// The shift happens before the mask, so the high byte's low nibble is cleared
					// and then replaced by the channel.
					evType = evkind >> 8 & 0xF0;
					if (evType == 0xB0)
						iParm1 = evkind & 0xFF;
					evType = evType | iChan;
				}
				hr = m_rgPortOut[iPort].port.OutEventLater(msecDelayBefore, (short)evType, (short)iParm1, (short)iParm2);
			
				// When the queue reports either of these two errors, the port is reset and started
				// again; the event that failed is not sent a second time.
				if (hr == Misc.AS_E_MM_WINDOW_NOT_OPEN || ErrMgr.IsHresultOutOfMemory(hr))
				{
					PortReset(iPort);
					m_rgPortOut[iPort].port.SetOutStart((sbyte)1);
				}
			}
		}

		/// <summary>
		/// Sends a bank select followed by a program change, with the low 7 bits of iBankProg as
		/// the program and the bank worked out by SynthBankNumOfBankProg. An iBankProg of -1 or an
		/// invalid port does nothing. iPortStop works in both directions: if it is -1 and this call
		/// had to start the port, it is set to iPort so the caller knows to stop that port later.
		/// </summary>
		public static void MidiOutBankProg(int iPort, int iChan, int iBankProg, int msecDelay, ref int iPortStop)
		{
			int		bankSelMethod;
			int		iBankOnePort;
			int		iBank;
			int		iBankLS, iBankMS;
			int		iProg;
		
			if (iBankProg != -1 && iPort >= 0 && iPort < m_cPortsOut)
			{
				iBankOnePort = ISynthFirstOfPort(iPort);
				bankSelMethod = m_rgSynthInst[iBankOnePort].synth.BankSelMethod;
				if (iPortStop == -1 && !IsMidiOutStarted(iPort))
				{
					if (MidiOutStart(iPort) == false)	// Start if not start already
						return;
					iPortStop = iPort;		// Control will stop port
				}
				if (IsMidiOutStarted(iPort))
				{
					iBank = SynthBankNumOfBankProg(iBankOnePort, iBankProg);
					// Splits the bank into two 7-bit halves; for example, bank 130 gives MSB 1 and
					// LSB 2.
					iBankMS = iBank >> 7;
					iBankLS = iBank & 0x7F;
					LogUtil1.LogEntryCoded(139, 17001, iPort, bankSelMethod, iBank, iBankMS, iBankLS);
					// if 1. if same byte sent as both coarse bank select types, xtra note off generated?
					//		Just don't send that byte.
					//    2. program change events have separate parm bytes and no status byte
					//		(2nd optional parm complicates sending program change event through port.OutEvent)
					if (bankSelMethod == 0)
						MidiOutEvent(iPort,0xB000,iChan,0,iBankMS,0);
					// Method 0 sends controller 0 (MSB) followed by controller 32 (LSB), method 2
					// sends only controller 32, method 1 sends the LSB value on controller 0, and
					// method 3 sends a program change numbered LSB+100. Any other method sends no
					// bank select at all.
					if (bankSelMethod == 0 || bankSelMethod == 2)
						MidiOutEvent(iPort,0xB020,iChan,0x20,iBankLS,0);
					switch (bankSelMethod)
					{
						case 1:
							MidiOutEvent(iPort,0xB000,iChan,0,iBankLS,0);
							break;
						case 3:
							MidiOutEvent(iPort,0xC000,iChan,iBankLS + 100,0,0);
							break;
					}
				
					// Do this after any portstart in order to finish out the
					// Port synch event.
					iProg = iBankProg & 0x7F;
					// With a delay, the program change goes through the port's delayed-send queue,
					// while the bank selects above have already been sent immediately.
					if (msecDelay == 0)
						MidiOutEvent(iPort,0xC000,iChan,iProg,0,0);
					else
						MidiOutEventLater(iPort, msecDelay, 0xC000,iChan,iProg,0);
				}
			}
		}

        /// <summary>
        /// Always returns true. The dialog appears only while the sequencer is starting or about to
        /// start; at any other time the method returns at once.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Bool)]
        public static bool ReportAsioPortConflict(int iPort, int iTrack)
		{
            if (AudSubsys.State() != AudSubsys.kiStateSeqStart && AudSubsys.StateChangingTo() != AudSubsys.kiStateSeqStart)
                return true;

		    DlgMsg		msgAssignHwDev;
		    int			iMsgRet;

            string sz1 = "Track \"" + TrkUtil.TrackName(iTrack);
            sz1 += "\" is assigned to \"";
            sz1 += PortName(iPort);
            sz1 += "\", which has been disabled\r\nbecause it appears to conflict with ASIO drivers.";
		    msgAssignHwDev = new DlgMsg();
		    msgAssignHwDev.AddText(sz1);

            msgAssignHwDev.AddButton("Disable the track");
            msgAssignHwDev.AddButton("Re-enable the MIDI-out device");
		    msgAssignHwDev.AddButton("Disable ASIO audio");
		    msgAssignHwDev.AddButton("Assign track to another synthesizer or VST-Instrument");

		    iMsgRet = (int)msgAssignHwDev.ShowFormCentered();
            // Result 10 disables the track and redraws the mixer, 11 clears the bypass flag and
            // reruns the duplex test, and 12 sets the audio subsystem to idle. Any other result,
            // including a closed dialog, opens the track's synth and bank/program prompt.
            if (iMsgRet == 10)
            {
                TrkUtil.SetTrackUiEnabled(iTrack, false);
                Core.InvalidateMixrPict();
            }
            else if (iMsgRet == 11)
            {
                SetPortFlag(iPort, MidiDeviceFlags.kfPortFBypassPlayback, false);
                DuplexTest(0x100000);
            }
            else if (iMsgRet == 12)
                AudSubsys.SetState(AudSubsys.kiStateSeqIdle, true);
            else
                PromptTrackSynthBankProg(iTrack, -1, -1);
            return true;
		}

		////////////////////////////////////////////////////
		// AudSubsys 
		//
		public static void CountMidiInOutDevs()
		{
			// Counts input devices by asking for names until the first query fails, then creates
			// one MidiInPort for each and loads its saved properties. Output devices are counted
			// the same way, and the result is logged.
			int		hr = 0;
			string	szDevName;
			int		iDev;
			string	szOut;
			int		iDevT;

			LogUtil1.LogEntryCoded(139, 35733);

			// The kfFNoMidiIn debug flag breaks out on the first pass, which leaves the input
			// count at 0 and creates no input ports.
			for (m_cMidiInDevices = 0; ; m_cMidiInDevices = m_cMidiInDevices + 1)	// Count them
			{
				iDev = m_cMidiInDevices;
				szDevName = "";
				if (Profile.TestFlag(DebugFlags.kfFNoMidiIn))
					break;
				hr = g.Midi.DevPropInStr((short)iDev, (short)midiDeviceProp.kiDevOut_NAME, out szDevName);
				if (hr != Misc.S_OK)	// Past the end?
					break;
			}
			// Get DevCaps of each device; MIDI port has to discover this
			if (m_cMidiInDevices > 0)
			{
				m_rgPortIn = new MidiInPort[m_cMidiInDevices];
				for (int i = 0; i < m_cMidiInDevices; i++)
				{
					m_rgPortIn[i] = g.Midi.GetMidiInPort(out hr);
					// Saved properties are loaded only for a port whose device id was accepted.
					hr = m_rgPortIn[i].SetDevIdIn((short)i);
					if (hr == 0)
						RegUtilAs1.LoadMidiInDevProps(i, i);
				}
			}	
		
			// Count MIDI devices
			m_cNonMapperMidiOutDevices = 0;
			// Output slot n queries native id n-1, so slot 0 probes id -1. Counting stops at the
			// first slot whose name query fails, and the kfFNoMidiOut flag forces that failure on
			// the first pass, which leaves the count at 0.
			for (m_cMidiOutDevices = 0; ; m_cMidiOutDevices = m_cMidiOutDevices + 1)
			{
				int iDevMinus1 = m_cMidiOutDevices;
				hr = Misc.S_OK;
				if (Profile.TestFlag(DebugFlags.kfFNoMidiOut))
					hr = unchecked((int)0x80041015);
				else if (iDevMinus1 < 0)
					szOut = PageMgr.g_szNone;
				else
					hr = g.Midi.DevPropOutStr((short)(iDevMinus1 - 1), (short)midiDeviceProp.kiDevOut_NAME, out szOut);
				if (hr != Misc.S_OK)
					break;
				iDevT = m_cMidiOutDevices;
				// Mapper devices count toward m_cMidiOutDevices but not toward
				// m_cNonMapperMidiOutDevices.
				if (!MidiDeviceIsMapper(iDevT))
				{
					m_cNonMapperMidiOutDevices = m_cNonMapperMidiOutDevices + 1;
				}
			}
			LogUtil1.LogEntryCoded(139, 31733,
					m_cMidiOutDevices, m_cNonMapperMidiOutDevices, m_cMidiInDevices);
		}

		/// <summary>
		/// With fOnlyDisconnectedDevs false, every output port is removed. With it true, only
		/// hardware ports are rebound or removed, and ports whose iDevMidiOut is -1, such as VST
		/// and ReWire ports, are kept. In both cases all input ports are stopped and released, and
		/// both device counts end at 0.
		/// </summary>
		public static void CloseMidiInOutDevs([MarshalAs(UnmanagedType.Bool)]
			bool fOnlyDisconnectedDevs)
		{
			int		i;
			string  szOutDevName;

			for (i = m_cPortsOut - 1; i >= 0; i--)
			{
				if (fOnlyDisconnectedDevs)
				{
					if (m_rgPortOut[i].iDevMidiOut != -1)
					{
						int iDevFound = -1;

						szOutDevName = m_rgPortOut[i].strDevName;
						// A device is matched by its stored unique name rather than by index, so a
						// device that moved to a new index is rebound to that index instead of
						// being dropped.
						for (int iDev = 0; iDev < m_cMidiOutDevices; iDev++)
						{
							string szDev = MidiNameOutUnique(iDev);
							if (AsBase.StrUtl.StrEqualInvCulture(szOutDevName, szDev))
							{
								iDevFound = iDev;
								break;
							}
						}
						if (iDevFound != -1)
							m_rgPortOut[i].iDevMidiOut = (short)iDevFound;
						else
							RemovePort(i, true);
						RegUtilAs1.LoadMidiOutPortProps(i); // Set name, channel, bank, prog
					}
				}
				else
					RemovePort(i, true);
			}
			// The output counts are cleared here, so CountMidiInOutDevs must run again before
			// PortAdd1 will accept a hardware device index.
			m_cMidiOutDevices = 0;
			m_cNonMapperMidiOutDevices = 0;

			if (m_rgPortIn != null)
			{
				for (i = 0; i < m_cMidiInDevices; i++)
				{
					if (m_rgPortIn[i] != null)
					{
						// Each input port is stopped before its COM object is released, and its
						// table slot is set to null.
						m_rgPortIn[i].SetInStart((sbyte)0);
						PageMgr.ReleaseComObject(m_rgPortIn[i]);
						m_rgPortIn[i] = null;
					}
				}
				m_rgPortIn = null;
			}
			m_cMidiInDevices = 0;
		}
		
		////////////////////////////////////////////////////////
		// MidiPortInOut services
		//
        [return: MarshalAs(UnmanagedType.Bool)]
        public static bool PortAdd(int iDevMidiOut)
		{
			// Returns true when PortAdd1 produced a port and false when it gave -1; no slot is
			// reused.
			return(PortAdd1(iDevMidiOut, null, -1, false) != -1);
		}

		/// <summary>
		/// Adds a port the same way as PortAdd, but then blocks sequencer playback on it if the
		/// device might conflict with ASIO or DirectX. The port index, or -1, is returned either
		/// way.
		/// </summary>
		public static int PortAdd1stTime(int iDevMidiOut)
		{
			int		iPort;

			iPort = PortAdd1(iDevMidiOut, null, -1, false);
			// Disable output port at startup if it conflicts with WDM audio
			// It can cause problems, crashes, or whatever
			if (MightMidiOutDevConflictWithAsioOrDirectX(iDevMidiOut))
				SetPortFlag(iPort, MidiDeviceFlags.kfPortFDisableSeqPlayback, true);
			return iPort;
		}

		/// <summary>
		/// Creates an output port in a free or new slot of m_rgPortOut and binds it to exactly one
		/// source: the VST if pvst is given, otherwise the ReWire bus if iRewireDevBus is not -1,
		/// otherwise hardware device iDevMidiOut. It resets the slot's state, loads saved
		/// properties, derives the kind flags and runs DuplexTest(0). It returns the slot index, or
		/// -1 on any early exit.
		/// </summary>
		public static int PortAdd1(int iDevMidiOut, IVstEffect pvst, int iRewireDevBus,
			[MarshalAs(UnmanagedType.Bool)]bool fReusePort0)
		{
			int		iPort;
			int		iPortT;
			int		flags;
			int		iChan;
			int		i;
			int		iDevT;
			string	strDevName;
			bool	fPortWasLast;
			bool	fTurnOnStartup_LocalCtrl;
			Profile.FuncEnter(Res.FuncEnter_PortAdd, iDevMidiOut, iRewireDevBus);

			iPort = -1;
		
			// Without a MIDI manager handler, only the first port may exist unless fReusePort0 is
			// set.
			if (!fReusePort0 && AddinMgr.g_handlerMidiMgr == null && m_cPortsOut > 0)
			{
				// MIDI input can't close ports, so we need to make sure.
				Profile.FuncExit(Res.FuncEnter_PortAdd);
				return iPort;
			}
		
			if (m_rgPortOut == null)
			{
				Profile.FuncExit(Res.FuncEnter_PortAdd);
				return iPort;
			}

			// A hardware index is only valid within 0..m_cMidiOutDevices-1, so a VST or ReWire
			// request is needed whenever the index is out of range.
			if ((iDevMidiOut < 0 || iDevMidiOut >= m_cMidiOutDevices) && pvst == null && iRewireDevBus == -1)
			{
				ErrMgr.DebugAssertFalseUlc(Res.Err_DebugAssertFalse_PortReuse);
				Profile.FuncExit(Res.FuncEnter_PortAdd);
				return iPort;
			}
			iPortT = 0;
			// Slot 0 is taken directly when fReusePort0 is set. Otherwise the first slot with
			// neither a device nor a VST is reused, but a ReWire request never reuses a slot.
			if (!fReusePort0)
			{
				iPortT = 0;
				if (0 < m_cPortsOut)
				{
					do
					{
						if ((m_rgPortOut[iPortT].iDevMidiOut == -1) && (m_rgPortOut[iPortT].pvst == null) && (iRewireDevBus == -1))
							break;
						iPortT++;
					
						if (iPortT >= m_cPortsOut)
							break;
					}
					while (true);
				}
			}
			// No free slot was found, so the count grows by one and the new slot is at the old
			// count.
			if (iPortT >= m_cPortsOut)		// Not reusing a port; need another
			{
				m_cPortsOut++;
				// The array grows by ten slots when the count reaches its upper bound; for
				// example, a length of 10 (upper bound 9) and a count that reaches 9 resizes the
				// array to 19.
				if (m_cPortsOut >= m_rgPortOut.GetUpperBound(0))
					// grow portOut array by 10 ports every time it runs out of room
					Array.Resize<MidiOutPortType>(ref m_rgPortOut, m_cPortsOut + 10);
			}
			if (m_rgPortOut[iPortT].port != null)
			{
				PageMgr.ReleaseComObject(m_rgPortOut[iPortT].port);
				m_rgPortOut[iPortT].port = null;
			}
			// All 16 channels start with bank/program -1, and flags and sync masks are cleared, so
			// nothing left over from an earlier occupant of the slot survives.
			m_rgPortOut[iPortT].rgChanBankProg = new int[16];
			for (i = 0; i < 16; i++)
				m_rgPortOut[iPortT].rgChanBankProg[i] = -1;
		
			m_rgPortOut[iPortT].flags = 0;
			m_rgPortOut[iPortT].chanMaskSynced = 0;

			int hrFromAddPort = 0;
            if (pvst != null)
            {
                LogUtil1.LogEntryCoded(Res.LogPort_CreateVstInstrPort);
                DXUtil.LogVst(pvst, true, 1, true);
                m_rgPortOut[iPortT].port = g.Midi.GetMidiOutPortForVSTi((VstEffect)pvst, out hrFromAddPort);
                pvst.InitVsti();
            }
			else if (iRewireDevBus != -1)
			{
				LogUtil1.LogEntryCoded(Res.LogPort_CreateRewirePort);
				m_rgPortOut[iPortT].port = g.Midi.GetMidiOutPortForRewire(iRewireDevBus, out hrFromAddPort);
			}
			else
			{
				m_rgPortOut[iPortT].port = g.Midi.GetMidiOutPortForDev((short)(iDevMidiOut - 1), out hrFromAddPort);
			}
			// If creating the native port fails, the message is shown, the slot is removed and -1
			// is returned.
			if (ErrMgr.MsgIfHresult(hrFromAddPort))
			{
				RemovePort(iPortT, false);
				Profile.FuncExit(Res.FuncEnter_PortAdd);
				return iPort;
			}
			// iDevMidiOut is set to -1 first, so the comparison below always differs for a
			// hardware index and the device gets bound. VST and ReWire ports keep -1.
			m_rgPortOut[iPortT].iDevMidiOut = -1;
			m_rgPortOut[iPortT].iPortChain = -1;
			m_rgPortOut[iPortT].maskLocalControlOnKnown = 0;
			m_rgPortOut[iPortT].pvst = pvst;
			m_rgPortOut[iPortT].iDevBusRewire = iRewireDevBus;
			strDevName = "";
			fPortWasLast = false;
			if (iDevMidiOut >= 0)
			{
				// While the unique name is built, the newly added last slot is hidden from the
				// count, so its own empty name is not compared against; the count is restored
				// right afterwards.
				fPortWasLast = iPortT == m_cPortsOut - 1;
				if (fPortWasLast)
					m_cPortsOut--;
				strDevName = MidiNameOutUnique(iDevMidiOut);
				if (fPortWasLast)
					m_cPortsOut++;
				LogUtil1.LogEntryCoded(Res.LogPort_BindDevice, iPortT, iDevMidiOut,
						strDevName);
				// A port object that already exists is pointed at the native device with
				// SetDevIdOut, and a new one is created only if none exists.
				if (m_rgPortOut[iPortT].iDevMidiOut != iDevMidiOut)
				{
					if (m_rgPortOut[iPortT].port == null)
					{
						m_rgPortOut[iPortT].port = g.Midi.GetMidiOutPortForDev((short)(iDevMidiOut - 1), out iChan);
					}
					else
					{
						m_rgPortOut[iPortT].port.SetDevIdOut((short)(iDevMidiOut - 1));
					}
					m_rgPortOut[iPortT].iDevMidiOut = (short)iDevMidiOut;
				}
			}
			m_rgPortOut[iPortT].strDevName = strDevName;
			if (pvst != null)
				pvst.SetMidiOutPort(m_rgPortOut[iPortT].port);
			RegUtilAs1.LoadMidiOutPortProps(iPortT); // Set channel, bank, prog

			flags = m_rgPortOut[iPortT].flags;
			if (MidiDeviceIsMapper(iDevMidiOut))
				flags |= (int)MidiDeviceFlags.kfPortIsWaveMapper;
			if (iPortT >= 0 && iPortT < m_cPortsOut)
				iDevT = m_rgPortOut[iPortT].iDevMidiOut;
			else
				iDevT = -1;
			// Synth-technology devices are marked either as soundfont devices or as the Microsoft
			// synth.
			if (DevTechnology(iDevT) == midiDeviceTechnology.kkMidiDevOut_SYNTH)
			{
				if (SFontUtil.IsSfontDev(iDevMidiOut))
					flags |= (int)MidiDeviceFlags.kfPortIsSfontDev;
				else
					flags |= (int)MidiDeviceFlags.kfPortIsMicrosoftSynth;
			}
			else if (DevTechnology(iDevT) == 1)	// MOD_MIDIPORT: an external MIDI device's port (PortIsExtMidi)
				flags |= 2;
			if (flags != m_rgPortOut[iPortT].flags)
				SetPortFlags(iPortT, flags);

			fTurnOnStartup_LocalCtrl = false;
			// For ports that are not internal synths, bit 6 of the port flags turns on feedback
			// elimination; internal synths always start with it off.
			if (!PortIsInternalSynth(iPortT) && iPortT >= 0 && iPortT < m_cPortsOut)
			{
				byte byFlags = (byte)((uint)(m_rgPortOut[iPortT].flags >> 6) & 0x01);
				if (byFlags != 0)
					fTurnOnStartup_LocalCtrl = true;
			}
			m_rgPortOut[iPortT].port.EliminateFeedback = (sbyte)(fTurnOnStartup_LocalCtrl ? 1 : 0);

			// The duplex test reruns after each new port, so its state includes this port.
			DuplexTest(0);
			iPort = iPortT;
		
			Profile.FuncExit(Res.FuncEnter_PortAdd);
			return iPort;
		}

        /// <summary>
        /// A negative index skips the technology query and falls through to the wave-mapper test,
        /// which returns false for it. A failed technology query returns false at once.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Bool)]
        public static bool MidiDeviceIsMapper(int iDevMidiOut)
		{
			if (iDevMidiOut >= 0)
			{
				int		iOutTech;

				if (g.Midi.DevPropOutInt((short)(iDevMidiOut - 1),
							(short)midiDeviceProp.kiDevOut_TECHNOLOGY, out iOutTech) != 0)
				{
					return false;
				}
				if (iOutTech == (int)midiDeviceTechnology.kkMidiDevOut_MAPPER)
				{
					return true;
				}
			}
			if (MidiDeviceIsWaveMapper(iDevMidiOut))
				return true;
			return false;
		}

		////////////////////////////////////////////////////
		// Using Waveout-MIDI to get the Microsoft MIDI mapper
		//
        [return: MarshalAs(UnmanagedType.Bool)]
        public static bool MidiDeviceIsWaveMapper(int iDevMidiOut)
		{
			// A device counts as the wave mapper when its native type is wave and its subtype is
			// the wave mapper; only the first of the two queries is checked for failure.
			if (iDevMidiOut >= 0)
			{
				int		iOut = iDevMidiOut - 1;
				int		iType;
				int		hr;

				if (g.Midi.DevPropOutInt((short)iOut,
							(short)midiDeviceProp.kiDevOut_TYPE, out iType) == 0
						&& iType == (int)midiDeviceType.kkMidiDevOut_WAVE)
				{
					g.Midi.DevPropOutInt((short)iOut,
						(short)midiDeviceProp.kiDevOut_SUBTYPE, out hr);
					if (hr == (int)midiDeviceTechnology.kkMidiDevOut_WAVEMAPPER)
						return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Makes a device name unique among the ports of other devices by adding "-A", "-B" and so
        /// on. For example, if "Synth" and "Synth-A" are both taken by other devices, the result is
        /// "Synth-B". Ports bound to the same device are ignored, and a negative index returns the
        /// base name unchanged.
        /// </summary>
        public static string MidiNameOutUnique(int iDevMidiOut)
		{
			int						iPort;
			string					szName;

			szName = MidiNameOut(iDevMidiOut);
			if (iDevMidiOut >= 0)
			{
				string				strHyphen;
				char				chAlpha;
			
				chAlpha = 'A';
				strHyphen = "";
				while (true)
				{
					// while names are the same, back off the name by appending hyphen and letter
					for (iPort = 0; iPort < m_cPortsOut; iPort++)
					{
						int	iDevT;
					
						if (iPort >= 0 && iPort < m_cPortsOut)
							iDevT = m_rgPortOut[iPort].iDevMidiOut;
						else
							iDevT = -1;
						// Leave out if same device (device can't conflict)
						if (iDevMidiOut != iDevT
							&& PortName(iPort) == szName + strHyphen)
						{
							break;
						}
					}
					if (iPort >= m_cPortsOut)
						break;
					// The suffix is replaced, not added to, so each round tests the base name with
					// the next letter.
					strHyphen = "-" + new string(chAlpha, 1);
					chAlpha = (char)(chAlpha + 1);
				}
				szName = szName + strHyphen;
			}
			return szName;
		}

		/// <summary>
		/// Returns the first port bound to the index, or -1. Passing -1 matches the first port with
		/// no hardware device, such as a VST or ReWire port.
		/// </summary>
		public static int PortOfDevice(int iDevMidiOut)
		{
			int		iPort;
		
			for (iPort = 0; iPort < m_cPortsOut; iPort++)
			{
				if (m_rgPortOut[iPort].iDevMidiOut == iDevMidiOut)
					return iPort;
			}
			return -1;
		}

		public static int GetDefaultMidiDevIdIn()
		{
			return m_iDevMidiInDefault;
		}

		public static void SetDefaultMidiDevIdIn(int iDevMidiIn)
		{
			Profile.FuncEnter(Res.FuncEnter_SetDefaultMidiDevIdIn, iDevMidiIn);

			// Might not only be named "MIDI In", but also include an option like "No Device"
			if (iDevMidiIn != -2)
				m_iDevMidiInDefault = iDevMidiIn;
			// The MIDI handler is marked invalid even when -2 leaves the stored default unchanged.
			m_fInvalidateMidiHandler = true;

			Profile.FuncExit(Res.FuncEnter_SetDefaultMidiDevIdIn);
		}

		///////////////////////////////////////////////////////
		// MIDI-in functions
		//
		public static int GetMidiInSyncMaster()
		{
			int iDev;

			// Returns the first input device that carries the restart-master flag, or -1 when none
			// does.
			for (iDev = 0; iDev < m_cMidiInDevices; iDev++)
			{
				if ((GetDevInFlags(iDev) & (int)MidiInFlags.kfInDevRestartMaster) != 0)
					return iDev;
			}
			return -1;
		}

		/// <summary>
		/// Sets the restart-master flag on one device and clears it on all the others, so at most
		/// one master remains. Passing -1 or an index out of range clears it everywhere.
		/// </summary>
		public static void SetMidiInSyncMaster(int iDevMidiIn)
		{
			int iDev;
			int flags;

			for (iDev = 0; iDev < m_cMidiInDevices; iDev++)
			{
				flags = GetDevInFlags(iDev);
				if (iDevMidiIn == iDev)
					flags = flags |	(int)MidiInFlags.kfInDevRestartMaster;
				else
					flags = flags & ~(int)MidiInFlags.kfInDevRestartMaster;
				SetDevInFlags(iDev, flags);
			}
		}

		//! Get flags field of MidiInPort.
		public static int GetDevInFlags(int iDevMidiIn)
		{
			int flags = 0;
		
			// Returns 0 for an index out of range, a missing table or an empty slot.
			if (iDevMidiIn >= 0 && iDevMidiIn < m_cMidiInDevices && m_rgPortIn != null && m_rgPortIn[iDevMidiIn] != null)
				flags = m_rgPortIn[iDevMidiIn].Flags;
			return flags;
		}

		//! Set flags of MidiInPort.
		public static	void SetDevInFlags(int iDevMidiIn, int flags)
		{
			// Flags are written and saved only when the value actually changes, so repeated calls
			// with the same value do no save.
			if (iDevMidiIn >= 0 && iDevMidiIn < m_cMidiInDevices && m_rgPortIn != null
				&& m_rgPortIn[iDevMidiIn].Flags != flags)
			{
				m_rgPortIn[iDevMidiIn].Flags = flags;
				RegUtilAs1.SaveMidiInDevProps(iDevMidiIn);
			}
		}

		//! Set flags of MidiInPort.
        public static void SetMidiDevIdInEnabled(int iDevMidiIn, [MarshalAs(UnmanagedType.Bool)]bool fEnable)
		{
			// Set flags for an input port
			if (iDevMidiIn >= 0 && iDevMidiIn < m_cMidiInDevices && m_rgPortIn != null)
			{
				int	flags;

				// Adds or removes kfInDevIn by reading the flags and writing them back through
				// SetDevInFlags, so the change is saved.
				flags = SynthMgr.GetDevInFlags(iDevMidiIn);
				if (fEnable)
					flags |= (int)MidiInFlags.kfInDevIn;
				else
					flags &= ~(int)MidiInFlags.kfInDevIn;
				SynthMgr.SetDevInFlags(iDevMidiIn, flags);

				LogUtil1.LogEntryCoded(139, 1001,
						iDevMidiIn, m_iDevMidiInDefault);

				// Change MIDI-in service to listen or not to listen on port
				m_fInvalidateMidiHandler = true;
				// Refreshes the default handler right away, so the change takes effect on the
				// MIDI-in service without waiting for the next update.
				UpdateDefaultMidiHandler();
			}
		}

		//! Get flags of MidiInPort.
        [return: MarshalAs(UnmanagedType.Bool)]
        public static bool IsMidiInDevIdEnabled(int iDevMidiIn)
		{
			if (iDevMidiIn >= 0 && iDevMidiIn < m_cMidiInDevices && m_rgPortIn != null)
			{
				int		flags;

				flags = m_rgPortIn[iDevMidiIn].Flags;
				// Tests bit 1 of the device flags directly.
				return (flags >> 1 & 1) != 0;
			}
			return false;
		}

		////////////////////////////////////////////////////
		// MidiOutPort
		//
		//! Get integer property of MIDI devices associated with output MIDI port or -1 or -2 or 0 based on device change sequence; return 0 for success.
		public static int MidiDevPropOutInt(int iDevMidiOut, midiDeviceProp iProp, ref int hr)
		{
			hr = 0;
		
			// A negative index returns 0 with hr 0 and does not query the device. Otherwise the
			// native id is the index minus one.
			if (iDevMidiOut < 0)
				return 0;
			int iFeature;
			hr = g.Midi.DevPropOutInt((short)(iDevMidiOut - 1), (short)iProp, out iFeature);
			return iFeature;
		}

		//! Get string property of MIDI devices associated with output MIDI port or -1 or -2 or 0 based on device change sequence; return 0 for success.
		public static string MidiDevPropOutStr(int iDevMidiOut, midiDeviceProp iProp, ref int hr)
		{
			string szName = null;
		
			hr = Misc.S_OK;
			// Any property other than the name forces the index to -1, so that call returns
			// g_szNone with hr S_OK.
			if (iProp != midiDeviceProp.kiDevOut_NAME)
				iDevMidiOut = -1;
			if (Profile.TestFlag(DebugFlags.kfFNoMidiOut))
			{
				hr = unchecked((int)0x80041015);
				return PageMgr.g_szNone;
			}
			else if (iDevMidiOut < 0)
				return PageMgr.g_szNone;	// Careful to supercede any dev change
			hr = g.Midi.DevPropOutStr((short)(iDevMidiOut - 1), (short)iProp, out szName);
			return szName;
		}

		////////////////////////////////////////////////////
		// MIDI-in devices
		//
		//! Get integer property of MIDI devices corresponding to one MIDI-in port; return 0 for success.
		public static int MidiDevPropInInt(int iDevMidiIn, midiDeviceProp iProp, ref int hr)
		{
			int iFeature = 0;

			// Input devices use their index as the native id with no offset. The kfFNoMidiIn flag
			// returns 0 along with an error hr.
			if (Profile.TestFlag(DebugFlags.kfFNoMidiIn))
				hr = unchecked((int)0x80041015);
			else
				hr = g.Midi.DevPropInInt((short)iDevMidiIn, (short)iProp, out iFeature);
			return iFeature;
		}
		
		//! Get string property of MIDI devices corresponding to one MIDI-in port; return 0 for success.
		public static string MidiDevPropInStr(int iDevMidiIn, midiDeviceProp iProp, ref int hr)
		{
			string szName = "";
		
			// Uses the same rules as the integer version, but the default result is an empty
			// string.
			if (Profile.TestFlag(DebugFlags.kfFNoMidiIn))
				hr = unchecked((int)0x80041015);
			else
				hr = g.Midi.DevPropInStr((short)iDevMidiIn, (short)iProp, out szName);
			return szName;
		}

        /// <summary>
        /// Sets m_fDuplexFreeze and does nothing else; DuplexTestThaw clears it again.
        /// </summary>
        public static void DuplexTestFreeze()
        {
            m_fDuplexFreeze = true;
        }

        public static void DuplexTestThaw()
        {
            m_fDuplexFreeze = false;
            // The duplex test reruns after a thaw unless the sequencer is stopped.
            if (AudSubsys.State() != AudSubsys.kiStateSeqStop)
                DuplexTest(0); // run it again to update its state
        }
    }
}
