/*
 * Event handlers and helpers for the Core form's controls: the cue combo, a floating combo list
 * box, the transport (tape) buttons, the position display, and the mixer picture. In the mixer
 * picture, users resize columns, select measures in the notes column, drag volume and pan faders
 * and open a track context menu. MixrPict_MouseDown hit-tests through MixrTestMouse and records
 * the column being resized or the fader being tracked in fields. MixrPict_MouseMove reads those
 * fields while the button is held, and StopTrackingFader clears the fader fields. FillCueList and
 * DoUpdateTapeButtons each clear their own bit in m_maskUpdate1 once they have refreshed their
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;
using AsBase;
using AsNative;
using IAddins;
using asUiCtrls;

namespace astudio
{
	public partial class Core : IAsEditForm, IAsNativeEventHandler
	{

	/// <summary>
	/// Gathers every text event on every track, insertion-sorts them by tick, and fills the combo
	/// with each name and its tick as item data. It then reselects strDefault and lays out the
	/// toolbar to suit whether any cues exist.
	/// </summary>
	private void FillCueList(string strDefault)
		{
			Int32 iItem, ticks = 0;
			Int32 cCues = 0;
			Int32 iCue;
			Int32 iCue2;
			MidiEvent ev = null;
			Int32 iTrack;
			bool fCue;
			int ticksThisCue;
			string[] rgMenu = null;
			int[] rgTicks = null;
			string sCue;
			Int32 iDefault = 0;
			
			// With no default given, the current selection's text is kept so the refill can
			// restore it.
			if (string.IsNullOrEmpty(strDefault) && ComboCueList.SelectedIndex >= 0)
			{
				strDefault = ComboCueList.Items[ComboCueList.SelectedIndex].ToString();
			}			
			
			ComboCueList.Items.Clear();

			for (iTrack = 1; iTrack <= g.Tracks.Count(); iTrack++)
			{
				ev = TrkUtil.TrackFirstEventOf(iTrack, (int) MidCmd.Text, 0);
				if (ErrMgr.ReportErrOccurred())
				{
					break;
				}
				// A track with no text event yields null or an end-of-track event and is skipped.
				if (ev != null && ev.GetKind(out iCue) != (int)MidCmd.EOT)
				{
					do
					{
						ticksThisCue = ev.GetTicks(out iCue);
						sCue = SeqMgr.CodepageGetString(TrkUtil.RgbParmOfEvent(ev));
						cCues++;
						Array.Resize(ref rgMenu, cCues);
						Array.Resize(ref rgTicks, cCues);
						// iCue2 is the free slot, starting at the new last index, and iCue is the
						// neighbour it is compared against.
						iCue2 = cCues -1;
						if (cCues > 1)
						{
							iCue = cCues - 2;
							// Example: with ticks {0, 480} and a new cue at 240, the 480 entry
							// moves to slot 2, 0 <= 240 stops the loop, and 240 lands in slot 1.
							// Because the comparison uses <=, equal ticks keep their arrival
							// order.
							while (iCue2 > 0)
							{
								ticks = rgTicks[iCue];
								if (ticks <= ticksThisCue)
								{
									break;
								}
								rgTicks[iCue2] = ticks;
								rgMenu[iCue2] = rgMenu[iCue];

								iCue2--;
								iCue = iCue - 1;
							}
						}
						rgTicks[iCue2] = ticksThisCue;
						rgMenu[iCue2] = sCue;
						// Steps to the next text event; the do-while loop ends when end of track
						// is reached.
						TrkUtil.EvAdvanceToNext(ref ev, (int) MidCmd.Text);
					} while (ev.GetKind(out iCue) != (int) MidCmd.EOT);	
				}
			}

			fCue = cCues > 0;
			if (fCue)
			{
				for (iItem = 0; iItem < cCues; iItem++)
				{
					UiCtrl.CtrlAddItem(ComboCueList, rgMenu[iItem], rgTicks[iItem]);
					// If several cues share the default name, the last one wins; if none matches,
					// iDefault stays 0 and the first cue is selected.
					if (rgMenu[iItem] == strDefault)
					{
						iDefault = iItem;
					}
				}

				if (iDefault < ComboCueList.Items.Count)
				{
					// The flag is true only while the selection is being changed from code.
					m_fIgnoreCueClick = true;
					UiCtrl.SetCtrlListIndex(ComboCueList, iDefault);
					m_fIgnoreCueClick = false;
				}
			}
			// With cues present, the New button shrinks and the toolbar follows the Delete button;
			// without cues, the toolbar follows New.
			NewCue.Text = fCue ? "new" : "New cue";
			NewCue.Location = MDI.ScalePoint(fCue ? 444 : 412, 5);
			NewCue.Size = MDI.ScaleSize(fCue ? 48 : 60, fCue ? 20 : 22);
			PictToolbar.Left = fCue ? DeleteCue.Right + 5 : NewCue.Right + 5;

			CueLabel.Visible = fCue;
			ComboCueList.Visible = fCue;
			DeleteCue.Visible = fCue;
			m_maskUpdate1 &= ~ (int) UpdateMask.Cues;
		}

		/// <summary>
		/// Moves the song position to the tick stored as item data of the selected cue.
		/// </summary>
		private void CueLabel_Click(Object sender, EventArgs e) 
		{
			if (ComboCueList.Items.Count > 0  && ComboCueList.SelectedIndex >= 0)
			{
				PosMgr.SetPosTicks( UiCtrl.ItemDataOfSelectedIndex(ComboCueList));
			}
		}

		// Show Combo List Box
		private void ComboListBoxShow(int iState, int iTrack, int iIndex, int iTop)
		{
			int height, heightMax;

			// Height is the fixed part plus one step per item, e.g. 4 + 10 × 15 = 154. It is
			// capped at ScaleX(120) and then at the control's current height.
			m_iTrackComboListBox = iTrack;
			height = m_cpixelsComboListBoxFixed + (ComboListBox.Items.Count * m_cpixelsComboListBoxVar);
			heightMax = MDI.ScaleX(120);
			if (height > heightMax)
			{
				height = heightMax;
			}
			if (iIndex < ComboListBox.Items.Count) // Won't be if Track Notes combo and user hit NEW TRACK
			{
				UiCtrl.SetCtrlListIndex(ComboListBox, iIndex);
			}
			if (height > ComboListBox.Height)
			{
				height = ComboListBox.Height; // Don't go taller than emergency limit
			}
			// Records which state the list box was opened for; ComboListBoxHide resets it to None.
			m_iStateComboListBox = iState;
			UiCtrl.SetCtrlHeight(ComboListBox, height);
			// iIndex is reused to hold the height actually applied, so the list is shifted up to
			// keep its bottom inside the form, e.g. Height 500, list 120, top 420 gives top 380.
			iIndex = ComboListBox.Height;
			if (iIndex + iTop > Height)
			{
				iTop = Height - iIndex;
			}
			ComboListBox.Top = iTop;
			ComboListBox.BringToFront();
			ComboListBox.Visible = true;
			ComboListBox.Enabled = true;
			ComboListBox.DroppedDown = true;
			UiCtrl.SetCtrlFocus(ComboListBox);
		}


		private void ComboListBoxHide([MarshalAs(UnmanagedType.U1)] bool fInvalidateMixrPict)
		{
			ComboListBox.Visible = false;
			m_iStateComboListBox = (int) ComboListBoxState.States.None;
			if (fInvalidateMixrPict)
			{
				InvalidateMixrPict();
			}
		}

		/// <summary>
		/// Every selection change is forwarded to ComboListBox_Click.
		/// </summary>
		private void ComboListBox_SelectedIndexChanged(Object sender, EventArgs e) 
		{
			ComboListBox_Click();
		}

		/// <summary>
		/// Copies a fixed set of bundled songs, loops and playlists from the application folder
		/// into the song folder.
		/// </summary>
		private void MigrateSongFiles()
		{
			MigrateSongFile1("air.mid");
			MigrateSongFile1("FugueGM.Mid");
			MigrateSongFile1("FugueGM2.Mid");
			MigrateSongFile1("Sonata-c.Mid");
			MigrateSongFile1("Invention1.Mid");
			MigrateSongFile1("LoopDemo.Mid");
			MigrateSongFile1("Loopo_a.wav");
			MigrateSongFile1("Loopo_b.wav");
			MigrateSongFile1("Beeth7th2.mid");
			MigrateSongFile1("TurkishMarch.mid");
			MigrateSongFile1("Autoplay.ply");
			MigrateSongFile1("Demo1.prg");
			MigrateSongFile1("Loop1.prg");
			MigrateSongFile1("MoonLt.mid");
			MigrateSongFile1("jingle.mid");
		}

		private void MigrateSongFile1(string filename)
		{
			string strSrc, strDst;

			// Source and destination are logged before the copy, and again with the copy's result
			// code. An existing destination is never overwritten, and a missing source is skipped.
			strSrc = ShellUtil.AppPathNoDebug() + filename;
			strDst = SeqMgr.SongDir() + @"\" + filename;
			LogUtil1.LogEntryCoded((int)(LogUtil1.LogLines.MigrateSongFile), strSrc, strDst);

			// Copy the file only if it is not already in the song folder
			if (!BaseFileUtil.FileExists(strDst) && BaseFileUtil.FileExists(strSrc))
			{
				int erCopy = PageMgr.HrFileCopyShowStatus(strSrc, strDst);
				LogUtil1.LogEntryCoded((int)(LogUtil1.LogLines.MigrateSongFile), strSrc, strDst, erCopy);
			}
		}

		private void ComboTrack_SelectedIndexChanged(Object sender, EventArgs e) 
		{
			LogUtil1.LogControlClick(ComboTrack);

			// While m_fIgnoreTrackComboClick is set, the selection change is only logged.
			if (m_fIgnoreTrackComboClick == false)
			{
				var iItemData = UiCtrl.ItemDataOfSelectedIndex(ComboTrack);
				// Captured before SetTrackActive, which is then checked for having left the Notes
				// page; if it did, the Notes page is shown again.
				var fPageNotesWasActive = (PageMgr.PageActive() == (int)Pg.Notes);
				SetTrackActive(iItemData);
				if (fPageNotesWasActive && PageMgr.PageActive() != (int)Pg.Notes)
				{
					PageMgr.ShowPageIfNotActive((int) Pg.Notes);
				}
				else if (TrkStaff.IsEditFormVisible() && !TrkStaff.Active().IsTrackOrLoopVisible(iItemData))
				{
					// Resize and reposition the Mixer and Notes windows.
					MDI.LayoutForms();
				}
			}
		}

		/// <summary>
		/// On Vista or later, the system volume mixer is started for input or output. Earlier
		/// systems show the form's own mixer-line controls for system input or hardware output.
		/// </summary>
		private void AudioInOutSrc_Click(Object sender, EventArgs e) 
		{
			LogUtil1.LogControlClick((Control)sender);
			int iMxLine;
			if (FileVer.IsWinVistaOrLater())
			{
				StartSndVol32(sender == AudioInSrc);
			}
			else
			{
				iMxLine = sender == AudioInSrc ? (int)Mxla.SystemInput : (int)Mxla.HwOut;
				ShowMxlineCtrls(iMxLine, true);
			}
		}

		private bool NotesVisible()
		{
			// True when the staff editor, a wave or roll editor, or the loop page is visible.
			return TrkStaff.IsEditFormVisible() || TrkWave.Active() != null || TrkRoll.Active() != null ||
			       PageMgr.IsFormVisible((int) Pg.Loop);
		}

		private bool HaveNotesFormsBeenAddedToMDI()
		{
			// False only when none of the track-notes, wave and roll forms has been added to the
			// MDI parent.
			if (!PageMgr.HasFormBeenAddedToMDI((int)Pg.TrackNotes) && !PageMgr.HasFormBeenAddedToMDI((int)Pg.Wave) && !PageMgr.HasFormBeenAddedToMDI((int)Pg.Roll))
			{
				return false;
			}
			return true;
		}

		private void TapeBtn_Click(Object sender, EventArgs e)
		{
			var btn = (Control)sender;
			LogUtil1.LogControlClick(btn);
			// Each tape button's Tag holds its command number, which TapeBtnClick dispatches on.
			int cmd = (int)btn.Tag;
			TapeBtnClick(cmd);
		}

		private void TapeBtn_MouseDown(Object sender, MouseEventArgs e)
		{
			int cmd = (int)((Control)sender).Tag;
			// One bit per pressed button, e.g. command 3 sets bit value 8; MouseUp clears it.
			m_maskTapeMouseDown |= 1 << cmd;
			switch (cmd)
			{
				case 0:
				case 1:
				case 3:
				case 4:
					RecPlay.SetRightPlayActive(false);
					RecPlay.SetPlayMoreRecentThanStop(false);
					break;
				// A right press on command 2 turns on right-play mode and runs the command at once
				// on mouse down. Commands 0, 1, 3 and 4 clear that mode.
				case 2:
					if (e.Button == MouseButtons.Right)
					{
						RecPlay.SetRightPlayActive(true);
						TapeBtnClick(2);
					}
					break;
			}
		}

		private void TapeBtn_MouseUp(Object sender, MouseEventArgs e)
		{
			var btn = (Control)sender;
			int cmd = (int)btn.Tag;
			m_maskTapeMouseDown &= ~(1 << cmd);
			// Button 3 is not repainted on release while playback or recording is running.
			if (cmd != 3 || !RecPlay.IsPlayingOrRecording())
			{
				btn.Invalidate();
			}
		}

		/// <summary>
		/// Sets the record colour and play image from the recording state, then enables each
		/// button. All buttons need at least one track; record and step also need an active track,
		/// where -1 means none.
		/// </summary>
		private void DoUpdateTapeButtons() // Short form
		{
			bool fSonggood = (g.Tracks.Count() > 0);
			if (RecPlay.IsRecordingMoreThanVu())
			{
				TapeBtn_Rec.ForeColor = System.Drawing.Color.Red;
				TapeBtn_Play.Image = ImgUtil.ImageRsrc(54);
			}
			else
			{
				TapeBtn_Rec.ForeColor = System.Drawing.Color.Black;
				if (RecPlay.IsPlayingUnmonitored())
				{
					TapeBtn_Play.Image = ImgUtil.ImageRsrc(55);
				}
				else
				{
					TapeBtn_Play.Image = ImgUtil.ImageRsrc(54);
				}
			}

			// The MIDI-start states are checked last so they override the image and colour chosen
			// above.
			if (RecPlay.GetMidiStartCmd() == (int) RecordingState.MwqWilling)
			{
				TapeBtn_Play.Image = ImgUtil.ImageRsrc(56);
			}
			if (RecPlay.GetMidiStartCmd() == (int) RecordingState.MwqRecordReady)
			{
				TapeBtn_Rec.ForeColor = System.Drawing.Color.Gold;
			}

			TapeBtn_Vu.Image = ImgUtil.ImageRsrc(RecPlay.IsRecordingVu() ? 58 : 57);
			TapeBtn_Play.Enabled = fSonggood && !RecPlay.IsRecordingMoreThanVu();
			TapeBtn_Rec.Enabled = fSonggood && (m_iTrackActive != -1);
			TapeBtn_Stop.Enabled = fSonggood;
			TapeBtn_Rew.Enabled = fSonggood;
			CmdStep.Enabled = fSonggood && m_iTrackActive != -1 && !RecPlay.IsPlayingOrRecording();
			
			// The track label and combo are hidden in mixer-tracks mode or when the TrackLabel
			// show-field bit is set.
			var fVisible = !m_fMixrTracks && ((m_maskShowFields & (int)ShowFieldsKind.TrackLabel) == 0);
			TrackLabel.Visible = fVisible;
			ComboTrack.Visible = fVisible;

			m_maskUpdate1 &= ~ (int) UpdateMask.TapeButtons;
		}

		private void PosScroll_Scroll(Object sender, ScrollEventArgs e) 
		{
			bool fDrag;
			// Every scroll event except EndScroll counts as a drag.
			fDrag = (e.Type != ScrollEventType.EndScroll);
			PosMgr.PosScrollChanging(e.NewValue, fDrag);
		}


		private void CmdStep_Click(Object sender, EventArgs e) 
		{
			PosMgr.AdvanceOneStep();
		}

		private void SetPosCaption(string sPos)
		{
			UiCtrl.SetCtrlCaption(LabelPosText, sPos + " ");
			if (m_fBigPosVisible)
			{
				UiCtrl.SetCtrlCaption(LabelBigPos, sPos + " ");
			}
		}

		private void CmdPosText_Click(Object sender, EventArgs e) 
		{
			RecPlay.ShowDlgTimeProps(false);
		}

		private void CmdExitLoopEdit_Click(Object sender, EventArgs e) 
		{
			PageMgr.BookDoBackClick();
		}

		/// <summary>
		/// If the roll editor is visible, it handles the request. Otherwise a MIDI active track
		/// shorter than ticks is extended by a rest to that length, e.g. 960 becomes 1440, and the
		/// staff and updates are refreshed. Track numbers are 1-based, so m_iTrackActive below 1
		/// does nothing.
		/// </summary>
		private void AddRestsIfNecessaryTicks(int ticks)
		{
			int ticksTrack;
			if (PageMgr.IsFormVisible((int) Pg.Roll))
			{
				((TrkRoll)PageMgr.FormOf((int)Pg.Roll)).AddRestsIfNecessaryTicks(ticks); 
			}
			else if (m_iTrackActive >= 1)
			{
				if (m_iTrackActive <= g.Tracks.Count() && TrkUtil.IsTrkKindMidi( TrkUtil.TrackKind(m_iTrackActive)))
				{
					ticksTrack = TrkUtil.TrackDur(m_iTrackActive);
					if (ticksTrack < ticks)
					{
						TrkUtil.SetEndOfRest1(g.Tracks[m_iTrackActive], ticks, true);
						TrkStaff.InvalidateIfVisible();
						DoUpdates();
					}
				}
			}
		}

		private void MixrPict_MouseDown(Object sender, MouseEventArgs e) 
		{
			int iRow;
			int iCol;
			int iTrack;
			int x; int y;
			int flags;
			
			ComboListBoxHide(false); // don't invalidate since we are already doing that.
			x = e.X;
			y = e.Y;
			MixrTestMouse(x, y, out iRow, out iCol, out flags);
			m_iColMixrMouseDown = iCol;
			// Row 0 is the header, so row r shows track r + m_iTrackTopMixr − 1, e.g. top 5, row 3
			// gives track 7.
			iTrack = iRow + m_iTrackTopMixr - 1;
			if (e.Button == MouseButtons.Left)
			{
				m_fMixrMouseDown = true;
				// Flag bit 1 comes from MixrTestMouse when the press lands on a header divider.
				if ((flags & 1) != 0)
				{
					//Within Width resize
					if (Cursor != Cursors.WaitCursor)
					{
						MixrPict.Cursor = Cursors.SizeWE;
					}
					m_iColMixrResize = iCol;
					// The offset is taken from the column's right edge: the control width for the
					// last column, or the next column's left edge otherwise.
					if (iCol == m_cColsMixr - 1)
					{
						m_xColMixrResize = x - UiCtrl.GetCtrlWidth(MixrPict);
					}
					else
					{
						m_xColMixrResize = x - m_rgColMixr[iCol + 1].left;
					}
				}
				else
				{
					m_iColMixrResize = -1;
					// A press in the 12×12 top-left corner restores the default column widths.
					if (x < 12 && y < 12)
					{
						// Reset columns to defaults
						MixrDefaultColumns(false);
						MixrPictColWidthChanged();
					}
					else if (iCol == (int) MixCols.Notes)
					{
						// Selects one measure starting at the measure under the pointer.
						int ticks = TrkNotesTicksMeasureOfX(x);
						TrkNotesSelSet(iTrack, ticks, TrkNotesTicksPerMeasure() + ticks);
					}
					else if (iCol == (int) MixCols.Vol && m_fShowingTrackFaders && iRow > 0)
					{
						// Is shift key pressed? Show popup dialog instead
						if ((UiCtrl.GetShiftAltCtrlAsync() & (int) KMASK.Shift) != 0)
						{
							ShowDlgTrackPanVol(true);
						}
							// Next rehittest the fader drag handle only
						else if (x >= m_rgMixrRowAttr[iRow].xLeftVolDialPrevPaint && x <= m_widthFaderDial + m_rgMixrRowAttr[iRow].xLeftVolDialPrevPaint)
						{
							CtrlUtl.FlushControllers();
							m_iRowTrackingFader = iRow;
							m_iColTrackingFader = (int) MixCols.Vol;
							m_xMouseOffsetFader = x - m_rgMixrRowAttr[iRow].xLeftVolDialPrevPaint;
						}
						else
						{
							StopTrackingFader();
						}
					}
					else if (iCol == (int) MixCols.Pan &&  m_fShowingTrackPanFaders && iRow > 0)
					{
						// Is shift key pressed? Show popup dialog instead
						if ((UiCtrl.GetShiftAltCtrlAsync() & (int)KMASK.Shift) != 0)
						{
							ShowDlgTrackPanVol(false);
						}
						// Next rehittest the fader drag handle only
						else if (x >= m_rgMixrRowAttr[iRow].xLeftPanDialPrevPaint && x <= m_widthFaderDial + m_rgMixrRowAttr[iRow].xLeftPanDialPrevPaint)
						{
							CtrlUtl.FlushControllers();
							m_iRowTrackingFader = iRow;
							m_iColTrackingFader = (int) MixCols.Pan;
							m_xMouseOffsetFader = x - m_rgMixrRowAttr[iRow].xLeftPanDialPrevPaint;
						}
						else
						{
							StopTrackingFader();
						}
					}
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				// Right presses in columns 3 and 9 clear the context menu and only set
				// m_fMixrMouseDown. Elsewhere, Mute shows track flag 1, and Solo is checked only
				// when the track is not muted.
				if (iCol != 3 && iCol != 9)
				{
					bool f;
					m_iTrackMenu = iTrack;
					f = TrkUtil.TrackFlag(m_iTrackMenu, 1);
					g.MDI.mnuTrkListContext_Mute.Checked = f;
					g.MDI.mnuTrkListContext_Solo.Checked = (!f && TrkUtil.TrackUiSolo(m_iTrackMenu));
					ContextMenuStrip = g.MDI.mnuTrkListContextBar;
					Point pt = new Point(e.X + 5, e.Y);
					ContextMenuStrip.Show(this,pt);
				}
				else
				{
					// Prevent all right mouse actions from doing anything
					ContextMenuStrip = null;
					m_fMixrMouseDown = true;
				}
			}
			
		}

		private void MixrPict_MouseMove(Object sender, MouseEventArgs e) 
		{
			// Runs only up to the Running state, and m_MixrPictMouseMove_OnStack blocks re-entry
			// while a move is being handled.
			if (g.State() <= g.GSTATE_Running && m_MixrPictMouseMove_OnStack == false)
			{
				m_MixrPictMouseMove_OnStack = true;
				int iTrack;
				int iRow;
				int iCol;
				int y1;
				int flags;
				int x;
				int xTranslate;
				int wVol;
				int iVolNew;
				int value;
				
				x = e.X;
				y1 = e.Y;
				MixrTestMouse(x, y1, out iRow, out iCol, out flags);
			
				// Handle tracking line end points
				if (m_iRowTrackingFader != 0 && m_iColTrackingFader != 0)
				{
					if ((e.Button & MouseButtons.Left) == MouseButtons.None)
					{
						// Somehow left mouse button was released without an event being generated
						StopTrackingFader();
					}
					else
					{
						iCol = m_iColTrackingFader;
						iRow = m_iRowTrackingFader;
					}
				}
				
				iTrack = iRow + m_iTrackTopMixr - 1;
				if (iCol == (int) MixCols.Notes)
				{
					TrkNotesMouseMove(x, iTrack);
				}

				if (e.Button == MouseButtons.Left)
				{
					if (m_iColMixrResize != -1)
					{
						// The last column is not resized directly; MixrPictColWidthChanged gives
						// it the remaining width. Example: left 100, offset −2, x 150 gives 150 −
						// 100 + 2 − 1 = 51. Below 7 the width is clamped to 7, and for indices
						// above 1 the resize index steps back one column before storing.
						if (m_iColMixrResize < m_cColsMixr - 1)
						{
							wVol = x - m_rgColMixr[m_iColMixrResize].left - m_xColMixrResize - 1;
							if (wVol < 7)
							{
								wVol = 7;
								if (m_iColMixrResize > 1)
								{
									m_iColMixrResize = m_iColMixrResize - 1;
								}
							}

							m_rgColMixr[m_iColMixrResize].width = (short)wVol;
						}
						MixrPictColWidthChanged();
					}
					else if (iCol == (int) MixCols.Notes)
					{
						if (m_fTrkNotesEditMenuEnabled)
						{
							// xTranslate and wVol are reused as the start and end ticks of the
							// measure under the pointer. When a selection exists, they are widened
							// to include it and then clamped to the visible tick range.
							xTranslate = TrkNotesTicksMeasureOfX(x);
							wVol = TrkNotesTicksPerMeasure() + xTranslate;
							if (m_ticksSelEndTrkNotes != -1)
							{
								if (m_ticksSelStartTrkNotes < xTranslate)
								{
									xTranslate = m_ticksSelStartTrkNotes;
								}
								if (m_ticksSelEndTrkNotes > wVol)
								{
									wVol = m_ticksSelEndTrkNotes;
								}
								if (xTranslate < m_ticksLeftTrkNotes)
								{
									xTranslate = m_ticksLeftTrkNotes;
								}
								if (wVol > m_ticksRightTrkNotes)
								{
									wVol = m_ticksRightTrkNotes;
								}
							}
							TrkNotesSelSet(iTrack, xTranslate, wVol);
						}
					}
					else if ((iCol == (int) MixCols.Vol && m_fShowingTrackFaders) || (iCol == (int) MixCols.Pan && m_fShowingTrackPanFaders))
					{
						// Drag the fader
						if (iRow > 0)
						{
							if (iRow == m_iRowTrackingFader && iCol == m_iColTrackingFader)
							{
								// Redraws and sends a value only when x actually changes.
								if (x != m_xVolPanPrev)
								{
									m_xVolPanPrev = x;
									if (iCol == (int) MixCols.Vol)
									{
										value = m_rgColMixr[(int) MixCols.Vol].width;
										iVolNew = x - m_xMouseOffsetFader - m_xLeftVolFaderCol;
									}
									else
									{
										value = m_rgColMixr[(int)  MixCols.Pan].width;
										iVolNew = x - m_xMouseOffsetFader - m_xLeftPanFaderCol;
									}
									if (iVolNew < 0)
									{
										iVolNew = 0;
									}
									if (iVolNew > value - m_widthFaderDial)
									{
										iVolNew = value - m_widthFaderDial;
									}
									// Maps the dial position onto 0–127, e.g. column 110, dial 10,
									// position 50 gives 50 × 127 / 100 = 63. The result is 0 when
									// the column is no wider than the dial.
									m_iVal127TrackingFader = (value > m_widthFaderDial) ? iVolNew * 127 / (value - m_widthFaderDial) : 0;
									Graphics graphics = MixrPict.CreateGraphics();
									DrawMixrFader(graphics, m_iRowTrackingFader, m_iColTrackingFader, m_iVal127TrackingFader, true);
		
									if (graphics != null)
									{
										graphics.Dispose();
									}
									// The value is applied only if WarnIfTrackPanVolEdited returns
									// true; if setting fails, a repaint redraws the fader from the
									// track's stored value.
									if (Wvm.WarnIfTrackPanVolEdited(iTrack, (iCol == (int) MixCols.Pan) ))
									{
										bool fSet;
										if (iCol == (int) MixCols.Vol)
										{
											fSet = TrkUtil.SetTrackVol(iTrack, m_iVal127TrackingFader);
										}
										else
										{
											fSet = TrkUtil.SetTrackPan(iTrack, m_iVal127TrackingFader);
										}
										if (!fSet)
										{
											InvalidateMixrPict();
										}
									}
								}
							}
						}
					}
				}
				else
				{
					Cursor cursor;
					if (Cursor != Cursors.WaitCursor)
					{
						if ((flags & 1) != 0)
						{
							cursor = Cursors.SizeWE;
						}
						else
						{
							cursor = Cursors.Default;
						}
						MixrPict.Cursor = cursor;
					}
					if (iCol != (int) MixCols.Notes)
					{
						MousePosMsec(-1);
					}
					// Packs row, column and flag into one key, e.g. row 2, col 5, flag 1 gives 75,
					// so the tooltip changes only when the key does. The key is distinct only for
					// columns below 16.
					value = (iRow << 4 | iCol) << 1 | flags;
					if (m_lMixrPictTipPrev != value)
					{
						m_lMixrPictTipPrev = value;
						if (iRow == 0)
						{
							if (iCol == 0)
							{
								string sMsg = "Click here to reset column widths";
								ToolTip1.SetToolTip(MixrPict, sMsg);
							}
						}
						else if (iRow > 0 && iTrack > 0 && iTrack <= g.Tracks.Count())
						{
							string sMsg;
							sMsg = StrTooltipOfTrkcol(iTrack, iCol);
							if ((flags & 1) != 0)
							{
								sMsg = "Press left mouse button and drag the mouse to re-size this column";
							}
							ToolTip1.SetToolTip(MixrPict, sMsg);
						}
					}
				}
				m_MixrPictMouseMove_OnStack = false;
			}
		}


		/// <summary>
		/// Zero row and column mean no fader is tracked; MouseMove checks both.
		/// </summary>
		private void StopTrackingFader()
		{
			// Hide the text box and disregard any uncommitted changes
			if (m_iColTrackingFader != 0)
			{
				TextTmp.Visible = false;
				m_iColTrackingFader = 0;
				m_iRowTrackingFader = 0;
			}

		}

		private void MsgOnlyAudio()
		{
			ErrMgr.MsgWarning(425) ;
		}

		
		
		/// <summary>
		/// Renaming is refused during playback or recording. The dialog sits on the track's row,
		/// e.g. row height 18, top 5, track 7 gives y = 54, where the +1 counts the header row.
		/// Cancel leaves the name unchanged.
		/// </summary>
		private void PromptRenameTrack(int iTrack) 
		{
			if (!RecPlay.IsPlayingOrRecording())
			{
				var rt = new DlgMsg((int)DlgTemplateIds.DlgMsgOneText);
				string strName;
				int y;
				y = m_cyPerRowMixr * (iTrack - m_iTrackTopMixr + 1);
				MDI.SetTopLeftWithinMDI(rt, MixrPict, y, m_rgColMixr[(int) MixCols.Label].left);
				rt.Text = "Enter a new name for this track";
				rt.AddText(TrkUtil.TrackName(iTrack));
		
				if (rt.ShowForm() != DialogResult.Cancel)
				{
					strName = rt.GetText();
					TrkUtil.SetTrackAttr(iTrack, 0, strName); // track name
					if (TrkRoll.Active() != null)
					{
						TrkRoll.Active().InvalidateAllViews(true);
					}
					UpdateTrackCombo();
					InvalidateMixrPict();
				}
			}
		}

		/// <summary>
		/// Row is y divided by row height, and an x within ScaleX(14) of MixrPict.Right maps to the
		/// last column. Otherwise column widths are summed. The header row adds a whole divider
		/// after each column and sets flag 1 when x falls on it. Track rows give half a divider to
		/// each side, so they never set the flag. Example with widths 40 and 60 and divider 4, at x
		/// 42: header gives column 0 with the flag, and a track row gives column 0.
		/// </summary>
		private void MixrTestMouse(int x, int y, out int iRow, out int iCol, out int flags)
		{
			var x2 = MixrPict.Right;
			var w = MDI.ScaleX(14);
			int w1, col;
			
			iRow = y / m_cyPerRowMixr;
			flags = 0;
		
			if (x >= x2 - w)
			{
				iCol = m_cColsMixr-1;
				return;
			}

			w1 = 0;
			iCol = 0;
			while (iCol < m_cColsMixr)
			{
				col = m_rgColMixr[iCol].width;
				w1 = col + w1;
				
				if (iRow != 0)
				{
					w1 = m_cxMixrDivider/2 + w1;
				}
				if (w1 >= x || iCol == m_cColsMixr-1)
				{
					break;
				}

				if (iRow == 0)
				{
					w1 = m_cxMixrDivider + w1;
					if (w1 > x)
					{
						flags = flags | 1;
						break;
					}
				}
				else
				{
					w1 = m_cxMixrDivider/2 + w1;
				}
				iCol++;
			}
		}

		/// <summary>
		/// Only in the Running state, column lefts are recomputed as widths plus dividers. The last
		/// column gets the remaining width, clamped to 0–2100. The notes time scale is rebuilt when
		/// the notes width or duration changed.
		/// </summary>
		private void MixrPictColWidthChanged()
		{
			int iRow;
			int x2;
			int px;
			int wCol;
			int xNext;
			int pxOld = 0;
			
			if (g.State() == g.GSTATE_Running)
			{
				px = 0;
				pxOld = m_rgColMixr[(int)MixCols.Notes].width;
			
				x2 = UiCtrl.GetCtrlWidth(MixrPict);
				if (x2 < 0)
				{
					x2 = 0;
				}
				// iRow serves as the column index here.
				for (iRow = 0; iRow < m_cColsMixr; iRow++)
				{
					m_rgColMixr[iRow].left = px;
					wCol = m_rgColMixr[iRow].width;
					px = m_cxMixrDivider + wCol + px;
				}
				xNext = x2 - m_rgColMixr[m_cColsMixr - 1].left;
				if (xNext < 0)
				{
					xNext = 0;
				}
				else if (xNext > 2100)
				{
					xNext = 2100;
				}
				m_rgColMixr[m_cColsMixr - 1].width = (short)xNext;
				if (pxOld != m_rgColMixr[(int)MixCols.Notes].width || m_fTrkNotesDurationChanged)
				{
					TrkNotesUpdatePixelTimeScale();
				}
				InvalidateMixrPict();
			}
		}

		private void VolTrack(Slider ctrl, int iValNew)
		{
			PageMgr.VolTrack(ctrl, iValNew, TextTmp, 0);
		}

		private void ShowDlgTrackPanVol([MarshalAs(UnmanagedType.U1)] bool fDefaultToVol)
		{
			// fDefaultToVol is true from the Vol column and false from the Pan column.
			var dlg = new DlgTrackPanVol();
			dlg.ShowDlg(fDefaultToVol);
		}

		protected override void Dispose(bool b)
		{
			if (b)
			{
				// acor runs first, and the finally block still disposes the base form if it
				// throws.
				try
				{
					this.acor();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
