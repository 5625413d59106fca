/*
 * Keeps the selected ASIO driver index and a lazily found mixer index in static state, and wraps a
 * PlayAsio object to list, open, reset and log drivers. Drivers are listed by calling
 * GetDriverDescription for 0, 1, 2 and so on, stopping at the first call that fails or returns an
 * empty name. AsioSelectDriver closes any open driver before opening the new one, then points
 * every wave entry at the provider. The other methods read m_iDriverAsio, where -1 means no driver
 * is open. Each selection resets the mixer index to unknown, and the next MixerDevIdOfAsio call
 * looks it up again.
 */
namespace astudio {
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;
using AsNative;

public sealed class AsioUtl {

	/// <summary>
	/// Values for m_iDevMixerAsio: UNKNOWN means no lookup has run yet, and NO_MIXER means a lookup
	/// ran and no mixer set matched.
	/// </summary>
	private const int MIXER_DEVID_ASIO_UNKNOWN = -2;
	private const int MIXER_DEVID_ASIO_NO_MIXER = -1;

	public static int DriverAsio() {
		return m_iDriverAsio;
	}

	/// <summary>
	/// Resets both indices to "no driver, mixer not looked up" without closing any driver.
	/// </summary>
	public static void Init() {
		m_iDriverAsio = -1;
		m_iDevMixerAsio = MIXER_DEVID_ASIO_UNKNOWN;
	}

	/// <summary>
	/// Combo item 0 is the none entry and item n+1 is driver n. If there is no shared
	/// Wvm.g_PlayAsio, a temporary one is created, initialized against the MDI window handle and
	/// torn down before returning.
	/// </summary>
	public static void FillComboWithAsioDrivers(ComboBox cb) {
		cb.Items.Clear();
		UiCtrl.CtrlAddItem( cb, PageMgr.g_szNone );
		PlayAsio pPlayAsio = Wvm.g_PlayAsio;
		if (null == pPlayAsio && 0 == g.HSnd.CreatePlayAsio(out pPlayAsio)) {
			IntPtr hWnd = g.MDI.Handle;
			if (0 != pPlayAsio.InitAsio(hWnd.ToInt32())) {
				PageMgr.ReleaseComObject(pPlayAsio);
				pPlayAsio = null;
			}
		}
		int iSel = 0;
		if (null != pPlayAsio) {
			String strName;
			String strDriver = null;

			// A current index of -1 gives 0, which starts a lookup of the saved previous driver
			// name. If that name is at index 2 the selection is 3; a name that is not found gives
			// -1 + 1 = 0, the none entry.
			iSel = 1 + m_iDriverAsio;
			if (0 == iSel) {
				iSel = AsioDriverOfName(pPlayAsio, RegUtilAs.GetRegSetting(AudSubsys.SZ_AsioDriverPrev)) + 1;
			}

			for (int i=0; ; i++) {
				if (null != pPlayAsio && 0 == pPlayAsio.GetDriverDescription(i, ref strDriver)) {
					strName = strDriver;
				} else {
					strName = "";
				}
				if (String.IsNullOrEmpty(strName)) { break; }
				UiCtrl.CtrlAddItem( cb, strName );
			}
			// An index past the listed drivers falls back to the none entry.
			if (iSel >= cb.Items.Count) { iSel = 0; }

			if (null == Wvm.g_PlayAsio) {
				pPlayAsio.TermAsio();
				PageMgr.ReleaseComObject(pPlayAsio);
				pPlayAsio = null;
			}
		}

		UiCtrl.SetCtrlListIndex( cb, iSel );
	}

	/// <summary>
	/// An empty name requests state 1 and a non-empty one requests state 4; the name is stored
	/// before the state change runs.
	/// </summary>
	public static bool UserChangedAsioDriver(String strDriverName) {

		int iChg = 1;
		if (!String.IsNullOrEmpty(strDriverName)) {
			iChg = 4;
		}
		RegUtilAs.SetRegSetting(AudSubsys.SZ_AsioDriver, strDriverName);
		return AudSubsys.SetState(iChg, false);
	}

