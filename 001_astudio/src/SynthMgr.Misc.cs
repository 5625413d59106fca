using System;
using System.IO;
using AsNative;
using System.Diagnostics;
using System.Media; // To use SoundPlayer class
using System.Runtime.InteropServices;
using AsBase;
using System.Windows.Forms;

using IAddins;

namespace astudio
{
public partial class SynthMgr
{
	public struct SynthInstance
	{
		public IAddins.ISynth synth;
		public short iClass;
		public short iPort;
		public short flags;
	}

	public struct SynthClass
	{
		public string strClassname;
		public string progId;
		public short iAddin;
		public short flags;
	}

	public struct MidiOutPortType
	{
		public AsNative.MidiOutPort port;
		public short iDevMidiOut;
		public AsNative.IVstEffect pvst;
		public int iDevBusRewire;
		public int flags;
		public short iPortChain;
		public short chanMaskSynced; // In m_iMidiHandler == MidiHandler_Exc, the ports
		                             // with a bit set here are a port/chan pair for 
		                             // sending notes to this exc port.
		public short maskLocalControlOn; // Bit set means local control was enabled or is enabled.
		public short maskLocalControlOnKnown; // Bit set means maskLocalControlOn knows about this port.

		public short iSrcWave;
		public string strDevName;
		public int[] rgChanBankProg;
	}




	// This is the entry point for processing MIDI input that is routed through the app.  It
	// essentially processes MIDI REMOTE events so that the "Set Macro" options lets you
	// map MIDI remote controls to certain app functions.
	public static bool MidiMacroFilter(int evkind, int iParm1, int iParm2)
	{
		if (m_iMidiHandler == MidiHandlerRemAutomationForExc)
			return false;

		int iMacro;
		for (iMacro = 0; iMacro < MacroMC; iMacro++)
		{
			int evmask = m_rgevmaskMidiMacro[iMacro];
			int value = (evmask & 255);
			if (evmask != 0)
			{
			    if (evkind == EV.NOTE_ON)
				{
				    // A note on matches only masks whose low byte is 0, with the note number
				    // stored above bit 8 (MidiMacroSetEvent).
				    if (value == 0 && (evmask >> 8) == iParm1)
						break;
				}
				else if ((evkind & 0xf000) == MIDICONTROL)
				{
				    // A controller (0xB000 | its number) matches when its number equals the low
				    // byte of the mask, and that byte must be nonzero. If bit 256 is set, a zero
				    // value (iParm2 == 0) does not trigger the macro.
				    if ((evkind & 0x7f) == value && value != 0 && ((evmask & 256) == 0 || iParm2 != 0))
				        break;
				}
			}
		}

		if (iMacro < MacroMC)
		{
			// A macro event is not consumed while the main window is hidden, so it falls through
			// as unhandled.
			if (!g.Core.Visible)
				return false;

			LogUtil1.LogEntryCoded(LOGSYN_MacroRemote, iMacro, evkind, iParm1, iParm2);

		    // The macro has triggered.
			switch (iMacro)
			{
			case MacroRec:   g.Core.TapeBtnClick(3); break;
			case MacroErase: g.Core.TapeBtnClick(2); break;
			case MacroRew:   g.Core.TapeBtnClick(0); break;
			case MacroEraseSong: RecPlay.EraseRecordSong(); break;
			case MacroDelNote: if (TrkStaff.IsEditFormVisible()) TrkStaff.Active().DeleteNoteOrRestAtCursor(false);break;
			case MacroDelEditKey: MDI.DispatchEdit(g.MDI.EditMenu_Delete);break;
			case MacroNextStep: PosMgr.AdvanceOneStep();break;
			case MacroVolumeValue: WOut.SetVolMaster(iParm2); break;
			case MacroPlay: RecPlay.PlayButton(); break;
			case MacroStop: RecPlay.StopButton(); break;
			}

			return true;
		}

		// Either not yet handled by the FilterMidiMacro, or not a predefined funciton.
		if (m_iMidiHandler != MidiHandlerExc)
		{	
			// The MIDI event was either not yet handled by the FilterMidiMacro, or
			// it was not a predefined function.  It may yet be used for automation.
			// Substitute the fake -3 for all VOLUME/PAN wheel events so that the settings are
			// uniform, since we allow loading any of the 128 VOLUME CCs as volume wheel events.
			if (evkind == MIDICONTROL)
				iParm1 = -3;

			return AutomationUtil.OnMidiRemoteAutomation(iParm1, iParm2);
		}
		return false;
	}


	
	public static bool MidiMacroEnabled()
	{
		for (int iMacro = 0; iMacro < MacroMC; iMacro++)
		{
			if (m_rgevmaskMidiMacro[iMacro] != 0)
				return true;
		}
		return false;
	}



