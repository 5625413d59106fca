/*
 * Persists and restores the main window's placement, the last song and track, volumes, mixer
 * column widths and colors through the registry helpers, and drives the transport buttons,
 * position labels and VU meters. SaveSettings writes each value, and LoadSettings reads it back in
 * the same units, converting twips back to pixels. The VU path runs VuPlayDraw, then VuPlayDraw1
 * per track or the master, which reads a level through VUPlayRead and VuMapToPercent. VuPlayDraw1
 * compares that level with VuRedlineLevel to hold a spike time, then paints through VUDraw and
 * VuDraw1. Shared state includes m_fVuPlayDrawn, m_msecVuMasterSpike, m_rgMixinPaintAttr and
 * m_rgColMixr.
 */
using System;
using AsBase;

namespace astudio {

public partial class Core : IAddins.IAsEditForm, AsNative.IAsNativeEventHandler {
	/// <summary>
	/// Nothing is written while the app state is Idle or lower; the jump to Done still balances the
	/// Profile enter and exit pair.
	/// </summary>
	public void SaveSettings() {
	int		config;
	int		mx, cx, xView, cxView;
	int		cyView;
	string	szSongPath;
	string	szIsMax;

		Profile.FuncEnter(Profile.FUNCID_CORE_SaveSettings);

		if (g.State() <= App.STATE_Idle)
			goto Done;

		// LoadSettings tests this bit to decide whether the stored window geometry is usable at
		// all.
		RegUtilAs.SetRegBit(AppReg.BIT_NEW_SETTINGS);

		RegUtilAs.SetRegSetting(SeqMgr.SZ_songDir, SeqMgr.SongDir());
		RegUtilAs.SetRegSetting(Performer.SZ_progDir, Performer.ProgDir());

		// mx holds the window's Top in pixels, and it is converted to twips only when written
		// under SZ_top.
		mx = g.MDI.Top;
		// The maximized state is stored as "1" or "0" under "Mx"; on load a negative top is used
		// as the maximized signal only when this string is missing.
		szIsMax = (g.MDI.WindowState == System.Windows.Forms.FormWindowState.Maximized ? "1" : "0");
		RegUtilAs.SetRegSetting("Mx", szIsMax);

		// All geometry is stored in twips, and LoadSettings reverses this with the PixelsFromTwips
		// calls.
		cx = g.MDI.Left;
		cxView = MDI.GetWidth();
		xView = MDI.TwipsFromPixelsX(cx);
		cxView = MDI.TwipsFromPixelsX(cxView);
		cyView = MDI.GetHeight();
		cyView = MDI.TwipsFromPixelsY(cyView);
		// With no song filename an empty path is stored, so the next load treats it like an
		// untitled song and starts a new one.
		if (System.String.IsNullOrEmpty(SeqMgr.SongFilename()))
			szSongPath = "";
		else
			szSongPath = SeqMgr.SongFullpath();

		RegUtilAs.SetRegSetting(SZ_path, szSongPath);
		RegUtilAs.SetRegSettingLong(SZ_top, MDI.TwipsFromPixelsY(mx));
		RegUtilAs.SetRegSettingLong(SZ_left, xView);
		RegUtilAs.SetRegSettingLong(SZ_cx, cxView);
		RegUtilAs.SetRegSettingLong(SZ_cy, cyView);
		RegUtilAs.SetRegSettingLong(SZ_track, m_iTrackActive);

		Met.SaveSettings();
		RegUtilAs.SetRegSettingLong(SZ_SmpteOffset, ((AsNative.IMidi)g.Midi).MsecSlaveTimeCodeOffset);

		// Twelve mixer column widths, indices 0 through 11, are stored under keys made of SZ_col
		// followed by the index, for example SZ_col + "3".
		for (config = 0; config <= 11; config++)
			RegUtilAs.SetRegSettingLong(SZ_col+System.Convert.ToString(config).Trim(),
				MDI.TwipsFromPixelsX(m_rgColMixr[config].width));

		RegUtilAs.SetRegSettingLong(SZ_VolMaster, WOut.GetVolMaster(true));
		RegUtilAs.SetRegSettingLong(SZ_VolAudio, WOut.GetVolAudioOut(true));
		// The internal synth volume is stored only before Vista, matching the same version check
		// when it is restored.
		if (!FileVer.IsWinVistaOrLater())
			RegUtilAs.SetRegSettingLong(SZ_VolSyn, WOut.GetVolInternalSynth(false));
		RegUtilAs1.SetRegColors();
		RegUtilAs.SetRegSetting(PageMgr.SZ_InitPage, PageMgr.CaptionOfActivePageForReg());
	Done:
		Profile.FuncExit(Profile.FUNCID_CORE_SaveSettings);
	}

