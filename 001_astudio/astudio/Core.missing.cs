using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Core
	{
		public static Core g_Core { get { return g.Core; } }

		// Mixer grid: row 1 is the first track row; columns as MixrDefaultColumns adds them.
		public const int ABOVE_STAFF_ROWS__TRACK1_AT_ROW = 1;
		public static readonly int COL_VOLUME = (int)MixCols.Vol;
		public static readonly int COL_PAN = (int)MixCols.Pan;
		public const int COLMIXR_METC = 9;				// meter column
		public const int COLMIXR_VOLINPUT = 10;

		// AutomationUtil.ModeUI() and SeqMgr.TimeUnits() values.
		public const int AUTOMATION_OFF_0 = 0;
		public const int AUTOMATION_PLAYBACK_RECORD_MAN_2 = 2;
		public const int TIMEUNIT_TICK_0 = 0;
		public const int TIMEUNIT_MSEC_2 = 2;

		// CheckAutoMixVol captions (string ids).
		public const int CAP_AUTOMIXVOL = 526;
		public const int CAP_VOLMIX = 527;
		public const int DEFAULT_VOL_MIX_WAVE_PLUS = 50;	// middle of SliderVolAudioMix

		// m_iStateEchoSyn bits, added to the first of the 8 echo toolbar images.
		public const int ECHO_SYN_OK = 1;
		public const int ECHO_WIN_OK = 2;
		public const int ECHO_LINE_OK = 4;
		public const int TOOLBAR_IMAGE_ECHO_SEND_OFF = 37;
		public const int IMG_15x15_MetXTick = 29;
		public const int IMG_15x15_MetRight = 30;

		// DlgSelControl item data (effect tags are >= 0) and track-combo kinds.
		public const int EIEFFP_TRACK_SUMMARY = -1;
		public const int EIEFFP_VSTI = -3;
		public const int EIHIDETRACK_Rearrange = 0;
		public const int EIHIDETRACK_PMIX = 1;
		public const int EIHIDETRACK_PMIX_ALLAUTO = 2;

		public const int ERR_SLOW_RECORD = 1;			// ErrMgr.NotFastEnoughMsg
		public const int ERR_SLOW_OUT = 2;
		public const int EVT_CTL_STATE_CHANGE = 234;	// log code
		// DlgAudioQuality FLAG_ShowSampleRate|ShowOut|ShowStereoOut|ShowDevOut|UpdateWvmAndReg
		public const int FOR_MASTER_WAVE_QUALITY = 0x2F;
		// MDI.m_iFocusCutCopy of the wave form; the other editors follow it (DispatchEdit).
		public const int iWaveForm = 2;

		// Pages (PageMgr.PAGE_*) and windows (PageMgr.FormOf).
		public const int PAGE_TRACK = 1;				// Compose
		public const int PAGE_AUDIO = 4;				// Metronome page
		public const int PAGE_LANDMARK = 3;				// Latency window
		public const int PAGE_METRONOME = 5;			// Metronome window

		// m_maskShowFields bits.
		public const int SHOWFIELD_MASK_AudioOut = 4;
		public const int SHOW_VOLMIX = 0x10;

		// m_maskTimerHook bits, as SetTimerHook callers pass them.
		public const int TIMER_WMM = 2;
		public const int TIMER_PERFORMER = 4;
		public const int TIMER_CONTROLLER = 8;
		public const int TIMER_TRACKING_FADER = 16;
		public const int TIMER_SYNTH_PROMPT = 32;
		public const int TIMER_US428 = 64;
		public const int TIMER_LOG_ANVIL_NATIVE = 128;
		public const int TIMER_SCROLLSELECT = 256;
		public const int TIMER_SEQ = 512;
		public const int TIMER_LATENCY = 1024;
		public const int TIMER_DEVADDED_REMOVED = 2048;

		// DXUtil effects of the master mix (track 1, as DlgDXFilter takes it).
		public const int TOOLBAR_DX_FILTERS_ACTION_SHOW_DLG = 1;
		public const int TOOLBAR_DX_FILTERS_ACTION_SHOW_MENU = 1;
		public const short TYPE_WAVE = 2;				// TrkUtil.TrackKind
		public const int UPDATE1_SCROLL_POS = 4;		// m_maskUpdate1 (UpdatePosScroll)
		public const int UPDATE1_DELAY_SHOWPAGE = 32;	// (DelayShowPage)
		public const int VIEWSTATE_Audio = 1;			// m_iViewStateCur (0 Mixer etc.)

		// Tape buttons (TapeBtnClick): Rew, Stop, Play, Rec, Vu, SkipSong, as m_rgTapeBtn orders them.
		public const int TAPEBTN_REWIND = 0;
		public const int TAPEBTN_STOP = 1;
		public const int TAPEBTN_PLAY = 2;
		public const int TAPEBTN_RECORD = 3;
		public const int TAPEBTN_VU_MONITOR = 4;
		public const int TAPEBTN_SKIP = 5;
		public const int VOL_ACTION_DBLCLICK = 7;
		public const int VOL_ACTION_DRAG = 8;
		public const int VOL_ACTION_MOUSEUP = 9;

		// Ends a column resize or fader drag begun in MixrPict_MouseDown; a left click on a
		// track row (pressed and released in one column) makes that track the active one and
		// acts on the column: rename (active track's name), kind and channel lists, on/mute/solo,
		// synth or audio input (through the timer hook), bank/program (MIDI tracks only), effects.
		// A right click on the on column cycles it too; on the fx column it edits effect settings.
		private void MixrPict_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int iRow, iCol, flags, iTrack, iKind;
			bool fClick = m_fMixrMouseDown && m_iColMixrResize == -1 && (e.Button == MouseButtons.Left ||
				(e.Button == MouseButtons.Right && (m_iColMixrMouseDown == 3 || m_iColMixrMouseDown == 9)));
			m_fMixrMouseDown = false;
			if (m_iColMixrResize != -1)
			{
				m_iColMixrResize = -1;
				MixrPict.Cursor = Cursors.Default;
			}
			StopTrackingFader();
			MixrTestMouse(e.X, e.Y, out iRow, out iCol, out flags);
			iTrack = iRow + m_iTrackTopMixr - 1;
			if (!fClick || iRow <= 0 || iCol != m_iColMixrMouseDown || iTrack > g.Tracks.Count())
				return;
			iKind = TrkUtil.TrackKind(iTrack);
			if (iCol == (int)MixCols.Label && iTrack == m_iTrackActive)
				PromptRenameTrack(iTrack);
			else if (iCol == 3)
				TrkUtil.TrackSetOnMuteSoloState(iTrack, TrkUtil.TrackUiSolo(iTrack) ? 0 : TrkUtil.TrackFlag(iTrack, 1) ? 2 : 1);
			else if (iCol == 6 && iKind == TYPE_WAVE)
				MsgOnlyAudio();		// bank/program is for MIDI tracks only
			else
			{
				SetTrackActive(iTrack);
				if (iCol == 4)
					SetTimerHook(TIMER_SYNTH_PROMPT);
				else if (iCol == 6 && iKind < TYPE_WAVE)
					PromptTrackSynthBankProgOverMixr(iTrack);
				else if (iCol == 9 && e.Button == MouseButtons.Right)
					DXUtil.EditEffectsPopup(iTrack, MixrPict.PointToScreen(new Point(e.X, e.Y)));
				else if (iCol == 9)
					DXUtil.ShowDlgDXFilter(iTrack);
				else if (iCol == 2 || (iCol == 5 && iKind < TYPE_WAVE))
				{
					ComboListBox.Items.Clear();
					if (iCol == 2)
						ComboListBox.Items.AddRange(new object[] { "Instrument", "Rhythm", "Audio 16 bit", "Audio 24 bit", "ReWire" });
					else
						SynthMgr.FillChanList(ComboListBox, 2);
					ComboListBox.Left = MixrPict.Left + m_rgColMixr[iCol].left;
					UiCtrl.SetCtrlWidth(ComboListBox, MDI.ScaleX(110));
					ComboListBoxShow(iCol == 2 ? PLS_InSetTrackKind : 4, iTrack, iCol == 5 ? TrkUtil.TrackChan(iTrack) + 1 :
						iKind + (iKind == 3 || (iKind == TYPE_WAVE && TrkUtil.TrackAudioBitsPerSample(iTrack) == 24) ? 1 : 0), MixrPict.Top + YofTrack(iTrack));
				}
			}
		}

		// The audio track's extent in the Notes column of the mixer.
		public void TrkNotesAudioDraw(System.Drawing.Graphics canvas, int iTrack, System.Drawing.Rectangle rcClip)
		{
			int y = 0, bottom = 0;
			AsNative.Wave wave = Wvm.GetWaveOfTrack(iTrack);
			if (wave == null || !MixrTrackVisible(iTrack, ref y, ref bottom))
				return;
			int cSamples = Wvm.CSamplesInWave(wave);
			int xLeft = Math.Max(TrkNotesXofTicks(0), m_rgColMixr[11].left);
			int xRight = Math.Min(TrkNotesXofTicks(SeqMgr.TicksOfSamples(cSamples)), rcClip.Right);
			if (xRight > xLeft)
			{
				using (Brush br = new SolidBrush(Color.FromArgb(120, 150, 200)))
					canvas.FillRectangle(br, xLeft, y + 2, xRight - xLeft, Math.Max(1, bottom - y - 4));
			}
		}

		// The Notes-column selection of the selected audio track, in bytes and in samples.
		public bool TrkNotesGetWaveSel(ref AsNative.Wave wave, ref int ob, ref int cbSel, ref int iSampleStart, ref int cSamples)
		{
			if (m_ticksSelEndTrkNotes == -1 || m_iTrackSelTrkNotes <= 0 || TrkUtil.TrackKind(m_iTrackSelTrkNotes) != TYPE_WAVE)
				return false;
			wave = Wvm.GetWaveOfTrack(m_iTrackSelTrkNotes);
			if (wave == null)
				return false;
			int cbPerSample = Wvm.BytesPerSample(wave);
			iSampleStart = SeqMgr.SamplesOfTicks(m_ticksSelStartTrkNotes);
			cSamples = Math.Min(SeqMgr.SamplesOfTicks(m_ticksSelEndTrkNotes), Wvm.CSamplesInWave(wave)) - iSampleStart;
			if (cSamples < 0)
				cSamples = 0;
			ob = iSampleStart * cbPerSample;
			cbSel = cSamples * cbPerSample;
			return true;
		}

		// Minutes of audio at the current quality that fit on the song's drive.
		public void UpdateFreeSpace()
		{
			try
			{
				string strDir = SeqMgr.SongDir();
				if (String.IsNullOrEmpty(strDir))
					strDir = SeqMgr.GetDefaultSongFolder();
				long cbFree = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(strDir))).AvailableFreeSpace;
				long cbPerMinute = (long)Wvm.SamplesPerSec() * Wvm.WaveOutChannels() * (Wvm.WaveOutBitsPerSample() / 8) * 60;
				if (cbPerMinute > 0)
					LabelFreeDisk2.Text = Convert.ToString(cbFree / cbPerMinute);
			}
			catch (System.IO.IOException) { }
			catch (ArgumentException) { }
		}
	}
}