	public static bool Us428FaderRealtimeCapture(int iUs428Fader, int iParm2)
	{
		if (m_iMidiHandler == MidiHandlerExc)
		{
			{
				DlgSelControl dlgSelControl = DlgSelControl.Active();
				if (dlgSelControl != null)
					dlgSelControl.HandleMidiEvent(MIDIREMOTE, -RmPort_US428_BASE - iUs428Fader);
			}
			return true;
		}
		else
		{
			int iEvMask = US428.Us428GetFaderAutomation(iUs428Fader);
			if (iEvMask >= 0)
			{
				// We slightly reduce the chance of skipping values when automating so that
				// catch ups are smoother.
				AutomationUtil.AutoWrite(
					iEvMask, DXUtil.VstParamValR4toI4((float)(((float)iParm2) * ((float)(100-0.21)) / 12705.0)), 0);
            	return true;
			}
		}
		return false;
	}




	// The two uses are when ID_UI_DupWaveOut is set and we attempt to play
	// or record MIDI tracks... as well as when ID_UI_DupMidiOut is set and
	// we attempt to play or record audio tracks.
	public static string MsgSoundCardDuplex(int flags)
	{
		string strMsg = "";
		// The mask covers bits 64, 128, 256, 1024 and 2048. Any other flags produce an empty
		// string, which means there is nothing to report.
		if ((flags & (64+128+256+1024+2048)) != 0)
		{
			strMsg = "Your sound card configuration does not support:\r\n";
			string strOr = "  o  ";
		    string strPlaying   = "playing ";
		    string strAudio     = "Audio tracks ";
		    string strRecording = "recording ";
		    string strMIDIand   = "(MIDI) Instrument/Rhythm tracks ";
		    string strWhile     = "while ";
	        string strEchoing   = "\r\n       or echoing MIDI events.\r\n";
		    if ((flags & 64) != 0)
				strMsg += strOr + strPlaying + strMIDIand + strWhile + strRecording + "MIDI tracks" + strEchoing;
		    if ((flags & 256) != 0)
				strMsg += strOr + strPlaying + strMIDIand + strWhile + strPlaying  + strAudio + "\r\n";
			if ((flags & 2048) != 0)
				strMsg += strOr + strPlaying + strMIDIand + strWhile + strRecording + strAudio + "\r\n";
			if ((flags & 1024) != 0)
		      	strMsg += strOr + strPlaying + strAudio + strWhile + strRecording + strMIDIand + strEchoing;
			if ((flags & 0x80) != 0)
		      	strMsg += strOr + strPlaying + strAudio + strWhile + strRecording + strAudio + "\r\n";

			strMsg += "\r\nYou can try to improve this be selecting the menu View / Synthesizers\r\n"
				+     "and then selecting different MIDI / Audio  In / Out ports.";
		}	
		return strMsg;
	}





	public static void ReportFeatureDisabledMidiHalfDuplex(string strFeature)
	{
		if (string.IsNullOrEmpty(strFeature))
		   strFeature = "This feature";
		ErrMgr.MsgWarning1(435, strFeature);
	}

	public static bool UIEnableSwipe
	{
		set
		{
			// Setting to true.  Test if we are respecting DX duplex failures.
			if (value && DuplexTest(DUPLEX_CM_MidiAllowStart))
			{
				ReportFeatureDisabledMidiHalfDuplex("");
				value = false;
			}
			// The registry bit is stored inverted, as "disable", so an absent bit means enabled.
			RegUtilAs.SetRegBitTo(RsB_UIDisableSwipeAndAutoSense, !value);
		}
		get {
			return !RegUtilAs.TestRegBit(RsB_UIDisableSwipeAndAutoSense);
		}
	}