	/// <summary>
	/// Always returns true; exceptions in either try block are logged with their own code and not
	/// rethrown, and the shared tail after Done always runs. That tail makes sure a song exists and
	/// restores the metronome, recent files, volumes and colors.
	/// </summary>
	public bool LoadSettings() {
	bool		fSongLoaded;
	int			height, left, cx, cy, track;
	string	szMruPath;
	System.Drawing.Rectangle rc1, rc2;
	Exception ex1 = null, ex2 = null, ex3 = null;
	string	szSongDir = null;
	string	szIsMax = null;
	bool		fMax;

		Profile.FuncEnter(Profile.FUNCID_CORE_LoadSettings);

		szMruPath = "";
		track = 0;
		fSongLoaded = false;
		// rc1, the primary screen's working area, is the fallback position; rc2 spans all screens
		// and bounds the stored coordinates.
		rc1 = UiCtrl.RcPrimaryScreenWorkingArea();
		rc2 = UiCtrl.RcScreens();

		try {
			((AsNative.IMidi)g.Midi).MsecSlaveTimeCodeOffset = RegUtilAs.GetRegSettingLong(SZ_SmpteOffset, 0);

		//! Migrate song files from app folder to shell Music folder, if haven't done so...
			if (!RegUtilAs.TestRegBit(AppReg.BIT_MIGRATED_TO_MUSIC_PATH)) {
				// The bit is set before migrating, so migration is attempted once, and only when
				// no song folder has been recorded yet.
				RegUtilAs.SetRegBit(AppReg.BIT_MIGRATED_TO_MUSIC_PATH);
				if (System.String.IsNullOrEmpty(SeqMgr.SongDir())) {
					SeqMgr.SetSongDir(ShellUtil.GetMyMusicPath());
					MigrateSongFiles();
				}
			}
			// Whatever migration chose, the song folder is then set to the default folder.
			SeqMgr.SetSongDir(SeqMgr.GetDefaultSongFolder());

			SeqMgr.SetSongFilename("");
			SeqMgr.SetSongExt("");

			// Without the bit that SaveSettings sets, the window fills the primary working area
			// and the geometry reads are skipped. The MRU path is still read after the done label.
			if (!RegUtilAs.TestRegBit(AppReg.BIT_NEW_SETTINGS)) {
				g.MDI.Bounds = rc1;
				goto done;
			}

			fMax = false;

			// Despite its name, height holds the stored top coordinate in twips, and the default
			// of -60 marks the window as maximized when "Mx" is absent.
			height = RegUtilAs.GetRegSettingLong(SZ_top, -60);
			left = RegUtilAs.GetRegSettingLong(SZ_left, 0);
			// For example, "Mx" = "0" keeps the window normal even with a negative top, while a
			// missing "Mx" with top -60 maximizes it.
			if (!System.String.IsNullOrEmpty(szIsMax = RegUtilAs.GetRegSetting("Mx"))) {
				if (szIsMax == "1")
					fMax = true;
			} else
				fMax = (height < 0 ? true : false);

			// After conversion a top or left outside the span of all screens is reset to the
			// primary working area. For example, with screens covering 0..1080 vertically, a top
			// of 1200 becomes rc1.Top.
			height = MDI.PixelsFromTwipsY(height);
			left = MDI.PixelsFromTwipsX(left);

			//! Avoid windows positions off monitor and stuff...
			if (height < rc2.Top || height >= rc2.Bottom)
				height = rc1.Top;
			if (left < rc2.Left || left >= rc2.Right)
				left = rc1.Left;

			g.MDI.Top = height;
			g.MDI.Left = left;

			cx = RegUtilAs.GetRegSettingLong(SZ_cx, 0);
			cy = RegUtilAs.GetRegSettingLong(SZ_cy, 0);
			// Sizes are clamped only when both stored values are positive, so the window's right
			// and bottom edges stay within rc2. For example, with left 1800, cx 400 and rc2.Right
			// 1920, cx becomes 120.
			if (cx > 0 && cy > 0) {
				cx = MDI.PixelsFromTwipsX(cx);
				cy = MDI.PixelsFromTwipsY(cy);
				if (cx + left > rc2.Right)
					cx = rc2.Right - left;
				if (cy + height > rc2.Bottom)
					cy = rc2.Bottom - height;
			}
			if (fMax)
				MDI.SetWindowState(System.Windows.Forms.FormWindowState.Maximized);
			UiCtrl.SetCtrlWidth(g.MDI, cx);
			UiCtrl.SetCtrlHeight(g.MDI, cy);
		// The MRU path and track are read unless reg bit 180 is set and the command line has no
		// song.
		done:
			if (!RegUtilAs.TestRegBit(180) || Profile.CmdLineHasSong()) {
				szMruPath = RegUtilAs.GetRegSetting(SZ_path);
				track = RegUtilAs.GetRegSettingLong(SZ_track, 1);
			}
		} catch (Exception ex) { ex1 = ex; LogUtil.LogExceptionUlc(4317, ex1); }

		try {
			SynthMgr.LoadDeviceSettings();
			// An untitled path takes the else branch, which sets the current directory and starts
			// a new song.
			if (!SeqMgr.IsUntitledPath(szMruPath)) {
				SeqMgr.SetSongFilePath(szMruPath);
				// A playlist extension, compared case-insensitively, opens the playlist;
				// fSongLoaded stays false, so the path is not added to the recent list.
				if (System.String.Compare(SeqMgr.SongExt(), PageMgr.SZ_ply,
						System.StringComparison.CurrentCultureIgnoreCase) == 0) {
					SeqMgr.PlaylistOpen(szMruPath);
				}
				else {
					((AsNative.ISequence)g.Seq).Path = szMruPath;
					// A nonzero LoadSong result counts as failure: a new song is created and track
					// selection is skipped by jumping to Done.
					if (SeqMgr.LoadSong() != 0) {
						SeqMgr.FileNewMenu();
						goto Done;
					}
					fSongLoaded = true;
				}
			} else {
				szSongDir= SeqMgr.GetDefaultSongFolder();
				if (!System.String.IsNullOrEmpty(szSongDir)) {
				//! Have to set current dir, for media lib and new song export to
				//! use same dir as last song opened.
					try {
						System.Environment.CurrentDirectory = szSongDir;
					} catch (Exception ex_) {	// Ignore bad registry settings disk drive location changed, etc.
						ex3 = ex_; LogUtil.LogExceptionUlc(4320, ex3);
					}
				}
				SeqMgr.FileNewMenu();
			}
			// Out-of-range tracks fall back to the first visible track index. For example, with
			// g_fHideTrack1 = 1, a stored track of 0 or one past Count becomes 2.
			if (track <= SeqMgr.g_fHideTrack1 || track > ((AsNative.ITracks)g.Tracks).Count())
				track = SeqMgr.g_fHideTrack1 + 1;
			if (!TrkUtil.ValidTrack(track))
				track = -1;
			// The active track changes only when the current one is not UI-enabled, so a valid
			// active track is kept.
			if (!TrkUtil.TrackFlag(m_iTrackActive, TrkUtil.TF_TRACK_UI_ENABLED))
				SetTrackActive(track);
		} catch (Exception ex) { ex2 = ex; LogUtil.LogExceptionUlc(4318, ex2); }
	// Reached normally, after a failed song load, or after either try block caught an exception.
	Done:
		if (System.String.IsNullOrEmpty(((AsNative.ISequence)g.Seq).Path)
		// FileNew() was usually done above, but at least do this safety check
		// here for same issue when settings for track equal zero...:
				&& ((AsNative.ITracks)g.Tracks).Count() < 2)
			SeqMgr.FileNewMenu();

		FileChanged();

		SynthMgr.SetMidiHandlerDefault();
		Met.LoadSettings();
		MDI.RecentFileListLoad();
		// Only a song that LoadSong opened successfully goes into the recent file list.
		if (fSongLoaded)
			MDI.RecentFileListAdd(szMruPath);
		// Volumes missing from the registry default to 127.
		WOut.SetVolMaster(RegUtilAs.GetRegSettingLong(SZ_VolMaster, 127));
		WOut.SetVolAudioOut(RegUtilAs.GetRegSettingLong(SZ_VolAudio, 127));
		if (!FileVer.IsWinVistaOrLater())
			WOut.SetVolInternalSynth(RegUtilAs.GetRegSettingLong(SZ_VolSyn, 127));

		RegUtilAs1.LoadRegColors();
		Profile.FuncExit(Profile.FUNCID_CORE_LoadSettings);
		return true;
	}