	/// <summary>
	/// Returns an empty string, not null, when the interface is missing or the call fails.
	/// </summary>
	public static String AsioNameOfDriver(IPlayAsio iAsio, int iDriver) {
		String strName = null;
		if (null != iAsio && 0 == iAsio.GetDriverDescription(iDriver, ref strName)) {
			return strName;
		}
		return "";
	}

	/// <summary>
	/// Scans in listing order and returns the first exact ordinal match; returns -1 for a null
	/// player or when no name matches.
	/// </summary>
	public static int AsioDriverOfName(PlayAsio pPlayAsio, String strDriverName) {
		if (null != pPlayAsio) {
			for (int i=0; ; i++) {
				String strName;
				String strDriver = null;
				if (0 == pPlayAsio.GetDriverDescription(i, ref strDriver)) {
					strName = strDriver;
				} else {
					strName = "";
				}
				if (String.IsNullOrEmpty(strName)) { break; }
				if (strName == strDriverName) { return i; }
			}
		}
		return -1;
	}

	/// <summary>
	/// On failure to open, m_iDriverAsio stays -1 because the old driver was already closed, and
	/// the HRESULT is mapped to a warning. Passing -1 only closes: hr stays 0, the call succeeds
	/// and every wave gets a null provider.
	/// </summary>
	public static bool AsioSelectDriver(PlayAsio pPlayAsio, int iDriver) {
		int hr = 0;
		String strPreface;
		PlayAsio pPlayAsioNew;
		bool fSelOK;
		fSelOK = false;
		pPlayAsioNew = null;

		LogUtil1.LogEntryCoded(142, iDriver);
		m_iDevMixerAsio = MIXER_DEVID_ASIO_UNKNOWN;
		if (PageMgr.PageActive() == 0 && Mxline.GetViewState() != 0) {
			g.Core.ShowMxlineCtrls(0, false);
		}
		// A null player clears the index without closing anything.
		if (null == pPlayAsio) {
			m_iDriverAsio = -1;
			return false;
		}

		try {
			if (-1 != m_iDriverAsio) {
				pPlayAsio.CloseDrv(m_iDriverAsio);
				m_iDriverAsio = -1;
			}
			if (-1 != iDriver) {
				hr = pPlayAsio.OpenDrv(iDriver);
				if (0 == hr) {
					pPlayAsioNew = pPlayAsio;
				} else {
					strPreface = "The ASIO driver \"" + AsioNameOfDriver(pPlayAsio, iDriver) + "\" ";
					if (unchecked((int)0x8007045A) == hr) {
						ErrMgr.MsgWarning0(
							strPreface + "is already being used by another program.");
					} else if (unchecked((int)0x8007007E) == hr) {
						ErrMgr.MsgWarning0(
							strPreface + "is registered on your system, but its DLL file cannot be found.");
					} else if (unchecked((int)0x80041009) == hr || unchecked((int)0x80043001) == hr) {
						ErrMgr.MsgWarning0(
							strPreface + "could not be opened.  Maybe it is not powered on enabled or connected.");
					} else if (unchecked((int)0x80043002) <= hr && hr <= unchecked((int)0x800430FB)) {
						ErrMgr.MsgWarning0(
							strPreface + "could not be opened due to ASIO driver error "
								+ Convert.ToString(hr & 0xFFF));
					} else {
						ErrMgr.MsgWarning0(
							strPreface + "could not be opened.\r\n" + ErrMgr.MsgOfHresult(hr));
					}
				}
			}
		} catch (SystemException ex) {
			// m_iDriverAsio may already be -1 here if the close succeeded before the exception.
			ErrMgr.ShowExceptionUlc(9504, ex);
			return false;
		}
		if (0 == hr) {
			bool fDiffDevice;
			// At this point m_iDriverAsio is always -1, so this is true for any real driver and
			// false only when -1 was passed.
			fDiffDevice = !(m_iDriverAsio == iDriver);
			m_iDriverAsio = iDriver;
			AsioLog();
			int ubWave;
			// The bound is inclusive, so g_ubRgWave is the last valid index. Each wave is closed
			// before its provider is swapped, and the hr values from here do not affect fSelOK.
			for (ubWave=0; ubWave <= Wvm.g_ubRgWave; ubWave++) {
				Wvm.g_rgWave[ubWave].Close();
				hr = Wvm.g_rgWave[ubWave].SetAsioProvider(pPlayAsioNew);
			}
			if (g.State() <= g.GSTATE_Running) {
				Wvm.CountAudioInOutDevices(fDiffDevice);
				Wvm.InvalidateWaveMix();
			}
			fSelOK = true;
			Wvm.UpdateMixerDevIdOut();
		}
		return fSelOK;
	}