	public static void PromptTrackSynthBankProg(int iTrack, int topDlg, int leftDlg)
	{
		Rtas.CloseTrack();

		int bankProg, iSynth, iChan;
		iSynth   = TrkUtil.TrackSynth(iTrack);
		bankProg = TrkUtil.TrackBankProg(iTrack, false);


		// -1 means no free channel and -2 means a channel or port must be set first. Both abort
		// before the dialog opens.
		iChan = TrkUtil.EnsureTrackHasChan(iTrack, -1);
		if (iChan == -1)
		{
			// Unable to allocate a channel.
			ErrMgr.MsgWarning(ERR_NoFreeChanForInstrument);
			return;
		}

		if (iChan == -2)
		{
			// Unable to allocate a channel.
			ErrMgr.MsgWarning(ERR_SetChanOrPort);
			return;

		}

		if (bankProg < 0 && iSynth != -1 && iChan > -1)
		{
			bankProg = GetSynthChanBankProg(iSynth, iChan);
		}

		int initBankProg = bankProg;
		int initSynth = iSynth;
		// With no known bank/program, non-VSTi synths start the dialog at program 0, while a VSTi
		// keeps the negative value.
		if (bankProg < 0)
		{
			if (!DXUtil.SynthIsVsti(iSynth))
				initBankProg = 0;
		}

		DlgSelInstr dlgSelInstr;
		dlgSelInstr = new DlgSelInstr();
		MDI.SetTopLeftWithinMDI(dlgSelInstr, topDlg, leftDlg);

		int iMapStyle = MapStyleChanAuto;
		// Audio tracks may choose no channel at all.
		if (TrkUtil.TrackKind(iTrack) == TrackKindAudio)
			iMapStyle = MapStyleChanAllowNone;

		if (dlgSelInstr.ShowDlg(ref initSynth, ref initBankProg, iTrack, iMapStyle,
			      "Select where the MIDI notes should be played for track " + TrkUtil.TrackNameNoTrackPrefix(iTrack)))
		{
			TrkUtil.SetSynthBankProg(iTrack, initSynth, initBankProg);
		}

	}




	
	private static void DynSetPortChanBankProg(int iPort, int iChan, int iBankProg, int msecDelay)
	{
		if (iPort >= 0 && iPort < m_cPortsOut &&
			iChan >= 0 && iBankProg > -1 &&
			m_rgPortOut[iPort].rgChanBankProg[iChan] != iBankProg)
		{
			DynSetPortChanBankProgForce(iPort, iChan, iBankProg, msecDelay);
		}
	}


	

	private static int DynSetPortChanBankProgForce(int iPort, int iChan, int iBankProg, int msecDelay)
	{
		if (iChan < 0 || iPort < 0 || iPort >= m_cPortsOut)
			return 0;

		// The reentry guard stops a bank/program change that triggers another change for the same
		// port and channel from recursing. Such a nested call returns 0 without sending anything
		// or updating the cache.
		if (m_fInDynSetChanBankProg) // Avoid circular reference
			return 0;

		// Only channels 0 to 15 exist. A higher channel returns a failure HRESULT and leaves the
		// guard flags untouched.
		if (iChan >= 16)
			return unchecked((int)0x80040E0B);
		  
		m_fInDynSetChanBankProg = true;
		bool fIEMPrev = m_fIgnoreMidiEvents;
		// Incoming MIDI is ignored while the change is sent, and the previous setting is restored
		// afterwards rather than forced to false, so an outer caller that had already set it keeps
		// it.
		m_fIgnoreMidiEvents = true;
		int iPortReopen = -1;
		MidiOutBankProg(iPort, iChan, iBankProg, msecDelay, ref iPortReopen);
		if (iPortReopen != -1)
			MidiOutStop(iPortReopen);


		// External MIDI ports get a 200 ms pause with events pumped, presumably so the device can
		// apply the program change before the next message is sent.
		if (PortIsExtMidi(iPort))
			PageMgr.WaitWithEvents(200);

		m_fIgnoreMidiEvents = fIEMPrev;
		// The cache is updated only after the send, so DynSetPortChanBankProg skips a repeat of
		// the same bank/program while a different value is always sent.
		m_rgPortOut[iPort].rgChanBankProg[iChan] = iBankProg;
		m_fInDynSetChanBankProg = false;
		return 0;
	}


	private static void CtrlAddItem(ListBox lb, ComboBox cb, string strItem, int itemData)
	{
		if (lb != null)
			AsBase.UiCtrl.CtrlAddItem(lb, strItem, itemData);
		else
			AsBase.UiCtrl.CtrlAddItem(cb, strItem, itemData);
	}



