using System;
using AsNative;

namespace astudio
{
	public sealed partial class WOut
	{
		public static int OPENWAVEOUT_DontReportErrors = 0x100;
		public static int OPENWAVEOUT_NoBufs           = 0x200;
		/// <summary>
		/// Clears the two option bits above, 0x100 and 0x200, and keeps every other bit.
		/// </summary>
		public static int OPENWAVEOUT_MASK              = ~(OPENWAVEOUT_NoBufs | OPENWAVEOUT_DontReportErrors);
			
		/// <summary>
		/// Shared by every method here; it is null until SetPlayWave runs, and DevId, SetDevId and
		/// SetPause use it without a null check.
		/// </summary>
		private static IPlayWave m_piPlayWave = null;
		private static int m_errLastOpen = 0;
		private static int m_iVolMaster = 0;
		private static int m_iVolAudioOut;
		private static int m_iVolInternalSynth;

		public static void SetPlayWave(IPlayWave playWaveSubclass)
		{
			m_piPlayWave = playWaveSubclass;
		}
		
		public static IPlayWave PlayWave()
		{
			return m_piPlayWave;
		}

		public static int OpenErr()
		{
			return m_errLastOpen;
		}
		
		public static int VolMaster()
		{
			return m_iVolMaster;
		}
		
		public static bool IsPlaying()
		{
			// Counts as playing only when a player is set and its Pause flag is zero.
			return m_piPlayWave != null && m_piPlayWave.Pause == (sbyte)0;
		}

		public static int DevId()
		{
			return m_piPlayWave.GetDevIdOut();
		}
		
		public static int SetDevId(int iDev)
		{
			return m_piPlayWave.SetDevIdOut((short)iDev);
		}
		
		public static bool IsOpen()
		{
			return m_piPlayWave != null && m_piPlayWave.IsOpen != 0;
		}
		
		public static int SetPause(bool fPause)
		{
			return m_piPlayWave.SetPause((sbyte)(fPause ? 1 : 0));
		}
		
		public static void Init()
		{
			// Only the audio-out level gets a start value here; the master and internal-synth
			// levels stay at zero until they are set.
			m_iVolAudioOut = 127;
		}
		
		public static void Term()
		{
		}
		
		public static void Close()
		{
			Rtas.NotifyCloseOut();
			Wvm.NotifyCloseOut();
			int iErr = 0;
			if(Profile.IsLoggingActive()) LogUtil1.LogEntryCoded(63);
			if (m_piPlayWave != null) {
				// Pauses, closes and detaches the source wave, and repeats all three while
				// SetSrcWave returns that one error code and a player is still set; any other
				// result ends the loop and is reported.
				do {
					if (m_piPlayWave.Pause == 0) {
						m_piPlayWave.SetPause((sbyte) 1);
					}
					// Close runs while loopback recording is active even if the player reports it
					// is not open.
					if (m_piPlayWave.IsOpen != 0 || Wvm.IsRecordingLoopback()) {
						m_piPlayWave.Close();
						Wvm.ReleaseRecordingLoopback();
					}
					iErr = m_piPlayWave.SetSrcWave(null);
				}
				while (iErr == -2147217378 && m_piPlayWave != null);
				ErrMgr.MsgIfHresult(iErr);
			}
		}
		
		public static int GetVolMaster(bool fFromDevice)
		{
			// Order of sources: the cached value, then the mixer line, then play-core property 10
			// when its iDefault output is zero, else 64.
			if (!fFromDevice) {
				return m_iVolMaster;
			}
			if (!MxlineUtil.IsDisabled()) {
				return MxlineUtil.GetVolMaster();
			}
			if (Wvm.g_PlayCore != null && Wvm.WaveOutDeviceCount() > 0) {
				int iDeviceVolume;
				int iDefault;
				iDeviceVolume = Wvm.g_PlayCore.PropInt(10, out iDefault);
				if (iDefault == 0) {
					return iDeviceVolume;
				}
			}
			return 64;
		}
		
		public static void SetVolMaster(int iVol127)
		{
			int iVolToUse = iVol127;

			// SPECIAL CASE: -1 is used to force replacement of m_iVolMaster with value from device!
			if (iVol127 < 0) {
				if (!MxlineUtil.IsDisabled()) {
					iVolToUse = MxlineUtil.GetVolMaster();
				}
				else if (Wvm.g_PlayCore != null && Wvm.WaveOutDeviceCount() > 0) {
					int iDeviceVolume; int iDefault;
					iDeviceVolume = Wvm.g_PlayCore.PropInt(10, out iDefault);
					iVolToUse = (iDefault == 0) ? iDeviceVolume : 64;
				}
				else {
					iVolToUse = 64;
				}
			}
			LogUtil1.LogEntryCoded(139, 5521,
								   iVol127, iVolToUse, MxlineUtil.IsDisabled(),
								   Wvm.g_PlayCore != null);

			// The cache is updated before the device, so the cache keeps the value even when
			// neither device branch runs.
			m_iVolMaster = iVolToUse;
			if (!MxlineUtil.IsDisabled()) {
				MxlineUtil.SetVolMaster(iVolToUse);
			}
			else if (Wvm.g_PlayCore != null && Wvm.WaveDevIdOut() >= 0) {
				Wvm.g_PlayCore.SetPropInt(10, iVolToUse);
			}
		}
		
