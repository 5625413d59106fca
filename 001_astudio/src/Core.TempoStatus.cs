/*
 * Handles the tempo, transposition, status, mixer and transport features of the main editing form,
 * and several of these methods call each other. SetTempoString checks its text with
 * ValidateTempoString and then calls SetTempo. ShowStatus, ShowStatusBigCopy and HideStatus take
 * turns with PosScroll for the same spot on the form. The mixer methods share the top-track index,
 * row count and column table. AfterConstructed must fill m_rgTapeBtn before ShowTapeButtons lays
 * out the buttons, and a combo-list click runs through ComboListBox_Click into
 * DoComboListBoxClick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AsBase;
using AsNative;
using IAddins;
using asUiCtrls;

namespace astudio
{
public partial class Core : IAsEditForm, IAsNativeEventHandler
{
	/// <summary>
	/// Returns false only when the user cancels the prompt, and true in every other case. The new
	/// tempo is clamped to 200000..16777215 microseconds per quarter note; the upper bound is the
	/// largest value that fits in 24 bits. Playback is paused while the tempo map changes and
	/// resumed only if DynPause reports that it forced a stop.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetTempo(int usecPerQuarterNoteNew, [MarshalAs(UnmanagedType.U1)] bool fNoWarnings)
	{
		bool fForcedStop = false;
		// Worked example: 100000 becomes 200000, which is 60,000,000 / 200,000 = 300 quarter notes
		// per minute, the fastest tempo allowed.
		if(usecPerQuarterNoteNew < 200000)
		{
			ErrMgr.DebugAssertFalseUlc(1466);
			usecPerQuarterNoteNew = 200000;
		}
		else if(usecPerQuarterNoteNew > 16777215)
		{
			ErrMgr.DebugAssertFalseUlc(1467);
			usecPerQuarterNoteNew = 16777215;
		}

		// A tempo that varies over time is replaced only after the user confirms, unless
		// fNoWarnings is set. A constant tempo equal to the new one returns early, so no undo step
		// is captured and the file is not marked changed.
		if(!SeqMgr.IsTempoConst())
		{
			if(!fNoWarnings && ErrMgr.MsgPromptStr
				("This song's tempo currently changes over time.\r\n" +
				"You are about to change it to a constant value.\r\n" +
				"Are you sure that you want to change it to a constant value?", MessageBoxButtons.OKCancel
				) == System.Windows.Forms.DialogResult.Cancel) return false;
		}
		else if(usecPerQuarterNoteNew == SeqMgr.TempoUsecPerQnote())
			return true;				// no change

		// fForcedStop records whether this pause stopped playback, so the resume at the end
		// happens only in that case.
		if(RecPlay.IsPlaying())
		{
			fForcedStop = RecPlay.DynPause(true);
			PageMgr.MyDoEvents();
		}

		// The undo state is captured before SetConstantTempo, so the undo step holds the tempo as
		// it was before the change.
		Undo.CaptureUndoTrack(1, "Tempo");

		SeqMgr.SetConstantTempo(usecPerQuarterNoteNew);
		// The cached tempo at the current position must follow the new constant value; it is
		// stored as a short.
		m_bpqTempoAtCurPos = (short) SeqMgr.ConvertTempoUsecPerQNoteToBpq(usecPerQuarterNoteNew);

		// Redraw to display new tempo.
		UpdateToolbarImage(0, -1);

		// microseconds per pixel may have changed
		TrkNotesUpdatePixelTimeScale();

		// Update Track Roll.
		if(TrkRoll.Active() != null)
			TrkRoll.Active().UpdateTempo();

		Wvm.InvalidateWaveMix();

		FileContentChanged();

		if(fForcedStop)
			RecPlay.DynPause(false);
		return true;
	}

	/// <summary>
	/// Returns false only when ValidateTempoString rejects the text, and the result of SetTempo is
	/// ignored. Warnings are turned off, so a tempo that varies is replaced without asking the
	/// user.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetTempoString(String strNewBpm)
	{
		int cBeatsPerMinute;
		int usecMidi;

		cBeatsPerMinute = ValidateTempoString(strNewBpm);
		if(cBeatsPerMinute <= 0)
			return false;

		// Beats per minute are converted to beats per quarter note and then to microseconds per
		// quarter note; both int casts truncate.
		usecMidi = (int) SeqMgr.ConvertTempoBpqToUsecPerQNote((int)BeatsPerQNoteOfBeatsPerMin(cBeatsPerMinute));

		SetTempo(usecMidi, true /* fNoWarnings */);
		return true;
	}

	/// <summary>
	/// Returns the parsed beats per minute, or 0 after showing a warning. The lower limit is 4, and
	/// the upper limit is derived from 300 beats per quarter note. Any value below 4 counts as
	/// invalid.
	/// </summary>
	public int ValidateTempoString (String strNewBpm)
	{
		const int cBeatsPerMinuteMin = 4;
		int cBeatsPerMinuteMax;
		int cval;

		cBeatsPerMinuteMax = (int)BeatsPerMinOfBeatsPerQNote (300.0);
		cval = (int)UiPrompt.NumberOfString (strNewBpm, cBeatsPerMinuteMin, (float)cBeatsPerMinuteMax, false);
		if (cval < cBeatsPerMinuteMin)
		{
			ErrMgr.MsgWarning0 ("Tempo must be between " + cBeatsPerMinuteMin + " and "
				+ cBeatsPerMinuteMax + " beats per minute");
			return 0;
		}
		return cval;
	}

	#region MenuMgr etc


	/// <summary>
	/// The metronome device is restarted only while the metronome is on, so it picks up the new
	/// time signature.
	/// </summary>
	public void TimeSigChanged()
	{
		UpdateToolbarImage(0, -1);
		if(Met.IsOn())
			Met.UpdateDeviceWithRestart();
	}

	#endregion MenuMgr etc

	#region Transpose commands

	/// <summary>
	/// The ref fields keep the step count and flags from one dialog to the next. For the whole
	/// song, the tracks of kind 0 are transposed. Otherwise, the selection in a visible staff or
	/// roll editor is tried first; if nothing was transposed there, the whole active track and its
	/// loops are transposed. Each path then runs the tie-break pass, except when a selection was
	/// transposed.
	/// </summary>
	public void TransposeMenu([MarshalAs( UnmanagedType.U1 )]bool fEntireSong)
	{
		int i, iStop, iTrack;
		String strUndo;
		bool fSelectionTransposed = false;
		DlgTranspose pdlg = new DlgTranspose();
		if(pdlg.ShowDlg(ref m_iDlgTransposecSteps, 0, ref m_iDlgTransposeFlags))
		{
			MDI.UpdateAllInvalidRegions();

			if(fEntireSong)
			{
				i = 1;
				iStop = g.Tracks.Count();
				// When bit 0 of the flags is set, this direct transpose is skipped, and only the
				// TransposeTrackTieBreakEvents pass below handles the tracks.
				if(0 == (m_iDlgTransposeFlags & 1))
				{
					for(iTrack = 1; iTrack <= iStop; iTrack++)
					{
						if(TrkUtil.TrackKind(iTrack) == 0)
						{
							g.Tracks[iTrack].Transpose((short) m_iDlgTransposecSteps);
						}
					}
				}
			}
			else
			{
				strUndo = "Transpose";
				if (TrkStaff.IsEditFormVisible())
				{
					Undo.CaptureUndoTrack (m_iTrackActive, strUndo);
					fSelectionTransposed = TrkStaff.Active().TransposeSelection (m_iDlgTransposecSteps, m_iDlgTransposeFlags);
				}
				else if (TrkRoll.IsEditFormVisible())
				{
					TrkRoll.Active().MyCaptureUndo (strUndo);
					fSelectionTransposed = TrkRoll.Active().TransposeSelection (m_iDlgTransposecSteps, m_iDlgTransposeFlags);
				}
				else
				{
					Undo.CaptureUndoTrack(m_iTrackActive, strUndo);
				}

				if(!fSelectionTransposed && 0 == (m_iDlgTransposeFlags & 1))
				{
					g.Tracks[m_iTrackActive].Transpose((short) m_iDlgTransposecSteps);
					LoopMgr.Transpose(m_iTrackActive, m_iDlgTransposecSteps);
				}
				// Setting i and iStop to the same track makes the pass below run exactly once, on
				// the active track.
				i = iStop = m_iTrackActive;
			}

			if(!fSelectionTransposed)
			{
				for(; i <= iStop; i++)
				{
	                // In whole-song mode only tracks of kind 0 are touched; in single-track mode
	                // the active track is handled whatever its kind.
	                if (TrkUtil.TrackKind(i) == 0 || !fEntireSong)
	                {
	                    TrkUtil.TransposeTrackTieBreakEvents(g.Tracks[i], m_iDlgTransposecSteps, // transpose
	                                                0,                  // from beginning
	                                                int.MaxValue, // to end of track
	                                                0,      // from note 0
	                                                127,	// to note 127
	                                                m_iDlgTransposeFlags, // reselect transposed notes
	                                                true);				// fLoopPlayStartEnd
	                }
				}
			}
			FileContentChanged();
		}
	}
	#endregion Transpose commands
	
	#region Status formatting

	/// <summary>
	/// Shows the message from resource 471 on yellow, using the progress-bar layout.
	/// </summary>
	public void ShowStatusBigCopy()
	{
		Color colorStatus = Color.Yellow;
		ShowStatus(RsrcUtl.StringRsrc0(471), colorStatus, true /* fProgress */);
	}

	/// <summary>
	/// Hides the status area only if it is visible and gives its place back to PosScroll, which
	/// ShowStatus had hidden.
	/// </summary>
	public void HideStatus()
	{
		if(Status.Visible)
		{
			if(Progress.Visible)
				Progress.Visible = false;
			Status.Visible = false;
			PosScroll.Visible = true;
		}
	}

	// ShowStatus
	// fProgress - true (use progress thermometer), false (use centered regular label)
	public void ShowStatus
		(string sMsg, Color clrBackground, [MarshalAs( UnmanagedType.U1 )]bool fProgress)
	{
		// The caption and color are always updated, even while the form is hidden. The height and
		// padding are chosen only when Status turns visible, so a later call with a different
		// fProgress keeps the current layout. An empty message hides the status area instead.
		Progress.Width = PosScroll.Width ;
		UiCtrl.SetCtrlCaption(Status, sMsg);
		Status.BackColor = clrBackground;

		if(base.Visible)
		{
			if(!string.IsNullOrEmpty(sMsg))
			{
				if(!Status.Visible)
				{
					// The progress layout is 17 scaled pixels tall with no padding, and the bar
					// starts at 0. The plain label is 32 pixels tall with 7 pixels of top padding.
					if(fProgress)
					{
						Status.Height = MDI.ScaleY(17);
						if(Status.Padding.Top != 0)
							Status.Padding = new Padding(0);
						UpdateProgress1(0, false);
					}
					else
					{
						Status.Padding = new Padding(0,7,0,0);
						Status.Height   = MDI.ScaleY(32) ;
					}
					Status.Visible = true ;
					PosScroll.Visible = false ;
				}
				Status.Refresh();
			}
			else
				HideStatus();
		}
	}

   /// <summary>
   /// Maps a mixer column index to a tooltip, and some of the text depends on the track kind (2 for
   /// audio and 3 for ReWire, as the strings show). Columns 4 and 5 build a sentence around a
   /// phrase. For example, column 5 on an audio track gives "Click to select the Audio Input
   /// channel to use when Recording this track". A column with no match triggers a debug assert and
   /// returns an empty string.
   /// </summary>
   public string StrTooltipOfTrkcol(int iTrack, int iTrkCol)
	{
		string strTooltip = null;
		int nTrackKind;

		if(iTrkCol == 0)
			return "Checked if track is active and will be altered" +
				" by the REC button.";
		if(iTrkCol == 3)
			return "Left-click or right-click here to cycle between " +
				"On, Mute(Off), and Solo for this track.";
		if(iTrkCol == 2)
			return "Click to set track kind: Instrument for MIDI notes" +
				" drawn on staff, Rhythm for drums, Audio for microphone," +
				" or ReWire to mix the output of a ReWire client application.";
		if(iTrkCol == 7)
			return "Track's playback volume, relative to other tracks" +
				" is " + Convert.ToString(PageMgr.VolUserOfVol127
				(TrkUtil.TrackVol(iTrack)));
		if(iTrkCol == 8)
			return "Track's left/right Pan position is "
				+ Convert.ToString(TrkUtil.TrackPanUser(iTrack));
		if(iTrkCol == 9)
			return "Left-click to edit track effects like Reverb, or" +
				" to have a VST-i Synthesizer play a MIDI track." +
				"  Right-click to edit effect settings.";

		if(iTrkCol == 10)
			return "For Audio tracks, click here to cause this track to" +
				" start later than the rest of the song.";

		if(iTrkCol == 11)
			return "This area displays a zoomed-out picture of each track" +
				" you can edit in measure chunks." +
				" The Compose screen lets you edit the tracks in more detail.";

		if(iTrkCol == 1)
		{
			if(iTrack == m_iTrackActive)
				return "Click here to change this track's name";

			return 
				"Click here to make this the active track, click again to" +
				" change this track's name";
		}
		else
		{
			String str;
			nTrackKind =TrkUtil.TrackKind(iTrack);
			if(iTrkCol == 5)
			{
				if(nTrackKind == 2)
					strTooltip = "Audio Input channel to use when Recording";
				else
					strTooltip = "MIDI channel to use when Playing";
			}
			else if(iTrkCol == 4)
			{
				if(nTrackKind == 2)
					strTooltip = "Audio Input Port to use when Recording";
				else if(nTrackKind == 3)
					strTooltip = "ReWire device to use when Playing";
				else
					strTooltip = "Synthesizer to use when Playing";
			}

			if(!string.IsNullOrEmpty(strTooltip))
				return "Click to select the "
					+ strTooltip + " this track";

			// Column 6 shows the WAV path of an audio track, or a note that the track is empty. It
			// gives an empty string for ReWire and the text of resource 210 for any other kind.
			if(iTrkCol == 6)
			{
				if(nTrackKind == 2)
				{
					str = ShellUtil.FriendlyFolderName(Wvm.WavePathOfTrack(iTrack));
					if(string.IsNullOrEmpty(str))
                        str = "This audio track is empty.";
					else
						str = "This audio track's .WAV file is: " + str;
					return str;
				}
				else if(nTrackKind == 3)
					return "";
				return RsrcUtl.StringRsrc0(210);
			}
		}
		ErrMgr.DebugAssertFalseUlc(1469);
		return "";
	}

	/// <summary>
	/// Scrolls the mixer so that iTrack falls within the visible rows. g_fHideTrack1 is used as an
	/// offset, so the first track shown is g_fHideTrack1 + 1. Example: with the offset at 1, 5
	/// rows, the top at 2 and iTrack at 9, the check 9 &gt; 5 + 1 holds, so the top becomes 9 - 5 +
	/// 1 = 5 and the scroller becomes 3. Rows 5 to 9 are then shown.
	/// </summary>
	public void MixrSetTrack(int iTrack) 
	{
		if(iTrack > 0 && m_cTracksInMixrPict > 0)
		{
			// Scrolling applies only when there are more tracks than fit. Otherwise the top resets
			// to the first shown track, or to -1 when there are no tracks.
			if(g.Tracks.Count() > SeqMgr.g_fHideTrack1 + m_cTracksInMixrPict)
			{
				int iTrackTop =  m_iTrackTopMixr;
				if(iTrack < m_iTrackTopMixr)
					iTrackTop = iTrack;

                int cTrackMixVisible = m_iTrackTopMixr - 1;
                if (iTrack > (m_cTracksInMixrPict + cTrackMixVisible))
                {

                    iTrackTop = iTrack - m_cTracksInMixrPict + 1;
                    if (iTrackTop < SeqMgr.g_fHideTrack1 + 1)
                        iTrackTop = SeqMgr.g_fHideTrack1 + 1;
                }

				if(iTrackTop != m_iTrackTopMixr) 
				{
					// The scroller value is a zero-based offset from the first shown track,
					// clamped to its range. The top is then worked out again from the clamped
					// value, so the two always agree.
					int iScrollerNew = iTrackTop - SeqMgr.g_fHideTrack1 - 1;
					if(iScrollerNew < 0)
						iScrollerNew = 0;
					if(iScrollerNew > MixrScroll.Maximum)
						iScrollerNew = MixrScroll.Maximum;
					
					UiCtrl.SetCtrlValue(MixrScroll, iScrollerNew);
					
					m_iTrackTopMixr = iScrollerNew + SeqMgr.g_fHideTrack1 + 1;
				} 
			}
			else if (g.Tracks.Count() == 0)
			{
				m_iTrackTopMixr = -1;
			}
			else
			{
				m_iTrackTopMixr = SeqMgr.g_fHideTrack1 + 1;
			}
		}
		else m_iTrackTopMixr = SeqMgr.g_fHideTrack1 + 1;

		// Repaints on every path, including when the top has not changed.
		InvalidateMixrPict();
		return;
	}

	/// <summary>
	/// Appends a column width. With fDefaultFromReg set, the pixel default is converted to twips
	/// and used as the default for a registry value named SZ_col plus the column index. The result
	/// is then converted back to pixels, so the registry holds the width in twips.
	/// </summary>
	public void MixrAddCol(int width, [MarshalAs( UnmanagedType.U1 )]bool fDefaultFromReg)
	{
		if (fDefaultFromReg)
		{
			width = MDI.TwipsFromPixelsX(width);
			width = RegUtilAs.GetRegSettingLong( SZ_col + Convert.ToString(m_cColsMixr).Trim(), width);
			width = MDI.PixelsFromTwipsX(width);
		}
		m_rgColMixr[m_cColsMixr].width = (short) width;
		m_cColsMixr++;
	}

	/// <summary>
	/// iState 1 changes the track kind, 2 changes the wave input and 4 changes the channel; any
	/// other value asserts. For a kind change, list indexes 0 to 2 map straight to kinds. Index 3
	/// maps to kind 2 with 24-bit audio, and index 4 maps to kind 3 after the ReWire mixer check.
	/// </summary>
	public void DoComboListBoxClick(int iState, int Index, int iTrackParm)
	{
		int iTrack, nTrackKind, Chan, iPortCur, iPort, BankProg;

		nTrackKind = TrkUtil.TrackKind (iTrackParm);
		if(iState == 1)
		{	// Change Track Kind
			iPortCur = Index;
			if(Index == 3)
				iPortCur = 2;
			else if (Index == 4)
			{
				if(RewireUtil.ShowMsgIfWeAreNotRewireMixer())
				{
					ComboListBoxHide(true);
					InvalidateMixrPict();
					return;
				}
				iPortCur = 3;
			}

			// After SetTrackKind, the kind is read back. If the change did not take, the method
			// returns without the hide and repaint at the end.
			if(TrkUtil.TrackKind(iTrackParm) != iPortCur)
			{
				PageMgr.ShowMixer();
			}

			TrkUtil.SetTrackKind(iTrackParm, iPortCur);

			if(TrkUtil.TrackKind(iTrackParm) != iPortCur)
				return;

			// Loaded samples are deleted and unloaded once no track of kind 0 or 1 is left.
			if(TrkUtil.TrackCount(1) == 0 &&
				TrkUtil.TrackCount(0) == 0 &&
				SampleMgr.SampleCount() > 0)
			{
				SampleMgr.DeleteSongSamples();
				SampleMgr.UnloadSamples();
			}

			if(iPortCur == 3)
			{
				RewireUtil.PromptAudioChanDevBus(iTrackParm);
			}
			else if(iPortCur == 2)
			{
				// Audio tracks get 16 bits, or 24 bits for index 3 unless
				// AddinMgr.RequiresBelrelio24BitTracks returns true. The depth is written only
				// when it differs from the current one.
				int wBitDepthOld = TrkUtil.TrackAudioBitsPerSample(iTrackParm);
				int wBitDepthNew = 16;
				if(Index == 3)
				{
					wBitDepthNew = 24;
					if (AddinMgr.RequiresBelrelio24BitTracks())
					{
						ComboListBoxHide(true);
						InvalidateMixrPict();
						return;
					}
				}
				if(wBitDepthNew != wBitDepthOld)
				{
					TrkUtil.SetTrackAudioBitsPerSample(iTrackParm, wBitDepthNew);
				}
			}
			// A kind change on the active track refreshes the menus and the transport buttons,
			// because the Vu button depends on the kind.
			if(iTrackParm == m_iTrackActive)
			{
				MDI.EnableMenusTrackChanged();	// enables track menus, Draw menu
				ShowTapeButtons();              // need Vu or not
			}
			FileTrackListChanged();
		}
		else if(iState == 2)
		{
			// Change Wave Input for track. Only visible if track is Wave.

			iPort = UiCtrl.ItemDataOfSelectedIndex(ComboListBox);

			// An item data value of -2 opens the ReWire routing prompt instead of setting a port.
			// A real port change on a record-enabled track stops wave or Vu recording first.
			if(iPort == -2)
			{
				if(RewireUtil.ShowMsgIfWeAreNotRewireMixer())
					return;
				RewireUtil.PromptAudioChanDevBus(iTrackParm);
			}
			else if(TrkUtil.TrackWaveDevIn(iTrackParm) !=  iPort)
			{
				if(TrkUtil.IsTrackRecordEnabled(iTrackParm))
				{
					if(RecPlay.IsRecordingWave() || RecPlay.IsRecordingVu())
						RecPlay.StopButton();
				}

				// Wave Input change.  Placed after StopButton.
				TrkUtil.SetTrackWaveDevIn(iTrackParm, iPort);
			}
		}
		else if(iState == 4)
		{
			// Change channel.
			if(nTrackKind == 2)
			{
				// Wave.
				int WaveChan = ComboListBox.SelectedIndex;
				// Recording stops only if the channel actually changes and the track is
				// record-enabled.
				if(WaveChan != TrkUtil.TrackWaveChan(iTrackParm)
					&& TrkUtil.IsTrackRecordEnabled(iTrackParm))
				{
					if(RecPlay.IsRecordingWave() || RecPlay.IsRecordingVu())
						RecPlay.StopButton();
				}
				TrkUtil.SetTrackWaveChan(iTrackParm, WaveChan);
				TrkUtil.ChanName(TrkUtil.TrackWaveChan(iTrackParm));
			}
			else if(nTrackKind != 3)
			{
				// MIDI.
				Chan = UiCtrl.ItemDataOfSelectedIndex(ComboListBox);
				// Any negative item data becomes -1, which leaves the track out of the
				// duplicate-channel search below.
				if(Chan < 0)
					Chan = -1;
				Undo.CaptureUndoTrack(iTrackParm, "Track Channel");
				TrkUtil.SetTrackChan(iTrackParm, Chan);

                // Check for dupe channels, and then set the same bank and prog
				for(iTrack = 1; iTrack <= g.Tracks.Count(); iTrack++)
				{
					// The first other non-audio track with the same channel and port that has a
					// bank and program (not -1) gives them to this track, and the search stops
					// there.
					if(iTrack != iTrackParm
						&& TrkUtil.TrackKind(iTrack) != 2
						&& TrkUtil.TrackChan(iTrack) == Chan
						&& Chan != -1
						&&	TrkUtil.TrackPort(iTrack) == TrkUtil.TrackPort(iTrackParm) 
						)
					{
						BankProg = TrkUtil.TrackBankProg(iTrack, false);
						if(BankProg != -1)
						{
							TrkUtil.SetTrackBankProg(iTrackParm, BankProg);
							break;
						}
					}
				}
			}
			InvalidateMixrPict();
		}
		else
		{
			ErrMgr.DebugAssertFalseUlc(1441);
		}

		ComboListBoxHide(true);
		InvalidateMixrPict();
	}

	/// <summary>
	/// Rebuilds the position, start and length tooltips with the name of the current time unit.
	/// </summary>
	public void UpdateTimeUnits()
	{
		string strCaption = SeqMgr.TimeUnitsNameCur(false);

		string str = "Song's current position in " + strCaption + " - click to change formats or start/end times";
		ToolTip1.SetToolTip(LabelPosText, str);
		ToolTip1.SetToolTip(CmdPosText, str);
		ToolTip1.SetToolTip(LabelPosStartEnd,
			"Song's Start time in " + strCaption + " - click to change start/end times");
		ToolTip1.SetToolTip (LabelDur,
			"Song's length in " + strCaption);
	}


	public void MySetSeqModified()
	{
		SeqMgr.SetSeqModified();
	}
	
	/// <summary>
	/// Bit i of maskShow shows m_rgTapeBtn[i]. Example: with field bits 0 and 1 set and an audio
	/// track active, the mask is 31, which shows Rew through Vu. Shown buttons sit side by side,
	/// each starting at the Right of the one before. Hidden buttons take no space, so the Step
	/// button and the slider follow the last visible button.
	/// </summary>
	public void ShowTapeButtons()
	{
		int iTapeBtn;
		int maskShow = 0;
		Button cmd;
		int xx, y;
		bool fShow;

		// Bits follow m_rgTapeBtn: Rew, Stop, Play, Rec, Vu, SkipSong.
		if(SeqMgr.IsPlaylistActive())
		{
			maskShow = (1 << 1) | (1 << 2) | (1 << 5);
		}
		else if(0 != (m_maskShowFields & 1))
		{
			maskShow = (1 << 0) | (1 << 1) | (1 << 2);

			if(0 != (m_maskShowFields & 2))
			{
				maskShow |= (1 << 3);

                // It's a wave track, so show the Vu button.
				if(TrkUtil.TrackKind(m_iTrackActive) == 2)
					maskShow |= (1 << 4);
			}
		}
		// else all off

		// Position the visible tape buttons left to right.
		xx = MDI.ScaleX(4)
			- TapeBtn_Rew.Margin.Left;
		y = MDI.ScaleY(51);
		for(iTapeBtn = 0; iTapeBtn < 6; iTapeBtn++)
		{
			fShow = ((maskShow & (1 << iTapeBtn)) != 0);
			cmd = m_rgTapeBtn[iTapeBtn];
			if(fShow)
			{
				cmd.Location = new Point(xx, y);
				xx = cmd.Right;             // where to put next one
			}
			cmd.Visible = fShow;

		}

		// Position Step button and Sens slider after the tape buttons.
		CmdStep.Location = new Point(
			MDI.ScaleX(5) + xx,
			y);
		CmdStep.Size = MDI.ScaleSize(40, 22);

		SliderSensitivity.Location = new Point(MDI.ScaleX(7) + xx, MDI.ScaleY(22) + y);

		UpdateTapeButtons();
	}
	#endregion
	
	#region Mixer page event and other handlers
	/// <summary>
	/// Invalidates the wave view of each mixin index from 0 up to g_cWaveMixin - 1.
	/// </summary>
	public void TrkNotesInvalidateAudioTracks()
	{
		int cMixinTrack;

		for(cMixinTrack = 0; cMixinTrack < Wvm.g_cWaveMixin; cMixinTrack++)
			TrkNotesInvalidateWaveView(cMixinTrack);
	}

    /// <summary>
    /// Row 0 is used for iTrack 0, and a track's row is iTrack - top + 1. Example: with the top at
    /// 3, track 5 paints row 3 at y = 3 × the row height. Tracks above the top, or rows past the
    /// row count, paint nothing.
    /// </summary>
    public void InvalidateMixrPictTrack(int iTrack)
    {
        int iMixrTrack = 0;

        if (iTrack != 0)
        {
            if(iTrack < m_iTrackTopMixr)
                return;
             iMixrTrack = iTrack - m_iTrackTopMixr + 1;
             if(iMixrTrack >= m_cTracksInMixrPict)
                 return;
        }

	    Rectangle rectTrack =
		    new Rectangle(0, m_cyPerRowMixr * iMixrTrack, MixrPict.Width, m_cyPerRowMixr);
        MixrPict.Invalidate(rectTrack);
    }

    /// <summary>
    /// Counts right shifts until the value reaches zero and subtracts one, which gives the floor of
    /// log2. For example, 8 gives 3, 10 gives 3 and 0 gives -1.
    /// </summary>
    public int LogBase2(uint iVal)
	{
		int l = 0;

		if (iVal > 0x0)
		{
			while (iVal > 0x0)
			{
				iVal >>= 1;
				l++;
			}
		}
		return l-1;
	}

	// Command handler from track list context menu.
	public void TrkListContextMenuHandler(int iMenu)
	{
		// Acts on m_iTrackMenu. Muting toggles between states 0 and 1, and soloing between 0 and
		// 2. Any other menu index does nothing.
		int nOnMuteSoloStateNew;

		switch(iMenu)
		{
			case 0:
				// Toggle muting.
				nOnMuteSoloStateNew = TrkUtil.TrackFlag(m_iTrackMenu, 1)  ? 0 :  1;
				TrkUtil.TrackSetOnMuteSoloState(m_iTrackMenu, nOnMuteSoloStateNew);
				break;
			
			case 1:
				// Toggle soloing.
				nOnMuteSoloStateNew = (TrkUtil.TrackUiSolo(m_iTrackMenu)) ?
					0 : 2;
				TrkUtil.TrackSetOnMuteSoloState(m_iTrackMenu, nOnMuteSoloStateNew);
				break;

			case 2:
				TrkUtil.MoveTrackUpInList(m_iTrackMenu);
				break;

			case 3:
				PromptRenameTrack(m_iTrackMenu);
				break;

			case 4:
				TrkUtil.TrackClone(m_iTrackMenu, 0);
				break;

			case 5:
				Undo.CaptureUndoTrack(m_iTrackMenu, "Erase");
				TrkUtil.EraseTrack1(m_iTrackMenu, -1 , true /* fCaptureUndo */ );
				break;

			case 6:
				CtrlUtl.ResetAutoStreamForTrack(m_iTrackMenu, -1, -1);
				break;

			case 7:						
				ShowDlgTrackPanVol(true);
				break;

			case 8:
				TrkUtil.DeleteTrackMenu(m_iTrackMenu);					
				break;
		}
	}

	/// <summary>
	/// The timer runs every 20 ms while bit 4 of the hook mask is set, and every 62 ms otherwise;
	/// the value is also passed to HSnd property 4.
	/// </summary>
	private static void UpdateTimerInterval()
	{
		m_msecTimerInterval = (m_maskTimerHook 
			& (4))                                      // playing (or synced)
			== 0 ? 62 : 20;
		g.HSnd.SetPropInt(4, m_msecTimerInterval);
	}
	#endregion

	#region Volume dlg
	/// <summary>
	/// Registry bit 53 chooses a slider maximum of 127 instead of 100 for the three volume sliders.
	/// </summary>
	public void Vol127PrefChanged()
	{
		int limit;

		if (!RegUtilAs.TestRegBit(53))
			limit = 100;
		else
			limit = 127;
		SliderVolMaster.Maximum = limit;
		SliderVolSynth.Maximum = limit;
		SliderVolAudioOut.Maximum = limit;
	}

	/// <summary>
	/// The device sliders are refreshed only while the program is running and the user is not
	/// dragging a volume slider. m_fIgnoreEvents stays true only while they are being set. The
	/// synth slider is set only before Windows Vista. Auto mix is checked when the mix volume is 0,
	/// and auto scale is checked when registry bit 107 is clear.
	/// </summary>
	public void UpdateVolCtrls([MarshalAs( UnmanagedType.U1 )]bool fFromDevice)
	{
		int vol;

		// Update Master, Synth, and Audio Out sliders.
		if(!m_fVolScrollActive && g.State() == g.GSTATE_Running)
		{
			m_fIgnoreEvents = true;
			UiCtrl.SetCtrlValue(SliderVolMaster, PageMgr.VolUserOfVol127(WOut.GetVolMaster(fFromDevice)));
			UiCtrl.SetCtrlValue(SliderVolAudioOut, PageMgr.VolUserOfVol127(WOut.GetVolAudioOut(fFromDevice)));
			if(!FileVer.IsWinVistaOrLater())
				UiCtrl.SetCtrlValue(SliderVolSynth, PageMgr.VolUserOfVol127(WOut.GetVolInternalSynth(fFromDevice)));
			m_fIgnoreEvents = false;
		}

		UiCtrl.SetCtrlValue(SliderRecordMonitor, PageMgr.VolUserOfVol127(SynthMgr.g_lVolMonitor));
		UiCtrl.SetCtrlValue(SliderVolAudioMix, SeqMgr.VolMix());
		vol = SeqMgr.VolMix() == 0 ? 1 : 0;
		UiCtrl.SetCheckBox(CheckAutoMixVol, vol != 0);
		vol = !RegUtilAs.TestRegBit(107) ? 1 : 0;
		UiCtrl.SetCheckBox(CheckAutoScale, vol != 0);
	}
	#endregion
	#region unit tests
	/// <summary>
	/// Always returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool AreUnitTestsActive()
	{
		return false;
	}
	#endregion
	
	/// <summary>
	/// Runs only when logging to a file. It packs nine status checks into the bits 1 to 256 and
	/// logs the clock position only when it has changed. Each LogStateChange call compares its
	/// flags with the stored previous value. When the packed flags change, the start, end, duration
	/// and tick bounds are logged. Exceptions are logged and not rethrown.
	/// </summary>
	public void LogPlayRecState()
	{
		int flagsNow;
		Exception e = null;

		if(LogUtil.IsLoggingToFile())
		{
			try
			{
				flagsNow = 0;
				if(Met.IsSyncOnStack())
					flagsNow |= 1;
				if(SynthMgr.IgnoreMidiEvents)
					flagsNow |= 2;
				if(RecPlay.IsPlayingUnmonitored())
					flagsNow |= 4;
				if(RecPlay.IsRecordingMoreThanVu())
					flagsNow |= 8;
				if(RecPlay.IsPlayingLocal())
					flagsNow |= 16;
				if(RecPlay.StartEndLimitsPlayback())
					flagsNow |= 32;
				if(AudSubsys.IsResetOnStack())
					flagsNow |= 64;
				if(AudSubsys.IsResetDelayed())
					flagsNow |= 128;
				if(Wvm.AreViewersLockedOut())
					flagsNow |= 256;

				if(m_logprevClkPosMsec != PosMgr.ClkPosMsec())
				{
					LogUtil1.LogEntryCoded(199,
						1,
						PosMgr.ClkPosMsec());
					m_logprevClkPosMsec = PosMgr.ClkPosMsec();
				}

				LogStateChange(0,
					Met.StateFlags(), ref m_flagsPrevMet);
				LogStateChange(1,
					Rtas.StateFlags(), ref m_flagsPrevRtas);
				LogStateChange(2,
					RecPlay.StateFlagsRecording(), ref m_flagsPrevRecording);
				LogStateChange(3,
					RecPlay.StateFlagsPlaying(), ref m_flagsPrevPlaying);
				LogStateChange(4,
					RecPlay.StateFlagsStartEndRecPlayLoop(), ref m_flagsPrevStartEndRecPlayLoop);

				if(LogStateChange(5,
					flagsNow, ref m_logprevFlagsLog))
				{
					LogUtil1.LogEntryCoded(199,
						2,
						RecPlay.MsecStartRecPlay(), RecPlay.MsecEndRecPlay(),
						SeqMgr.MsecDuration(),
						RecPlay.TicksEndRecPlay());
				}
			}
			catch(Exception eX)
			{
				e = eX;
				LogUtil1.LogEntryCoded(153,
					15212, e.ToString());
			}
		}
	}

	/// <summary>
	/// The scroll maximum is 1073741823, which is 2^30 - 1. The order of the buttons in m_rgTapeBtn
	/// sets the bit order that ShowTapeButtons uses. Each button's Tag holds its index so the
	/// shared handlers can tell the buttons apart. This must run before ShowTapeButtons.
	/// </summary>
	private void AfterConstructed()
	{
		int iTapeBtn;
		Button btn;

		PosScroll.Maximum = 1073741823;
		MixrScroll.Maximum = 1073741823;
		LabelBigPos.Font = new Font("MS Sans Serif", 40f, LabelBigPos.Font.Style);

		CmdEditTrack.Location = new Point(4 - CmdEditTrack.Margin.Left, 96);
		CmdAudioOut.Location = new Point(4 - CmdAudioOut.Margin.Left, 113);

		m_rgTapeBtn = new Button[]
		{
			TapeBtn_Rew, TapeBtn_Stop, TapeBtn_Play, TapeBtn_Rec, TapeBtn_Vu, TapeBtn_SkipSong
		};
		for(iTapeBtn = 0; iTapeBtn < 6; iTapeBtn++)
		{
			btn = m_rgTapeBtn[iTapeBtn];
			btn.Tag = iTapeBtn;
			btn.Size = MDI.ScaleSize(40, 29);
			btn.TabStop = false;
			btn.Click += new EventHandler(TapeBtn_Click);
			btn.MouseDown += new MouseEventHandler(TapeBtn_MouseDown);
			btn.MouseUp += new MouseEventHandler(TapeBtn_MouseUp);
			btn.FlatStyle = FlatStyle.Standard;
			btn.UseVisualStyleBackColor = true;
		}
	}

	/// <summary>
	/// Sets the form height to zero and drops the reference, so a second call does nothing.
	/// </summary>
	private void CloseMxline()
	{
		if(m_pformMxline != null)
		{
			m_pformMxline.Height = 0;
			m_pformMxline = null;
		}
	}

	/// <summary>
	/// Does nothing while the list state is 0 or while a click is already being handled.
	/// </summary>
	private void ComboListBox_Click()
	{
		LogUtil1.LogControlClick(ComboListBox);
		if (!m_fIgnoreComboListBoxClick)
		{
			if (m_iStateComboListBox != 0)
			{
				// The list closing under a prompt of this click (DropDownClosed) must not click again.
				m_fIgnoreComboListBoxClick = true;
				DoComboListBoxClick (m_iStateComboListBox,
					ComboListBox.SelectedIndex, m_iTrackComboListBox);
				m_fIgnoreComboListBoxClick = false;
			}
		}
	}
	
	/// <summary>
	/// Resets the column count and adds 12 columns. Columns 7 and 8 are 100 scaled pixels wide when
	/// the client area is wider than 640 scaled pixels, and 20 otherwise. The last column has a
	/// default width of 535 and fills the rest of the window.
	/// </summary>
	private void MixrDefaultColumns([MarshalAs( UnmanagedType.U1 )]bool fDefaultFromReg)
	{
		m_cColsMixr = 0;

		MixrAddCol(MDI.ScaleX(10),  fDefaultFromReg);
		MixrAddCol(MDI.ScaleX(73),  fDefaultFromReg);
		MixrAddCol(MDI.ScaleX(57),  fDefaultFromReg);
		MixrAddCol(MDI.ScaleX(17),  fDefaultFromReg);

		MixrAddCol(MDI.ScaleX(110), fDefaultFromReg);
		MixrAddCol(MDI.ScaleX(46),  fDefaultFromReg);
												
		MixrAddCol(MDI.ScaleX(87),  fDefaultFromReg);

		if(MDI.GetClientWidth() > MDI.ScaleX(640))
		{
			MixrAddCol(MDI.ScaleX(100), fDefaultFromReg);
			MixrAddCol(MDI.ScaleX(100), fDefaultFromReg);
		}
		else
		{
			MixrAddCol(MDI.ScaleX(20), fDefaultFromReg);
			MixrAddCol(MDI.ScaleX(20), fDefaultFromReg);
		}

		MixrAddCol(MDI.ScaleX(13), fDefaultFromReg);
		MixrAddCol(MDI.ScaleX(20), fDefaultFromReg);
		MixrAddCol(MDI.ScaleX(535), fDefaultFromReg);		// rest of window
	}
	}
}