	/// <summary>
	/// The mask is kept in m_maskShowFields, where EnableAudioCtrlsIfNecessary reads it; menu items
	/// are enabled only for bits that are also in SHOWFIELD_MenuMask.
	/// </summary>
	public void ShowFields(int maskShowFields) {

		m_maskShowFields = maskShowFields;

		ShowTapeButtons();
		g.MDI.EnableMenuItems(AsK.SHOWFIELD_MenuMask & maskShowFields);
	}

	/// <summary>
	/// Returns true when the relayout changed this control's Height. A nested call is rejected
	/// through the on-stack flag with a debug assert and returns false.
	/// </summary>
	public bool SetMixrHeight(int yPixelsForMixr) {
	int		old;

		old = this.Height;
		if (m_fSetMixrHeightOnStack) {
			ErrMgr.DebugAssertFalseUlc(ErrAs.ERR_CORE_CALLED_IN_RECURSIVELY);
			return false;
		}

		Profile.FuncEnter(Profile.FUNCID_SETMIXRHEIGHT, yPixelsForMixr);

		m_fSetMixrHeightOnStack = true;
		m_ypixelsForMixr = yPixelsForMixr;

		CoreLayout();
		UpdateToolbar();
		// Passing -1 blanks the mouse position clock after the relayout.
		MousePosMsec(-1);

		m_fSetMixrHeightOnStack = false;

		Profile.FuncExit(Profile.FUNCID_SETMIXRHEIGHT);
		return (old != this.Height) ? true : false;
	}

	public void EnableAudioCtrlsIfNecessary() {
	// Every visibility decision below starts from whether the audio-out field bit is set in the
	// current mask.
	bool	fShowAudioOut = (m_maskShowFields & SHOWFIELD_MASK_AudioOut) != 0;
	bool	f;

		// With audio-out shown, the master VU picture and the audio-out button with its quality
		// label are mutually exclusive, chosen by m_fShowMasterVu.
		if (fShowAudioOut) {
			PictVuMaster.Visible = m_fShowMasterVu;
			CmdAudioOut.Visible = !m_fShowMasterVu;
			LabelQuality.Visible = !m_fShowMasterVu;
			if (m_fShowMasterVu)
				PictVuMaster.Refresh();
		} else {
			CmdAudioOut.Visible = false;
			LabelQuality.Visible = false;
			PictVuMaster.Visible = false;
		}
		CheckRecordMonitor.Visible = fShowAudioOut;
		// && binds tighter than ?:, so the monitor slider is visible only when audio-out is shown
		// and the monitor checkbox is checked.
		SliderRecordMonitor.Visible = fShowAudioOut
			&& UiCtrl.TestCheckBox(CheckRecordMonitor) ? true : false;
		CheckAutoMixVol.Visible = fShowAudioOut;
		ShowVolMix();
		// The audio-out volume controls hide on the Audio view, and on Vista or later when no play
		// core exists.
		if (m_iViewStateCur == VIEWSTATE_Audio
				|| (FileVer.IsWinVistaOrLater() && Wvm.g_PlayCore == null))
			fShowAudioOut = false;
		LabelVolAudioOut.Visible = fShowAudioOut;
		SliderVolAudioOut.Visible = fShowAudioOut;

		// The master volume is shown outside the Audio view and loop editing, and on Vista or
		// later only when a play core exists.
		f = (m_iViewStateCur != VIEWSTATE_Audio && !TrkCompose.IsEditingLoop()
				//! For Vista sound architecture enable master volume and mute
				//! mode for playback, as a means to toggle-mute WDM audio.
				//! Hide on Record page so that mute button cleanly controls WDM.
				&& (!FileVer.IsWinVistaOrLater() || Wvm.g_PlayCore != null)) ? true : false;
		SliderVolMaster.Visible = f;
		LabelVolMaster.Visible = f;
		//! Hide synth volume read-only wave display on Vista and later.
		if (FileVer.IsWinVistaOrLater())
			f = false;
		// The synth volume follows the master's visibility but is always hidden on Vista or later.
		SliderVolSynth.Visible = f;
		LabelVolSynth.Visible = f;

		ShowDXVol((AudSubsys.State() >= AudSubsys.AudioState.Open) ? true : false);
		UpdateVolCtrls(false);
		//! Show new disk space values for FileSave, in case user uses drive-letter foldering...
		UpdateFreeSpace();
	}