	private static int HrMidiInStart([MarshalAs(UnmanagedType.U1)] bool fStart)
	{
		// Disable some activation of MIDI.
		if (Profile.TestFlag(PROFBIT_DisableMidIn))
		{
			if (fStart && Profile.TestFlag(PROFBIT_DisableMidInOut) && IsMidiOutStarted(GetDefaultPort()))
				return E_FAIL;
			if (fStart && Profile.TestFlag(PROFBIT_DisableMidInWaveout) &&
				Wvm.IsOpenToWaveOut())      
				return E_FAIL;
		}

		// Stopping input is refused while a MIDI event handler is on the call stack.
		if (!fStart && m_fHandleMidiEvent1OnStack)
			return E_FAIL;

		if (m_rgPortIn != null && m_iDevMidiInDefault >= 0)
		{
			if (m_iDevMidiInDefault < m_rgPortIn.Length)
				return m_rgPortIn[m_iDevMidiInDefault].SetInStart(fStart ? (sbyte)1 : (sbyte)0);
		}

		return 0;
	}



	private static void PerformMidiEvent(int evkind, int iChan, int iParm1, int iParm2)
	{
		if (evkind >= 0xf000) // It is one of our remote control events or a DX macro.
			return;

		// The channel is packed into bits 8 to 11 of the event kind, so the status nibble test
		// below sees the full status. For example, 0xc000 with channel 3 gives 0xc300.
		evkind |= iChan << 8;
		if ((evkind & 0xf000) == 0xc000)
		{
			return; // No programc hange, would "undo" what we just did.
		}

		for (int iPort = 0; iPort < m_cPortsOut; iPort++)
		{
			// Events go only to output ports that have at least one synth attached.
			if (ISynthFirstOfPort(iPort) != -1)
				MidiOutEvent(iPort, evkind, iChan, iParm1, iParm2, 0);
		}
	}

	private static bool CanOpenMidiOutPort(int iPort)
	{
		// This probes the port by starting it, then stops it again at once so it is left closed.
		if (HrMidiOutStart(iPort) == 0)
		{
			MidiOutStop(iPort);
			return true;
		}
		return false;
	}