		public static int GetVolAudioOut(bool fFromDevice)
		{
			if (!fFromDevice) {
				return m_iVolAudioOut;
			}
			if (!MxlineUtil.IsDisabled()) {
				return MxlineUtil.GetVolAudioOut();
			}
			int iDeviceVolume = 0;

			if (Wvm.WaveOutDeviceCount() > 0 && m_piPlayWave != null) {
				// With no open player and no play core, the device is opened just for the read
				// with 768 (0x300, both option bits) and closed again, and that Close also sends
				// the close notifications to Rtas and Wvm.
				bool fOpenLocalByLevTest = !(IsOpen() || Wvm.g_PlayCore != null);
				if (!fOpenLocalByLevTest || Open(768)) {
					Int16 iLeft, iRight;
					int iErr = m_piPlayWave.GetVolumeOut(out iLeft, out iRight);
					// Each channel is shifted from -32768..32767 to 0..65535, and the sum is
					// scaled to 0..127; for example, both channels at 0 give 65536*127/131068 =
					// 63, and both at 32767 give 127.
					iDeviceVolume = (int) ((32768+(int) iLeft+32768+(int) iRight) * 127 / 131068);
					ErrMgr.MsgIfHresult(iErr);
					if (fOpenLocalByLevTest) {
						Close();
					}
				}
			}
			return(iDeviceVolume);
		}
		
		public static void SetVolAudioOut(int iVol127)
		{
			// Playback is paused around the change and resumed at the end only if this call paused
			// it; the early returns below resume it the same way.
			bool fPaused = RecPlay.DynPause(true);

			// SPECIAL CASE: -1 is used as flag to substitute current config. when needed
			int iVolToUse = iVol127;
			if (iVol127 < 0) {
				iVolToUse = GetVolAudioOut(true);
			}
			LogUtil1.LogEntryCoded(139, 5522, 
								   iVol127, 
								   iVolToUse,
								   MxlineUtil.IsDisabled(),
								   Wvm.g_PlayCore != null);
			m_iVolAudioOut = iVolToUse;
			// A false result from the mixer line falls back to setting the wave device directly;
			// with no player or with an ASIO player, nothing more is set.
			if (!MxlineUtil.SetVolAudioOut(iVolToUse)) {
				if (m_piPlayWave == null || Wvm.g_PlayAsio != null) {
					if (fPaused) RecPlay.DynPause(false);
					return;
				}
				if (Wvm.WaveOutDeviceCount() > 0) {
					bool fOpenLocalForGetDefault = !(IsOpen() || Wvm.g_PlayCore != null);
					if (fOpenLocalForGetDefault && !Open(768)) {
						if (fPaused) RecPlay.DynPause(false);
						return;
					}
					// Maps 0..127 onto the signed 16-bit range: 0 gives -32768, 64 gives 257, and
					// 127 gives 32766.
					Int16 iVolOut = (Int16) (int) (iVolToUse * 516.02 - 32768.0);
					int iErr = m_piPlayWave.SetVolumeOut(iVolOut, iVolOut);
					ErrMgr.MsgIfHresult(iErr);
					if (fOpenLocalForGetDefault) {
						Close();
					}
				}
			}
			if (fPaused) RecPlay.DynPause(false);
		}
		
		public static int GetVolInternalSynth(bool fFromDevice)
		{
			if (!fFromDevice) {
				return m_iVolInternalSynth;
			}
			int iVol127 = 0;
			// The mixer line is tried first, and SynthMgr is the fallback when the mixer is
			// disabled or the read fails.
			if (!MxlineUtil.IsDisabled() && MxlineUtil.GetOrSetInternalSynthVol(ref iVol127, false)) {
				return iVol127;
			}
			SynthMgr.GetSetVolInternalSynth(ref iVol127, false);
			return iVol127;
		}
		
		public static void SetVolInternalSynth(int iVol127)
		{
			int iVolToUse;
			bool fPaused = RecPlay.DynPause(true);  // Avoid extraneous messages
			// SPECIAL CASE: -1 is used as flag to substitute current config. when needed
			iVolToUse = iVol127;
			if (iVol127 < 0) {
				int iVolCurrent = 0;
				if (!MxlineUtil.IsDisabled() && MxlineUtil.GetOrSetInternalSynthVol(ref iVolCurrent, false)) {
					// Left empty on purpose: the successful mixer read has already filled
					// iVolCurrent.
					;
				}
				else {
					SynthMgr.GetSetVolInternalSynth(ref iVolCurrent, false);
				}
				iVolToUse = iVolCurrent;
			}
			LogUtil1.LogEntryCoded(139, 5523, 
								   iVol127, 
								   iVolToUse,
								   MxlineUtil.IsDisabled(),
								   Wvm.g_PlayCore != null);

			m_iVolInternalSynth = iVolToUse;
			// Applies the level through SynthMgr even when the current level was read from the
			// mixer line.
			SynthMgr.GetSetVolInternalSynth(ref iVolToUse, true);
			// Refreshes the volume controls after the new level has been stored and applied.
			g.Core.UpdateVolCtrls(false);
			if (fPaused) RecPlay.DynPause(false);
		}
	}
}