	/// <summary>
	/// Each output device is a stereo pair at channel iDev*2. For example, device 3 uses channel 6,
	/// which is valid only if there are more than 6 output channels. With no driver, or a pair out
	/// of range, this returns 0x80041015 and the name stays empty.
	/// </summary>
	public static int AsioDevNameOut(int iDev, ref String strDevName) {
		int hr = 0;
		strDevName = "";

		if (-1 == m_iDriverAsio) {
			hr = unchecked((int)0x80041015);
		} else if (null != Wvm.g_PlayAsio) {
			String strDesc = null; int iDriver = 0; int iIndex = 0;
			int iIn = 0; int iOut = 0;
			Wvm.g_PlayAsio.GetChannels(m_iDriverAsio, ref iIn, ref iOut);
			int iOff = iDev << 1;
			if (iOff >= iOut) {
				hr = unchecked((int)0x80041015);
			} else {
				hr = Wvm.g_PlayAsio.GetChannelDesc(m_iDriverAsio, 0, iOff, ref strDesc, ref iDriver, ref iIndex);	
				strDevName = strDesc;
			}
		}
		return hr;
	}

	/// <summary>
	/// Stops transport and metronome, freezes Rtas, reapplies the buffer size and reopens the same
	/// driver index. Thaw runs whatever the outcome; OpenMix is skipped only when bit 0x1000 of
	/// property 13 is set after a successful reselect.
	/// </summary>
	public static bool AsioDriverReset() {
		bool fResetOk = false;
		if (null != Wvm.g_PlayAsio) {
			if (-1 != m_iDriverAsio) {
				bool fReplayStartOk = true;
				RecPlay.StopButton();
				Met.Stop();
				Rtas.Freeze();
				if (AudSubsys.SetSamplesPerBuf(-1) && AsioSelectDriver(Wvm.g_PlayAsio, m_iDriverAsio)) {
					if (0 != (g.HSnd.GetPropInt(13) & 0x1000)) {
						fReplayStartOk = false;
					}
					fResetOk = true;
				}
				Rtas.Thaw();
				if (fReplayStartOk) {
					Rtas.OpenMix();
				}
			}
		}
		return fResetOk;
	}

	public static void AsioShowControlPannel() {
		if (null != Wvm.g_PlayAsio && m_iDriverAsio >= 0) {
			int hr = Wvm.g_PlayAsio.ControlPanel( m_iDriverAsio);
			if (0 != hr) {
				ErrMgr.MsgIfHresult(hr);
			}
		}
	}