	static void SetPortLocalControl(int iPort, int iChan, [MarshalAs(UnmanagedType.U1)] bool fOn)
	{
		if (IsMidiOutStarted(iPort))
		{
			int setVal = fOn ? 127 : 0;
			int maskLocalControlOn = m_rgPortOut[iPort].maskLocalControlOn;
			int maskLocalControlOnKnown = m_rgPortOut[iPort].maskLocalControlOnKnown;

			int iBegin = iChan;
			int iAfter = iChan + 1;
			if (iChan < 0)
			{
				iBegin = 0;
				iAfter = 16;
			}

			// A negative iChan means all 16 channels. Channels whose state is already known to
			// match are skipped, so no redundant control messages are sent.
			for (int i = iBegin; i < iAfter; i++)
			{
				int mask = 1 << i;
				if ((mask & maskLocalControlOnKnown) != 0)
				{
				    int which = ((mask & maskLocalControlOn) != 0) ? 1 : 0;
					if (which == (fOn ? 1 : 0))
						continue;
				}
				MidiOutEvent(iPort, MIDICONTROL | MM_CTRL_LocalControlOnOff, i, MM_CTRL_LocalControlOnOff, setVal, 0);	// the controller in the kind, as MidiOutEvent reads it
				if (fOn)
					maskLocalControlOn = maskLocalControlOn | mask;
				else
					maskLocalControlOn = maskLocalControlOn & ~mask;
				maskLocalControlOnKnown = maskLocalControlOnKnown | mask;
			}
			// The masks are copied into locals and written back as a whole, because m_rgPortOut
			// holds structs and a copy taken from the array would not update the element.
			m_rgPortOut[iPort].maskLocalControlOn = (short) maskLocalControlOn;
			m_rgPortOut[iPort].maskLocalControlOnKnown = (short) maskLocalControlOnKnown;

		}
	}


}



public sealed partial class UpgradeWeb
{
	// Return Yes => OK
	// Return No  => Cancel
	// Return Cancel => E_ Error e.g. Exception
	public static DialogResult QueryUpgradeFromWeb(ref string strVersionsLatest, [MarshalAs(UnmanagedType.U1)] bool fAskIfWeCanUseInternet)
	{
		int iLocalFile;
		int iInetHandle = 0;
		iLocalFile = 0;
		DialogResult dr = DialogResult.No;
	    int cFlags = 0;





		// Only a configured LAN connection that is neither modem nor offline counts as permission
		// without asking. Otherwise the user is prompted when fAskIfWeCanUseInternet is set.
		if (InternetGetConnectedStateWrp(ref cFlags, 0) != 0)
		{
			if ((cFlags & (modWinInet.INTERNET_CONNECTION_CONFIGURED | modWinInet.INTERNET_CONNECTION_LAN)) ==
				               (modWinInet.INTERNET_CONNECTION_CONFIGURED | modWinInet.INTERNET_CONNECTION_LAN)
				&& (cFlags & (modWinInet.INTERNET_CONNECTION_MODEM | modWinInet.INTERNET_CONNECTION_OFFLINE)) == 0)
			{
				dr = DialogResult.Yes;
			}
		}



		if (fAskIfWeCanUseInternet)
		{
			if (dr != DialogResult.Yes)
			{
				dr = ErrMgr.MsgPromptStr(
					"This will use your internet connection to see if newer versions of any\r\n" + AsK.G_STR_APP_TITLE + " components are available from " + AsK.G_STR_APP_TITLE + "'s website.\r\n" +
					"If any are available, it will ask you if you want to download and install the upgraded versions.\r\n" +
					"This process sends no information from your machine.\r\n" +
					"Do you want to proceed?", MessageBoxButtons.YesNo);
				MDI.UpdateAllInvalidRegions();
			}
			if (dr == DialogResult.No)
				return DialogResult.No;
		}

		// Past this point the download is always attempted, and failure is reported as Cancel.
		dr = DialogResult.Yes;


		// Read contents of remote URL

		string strTheirLocalPath;
		strTheirLocalPath = ShellUtil.GetAppDataPath(AsK.SZ_VERSIONS3_HTM);
		// The old copy is deleted first, so a failed download cannot leave stale version text to
		// be read.
		FileUtil.KillIfFileExists(strTheirLocalPath);

		if (!INetUtil.HttpDownload(ref iInetHandle, ref iLocalFile, AsK.G_STR_WWW, AsK.SZ_VERSIONS3_HTM, strTheirLocalPath, 
			0x08000100,
			1)
			)
		{
 			dr = DialogResult.Cancel;
		} 

		if (dr == DialogResult.Yes)
		{
			strVersionsLatest = FileUtil.ReadToEnd(strTheirLocalPath);
		}

		// The connection is closed on both the success and failure paths.
		INetUtil.CloseInternetConnection(ref iInetHandle, ref iLocalFile);

		return dr;
	}

		







	static public bool UpgradeFromWeb(string strDownloadUrls, string strUpgradeExe)
	{
		string strMyPath;
		string strTheirPath;
		string strUpgradeTxtPath;

		Process process1 = null;
		Exception exc = null;

		strUpgradeTxtPath = ShellUtil.GetAppDataPath(AsK.SZ_UPGRADE_TXT);

		StreamWriter sw1 = null;

		try {
			// The upgrader reads this file: first the app executable path, then the download URLs.
			sw1 = File.CreateText(strUpgradeTxtPath);
			sw1.WriteLine(ShellUtil.AppPath() + AsK.G_STR_APP_EXE);
			sw1.WriteLine(strDownloadUrls);
			sw1.Close();
			PageMgr.Dispose(sw1);
		} 
		catch (Exception exc1) {
			exc = exc1;
			ErrMgr.MsgWarningEx(exc, strUpgradeTxtPath);
			return false;
		}

		strMyPath = ShellUtil.AppPath() + strUpgradeExe;
		// The upgrader is run from a copy in the app data folder, not from the application folder,
		// presumably so it can replace files there. An existing copy that cannot be deleted aborts
		// the upgrade.
		strTheirPath = ShellUtil.GetAppDataPath(strUpgradeExe);

		try {
			if (File.Exists(strTheirPath))
			{
				if (FileUtil.KillFileErr(strTheirPath) != SysApis.S_OK)
					return false;
			}

			File.Copy(strMyPath, strTheirPath);


			process1 = new Process();
			process1.StartInfo.FileName = strTheirPath  ;
			process1.StartInfo.Verb = "Open";
			process1.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			LogUtil.LogProcessInfo(process1);
			process1.Start();
		} catch (Exception exc1) {
			exc = exc1;
			ErrMgr.MsgWarningEx(exc, strTheirPath);
			return false;
		}

		return true;
	}
}

}