	public bool AreAudioCtrlsVisible() {
		return true;
	}

	//! Update Audio tab audio quality text label.
	//! Be sure to call whenever changing existing song with wave tracks,
	//! or setting up a freshly new song.
	public void UpdateAudioOut() {
		UiCtrl.SetCtrlCaption(LabelQuality, Wvm.AudioQualityName(Wvm.SamplesPerSec(), Wvm.WaveOutBitsPerSample(), Wvm.WaveOutChannels()));
		//! Remaining disk record time depends on audio quality as well as disk space.
		UpdateFreeSpace();
	}

	/// <summary>
	/// Maps the active track's kind to a view number: kind 1 gives 11, TT_SERIAL gives 14, kind 0
	/// gives 12, and any other kind gives 0.
	/// </summary>
	public int ViewNotes() {
	int nMethod = TrkUtil.TrackKind(m_iTrackActive);

		if (nMethod == 1)
			return 11;
		if (nMethod == TrkUtil.TT_SERIAL)
			return 14;
		return nMethod != 0 ? 0 : 12;
	}

	public void TapeBtnClick(int iBtn) {

		// While PageMgr's event pump is running, only Stop is honored, so other buttons cannot
		// start transport from inside it.
		if (PageMgr.g_InMyDoEvents && iBtn != TAPEBTN_STOP)
			return;

		switch(iBtn) {
		case TAPEBTN_REWIND:
			RewindSong();
			break;
		case TAPEBTN_STOP:
			RecPlay.StopButton();
			break;
		// Play, Record and VU Monitor each toggle: they stop when their mode is active and
		// otherwise start it.
		case TAPEBTN_PLAY:
			if (RecPlay.IsPlaying())
				RecPlay.StopButton();
			else RecPlay.PlayButton();
			break;
		case TAPEBTN_RECORD:
			if (RecPlay.IsRecordingMoreThanVu())
				RecPlay.StopButton();
			else RecPlay.RecordSong();
			break;
		case TAPEBTN_VU_MONITOR:
			if (RecPlay.IsRecordingVu()) {
				RecPlay.StopButton();
			} else RecPlay.VuMonitorStart(Wvm.MonitoringAnyAudioTracks(), true);
			break;
		case TAPEBTN_SKIP:
			RecPlay.StopPlaying(false);		//! IED_SKIPPLAY clears Performer note on dur and pos queues.
			SeqMgr.PlaylistStartNextSong();
			break;
		}
		// Runs after every button so the tape buttons reflect the new transport state.
		UpdateTapeButtons();
	}

	/// <summary>
	/// Decodes the host sound log buffer into text entries. Each record starts with an op byte, and
	/// an op of 128 or more combines with the next byte into a 14-bit op; for example, 0x81 0x05
	/// gives (1 &lt;&lt; 7) | 5 = 133.
	/// </summary>
	public void LogAsNativeEntries() {

		if (!Profile.IsLoggingActive())
			return;

	int			dw, iGrow, cb, i, j, op, ichStop, msg;
	string		szEntry;
	System.IntPtr	hrgb;
	byte[]		rgb;

		hrgb = ((AsNative.IHostSound)g.HSnd).LogBuf(out cb);
		if (cb == 0)
			return;

		rgb = InteropUtil.RgbOfHandle(hrgb, cb);
		// A second count check after copying the bytes returns on a negative count.
		if (cb <= 0)
			return;

		for (iGrow=0; iGrow<cb;) {
			op = rgb[iGrow++];
			if (op >= 128) {
				if (iGrow >= cb)
					break;
				msg = rgb[iGrow++];
				op = ((op & 127) << 7) | msg;
			}
			// For ops above 1 the next byte is a payload length in bytes; it must be a multiple of
			// 4, or decoding stops, and each 4-byte value is logged in hex.
			if (op > 1) {
				if (iGrow >= cb)
					break;
				dw = rgb[iGrow++];
				szEntry = "~" + System.Convert.ToString(op).Trim() + " " + System.Convert.ToString(dw);
				//! Check for well-formed data.
				if ((dw & 3) != 0)
					break;
				ichStop = dw + iGrow;
				// j <= cb stops reading at the buffer end, but iGrow still jumps to ichStop, which
				// ends the outer loop when past cb.
				for (i=iGrow, j=i+4; i<ichStop && j<=cb; i+=4, j+=4)
					szEntry += " " + StrUtl.HexStr(StrUtl.LongInRgb(rgb, i));
				iGrow = ichStop;
			} else if (op == 1) {
				j = iGrow + 4;
				if (j > cb)
					break;
				dw = StrUtl.LongInRgb(rgb, iGrow);
				szEntry = "~1 " + StrUtl.HexStr(dw);
				iGrow = j;
			} else {
				// For op 0 one further byte is skipped besides the op byte itself.
				szEntry = "~0";
				++iGrow;
			}
			// Entries are written one at a time, then a single LogFlush follows the loop.
			LogUtil.LogEntryFlush(szEntry, false);
		}

		LogUtil.LogFlush();
	}