	/// <summary>
	/// Logs every listed driver name. For the selected driver it also logs channel counts,
	/// latencies, buffer sizes, and then each output channel (isOut 0) followed by each input
	/// channel (isOut 1).
	/// </summary>
	public static void AsioLog() {
		if (Profile.IsLoggingActive()) {
			if (null != Wvm.g_PlayAsio) {
				String strDesc = null;
				for (int i = 0; ; i++) {
					String strName;
					IPlayAsio pAsio = Wvm.g_PlayAsio;
					if (null != pAsio && 0 == pAsio.GetDriverDescription(i, ref strDesc)) {
						strName = strDesc;
					} else {
						strName = "";
					}
					if (String.IsNullOrEmpty(strName)) { break; }
					LogUtil1.LogEntryCoded(175, 1, strName);
					if (i == m_iDriverAsio) {
						int iIn = 0, iOut = 0, iDriver = 0, iIndex = 0;
						int iPrefLatencyIn = 0, iPrefLatencyOut = 0;
						int iMinSize = 0, iMaxSize = 0, iPrefSize = 0, iGran = 0; String strChanDesc = null;
						Wvm.g_PlayAsio.GetChannels(i, ref iIn, ref iOut);
						Wvm.g_PlayAsio.GetLatencies(i, ref iPrefLatencyOut, ref iPrefLatencyIn);
						Wvm.g_PlayAsio.GetBufferSize(i, ref iMinSize, ref iMaxSize, ref iPrefSize, ref iGran);
						LogUtil1.LogEntryCoded(175, 2, iIn, iOut, iPrefLatencyOut, iPrefLatencyIn);
						LogUtil1.LogEntryCoded(175, 3, iMinSize, iMaxSize, iPrefSize, iGran);
						int isOut = 0;
						do {
							int iCh = isOut == 0 ? iOut : iIn;
							for (int ich = 0; ich < iCh; ich++) {
								Wvm.g_PlayAsio.GetChannelDesc(i, isOut, ich, ref strChanDesc, ref iDriver, ref iIndex);
								LogUtil1.LogEntryCoded(
									175,
									4,
									isOut,
									ich,
									strChanDesc,
									StrUtl.HexStr(iDriver),
									StrUtl.HexStr(iIndex));
							}
						} while (++isOut < 2);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true after turning off both MIDI options, either when fCanRetry is set or when the
	/// user agrees. This is offered only while bit 16 of the sequence summary is clear and register
	/// bit 62 is set; otherwise the code shows a warning with a hint and returns false.
	/// </summary>
	public static bool HandleAsioDeviceInUseError(bool fCanRetry) {
		String strMsg = "Your ASIO audio out device driver cannot play MIDI and Audio simultaneously.";
		if (0 == (SeqMgr.SeqSummary() & 16)
		    && RegUtilAs.TestRegBit(62))
		{
			if (fCanRetry || DlgMsg.ShowDlgMsg(strMsg
				+ "\r\nThis problem can be avoided by disabling the MIDI Options:\r\n"
				+ new String(' ', 5) + "o  Echo incoming MIDI events to all synthesizers, and\r\n"
				+ new String(' ', 5) + "o  Close MIDI Out when not in use\r\n\r\n"
				+ "Do you want to do that now?",
				128) == System.Windows.Forms.DialogResult.Yes)
			{
				if (RegUtilAs.TestRegBit(62)) {
					RegUtilAs.ClearRegBit(62);
				}
				if (SynthMgr.CanEchoToActiveTracksSynth()) {
					SynthMgr.SetCanEchoToActiveTracksSynth(false);
				}
				SynthMgr.RefreshMidiHandler();
				return true;
			}
		}
		if (Latency.IsAnalyzeActive()) {
			strMsg += "\r\nTry turning off \"Test all MIDI Out ports\".";
		} else {
			strMsg += "\r\nTry selecting another MIDI Out device.";
		}
		ErrMgr.MsgWarning0(strMsg);
		return false;
	}

	/// <summary>
	/// Finds the mixer set whose Name equals wave 0's output device name and caches the result,
	/// NO_MIXER included, until Init or AsioSelectDriver resets it; hr is written only when the
	/// lookup runs.
	/// </summary>
	public static int MixerDevIdOfAsio(ref int hr) {
		if (MIXER_DEVID_ASIO_UNKNOWN == m_iDevMixerAsio) {
			m_iDevMixerAsio = MIXER_DEVID_ASIO_NO_MIXER;
			String strName;
			hr = Wvm.g_rgWave[0].DevPropOutStr(0, 0, out strName);
			for (int iMix=0; ; iMix++) {
				MixLine m = Wvm.g_rgWave[0].MixerSet((short)iMix);
				if (null == m) { break; }
				if (strName == m.Name) {
					m_iDevMixerAsio = iMix;
					break;
				}
			}
		}
		return m_iDevMixerAsio;
	}

	private static int m_iDriverAsio = -1;
	private static int m_iDevMixerAsio = MIXER_DEVID_ASIO_UNKNOWN;
};
} // astudio
