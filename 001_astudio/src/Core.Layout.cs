/*
 * Keeps the main window's bottom strip in step with the song: pending UI refreshes, the active
 * track, control layout, edit commands and cue markers. Callers request refreshes by setting bits
 * in m_maskUpdate1, and DoUpdates later runs the matching handlers inside a freeze. SetTrackActive
 * cleans up a requested index and passes it to SetTrackActive1, which moves record-enable flag 8
 * and track flag 0x4000, then syncs the combo, mixer, time signature and pages. CoreLayout works
 * out m_cTracksInMixrPict and m_cyPerRowMixr, which ITrackOfY, MixrRowMax and MixrTrackVisible
 * then use.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using AsNative;
using AsBase;
using IAddins;

using System.IO; 

namespace astudio
{
	public partial class Core : IAsEditForm, IAsNativeEventHandler
	{
		#region Updates

		/// <summary>
		/// Runs only when some bit is pending, the app is running, updates aren't frozen, and no
		/// MDI child is being added or modal dialog is open. Otherwise the bits stay set for a
		/// later call. Bits are read in a fixed order: 128 size, 64 track list, 2 combo, 4 scroll,
		/// 32 delayed page, 16 tape buttons, 1 caption, 4096 toolbar, 256/512 automation, then 4
		/// and 16 again, then 2048 cue list.
		/// </summary>
		public void DoUpdates()
		{
			// Holds the caught exception so it can be passed to the log call.
			Exception pe = null;
			if (m_maskUpdate1 != 0 && g.State() == g.GSTATE_Running && !AreUpdatesFrozen() &&
					!MDI.IsAddingMdiChildForms() && !MDI.InModalDialog)
			{
				Profile.FuncEnter(52, m_maskUpdate1);
				// Freezes before any handler runs, with the thaw after the try/catch. A DoUpdates
				// call made from inside a handler then fails the AreUpdatesFrozen guard instead of
				// re-entering.
				UpdatesFreeze();
				try
				{
					if ((m_maskUpdate1 & 128) != 0)
					{
						MDI.DoUpdateMdiSize();
						// Only bit 128 is cleared here. DoFileTrackListChanged clears 64 itself
						// and DoUpdateAutom clears 256 and 512.
						m_maskUpdate1 &= ~128;
					}
					if ((m_maskUpdate1 & 64) != 0)
					{
						DoFileTrackListChanged();
					}
					if ((m_maskUpdate1 & 2) != 0)
					{
						DoUpdateTrackCombo();
					}
					if ((m_maskUpdate1 & 4) != 0)
					{
						DoUpdatePosScroll();
					}
					if ((m_maskUpdate1 & 32) != 0)
					{
						DoDelayShowPage();
					}
					if ((m_maskUpdate1 & 16) != 0)
					{
						DoUpdateTapeButtons();
					}
					if ((m_maskUpdate1 & 1) != 0)
					{
						DoUpdateCaption();
					}
                    if ((m_maskUpdate1 & 4096) != 0)
                    {
                        DoUpdateToolbar();
                    }
					if ((m_maskUpdate1 & (256 | 512)) != 0)
					{
						// Bit 512 asks for a forced redraw. A mask holding 512 gives fRedraw true,
						// while 256 alone gives false.
						bool fRedraw = ((m_maskUpdate1 >> 9) & 1) != 0;
						DoUpdateAutom(fRedraw);
					}
					// Checked a second time so scrolling and tape buttons run again if bit 4 or 16
					// is still set after the handlers in between.
					if ((m_maskUpdate1 & 4) != 0)
					{
						DoUpdatePosScroll();
					}
					if ((m_maskUpdate1 & 16) != 0)
					{
						DoUpdateTapeButtons();
					}
					if ((m_maskUpdate1 & 2048) != 0)
					{
						FillCueList("");
					}
				}
				catch (Exception e)
				{
					pe = e;
          // The exception is logged and swallowed so the thaw and FuncExit below still run.
          LogUtil.LogExceptionUlc(3216,pe);
        }
				UpdatesThawNoRecurse();
				Profile.FuncExit(52);
			}
		}
		/// <summary>
		/// Clears both automation bits even when no automation form is active, so DoUpdates doesn't
		/// keep finding them set.
		/// </summary>
		public void DoUpdateAutom(bool fForceRedraw)
		{
			if (Autom.Active() != null)
			{
				Autom.Active().RefreshCtrls(fForceRedraw);
			}
			m_maskUpdate1 &= ~(256 | 512);
		}
		#endregion Updates

		#region Layout

		#region SetTrackActive

    public void SetTrackActive(int iTrack)
    {
      // The call is ignored past the running state or when iTrack exceeds the track count. A
      // request for the hidden first track moves to the next one. For example, with g_fHideTrack1
      // = 1 and three tracks, iTrack 1 becomes 2. With g_fHideTrack1 = 0 and no tracks, iTrack 0
      // becomes 1 and then -1.
      if (g.State() <= g.GSTATE_Running &&
          iTrack <= g.Tracks.Count())
      {
        if (iTrack == SeqMgr.g_fHideTrack1)
        {
          iTrack = SeqMgr.g_fHideTrack1 + 1;
        }

        if (iTrack > g.Tracks.Count())
          iTrack = -1;

        SetTrackActive1(iTrack, false);
      }
    }

    /// <summary>
    /// Makes iTrack the active track, with -1 meaning none. fMultiSelect toggles the target's
    /// record-enable flag instead of moving it.
    /// </summary>
    public void SetTrackActive1(int iTrack, bool fMultiSelect)
		{
			if (g.State() <= g.GSTATE_Running)
			{
				int nNum = 0, nDen = 0, j;
				Profile.FuncEnter(22, iTrack);
				// Multi-select is only allowed while g_handlerMAudio2 is set.
				if (AddinMgr.g_handlerMAudio2 == null)
				{
					fMultiSelect = false;
				}
				// "No track" on page 13 with a hidden first track selects that hidden track 1
				// instead.
				if (iTrack == -1)
				{
					if (SeqMgr.g_fHideTrack1 != 0 &&
							PageMgr.PageActive() == 13 && g.Tracks.Count() >= 1)
					{
						iTrack = 1;
					}
				}
				// Index 0 skips all the work below, while -1 passes because it is never above the
				// count.
				if (iTrack != 0 && iTrack <= g.Tracks.Count())
				{
					if (g.HSnd.GetPropInt(1) != 0)
					{
						SetTimerHook(128);
					}
					// Saves the sequence-modified state so the flag edits below don't mark the
					// song as modified. It is restored after the loop and again after DoUpdates.
					bool fFormat = SeqMgr.IsSeqModified();

					bool fInvalidateMixr, fChanged;

					int ikindTrackOld = TrkUtil.TrackKindViewer(m_iTrackActive);
					int ikindTrackNew = TrkUtil.TrackKindViewer(iTrack);
					// Multi-select survives only if the old or the new track has viewer kind 2.
					if (ikindTrackOld != 2 && ikindTrackNew != 2)
					{
						fMultiSelect = false;
					}
					fChanged = iTrack != m_iTrackActive;
					fInvalidateMixr = fChanged;
					// The VU monitor is stopped when the track changes while recording VU without
					// sound-card mixing, and restarted near the end with the new track.
					bool fAudioMonStop = RecPlay.IsRecordingVu() &&
						!WaveConv.IsRecSndCardMixActive();
					if (fAudioMonStop && fChanged)
					{
						RecPlay.StopButton();
					}
					bool fCurRecordEnabled = false;
					if (iTrack != -1)
					{
						fCurRecordEnabled = TrkUtil.IsTrackRecordEnabled(iTrack);
					}
					// Walks the visible tracks only. In single-select, flag 8 is set on iTrack and
					// cleared on every other visible track, so with iTrack -1 all are cleared. In
					// multi-select, only iTrack's flag is flipped.
					for (j = SeqMgr.g_fHideTrack1 + 1; j <= g.Tracks.Count(); j++)
					{
						if (j == iTrack)
						{
							if (fMultiSelect)
							{
								if (fCurRecordEnabled)
								{
									TrkUtil.SetTrackFlag(iTrack, 8, false);
									fInvalidateMixr = true;
								}
								else
								{
									TrkUtil.SetTrackFlag(iTrack, 8, true);
									fInvalidateMixr = true;
								}
							}
							else if (!fCurRecordEnabled)
							{
								TrkUtil.SetTrackFlag(iTrack, 8, true);
								fInvalidateMixr = true;
							}
						}
						else
						{
							if (!fMultiSelect && TrkUtil.IsTrackRecordEnabled(j))
							{
								TrkUtil.SetTrackFlag(j, 8, false);
								fInvalidateMixr = true;
							}
						}
					} // for
					SeqMgr.SetSeqModifiedTo(fFormat);

					bool fSelChanged = false;
					bool fSel2Changed = false;
					if (fChanged)
					{
            // Clears 0x4000 on the previous track, range-checked because m_iTrackActive may be -1
            // or past a shortened track list.
            if (m_iTrackActive >= 1 &&
                 m_iTrackActive <= g.Tracks.Count())
            {
              track pTrkOld = g.Tracks[m_iTrackActive];
              TrkUtil.SetTrackFlags1(pTrkOld, TrkUtil.TrackFlags1(pTrkOld) & ~0x4000);
            }
            if (iTrack != -1)
						{ // not no track
							if (!SeqMgr.InTempSequence())
							{
								// Chooses between a full page reshow (fSelChanged) and only
								// relaying out the forms (fSel2Changed), based on how the kind and
								// editor of the old and new track compare.
								if (NotesVisible() || HaveNotesFormsBeenAddedToMDI())
								{
									if (ikindTrackNew != ikindTrackOld)
									{
										if (PageMgr.PageActive() != 0)
										{
											fSelChanged = true;
										}
									}
									else
									{
                    if(ikindTrackOld == 2 && ikindTrackNew == 2) {
                      TrkWave pTrkWave = (TrkWave)PageMgr.FormOf(14);
                      // Since ViewCount must exceed 1, the first part reduces to the track not
                      // being visible. With two views and iTrack hidden, fSel2Changed becomes
                      // true.
                      if ((!pTrkWave.IsTrackVisible(iTrack) || 1 >= pTrkWave.ViewCount()) &&  1 < pTrkWave.ViewCount()) {
                        fSel2Changed = true;
                      }
                    } else if (TrkUtil.TrackShownWithPercEditor(iTrack) != TrkUtil.TrackShownWithPercEditor(m_iTrackActive))
                    {
                      fSelChanged = true;
                    }
                    else if (ikindTrackOld == 0 && ikindTrackNew == 0 && TrkStaff.IsEditFormVisible())
                    {
                      // With one view, only a change of staff style sets fSel2Changed. With
                      // several views, it is set only when iTrack isn't already visible.
                      if (!TrkStaff.Active().IsTrackOrLoopVisible(iTrack) || 1 >= TrkStaff.Active().ViewCount())
                      {
                      if (TrkUtil.TrackStaffStyle(m_iTrackActive) != TrkUtil.TrackStaffStyle(iTrack)) {
                          fSel2Changed = true;
                      }
                      if (1 < TrkStaff.Active().ViewCount())
                      {
                          fSel2Changed = true;
                      }
                      }
                    }
                  }
								}
							}

							// Stored before DoUpdates below so the update handlers see the new
							// track. It is stored again after the combo sync so the -1 case is
							// covered too.
							m_iTrackActive = iTrack;
							m_iKindTrackActive = TrkUtil.TrackKind(iTrack);
							if (TrkUtil.IsTrkKindMidi(ikindTrackNew) &&
								  !RecPlay.IsPlayingOrRecording() && iTrack > SeqMgr.g_fHideTrack1)
							{
								SynthMgr.RefreshMidiHandler();
								// Sends the new track as clock parameter 3 only when idle and the
								// track isn't the hidden one.
								g.HSnd.ClockSetParam(3, iTrack);
							}

							if (PageMgr.PageActive() == 0)
							{ //page is notes
								ShowTapeButtons();
							}

              // Here m_iTrackActive equals iTrack and isn't -1, so the index is in range.
              track pTrk = g.Tracks[m_iTrackActive];
              TrkUtil.SetTrackFlags1(pTrk, TrkUtil.TrackFlags1(pTrk) | 0x4000);
              DoUpdates();
							SeqMgr.SetSeqModifiedTo(fFormat);
						} // not no track
						MDI.EnableMenusTrackChanged();
						TrkUtil.AssertValidTrack(iTrack);
						// Raised around the programmatic selection so the combo's click handling
						// can ignore it.
						m_fIgnoreTrackComboClick = true;
						// Combo items are offset by the hidden track, with item 0 standing for no
						// track. For example, g_fHideTrack1 = 1 and iTrack 3 select index 2. The
						// item count guards both cases.
						if (iTrack < 1)
						{
							if (ComboTrack.Items.Count > 0)
							{
								UiCtrl.SetCtrlListIndex(ComboTrack, 0);
							}
						}
						else if (ComboTrack.Items.Count > iTrack - SeqMgr.g_fHideTrack1)
						{
							UiCtrl.SetCtrlListIndex(ComboTrack, iTrack - SeqMgr.g_fHideTrack1);
						}
						m_fIgnoreTrackComboClick = false;

						m_iTrackActive = iTrack;
						m_iKindTrackActive = TrkUtil.TrackKind(iTrack);
						// The edit-track button shows only when bit 8 of m_maskShowFields is set
						// and a track is active.
						bool fVisible = ((m_maskShowFields >> 3) & 1) != 0;
						if (m_iTrackActive == -1)
						{
							fVisible = false;
						}
						CmdEditTrack.Visible = fVisible;

						if (fAudioMonStop)
						{
							RecPlay.VuMonitorStart(Wvm.MonitoringAnyAudioTracks(),
								false);
						}
						RewireUtil.SetTrack(iTrack);

            // A page reshow is deferred with DelayReshowCurPage while updates are frozen.
            if (fSelChanged)
            {
              if (!AreUpdatesFrozen())
              {
                if (CopyMePage.IsActive())
                {
                  PageMgr.ReshowCurPage();
                }
                else
                {
                  PageMgr.ReshowPageIfMixerVisible();
                }
              }
              else
              {
                PageMgr.DelayReshowCurPage();
              }
            }
            else if (fSel2Changed)
            {
              MDI.LayoutForms();
            }
            if (m_iTrackActive != -1)
						{ // not no track
							// Reads the track's time signature at tick 0 and pushes it to the
							// sequence only if it differs. A zero numerator is sent as -1.
							TrkUtil.TrackTimeSigMin(m_iTrackActive, 0, ref nNum, ref nDen);
							if (nNum != SeqMgr.g_tsNumerator ||
									nDen != SeqMgr.g_tsDenominator)
							{
								if (nNum == 0)
								{
									nNum = -1;
								}
								SeqMgr.SetTimeSig1(null, 0, nNum, nDen);
							}
						}
						Rtas.OpenTrackActive();
            CacheWaveChanActiveTrack();
        		UpdateToolbar();
        		SynthMgr.UpdateDefaultMidiHandler();
        		if (iTrack != -1)
						{  // not notrack
							PosMgr.SetPosEvAtOrAfterTicksPos();
						}
						MDI.SetTrack(iTrack);
						UpdateTapeButtons();
						PosMgr.UpdatePosition(false);
					} // if fChanged
					// fInvalidateMixr is also true when only a record flag changed, so the mixer
					// rows redraw even without a track change, unless no rows are shown.
					if (fInvalidateMixr && m_cTracksInMixrPict > 0)
					{
						MixrSetTrack(iTrack);
					}
          // These two run on every call that reaches here, changed or not.
          US428.US428Alert(-1);
          UpdateCaption();
				} // if (iTrack <= g.Tracks.Count())
				Profile.FuncExit(22);
			} // if (g.State() <= g.GSTATE_Running)
		} // Core::SetTrackActive
        #endregion SetTrackActive

		/*----------------------------- Core::Layout -------------------------
		 *
		 ***************************************************************************/
		public void CoreLayout()
		{
			// Sizes the mixer rows from m_ypixelsForMixr, then stacks the other controls below
			// them and sets this control's height. For example, if ScaleY returns its argument,
			// 200 pixels with bit 4 set gives cyPage 200-25-53 = 122, and 122/18 - 1 = 5 rows.
			int cy, cx, sliderHeight;
			int cyPage;
			Profile.FuncEnter(82);
			m_cyPerRowMixr = MDI.ScaleY(18);

			cyPage = m_ypixelsForMixr - MDI.ScaleY(25);
			if ((m_maskShowFields & 4) != 0)
			{
				cyPage -= MDI.ScaleY(53);
			}
			m_cTracksInMixrPict =  (cyPage/m_cyPerRowMixr) -  1;
			if (m_cTracksInMixrPict < 0)
			{
				m_cTracksInMixrPict = 0;
			}
			bool fMixrScroll = false;
			cy = 0;

			cx = MDI.GetClientWidth() - MixrPict.Left - MDI.ScaleX(3);
			// Mixer rows need both bits 131072 and 262144 clear. Bit 131072 is also the loop-edit
			// layout tested further down.
			bool fMixrTracksNow = ((m_maskShowFields & 131072) == 0) && ((m_maskShowFields & 262144) == 0);
      if (m_cTracksInMixrPict > 0 && fMixrTracksNow) {
				int cTracks = g.Tracks.Count()  - SeqMgr.g_fHideTrack1;
				// Rows are capped at 30 and at the number of visible tracks. With 5 rows of 18
				// pixels, cy = 18*6+3 = 111.
				if (m_cTracksInMixrPict > 30)
				{
					m_cTracksInMixrPict = 30;
				}
				if (m_cTracksInMixrPict > cTracks)
				{
					m_cTracksInMixrPict =  cTracks;
				}
				int mi = m_cTracksInMixrPict + 1;
				cy = m_cyPerRowMixr * mi + 3;
				// A scrollbar appears only when tracks outnumber rows. Its maximum is the excess,
				// its width comes out of cx, and the view scrolls if the active track falls below
				// the last row.
				if (cTracks > m_cTracksInMixrPict)
				{
					cx -= UiCtrl.GetCtrlWidth(MixrScroll);
					MixrScroll.Maximum =  (cTracks - m_cTracksInMixrPict);
					MixrScroll.Top = MDI.ScaleY(84);
					UiCtrl.SetCtrlHeight(MixrScroll, cy);
					MixrScroll.Left = MixrPict.Left + cx;
					if (m_iTrackActive - m_iTrackTopMixr >= m_cTracksInMixrPict)
					{
						MixrSetTrack(m_iTrackActive);
					}
					fMixrScroll = true;
				}
				// Column widths are recomputed only when the width actually changes.
				if (UiCtrl.GetCtrlWidth(MixrPict) != cx)
				{
					UiCtrl.SetCtrlWidth(MixrPict, cx);
					MixrPictColWidthChanged();
				}
			}
			// y is the baseline under the mixer rows, and every control below is placed relative
			// to it.
			int y = cy + MDI.ScaleY(84) + 2;
      CmdEditTrack.Top = y;
			AudioOutSrc.Top = y;
			AudioInSrc.Top = y;
		  LabelVolMaster.Top = y;
		  SliderVolMaster.Top = y + 1;
		  m_widthVuMaster = UiCtrl.GetCtrlWidth(PictVuMaster) - 1;
			m_heightVuMaster = PictVuMaster.Height;

      CheckAutoScale.Top = y-1;
			LabelFreeDisk1.Top = y-1;
			LabelFreeDisk2.Top = y-1;
			LabelRamUsage1.Top = LabelFreeDisk2.Bottom+1;
			LabelRamUsage2.Top = LabelFreeDisk2.Bottom+1;
			LabelCpu1.Top = LabelRamUsage2.Bottom+1;
			LabelCpu2.Top = LabelRamUsage2.Bottom+1;

      int yVu = CmdEditTrack.Height + y;
			LabelQuality.Top = yVu+2;
			CmdAudioOut.Top = yVu;
			PictVuMaster.Top = yVu;

			// Slider rows are stacked 18 and then 17 scaled pixels apart.
			sliderHeight = MDI.ScaleY(18) + y;
			LabelVolAudioOut.Top = sliderHeight-1;
			SliderVolAudioOut.Top = sliderHeight;
			CheckAutoMixVol.Top = sliderHeight-2;
			SliderVolAudioMix.Top = sliderHeight;

			sliderHeight = MDI.ScaleY(17) + sliderHeight;
			LabelVolSynth.Top = sliderHeight-1;
			SliderVolSynth.Top = sliderHeight;
			CheckRecordMonitor.Top = sliderHeight-2;
			SliderRecordMonitor.Top = sliderHeight;

      // Right aligned fields
      int rx = cx - UiCtrl.GetCtrlWidth(LabelFreeDisk2);
			// Right-aligned value labels end at cx, and their caption labels sit immediately to
			// their left.
			int dxRight = MixrPict.Left + rx;

			LabelFreeDisk2.Left = dxRight;
			LabelRamUsage2.Left = dxRight;
			LabelCpu2.Left = dxRight;

			dxRight -= UiCtrl.GetCtrlWidth(LabelFreeDisk1);
			LabelFreeDisk1.Left = dxRight;
			LabelRamUsage1.Left = dxRight;
			LabelCpu1.Left = dxRight;

			// Also needs cy > 0, so zero rows hides the mixer. The toolbar is refreshed only when
			// visibility flips.
			bool fVisibleMixr = ((m_maskShowFields & 131072) == 0) &&
					((m_maskShowFields & 262144) == 0) && cy > 0;
			if (m_fMixrTracks != fVisibleMixr)
			{
				m_fMixrTracks = fVisibleMixr;
				DoUpdateToolbar();
			}
			MixrPict.Visible = m_fMixrTracks;

			MixrScroll.Visible = fMixrScroll;

			// The track combo replaces the mixer when both bits are clear but no rows fit.
			bool fVisibleTrkCmb = !m_fMixrTracks && (
					(((m_maskShowFields & 262144) == 0) &&
					((m_maskShowFields & 131072) == 0)) 
					);
			ComboTrack.Visible = fVisibleTrkCmb;
			TrackLabel.Visible = fVisibleTrkCmb;

			if (m_fMixrTracks)
			{
				UiCtrl.SetCtrlHeight(MixrPict, cy);

				MixrSetTrack(m_iTrackActive);
				InvalidateMixrPict();
				TrkNotesInvalidateMixrPict();
			}
      // The notes view is turned on only if rows exist and registry bit 10 is clear.
      if (m_cTracksInMixrPict > 0 && !RegUtilAs.TestRegBit(10))
      {
        TrkNotesView(true);
      } else {
        TrkNotesView(false);
      }
			EnableAudioCtrlsIfNecessary();

			// Bit 32 is dropped once the Mxline view state is 0, and the form is then closed.
			if (Mxline.GetViewState() == 0)
			{
				m_maskShowFields &= ~32;
			}
			if ((m_maskShowFields & 32) == 0)
			{
				CloseMxline();
			}

			// dy becomes this control's height. It is 0 unless bit 1 is set, then grows below the
			// mixer rows or, with bit 4, to just under LabelQuality, and loop editing may extend
			// it further.
			int dy = 0;
			if ((m_maskShowFields & 1) != 0)
			{
				dy = MDI.ScaleY(84);
				if (m_cTracksInMixrPict > 0)
				{
					dy = cy + dy + 2;
				}
				if (((m_maskShowFields >> 2) & 1) != 0) //file Info
				{
					dy = LabelQuality.Bottom + 6;

					if ((m_maskShowFields & 32) != 0) 
          {
						m_pformMxline = (Mxline)PageMgr.FormOf(8);
						if (m_pformMxline != null)
						{
							m_pformMxline.Layout();
							PageMgr.DefaultCtlProperties(1);
							m_pformMxline.Visible = true;
						}
					}
				}
			}

			// Loop edit stuff at bottom of page.
			// ----------------------------------
			int iTrackLoopEdit = TrkCompose.LoopBeingEdited();
			// The loop-edit hint and exit button show only in the 131072 layout while some loop is
			// being edited.
			if ((m_maskShowFields & 131072) != 0 && iTrackLoopEdit >= 0)
			{
				int dxLeftEdge = MDI.ScaleY(4);

				int dxRightEdge = LabelDur.Right - dxLeftEdge;
				HintLoopEdit.SetBounds(dxLeftEdge, y,
						dxRightEdge, MDI.ScaleY(22));
				HintLoopEdit.Padding = new Padding(5);
				HintLoopEdit.Text = "Editing loop \"" + LoopMgr.LoopNameNoTrackPrefix(iTrackLoopEdit) +
						"\"  from Track \"" + TrkUtil.TrackNameNoTrackPrefix(LoopMgr.ITrackSaveOfLoop(iTrackLoopEdit)) + "\"";

				HintLoopEdit.Visible = true;

				y += MDI.ScaleY(25);
				CmdExitLoopEdit.SetBounds(dxLeftEdge, y,
						dxRightEdge, CmdExitLoopEdit.Height);
				CmdExitLoopEdit.Visible = true;
				// dy takes whichever is lower on screen: the earlier height or the bottom of the
				// exit button.
				y = CmdExitLoopEdit.Height + y+3;
				if (dy < y)
				{
					dy = y;
				}
			}
			else
			{
				HintLoopEdit.Visible = false;
				CmdExitLoopEdit.Visible = false;
			}

			UiCtrl.SetCtrlHeight(this, dy);

			bool fVisibleInOut = ((m_maskShowFields >> 4) & 1) != 0;
			AudioInSrc.Visible = fVisibleInOut;
			AudioOutSrc.Visible = fVisibleInOut;

			// The auto-scale box is checked when registry bit 107 is clear.
			sbyte iter = (sbyte)(RegUtilAs.TestRegBit(107) ? 0 : 1);
			UiCtrl.SetCheckBox(CheckAutoScale, iter != 0);

			bool fCmdEditTrack = ((m_maskShowFields & 8) != 0 &&
					m_iTrackActive != -1);
			CmdEditTrack.Visible = fCmdEditTrack;

			ShowVolMix();

			Profile.FuncExit(82);
    } // Core::Layout
    #endregion Layout

    #region MixrPict
    /*----------------------------- Core::MixrRowMax -----------------------------
     *	Return the largest index possible for the given window size, where first
     *row index == 0.  Actually this + 1 is how many can be in display.
     ***************************************************************************/
    public int MixrRowMax()
		{
			// For example, five rows give 7.
			return m_cTracksInMixrPict + 2;
		}

		/*----------------------------- Core::MixrTrackVisible -----------------
		 *	Return FALSE if out of MixrPict range.
		 ***************************************************************************/
		public bool MixrTrackVisible(int iTrack, ref int y1, ref int y2)
		{
			// y1 is two pixels below the row's top, and the row counts as visible only when that
			// top is positive and y2 fits inside MixrPict.
			y1 = YofTrack(iTrack) + 2;
			y2 = MDI.ScaleX(10) + y1;
			return (y1 > 2 && y2 <= MixrPict.Height);
		}
		#endregion MixrPict

    #region MixrInfo
    /*-------------------------------------------------------------------------
		 * Core::ShowMxlineCtrls --
		 *-------------------------------------------------------------------------
		 */
		public void ShowMxlineCtrls(int iViewState, bool fToggle)
		{
			// Toggling the view state already shown switches it to 0. When Mxline is disabled, the
			// view state is forced to 0 and SndVol32 is started only for view 1. Otherwise bits 4,
			// 16 and 32 are turned on and the forms relaid out, or page 0 is shown.
			if (g.State() == g.GSTATE_Running)
			{
				if (fToggle && Mxline.GetViewState() == iViewState)
				{
					iViewState = 0;
				}
				m_iViewStateNext = iViewState;
				if (MxlineUtil.IsDisabled())
				{
					Mxline.SetViewState(0);
					sbyte iter = (sbyte)(iViewState == 1 ? 1 : 0);
					StartSndVol32(iter != 0);
				}
				else
				{
					Mxline.SetViewState((sbyte)iViewState);
					if (PageMgr.PageActive() == 0)
					{
						m_maskShowFields |= (1 << 2) | (1 << 4) | (1 << 5);
						MDI.LayoutForms();
					}
					else
					{
						PageMgr.ShowPageForce(0);
					}
				}
			}
		}
		#endregion MixrInfo

		#region Toolbar
		public int IToolOfX(int x)
		{
			// Each tool is ScaleX(34) pixels wide, so x 70 at unscaled size gives tool 2. The
			// float cast truncates toward zero, so x between -33 and -1 also gives tool 0.
			int iTool = (int)(((float)x) / (float)MDI.ScaleX(34));
			if (iTool < 0 || iTool >= m_cToolsVisible)
			{
				iTool = -1;
			}
			return iTool;
		}

    /*----------------------------- Core::IToolOfTool ----------------------------*/
	  public int IToolOfTool(int tool)
		{
			// Returns the first visible slot holding that id, or -1.
			for (int i = 0; i < m_cToolsVisible; i++)
			{
				if (m_rgToolIds[i] == tool)
					return i;
			}
			return -1;
		}
    #endregion Toolbar
    
    #region File stuff

    /*----------------------------- Core::FileChanged --------------------------
		 *	User did some new action, like File or Edit New etc.
		 ***************************************************************************/
		public void FileChanged()
		{
			UpdateCaption();
			UpdateTapeButtons();
			TrkNotesUpdatePixelTimeScale();
			FileTrackListChanged();
			UpdateFreeSpace();
		}

		/*-------------------------- Core::DoFileTrackListChanged ------------------
		 ***************************************************************************/
		public void DoFileTrackListChanged()
		{
			// Skipped during a modal dialog, leaving bit 64 set. The active track is reset when
			// none exist or it lies past the list, before the editors and layout use it.
			if (!MDI.InModalDialog)
			{
				Profile.FuncEnter(83);
				bool fAnyTracks = g.Tracks.Count() > 0;

				EnableAudioCtrlsIfNecessary();
				if (!fAnyTracks || m_iTrackActive > g.Tracks.Count())
				{
					SetTrackActive(-1);
				}
				if (TrkStaff.IsEditFormVisible())
				{
					TrkStaff.Active().TrackListChanged();
				}
				if (PageMgr.IsFormLoaded(14))
				{
					((TrkWave)PageMgr.FormOf(14)).TrackListChanged();
				}
				CoreLayout();
				// Suppresses combo click handling while the list is refilled.
				m_fIgnoreTrackComboClick = true;
				UpdateTrackCombo();
				m_fIgnoreTrackComboClick = false;
				MDI.LayoutForms();
				FileContentChanged();
				m_maskUpdate1 &= ~64;

				Profile.FuncExit(83);
			}
		}

		/*-------------------------------------------------------------------------
		 * Core::FileContentChanged -- Some action has been done to the
		 *	file that has changed the amount of tracks or the content of the tracks
		 *	(that is, some editing).
		 *-------------------------------------------------------------------------
		 */
		public void FileContentChanged()
		{
			Profile.FuncEnter(5);
			// The event list's scroll is reset before the invalidations below.
			if (PageMgr.IsFormVisible(13))
			{
				((TrkEventList)PageMgr.FormOf(13)).SetScroll();
			}
			PosMgr.FileContentChanged();
			UpdatePosScroll();  
			//	Tag all forms that need updating, and then call all visible ones to update
			TrkStaff.InvalidateIfVisible();
			PageMgr.InvalidateWinIfVisible(20);
			PageMgr.InvalidateWinIfVisible(13);
			PageMgr.InvalidateWinIfVisible(9);
			PageMgr.InvalidateWinIfVisible(14);

			InvalidateCueList();

			if (TrkRoll.Active() != null)
			{
				TrkRoll.Active().InvalidateAllViews(false);
			}
			UpdateAutom();
			// Marks the notes duration for recomputation, and -1 invalidates every track.
			m_fTrkNotesDurationChanged = true;
			TrkNotesInvalidateTrack(-1);
			PosMgr.UpdatePosition(false);
			Profile.FuncExit(5);
		}
		#endregion File stuff

		#region Autom
		public void ShowHideComboAutomation()
		{
			// Visible only while running, with the Pmix handler loaded, off page 8, not editing a
			// loop, and with bit 1 set. The Rewire button is then placed after whichever combo is
			// rightmost.
			ComboAutomation.Visible = g.State() == g.GSTATE_Running &&
				AddinMgr.g_handlerPmix != null && PageMgr.PageActive() != 8 &&
				!TrkCompose.IsEditingLoop() &&
				((m_maskShowFields & 1) != 0);

			int right = ComboAutomation.Visible
				? ComboAutomation.Right : ComboTrack.Right;
			CmdStartRewireSlaveApps.Left = right;
		}
		#endregion Autom
        
		#region TrkNotes

		/*----------------------------- Core::ITrackOfY ----------------------------*/
		public int ITrackOfY(int y)
		{
			// The row comes from integer division. For example, 18-pixel rows, top track 3 and y
			// 40 give row 2, which is track 5. C# division truncates toward zero, so y from -17 to
			// -1 also maps to row 0, and out-of-range results give -1.
			int iTrackVisible = y / m_cyPerRowMixr;
			int iTrack = m_iTrackTopMixr + iTrackVisible;

			if (iTrack < 1 || iTrack > g.Tracks.Count())
			{
				iTrack = -1;
			}
			return iTrack;
		}

		/*-------------------------- Core::TrkNotesInvalidateActiveTrack ---------------------
		 *	Force update of all notes for track.  Should do that if anything
		 *	changed that might alter notes. 
		 ***************************************************************************/
		public void TrkNotesInvalidateActiveTrack()
		{
			TrkNotesInvalidateTrack(m_iTrackActive);
		}

    //  Force update of wave view of given mixin.
		public void TrkNotesInvalidateWaveView(int iWaveMixin)
		{
			// Out-of-range indexes only raise a debug assert. The track is invalidated only when
			// the mixin maps to a track.
			if (iWaveMixin >= 0 && iWaveMixin < Wvm.g_cWaveMixin)
			{
				typeMixinWavePaintAttr pAttr = m_rgMixinPaintAttr[iWaveMixin];
				if (pAttr != null)
				{
					// Resets the stored previous sample count for this mixin before its track is
					// invalidated.
					pAttr.cSamplesPrev = -1;
					int iTrack = Wvm.TrackOfIWave(iWaveMixin);
					if (iTrack != -1)
					{
						TrkNotesInvalidateTrack(iTrack);
					}
				}
			}
			else
			{
				ErrMgr.DebugAssertFalseUlc(1437);
			}
		}

		/*----------------------------- Core::TrkNotesSelClear ---------------------
		 ***************************************************************************/
		public void TrkNotesSelClear()
		{
			TrkNotesSelHilite(null, false);
			// Start 0 with end -1 marks an empty selection.
			m_ticksSelStartTrkNotes = 0;
			m_ticksSelEndTrkNotes = -1;
			TrkNotesShowCursor(null, true);
			SetEditFocus();
		}

    #endregion TrkNotes

		#region Edit stuff

    
    /*----------------------------- Core::DispatchEdit ---------------------------
		 ***************************************************************************/
    public void DispatchEdit(ToolStripItem mi)
		{
			// The menu item's Tag must be a boxed int, or the unboxing throws. Undo, redo and
			// start/end times (24) run without a track, and 24 passes -1 bounds when the notes
			// view is hidden. All other commands need a selected visible track.
			int cmdEdit = (int)mi.Tag;
			if (cmdEdit == 0)
			{ // undo
				Undo.UndoDispatch();
			}
			else if (cmdEdit == 1)
			{ // redo
				Undo.RedoDispatch();
			}
			else if (cmdEdit == 24)
			{
				int iTicksStart =m_ticksSelStartTrkNotes;
				int iTicksEnd = m_ticksSelEndTrkNotes;
				if (!m_fTrkNotesVisible)
				{
					iTicksStart = -1;
					iTicksEnd = -1;
				}
				EditStartEndTimes(iTicksStart, iTicksEnd, false);
			}
			else if (m_iTrackSelTrkNotes > SeqMgr.g_fHideTrack1)
			{
				if (m_iTrackSelTrkNotes <= g.Tracks.Count())
				{
					AsNative.Wave pwave;
					int cb, iKind;
          long edmask = MDI.MpIndexToMask(cmdEdit);
          
          iKind = TrkUtil.TrackKind(m_iTrackSelTrkNotes);
        		// Kind 2 takes the wave path, kind 3 does nothing, and every other kind takes the
        		// MIDI path.
        		if (iKind == 2)
					{ // wave
						// Records the wave's byte count so a size change from the edit triggers
						// relinking the wave control below.
						cb = 0;
						pwave = Wvm.GetWaveOfTrack(m_iTrackSelTrkNotes);
						if (pwave != null)
						{
							cb = pwave.CbData;
						}
						switch (cmdEdit)
						{
							case 2:
								{ // cut
									if (WaveEditCopy())
									{
										WaveEditDelete();
									}
								}
								break;
							case 3:
								{ // copy
									WaveEditCopy();
								}
								break;
							case 4:
								{ // paste over
									WaveEditPaste(0);
								}
								break;
							case 5:
								{ // paste insert
                  // Shift chooses paste mode 2 instead of 6.
                  if (UiCtrl.IsShiftKeyPressed())
                  {
                    WaveEditPaste(2);
                  } else {

									  WaveEditPaste(6);
                  }
								}
								break;
							case 6:
								{ // paste mix
									WaveEditPaste(1);
								}
								break;
							case 8:
								{ // wave delete
									WaveEditDelete();
								}
								break;
							case 10:
								{
									WaveEditClear();
								}
								break;
							default:
								{
									ErrMgr.DebugAssertFalseUlc(1439);
								}
								break;
						}
						if (pwave != null && pwave.CbData != cb)
						{
							Wvm.StoreLinkToWaveCtl(m_iTrackSelTrkNotes, pwave);
						}
            // The wave mix is invalidated when the command's mask includes PasteMix, PasteOver,
            // Cut, Silent or Delete.
            long MP_Silent_MP_Delete =  MDI.EDMASK_Silent | MDI.EDMASK_Delete;
						long MP_Cut_MP  =  MDI.EDMASK_Cut | MP_Silent_MP_Delete;
						long MP_PasteOver_MP  =  MDI.EDMASK_PasteOver | MP_Cut_MP;

            if (((MDI.EDMASK_PasteMix | MP_PasteOver_MP) & edmask) != 0)
						{ // any wave ops
							Wvm.InvalidateWaveMix();
						}
					}
					else if (iKind != 3)
					{ // midi or mixer
            // Undo state is captured before the edit for every command except CopyToRiff, Redo,
            // Undo, Copy and SelectAll.
            long MP_CopyToRif_MP_Redo  =  MDI.EDMASK_CopyToRiff | MDI.EDMASK_Redo;
						long MP_Undo_MP  =  MDI.EDMASK_Undo | MP_CopyToRif_MP_Redo;
						long MP_Copy_MP  =  MDI.EDMASK_Copy | MP_Undo_MP;
						if (((MDI.EDMASK_SelectAll | MP_Copy_MP) & edmask) == 0)
						{ // save undo exc. for copy and select all
							Undo.CaptureUndoTrack(m_iTrackSelTrkNotes, mi.Text);
						}
						switch (cmdEdit)
						{
							case 0:
								Undo.UndoDispatch();
								break;
							case 1:
								Undo.RedoDispatch();
								break;
							case 2:
								{ // cut
									if (MidiEditCopy())
									{
										MyTrkDelSel1(true);
									}
								}
								break;
							case 3:
								{ // copy to clipboard
									MidiEditCopy();
								}
								break;
							case 5:
								{
									MyMidiEditPaste1(TrkUtil.MERGETRACK_DEFAULT_Paste);
								}
								break;
							case 6:
								{
									// Adds flag 128 to the default paste flags, and merge passes
									// 256 alone.
									MyMidiEditPaste1(TrkUtil.MERGETRACK_DEFAULT_Paste |
											128);
								}
								break;
							case 7:
								{ // merge
									MyMidiEditPaste1(256);
								}
								break;
							case 8:
								{ // delete
									MyTrkDelSel1(true);
								}
								break;
							case 10:
								{
									MyTrkDelSel1(false);
								}
								break;
							default:
								{
									ErrMgr.DebugAssertFalseUlc(1440);
								}
								break;
						}
					}
					SetEditFocus();
				} // if valid track
			} // if cmd is good
		} // Core::DispatchEdit

    #region Cue Events
    /*----------------------------- Core::InsertCue ------------------------------*/
    public void InsertCue(string bmName)
    {
      AsNative.MidiEvent pevent;
      int ticks;
      // The cue goes on track 1 unless an active non-wave track exists.
      int iTrack = 1;
      PosMgr.EnsureValidEvent();
      ticks = PosMgr.GetPosTicks();
      if (TrkUtil.TrackKind(m_iTrackActive) != 2 && m_iTrackActive != -1)
      {
        iTrack = m_iTrackActive;
      }

      // An existing cue with the same name is deleted if the user answers Yes. Answering No
      // returns with nothing changed.
      pevent = EventOfCueName(bmName);
      if (pevent != null)
      {
        if (ErrMgr.AddinMsgBox("This song already has a Cue by that name.\r\n" +
          "Do you want to replace that existing Cue with this new one?",
          MessageBoxButtons.YesNo) == DialogResult.No)
        {
          return;
        }
        TrkUtil.EventDelete(pevent);
      }

      // make the name a sz event, not text event
      Byte[] SzNoNull = SeqMgr.CodepageGetBytes(bmName);

      TrkUtil.InsertMetaEventRgb(iTrack, 1, ticks, 0xFF06, SzNoNull);
      // The position is set to the cue's tick and the list is refilled with the new cue's name.
      PosMgr.SetPosTicks(ticks);
      FillCueList(bmName);
    }
    
    public void SetPosOfCue(string strCueName)
    {
      AsNative.MidiEvent pevent = EventOfCueName(strCueName);
      int iEvent;
      // An unknown name leaves the position unchanged, and the event index is discarded.
      if (pevent != null)
      {
        PosMgr.SetPosTicks(pevent.GetTicks(out iEvent));
      }
    }
    #endregion Cue Events

    #endregion Edit stuff
  }
  }