	//! Stop and set pos to zero.
	public void RewindSong() {
		// Transport is stopped before the position is moved to zero.
		if (RecPlay.IsPlayingOrRecording())
			RecPlay.StopButton();
		PosMgr.SetPosTicksFlags(0, PosMgr.PF_UpdateBit_Any);
	}

	public void PosAtEndOfSong() {
		if (RecPlay.IsPlayingOrRecording())
			RecPlay.StopButton();
		// int.MaxValue is used as the target tick; when the staff edit form is visible, it is
		// updated and the position is set again through SetPosTicks.
		PosMgr.SetPosTicksFlags(0x7fffffff, PosMgr.PF_UpdateBit_Any);
		if (TrkStaff.IsEditFormVisible()) {
			TrkStaff.Active().Update();
			PosMgr.SetPosTicks(0x7fffffff);
		}
	}

	public void StartEndTimesChanged() {
		// The label shows only the start time, and only when neither start nor end is negative.
		// The staff and loop windows are repainted in either case.
		if (!(RecPlay.MsecStartRecPlay() < 0) && !(RecPlay.MsecEndRecPlay() < 0)) {
			UiCtrl.SetCtrlCaption(LabelPosStartEnd,
				SeqMgr.FormatTimeOfMsec((int)(RecPlay.MsecStartRecPlay()))
				+ " ");
			LabelPosStartEnd.Visible = true;
		}
		else LabelPosStartEnd.Visible = false;
		PageMgr.InvalidateWinIfVisible(PageMgr.WinId_Staff);
		PageMgr.InvalidateWinIfVisible(PageMgr.WinId_Loop);
	}

	public void EditStartEndTimes(int iSelStart, int iSelEnd, bool fSampleUnits) {
		int pos, iTimeUnits;
		double m1, m2;

		// An iSelEnd of -1 means the current record/play range is used, and 0..-1 is used if
		// either end of it is negative. Otherwise the selection is converted to milliseconds from
		// samples or ticks.
		if (iSelEnd == -1) {
			m1 = RecPlay.MsecStartRecPlay();
			m2 = RecPlay.MsecEndRecPlay();
			if (m1 < 0 || m2 < 0) {
				m1 = 0;
				m2 = -1;
			}
		}
		else if (fSampleUnits) {
			m1 = SeqMgr.MsecOfSamples(iSelStart);
			m2 = SeqMgr.MsecOfSamples(iSelEnd);
		} else {
			m1 = SeqMgr.MsecOfTicksInt(iSelStart);
			m2 = SeqMgr.MsecOfTicksInt(iSelEnd);
		}

		// The position is read in the song's time units and stays 0 if the units match none of the
		// three. It is passed by value, so the later write-back reapplies the value read before
		// the dialog.
		pos = 0;
		iTimeUnits = SeqMgr.TimeUnits();
		if (iTimeUnits == PosMgr.POSUNIT_MSEC)
			pos = PosMgr.GetPosMsecInt();
		else if (iTimeUnits == PosMgr.POSUNIT_SAMPLES)
			pos = PosMgr.GetPosSample();
		else if (iTimeUnits == PosMgr.POSUNIT_TICKS)
			pos = PosMgr.GetPosTicks();

	RecPlay.ShowDlgStartEndTime(pos, m1, m2, TrkUtil.MsecTrackDur(m_iTrackActive));

		if (iTimeUnits == PosMgr.POSUNIT_MSEC)
			PosMgr.SetPosMsec(pos, false);
		else if (iTimeUnits == PosMgr.POSUNIT_SAMPLES)
			PosMgr.SetPosSample(pos, false);
		else if (iTimeUnits == PosMgr.POSUNIT_TICKS) {
			// In tick units, rests are added up to the position before it is set.
			AddRestsIfNecessaryTicks(pos);
			PosMgr.SetPosTicks(pos);
		}
	}

	//! Mouse Position Clock:
	public void MousePosMsec(int msec) {

		// A value of -1 blanks the mouse clock; the same rule applies to the ticks and samples
		// variants.
		if (msec != -1)
			UiCtrl.SetCtrlCaption(LabelMousePosText, SeqMgr.FormatTimeOfMsec(msec) + " ");
		else LabelMousePosText.Text = "";
	}

	public void MousePosTicks(int ticks) {

		if (ticks != -1)
			UiCtrl.SetCtrlCaption(LabelMousePosText, SeqMgr.FormatTimeOfTicks(ticks) + " ");
		else LabelMousePosText.Text = "";
	}

	public void MousePosSamples(int samples) {

		if (samples != -1)
			UiCtrl.SetCtrlCaption(LabelMousePosText, SeqMgr.FormatTimeOfSamples(samples) + " ");
		else LabelMousePosText.Text = "";
	}

	public void MousePosStr(string strMsg) {

		// An empty message restores the position clock's text, small layout, font and colors. Any
		// other text enlarges the label, colors it yellow and brings it to front.
		if (System.String.IsNullOrEmpty(strMsg)) {
			LabelPosText.Text = m_szTimePos;	//! Restore current pos.
			LabelPosText.Location = MDI.ScalePoint(218, 28);
			LabelPosText.Size = MDI.ScaleSize(62, 18);
			LabelPosText.Font = g.Fa.Font;
			LabelPosText.ForeColor = System.Drawing.Color.LightGreen;
			LabelPosText.TextAlign = System.Drawing.ContentAlignment.TopRight;
		}
		else {
			LabelPosText.Location = MDI.ScalePoint(218, 5);
			LabelPosText.Size = MDI.ScaleSize(500, 41);
			LabelPosText.ForeColor = System.Drawing.Color.Yellow;
			LabelPosText.Font = new System.Drawing.Font("MS Sans Serif", 20.0f, LabelBigPos.Font.Style);
			LabelPosText.Text = strMsg;

			LabelPosText.Invalidate();
			LabelPosText.BringToFront();
			LabelPosText.TextAlign = System.Drawing.ContentAlignment.TopLeft;
		}
	}

//! visualization:

	public void ShowVuPlay([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fShow) {

		// When the VU-only-on-audio-view bit is set, requests are ignored and m_fShowMasterVu
		// keeps its value.
		if (RegUtilAs.TestRegBit(AppReg.BIT_SHOW_VU_ONLY_ON_AUDIO_VIEW))
			return;

		m_fShowMasterVu = fShow;
		EnableAudioCtrlsIfNecessary();
	}

	public void VuPlayDraw(System.Drawing.Graphics canvas) {
	// A null canvas means a Graphics on MixrPict is created here and disposed at the end; drawing
	// is skipped entirely while Core is hidden.
	bool		fCleanUpCanvas = (canvas == null);

		if (fCleanUpCanvas) {
			if (!this.Visible)
				goto Done;
			canvas = MixrPict.CreateGraphics();
		}

		// Drawing proceeds unless both the no-VU-draw bit and the audio-view-only bit are set.
		if (!RegUtilAs.TestRegBit(AppReg.BIT_NO_VU_PLAY_DRAW)
				|| !RegUtilAs.TestRegBit(AppReg.BIT_SHOW_VU_ONLY_ON_AUDIO_VIEW)) {
	int			msecCur, iTrack, iKind;
	bool		fMixinPlayback;
	System.Drawing.Graphics GLAC;

			msecCur = System.Environment.TickCount;
			//! Although VU handler does this occasionally when not playing:
			PosMgr.ClkPosSamples();

			// Per-track meters start at the first visible track. MIDI tracks are drawn only when
			// they are VSTi, serial tracks according to the monitoring and record state, and all
			// other kinds are skipped.
			if (!RegUtilAs.TestRegBit(AppReg.BIT_NO_VU_PLAY_DRAW))
				for (iTrack = SeqMgr.g_fHideTrack1 + 1;
						iTrack <= ((AsNative.ITracks)g.Tracks).Count();
						++iTrack) {
					if (!TrkUtil.TrackUiEnabled(iTrack))
						continue;
					iKind = TrkUtil.TrackKind(iTrack);
					if (TrkUtil.IsTrkKindMidi(iKind)) {
						if (!TrkUtil.IsTrackVsti(iTrack))
							continue;
						fMixinPlayback = RecPlay.IsPlayingAnyAudio();
					}
					else if (iKind == TrkUtil.TT_SERIAL) {
						// When only monitored tracks play, just record-enabled serial tracks get a
						// playback meter; otherwise record-enabled tracks are skipped while
						// recording wave.
						if (RecPlay.IsPlayingOnlyMonitoredTracks()) {
							fMixinPlayback = TrkUtil.IsTrackRecordEnabled(iTrack);
						}
						else {
							fMixinPlayback = RecPlay.IsPlayingAnyAudio();
							if (RecPlay.IsRecordingWave() && TrkUtil.IsTrackRecordEnabled(iTrack))
								continue;
						}
					}
					else
						continue;
					if (fMixinPlayback) {
						// The first draw after playback starts erases the well by passing -1 to
						// VUDraw; m_fVuPlayDrawn keeps later frames from erasing again.
						if (!m_fVuPlayDrawn)
							VUDraw(canvas, iTrack, 0, -1, false, 0, 0);
						VuPlayDraw1(canvas, iTrack, msecCur);
					}
				}
			// The master meter is drawn into PictVuMaster with its own Graphics, disposed right
			// after use.
			if (m_cUpdatesFrozen == 0 && AreAudioCtrlsVisible()
					&& !RegUtilAs.TestRegBit(AppReg.BIT_SHOW_VU_ONLY_ON_AUDIO_VIEW)) {
				GLAC = PictVuMaster.CreateGraphics();
				VuPlayDraw1(GLAC, -1, msecCur);
				if (GLAC != null)
					((System.IDisposable)GLAC).Dispose();
			}
			// When audio stops, the flag resets and the mixer is invalidated, so the next playback
			// erases the wells again.
			if (RecPlay.IsPlayingAnyAudio())
				m_fVuPlayDrawn = true;
			else {
				m_fVuPlayDrawn = false;
				InvalidateMixrPict();
			}

			if (fCleanUpCanvas && canvas != null)
				((System.IDisposable)canvas).Dispose();
		}
	Done:
		;
	}

	/// <summary>
	/// A negative iTrack means the master meter. A level at or above the redline records msecCur as
	/// the spike time, and the spike stays flagged while TickCount is within the spike duration of
	/// it.
	/// </summary>
	public static void VuPlayDraw1(System.Drawing.Graphics canvas, int iTrack, int msecCur) {
		int vu = VUPlayRead(iTrack);
		typeMixinWavePaintAttr pwpa;

		if (iTrack < 0) {
	int			iBitsPerSample;
			iBitsPerSample = Wvm.WaveOutBitsPerSample();
			int levelThresh = VuRedlineLevel(iBitsPerSample);
			bool fSpike;
			if (vu >= levelThresh)
				m_msecVuMasterSpike = msecCur;
			if (System.Math.Abs(m_msecVuMasterSpike - msecCur) < AsK.MSEC_SPIKE_DURATION)
				fSpike = true;
			else fSpike = false;

			// Flags 1 draws the red warning zone, and adding 2 (flags 3) preserves the spike by
			// stopping the unlit fill at the warning line.
			VuDraw1(canvas, 0, 0, m_widthVuMaster, m_heightVuMaster,
				vu, 1 + (fSpike ? 2 : 0), levelThresh, IAddins.IStudio.BRUSH_VU_Playback);
			return;
		}
		else {
	int			iWave;
			int levelThresh = 0;
			bool fSpike = false;

			// Tracks without a wave keep a threshold of 0, which VuDraw1 replaces with 93;
			// per-wave spike times live in m_rgMixinPaintAttr.
			iWave = Wvm.IWaveOfTrack(iTrack);
			if (iWave >= 0) {
				levelThresh = VuRedlineLevel(Wvm.BitsPerSampleOfIWave(iWave));

				pwpa = m_rgMixinPaintAttr[iWave];
				if (pwpa != null) {
					if (vu >= levelThresh)
						pwpa.msecVuSpike = msecCur;
					fSpike = (System.Math.Abs(pwpa.msecVuSpike - msecCur) < AsK.MSEC_WAVE_SPIKE_DURATION)
						? true : false;
				}
			}

			VUDraw(canvas, iTrack, 0, vu, fSpike,
				levelThresh, IAddins.IStudio.BRUSH_VU_Playback);
		}
	}

	//! iChan == 2 draws the left half, 3 the right half of the VU well.
	//!
	public static bool VUDraw(System.Drawing.Graphics canvas, int iTrack, int iChan,
			int lVuPercent, bool fPreserveSpike, int vuWarn, int iBrushVu) {

	int left, bottom = 0, xRight, y = 0;
	bool fCleanUpCanvas = false;
	bool OK = false;

		if (canvas == null) {
			canvas = g.Core.MixrPict.CreateGraphics();
			fCleanUpCanvas = true;
		}

		if (!g.Core.MixrTrackVisible(iTrack, ref y, ref bottom))
			goto FuncExit;

		left = m_rgColMixr[Core.COLMIXR_METC].left - MDI.ScaleX(2);
		xRight = m_rgColMixr[Core.COLMIXR_VOLINPUT].left - MDI.ScaleX(6);
		if (left >= xRight)
			goto FuncExit;
		bottom = MDI.ScaleY(5) + bottom;				//! height of wave meter

		// A level of -1 fills the whole well white as an erase and still returns true.
		if (lVuPercent == -1) {
			canvas.FillRectangle(System.Drawing.Brushes.White,
				left, y - 2, xRight - left, bottom - y);
			goto Done;
		}
		// For example, with left 100 and xRight 200, channel 2 spans 100..149 and channel 3 spans
		// 151..200.
		if (iChan == 2)
			xRight = (xRight + left) / 2 - 1;
		else if (iChan == 3)
			left = (xRight + left) / 2 + 1;
		int flags = 1;
		if (fPreserveSpike)
			flags = 1 + 2;
		VuDraw1(canvas, left + 1, y, xRight, bottom, lVuPercent, flags, vuWarn, iBrushVu);

		//! Ruled well exterior.
		y = y - 2;
		canvas.DrawLine(System.Drawing.Pens.Gray, left - 1, y, xRight, y);				//! 3-d frame
		canvas.DrawRectangle(System.Drawing.Pens.Black, left - 1, y + 1, xRight - left + 1, bottom - y - 1);

Done:
		OK = true;
FuncExit:
		if (fCleanUpCanvas) {
			if (canvas != null)
				((System.IDisposable)canvas).Dispose();
		}
		return OK;
	}

	public static void VuDraw1(System.Drawing.Graphics canvas, int x1, int y1, int x2, int y2,
			int percent, int flags, int vuWarn, int iBrushVu) {
	int x, wLeft, xPercent2, len, y, H;
    System.Drawing.Pen color;
	System.Drawing.Brush brushTexture;
	bool fRed;
	double s;

		// Negative percents draw nothing, which is how VUPlayRead's -1 leaves the well untouched
		// here.
		if (percent < 0)
			return;

		wLeft = x2;		//! Base case warn level at right of wave well.
		fRed = ((flags & 1) != 0) ? true : false;
		if (fRed) {
			if (vuWarn == 0)
				vuWarn = 93;
			// For example, with x1 0, x2 200 and vuWarn 93, wLeft is 186, and a percent of 50
			// gives xPercent2 100.
			wLeft = (x2 - x1) * vuWarn / 100 + x1;
		}
		xPercent2 = (x2 - x1) * percent / 100 + x1;
		// The lit bar stops at the warning line; any level past it is painted solid red from wLeft
		// to xPercent2.
		x = xPercent2;
		if (xPercent2 > wLeft)
			x = wLeft;
		// The cyan style draws one line per row, using a sine shade that starts at H = len and
		// steps by 3 each row.
		if (iBrushVu == IAddins.IStudio.BRUSH_VU_PROGRESS_3D_Cyan) {
			len = y2 - y1;
			y = y1;
			H = len;
			while (y <= y2) {
				H += 3;
				s = System.Math.Sin(H / (double)(len << 2) * 3.14);

				// Multiplying by 0x101 sets equal green and blue channels, giving a cyan shade for
				// the lit part; the unlit part uses 0x10101, a gray shade.
				color = new System.Drawing.Pen(System.Drawing.Color.FromArgb(
					(127 - (int)(s * -128)) * 0x101 |
						unchecked((int)0xff000000)), 1.0F);
				canvas.DrawLine(color, x1, y, x, y);
				color.Dispose();

				color = new System.Drawing.Pen(System.Drawing.Color.FromArgb(
					(63 - (int)((1.0 - s) * -128)) * 0x10101 |
						unchecked((int)0xff000000)), 1.0F);
				canvas.DrawLine(color, x, y, x2, y);
				color.Dispose();

				++y;
			}
		}
		else {
			brushTexture = ImgUtil.TextureBrush(iBrushVu);
			len = y2 - y1;
			canvas.FillRectangle(brushTexture, x1, y1, x - x1, len);
		}
		if (xPercent2 > wLeft)
			canvas.FillRectangle(System.Drawing.Brushes.Red, wLeft, y1, xPercent2 - wLeft,
				len);
		// With flag 2 the unlit fill ends at the warning line, and nothing is filled when the
		// level is already past it.
		if ((flags & 2) != 0) {
			x2 = wLeft;
			if (xPercent2 > wLeft)
				goto Done;
		}
		if (x2 > xPercent2) {
			// Texture brush 4 fills the unlit remainder in the non-cyan styles only.
			if (iBrushVu != IAddins.IStudio.BRUSH_VU_PROGRESS_3D_Cyan)
				canvas.FillRectangle(ImgUtil.TextureBrush(4),
					xPercent2, y1, x2 - xPercent2, len);
		}
	Done:
		if (fRed)
			canvas.DrawLine(System.Drawing.Pens.Red, wLeft, y1, wLeft, y2);
	}

	//! Levels in % of 0..100.
	public static int VUPlayRead(int iTrack) {
	int iWave, iWaveSrc;
	int lVuPercent;
	int iPosCur = 0;

		// Returns -1 when wave output is not playing, which makes the drawing routines erase or
		// skip.
		if (!WOut.IsPlaying())
			return -1;							//! Erase VU displays.

		// When only monitored tracks play, position 0 is used instead of the play wave's position.
		if (!RecPlay.IsPlayingOnlyMonitoredTracks()) {
			iPosCur = WOut.PlayWave().Position;
		}

		lVuPercent = 0;
		if (iTrack < 0)
			lVuPercent = WOut.PlayWave().VUMeterPlay(iPosCur);
		else if (iTrack <= ((AsNative.ITracks)g.Tracks).Count() && Wvm.PMix() != null) {
			// A wave track reads its own mixer source; any other track reads the source of its
			// port. Tracks past Count, or with no mixer, read 0.
			iWave = Wvm.IWaveOfTrack(iTrack);
			if (iWave >= 0)
				iWaveSrc = Wvm.SrcWaveOfIWave(iWave);
			else iWaveSrc = SynthMgr.GetPortISrcWave(TrkUtil.TrackPort(iTrack));	//! Mixin channel nbr or ISRC_BAND.
			if (iWaveSrc >= 0)
				lVuPercent = ((AsNative.IMix)Wvm.PMix()).VUMeterPlay(iWaveSrc, iPosCur);
		}

		// Levels are always mapped as 16-bit, whatever the track's actual sample size.
		return VuMapToPercent(lVuPercent, 16);
	}

	//! VU nonlinear mapping & scaling for VU Read info or VU Control.
	public static int VuMapToPercent(int lVU, int cBitsPerSample) {

		// For example, a raw 10 at 16 bits becomes 15, then 62 after ×25/6, then (62 − 50) × 1.6 +
		// 20 = 39. Other bit depths skip the first scaling.
		if (cBitsPerSample == 16)
			lVU = lVU * 3 / 2;
		else if (cBitsPerSample == 8)
			lVU = lVU * 3;
		//! Make measure of wave amplitude approach appearance of VU % full.
		lVU = lVU * 25 / 6;		//! times 4.167 (Left as int for faster code!)

		// Scaled values under 20 read as silence, and results are clamped to 0..100.
		if (lVU < 20)
			lVU = 0;
		else {
			//! Compress 20..50% to 0..20%.
			if (lVU < 50)
				lVU = (int)((lVU - 20) * 0.667);
			else lVU = (int)((lVU - 50) * 1.6 + 20);		//! 50..100% to 20..100%
			if (lVU < 0)
				lVU = 0;
			else if (lVU > 100)
				lVU = 100;
		}
		return lVU;
	}

	//! Returns the VU percent level above which audio is painted as red.
	public static int VuRedlineLevel(int cBitsPerSample) {

		// Bit depths outside 8..32 are treated as 16.
		if (cBitsPerSample < 8
				|| cBitsPerSample > 32)
			cBitsPerSample = 16;
		// Integer division gives 93 for 16 bits, 87 for 8 and 95 for 24.
		return (cBitsPerSample * 100 - 100) / cBitsPerSample;
	}

	public void VuErase(System.Drawing.Graphics canvas,
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fRecordStart) {
	int			iTrack;

	//! Erase record VU off mixer displays for any record-enabled track:
		for (iTrack = SeqMgr.g_fHideTrack1 + 1;
				iTrack <= ((AsNative.ITracks)g.Tracks).Count();
				++iTrack) {
			// Only record-enabled serial tracks are erased, and the mixer is invalidated after
			// each one unless recording is just starting.
			if (TrkUtil.TrackKind(iTrack) == TrkUtil.TT_SERIAL && TrkUtil.IsTrackRecordEnabled(iTrack)) {
				VUDraw(canvas, iTrack, 0, -1, false, 0, 0);
				//! VU are over wave tracks so need to invalidate to clean up not erase:
				if (!fRecordStart)
					InvalidateMixrPict();
			}
		}
	}

	public void MetronomeDraw() {
	int			iImg;

		// The right-tick image is shown on the right tick and the other image otherwise.
		iImg = Met.IsOnRightTick() ? IMG_15x15_MetRight : IMG_15x15_MetXTick;
		MetronomeDrawImg(iImg);
	}

	//! Draw the metronome img in Core toolbar and on the staff page.
	public void MetronomeDrawImg(int iImg) {

		// Toolbar image slot 1 holds the metronome, and the staff page mirrors it while its edit
		// form is visible.
		UpdateToolbarImage(1, iImg);
		if (TrkStaff.IsEditFormVisible())
			TrkStaff.Active().MetronomeDraw(iImg);
	}
}//! Core

}// namespace astudio
