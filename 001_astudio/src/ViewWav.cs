/*
 * Shows one track's audio in a region of a TrkWave form and edits it. It keeps a sample selection
 * and draws a min/max summary of the visible samples into a cached bitmap. It also turns menu,
 * context-menu, drag and mouse input into edit calls on the attached Wave, such as copy, paste,
 * delete, reverse, volume, pitch, filter and split. The selection fields, the summary cache
 * m_rgbMinMax and the bitmap m_bmRedraw are shared by all methods. Setting the summary to null and
 * invalidating m_rcView is how an edit gets the next Draw to rebuild the picture. SetExtent has to
 * run before Draw, since it fixes the height and baseline that all drawing uses.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using AsNative;
using addUtil;
using AsBase;

using System.Drawing;
using System.Windows.Forms;
using AsNative;
using System.IO;

namespace astudio
{
	public partial class ViewWav
	{
		/// <summary>
		/// The owning form. It supplies scroll and zoom values, visible sample counts, the modal
		/// state, the play position and invalidation.
		/// </summary>
		private TrkWave m_pformWave;
		/// <summary>
		/// The wave being edited, or null when none is attached. SetWave and the track calls set
		/// it, and EditSplitIntoWavFiles clears it while the file is unloaded.
		/// </summary>
		private Wave m_waveEdit;

		/// <summary>
		/// Offscreen copy of the drawn waveform, sized to the view width by m_yHeight. Draw
		/// discards it when that size changes, and SetWave(null) disposes it.
		/// </summary>
		private Bitmap m_bmRedraw;
		/// <summary>
		/// Summary from ReadSummary1, two bytes per point, read as signed values. Null means the
		/// next Draw rereads the summary and repaints the bitmap.
		/// </summary>
		private byte[] m_rgbMinMax;

		/// <summary>
		/// Region of the form used by this view, set by SetExtent. Every sample-to-pixel mapping
		/// here is relative to it.
		/// </summary>
		private Rectangle m_rcView;

		/// <summary>
		/// Index of the shown track. It is -1 after construction and is stored as short.
		/// </summary>
		private short m_iTrack;
		/// <summary>
		/// Bits of dynamic range for the current zoom, clamped to 1..32 in Draw. It is shown on the
		/// form while this view has focus.
		/// </summary>
		private short m_cBitsDynRange;

		/// <summary>
		/// Selection anchor, and also the cursor sample when there is no selection. It may exceed
		/// the end until EnsureValidSelection swaps the two.
		/// </summary>
		private int m_iSampleSelStart;
		/// <summary>
		/// The end is inclusive, so start 10 and end 19 cover 10 samples in SelectionCur.
		/// </summary>
		private int m_iSampleSelEnd;              // -1 == no selection.
		/// <summary>
		/// MouseUp compares this with the release x and treats a move of under 3 pixels as a plain
		/// click.
		/// </summary>
		private float m_xSelStart;                // Clicked position. displayed.

		/// <summary>
		/// Filled by ReadSummary1. Draw loops over this many points.
		/// </summary>
		private int m_cPointsValidData;               // Amount of valid data in points.
		/// <summary>
		/// Capped at TrkWave.g_cPixelsInWaveDisplay.
		/// </summary>
		private int m_cPointsInWindow;             // Number of points in the window.

		/// <summary>
		/// The cursor is drawn and erased by inverting the same line, so this must match the
		/// screen. Draw resets it to 0 after repainting.
		/// </summary>
		private int m_xCursorOld;                 // X pos of cursor, zero if not hiliteded visible.

		/// <summary>
		/// Set by SetTrack when the form is modal. In that mode track changes, song position
		/// updates and some menus are skipped.
		/// </summary>
		private bool m_fModal;

		/// <summary>
		/// Whether the selection is currently inverted on screen. A second inversion erases it, so
		/// SelectionHilite toggles only on a change.
		/// </summary>
		private bool m_fSelectionHilited;
		private int m_yHeight;                    // Height of waveform area.
		/// <summary>
		/// Set to half of m_yHeight by SetExtent.
		/// </summary>
		private int m_yZero;                      // Baseline position.

		// Convert points to pixels
		private double m_xScale;                  // Multiply by this convert to screen units.
		/// <summary>
		/// Zero unless registry bit 107 is set. Otherwise it is the zoom-scaled height over the
		/// full-scale sample value, and it is passed to ReadSummary1.
		/// </summary>
		private double m_yScale;                  // Multiply by this convert to screen units.
		/// <summary>
		/// 1 in the scaled mode, otherwise height/260. In a 260-pixel view a summary byte of 100
		/// then lands 100 pixels from the baseline.
		/// </summary>
		private double m_yScaleDraw;              // Multiply by this convert to screen units.

		// LineTo
		private int m_xLinePrev;
		/// <summary>
		/// End point of the previous LineTo, so that successive calls form one connected line. Draw
		/// seeds it before its loop.
		/// </summary>
		private int m_yLinePrev;

		/// <summary>
		/// Returns -1 when nothing is selected.
		/// </summary>
		public int GetSampleSelEnd()
		{
			return m_iSampleSelEnd;
		}

		/// <summary>
		/// Starts with no selection and with track -1.
		/// </summary>
		public ViewWav(TrkWave pformContainer)
		{
			m_pformWave = pformContainer;

			m_rgbMinMax = null;

			m_iSampleSelStart = 0;
			m_iSampleSelEnd = -1;

			m_cBitsDynRange = 0;

			// Runs after m_pformWave is assigned, because SetTrack asks the form whether it is
			// modal.
			SetTrack(-1);
		}

		/// <summary>
		/// A non-null wave clears the selection, which also recomputes the edit focus. A null wave
		/// frees the cached bitmap.
		/// </summary>
		public void SetWave(Wave wave)
		{
			m_waveEdit = wave;

			if (wave != null)
			{
				SelectionClear();
			}
			else
			{
				if (m_bmRedraw != null)
				{
					m_bmRedraw.Dispose();

					m_bmRedraw = null;
				}
			}
		}

		/// <summary>
		/// Refreshes the display after an edit. For a track index of at least 1, or a modal view:
		/// with no wave, ForceTrack reloads the track; in modal mode only this view is redrawn;
		/// otherwise the wave is relinked to its track and every view of it is invalidated. The mix
		/// is invalidated in all cases.
		/// </summary>
		public void InvalidateWaveTrack()
		{
			short iTrack = m_iTrack;

			if (iTrack >= 1 || m_fModal)
			{
				Wave waveEdit = m_waveEdit;
				if (waveEdit == null)
				{
					ForceTrack(iTrack);
				}
				else
				if (m_fModal)
				{
					InvalidateMyView();
				}
				else
				{
					Wvm.StoreLinkToWaveCtl(iTrack, waveEdit);
					// A wave that is not a mix-in wave only raises a debug assert here.
					if (Wvm.IsMixinWave(m_waveEdit))
					{
						Wvm.InvalidateWaveView(m_waveEdit);
					}
					else
						ErrMgr.DebugAssertFalseUlc(1492);
				}
			}
			Wvm.InvalidateWaveMix();
		}

		public void InvalidateWaveView(Wave wave)
		{
			// Only the view editing this exact wave object is refreshed.
			if (wave != null && wave == m_waveEdit) InvalidateMyView();
		}

		public void InvalidateMyView()
		{
			int cSamplesInWave;

			Wave waveEdit = m_waveEdit;

			if (waveEdit != null)
			{
				// Make sure selection still inside of view.
				cSamplesInWave = Wvm.CSamplesInWave(waveEdit);
				// Clamps a selection the wave has outgrown. If the wave shrinks to 1000 samples, a
				// start of 1500 becomes 999 and an end of 1200 drops the selection; an empty wave
				// gives a start of 0.
				if (cSamplesInWave <= m_iSampleSelStart)
				{
					m_iSampleSelStart = cSamplesInWave - 1;
					if (m_iSampleSelStart < 0) m_iSampleSelStart = 0;
				}

				if (cSamplesInWave <= m_iSampleSelEnd)
					m_iSampleSelEnd = -1;

				// Dropping the summary makes the next Draw reread it and repaint the bitmap.
				m_rgbMinMax = null;

				m_pformWave.Invalidate(m_rcView);

				// The enabled commands depend on the selection, which may have just changed.
				SetEditFocus();
			}
		}

		public void ForceReadSummary()
		{
			// The next Draw rereads the summary, but nothing is invalidated here.
			m_rgbMinMax = null;
		}

		// Switch to different track.
		public void SetTrack(int iTrack)
		{
			// If we are moving onto the modal window we don't want to actually set the track.
			if (m_pformWave.IsModal())
			{
				m_fModal = true;
			}
			else
			{
				// When not modal, moving to a track that is not a wave track unloads through
				// ForceTrack(-1) unless the current index is 0. Moving to a wave track loads it,
				// and the same index reloads only when no wave is attached.
				m_fModal = false;

				if (m_iTrack != iTrack)
				{
					if (TrkUtil.TrackKind(iTrack) != (int)TKind.tkTrkWave)
					{
						// New track is not valid.
						if (m_iTrack != 0)
						{
							ForceTrack(-1);
						}
					}
					else
					{
						ForceTrack(iTrack);
					}
				}
				else
				if (m_waveEdit == null)
				{
					ForceTrack(iTrack);
				}
			}
			// The index is stored even in modal mode or for a track that is not a wave track, so a
			// later call with the same index takes the unchanged branch.
			m_iTrack = (short)iTrack;
		}

		public int GetTrack()
		{
			return m_iTrack;
		}

		/// <summary>
		/// Must run before drawing. A 200-pixel-high view gets its zero line at y = 100 in the
		/// bitmap.
		/// </summary>
		public void SetExtent(Rectangle rcView)
		{
			m_rcView = rcView;

			int yHeight;

			yHeight = m_rcView.Height;
			m_yHeight = yHeight;

			m_yZero = yHeight / 2;
		}

		// A track was added or removed.
		public void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
		{
			// Only a change at this view's own index clears the selection and redraws.
			if (iTrack == m_iTrack)
			{
				SelectionClear();
				InvalidateMyView();
			}
		}

		/// <summary>
		/// Scales the selection, or the whole wave when nothing is selected, by iMult/iDiv. A
		/// nonzero return from the first ChangeAmplitude call selects ResetTrack. After a Yes to
		/// prompt 321, the call is repeated with a last argument of 1. An error HRESULT at either
		/// stage is reported and the refresh is skipped.
		/// </summary>
		public void DoChangeVolume(int iMult, int iDiv)
		{
			int cSamples = 0, iSample1st = 0;
			int wTrackChange;
			int flags;
			int hr;

			SelectionCur(ref iSample1st, ref cSamples);

			// A count of 0 comes from an empty wave or a single-sample selection, and then nothing
			// is done.
			if (cSamples != 0)
			{
				PageMgr.HourGlass(true);

				flags = 3;

				if (((Wave)m_waveEdit).ChangeAmplitude(3 | 1, iSample1st, cSamples, (short)iMult, (short)iDiv, 0, out hr) == 0)
				{
					wTrackChange = InvalidateTrack;
				}
				else
				{
					wTrackChange = ResetTrack;
				}

				if (!ErrMgr.MsgIfHresult(hr))
				{
					bool fFailed = false;

					if (wTrackChange == ResetTrack && ErrMgr.MsgPrompt(321, MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						((Wave)m_waveEdit).ChangeAmplitude((short)flags, iSample1st, cSamples, (short)iMult, (short)iDiv, 1, out hr);

						fFailed = ErrMgr.MsgIfHresult(hr);
					}
					if (!fFailed) InvalidateWaveTrack();
				}
				PageMgr.HourGlass(false);
			}
		}

		/// <summary>
		/// Stops playback and resamples the selection. With no selection, the whole wave is
		/// selected for the call and the selection is cleared afterwards. Selections under 9000
		/// samples are refused.
		/// </summary>
		public void DoChangePitch(int iNumerator, int iDenominator, int flags)
		{
			int csamplesDel;
			int csamplesDelSgn;
			bool fSelectedAll;
			int cSamples = 0;
			int sample1st = 0;
			int csamplesInWavePrev;
			bool fCancelled;
			int hr;
			int csamplesInWaveNew;

			RecPlay.StopButton();

			fSelectedAll = false;

			if (m_iSampleSelEnd == -1)
			{
				fSelectedAll = true;

				EditSelectAll();
			}

			SelectionCur(ref sample1st, ref cSamples);

			if (cSamples != 0 && ((Wave)m_waveEdit).CbData != 0)
			{
				if (cSamples < 9000)
				{
					ErrMgr.MsgWarning0("Sample is too short to perform this operation");
				}
				else
				{
					PageMgr.HourGlass(true);
					g.Core.UpdateProgress(0);

					Wave waveEdit = m_waveEdit;
					if (waveEdit != null)
					{
						csamplesInWavePrev = Wvm.CSamplesInWave(waveEdit);
					}
					else
						csamplesInWavePrev = 0;

					hr = ((Wave)m_waveEdit).ChangePitch(3, sample1st, cSamples, (short)iNumerator, (short)iDenominator, 0);

					waveEdit = m_waveEdit;
					if (waveEdit != null)
					{
						csamplesInWaveNew = Wvm.CSamplesInWave(waveEdit);
					}
					else
						csamplesInWaveNew = 0;

					// The change in wave length shifts the track's later events. A selection
					// starting at 50000 in a wave that shrinks by 2000 gives InsertDelete(track,
					// 48000, -2000). Growth keeps position 50000 with a positive count, and a
					// negative position is clamped to 0.
					csamplesDelSgn = csamplesInWaveNew - csamplesInWavePrev;
					csamplesDel = sample1st;

					if (csamplesDelSgn < 0) csamplesDel = csamplesDelSgn + csamplesDel;
					if (csamplesDel < 0) csamplesDel = 0;

					CtrlUtl.InsertDelete(m_iTrack, csamplesDel, csamplesDelSgn);
					fCancelled = ErrMgr.MsgIfHresult(hr);

					g.Core.UpdateProgress(-1);

					InvalidateWaveTrack();

					PageMgr.HourGlass(false);
				}
			}
			// Restores "no selection" when everything was selected only for this operation.
			if (fSelectedAll) SelectionClear();
		}

		/// <summary>
		/// Converts the Hz cutoffs to fractions of the sample rate, derives a length from the
		/// narrower cutoff and iQuality, and runs Filter1 on the range. At 44100 Hz a low-pass at
		/// 1000 Hz gives 0.0227, and 0.580608/0.0227 truncates to 25. A quality of 60 halves that
		/// to 12, which then passes the later checks unchanged.
		/// </summary>
		public void FilterCallback
		(
			int iSample1st,
			int cSamples,
			int iKind,
			double hzCutoffLow,
			double hzCutoffHigh,
			double dB,
			int iQuality
		)
		{
			int cSampleQualityMax;
			double hzSampleRateRecip, hzSampleRate;
			double hzCutoffSampleRelative;
	
			if (cSamples != 0)
			{
				LogUtil1.LogEntryCoded(57, iSample1st, cSamples, iKind, hzCutoffLow, hzCutoffHigh, dB);

				hzSampleRate = ((Wave)m_waveEdit).SamplesPerSecond;

				if (hzSampleRate <= 0)
					// Assume a sampling rate of 44.1 KHz.
					hzSampleRate = 44100;

				hzSampleRateRecip = 1.0 / hzSampleRate;

				// The engine keeps the band from the low to the high cutoff (0: open end) and cuts
				// the rest; a stop band is given with its cutoffs swapped.
				if (iKind == DlgFilter.FILTERKIND_LowPass) hzCutoffLow = 0;
				else if (iKind == DlgFilter.FILTERKIND_HighPass) hzCutoffHigh = 0;
				else if (iKind == DlgFilter.FILTERKIND_BandStop)
				{
					double hz = hzCutoffLow;
					hzCutoffLow = hzCutoffHigh;
					hzCutoffHigh = hz;
				}

				hzCutoffLow = hzSampleRateRecip * hzCutoffLow;
				hzCutoffHigh = hzSampleRateRecip * hzCutoffHigh;

				hzCutoffSampleRelative = hzCutoffLow;

				// When both cutoffs are set the smaller decides the length; when only one is set,
				// that one does.
				if (hzCutoffHigh > 0)
				{
					if (hzCutoffHigh < hzCutoffLow || hzCutoffLow == 0)
					{
						hzCutoffSampleRelative = hzCutoffHigh;
					}
				}

				if (iKind == 1) cSampleQualityMax = -1;
				else if (iKind == 0) cSampleQualityMax = 0;
				else
				{
					// With no cutoff at all the fraction is 1, so the length falls to the minimum
					// of 6.
					if (hzCutoffSampleRelative <= 0)
						hzCutoffSampleRelative = 1;

					cSampleQualityMax = (int)(0.580608 / hzCutoffSampleRelative);

					if (cSampleQualityMax > 16 && iQuality < 75) cSampleQualityMax = cSampleQualityMax / 2;

					if (cSampleQualityMax > 256) cSampleQualityMax = 256;

					if (cSampleQualityMax > 16 && iQuality < 50) cSampleQualityMax = cSampleQualityMax / 2;

					if (cSampleQualityMax > 8 && iQuality < 25) cSampleQualityMax = cSampleQualityMax / 2;

					if (cSampleQualityMax < 6) cSampleQualityMax = 6;

					// Above 1e9 length-times-samples the user may cancel. For example, 256 over
					// 4,000,000 samples is 1.024e9.
					if ((double)cSampleQualityMax * cSamples > 1000000000 && ErrMgr.CancelIfTooLong()) return;
				}

				PageMgr.HourGlass(true);

				g.Core.UpdateProgress(0);

				// The view refreshes only when Filter1 succeeds. Progress and the hourglass are
				// reset either way.
				if (!ErrMgr.MsgIfHresult(((Wave)m_waveEdit).Filter1(
					3,
					iSample1st,
					cSamples,
					hzCutoffLow,
					hzCutoffHigh,
					dB,
					(short)cSampleQualityMax)))
				{
					InvalidateWaveTrack();
				}

				g.Core.UpdateProgress(-1);
				
				PageMgr.HourGlass(false);
			}
		}

		// Start playing. Return false if something went wrong, and the track is in the Mixer.
		public bool StartPlaying()
		{
			int iSample1st;
			int cSamples;

			iSample1st = 0;
			cSamples = 0;

			// A wave without a file path returns false at once, without closing its input.
			if (string.IsNullOrEmpty(((Wave)m_waveEdit).Path)) return false;

			EnsureValidSelection();

			// A selection wider than 200 samples is played. Otherwise play runs from the cursor to
			// the end; if under 500 samples remain, it runs from sample 0 instead. With 10,000
			// samples and the cursor at 9,800, only 200 remain, so all 10,000 are played.
			if (m_iSampleSelEnd != -1 && m_iSampleSelEnd - m_iSampleSelStart > 200)
			{
				// Selection is fine, use it.
				SelectionCur(ref iSample1st, ref cSamples);
			}
			else
			{
				iSample1st = m_iSampleSelStart;

				Wave waveEdit = m_waveEdit;
				if (waveEdit != null)
				{
					cSamples = Wvm.CSamplesInWave(waveEdit);
				}
				else
					cSamples = 0;

				cSamples = cSamples - iSample1st;

				if (cSamples < 500)
				{
					cSamples = iSample1st + cSamples;
					iSample1st = 0;
				}
			}
			if (cSamples > 0 && RecPlay.StartPlayingWave((ISrcWave)m_waveEdit, iSample1st, cSamples))
			{
				return true;
			}
			// On failure, or when there is nothing to play, the wave's input is closed.
			Wvm.WaveCloseIn(m_waveEdit);
			return false;
		}

		/// <summary>
		/// Delete, cut, copy and punch-in need a selection. Paste over and paste mix also need
		/// clipboard data, while paste insert needs only clipboard data.
		/// </summary>
		public void ContextMenuBuild()
		{
			bool fAnySelVisible;

			fAnySelVisible = (m_iSampleSelEnd != -1);

			g.MDI.mnuWavContext_Delete.Visible = fAnySelVisible;
			g.MDI.mnuWavContext_Cut.Visible = fAnySelVisible;
			g.MDI.mnuWavContext_Copy.Visible = fAnySelVisible;
			g.MDI.mnuWavContext_PasteOver.Visible = (
				fAnySelVisible && m_waveEdit != null && ClipUtl.WaveClipCb(m_waveEdit) > 0
				);
			g.MDI.mnuWavContext_PasteMix.Visible = ( 
				fAnySelVisible && m_waveEdit != null && ClipUtl.WaveClipCb(m_waveEdit) > 0
				);
			g.MDI.mnuWavContext_PasteInsert.Visible = (
				m_waveEdit != null && ClipUtl.WaveClipCb(m_waveEdit) > 0
				);
			g.MDI.mnuWavContext_SetPunchInLimits.Visible = fAnySelVisible;
		}

		public void WaveContextMenuHandler(int iMenuItem)
		{
			int iSample1st;
			int cSamples;

			cSamples = m_iSampleSelEnd;

			// Orders the selection so that every command below sees start ≤ end.
			if (cSamples >= 0)
			{
				iSample1st = m_iSampleSelStart;
				if (iSample1st > cSamples)
				{
					m_iSampleSelStart = cSamples;
					m_iSampleSelEnd = iSample1st;
				}
			}

			switch (iMenuItem)
			{
				case 0:
					EditDelete();
					break;

				case 1:
					if (EditCopy()) EditDelete();
					break;

				case 2:
					EditCopy();
					break;

				case 3:
					EditPaste(0);
					break;

				case 4:
					// Shift chooses paste mode 2 instead of 6.
					if (AsBase.UiCtrl.IsShiftKeyPressed()) EditPaste(2);
					else EditPaste(6);
					break;

				case 5:
					EditPaste(1);
					break;

				case 6:
					EnsureValidSelection();
					g.Core.EditStartEndTimes(m_iSampleSelStart, m_iSampleSelEnd, true);
					break;
			}
		}

		/// <summary>
		/// Builds the edit and menu masks passed to SetFocusCutCopy, and sets the play tooltip. A
		/// selection enables cut, copy, delete, reverse and silence only when it is wider than a
		/// threshold that depends on the zoom.
		/// </summary>
		public void SetEditFocus()
		{
			long fEditMask;
			long fMenuMask;
			string szPlayTip;
			int cSamplesPerPixel;
			int cSampleMin;

			fEditMask = MDI.EDMASK_AllTracksInsRests;

			fMenuMask = (MDI.EDMASK_PasteOver | MDI.EDMASK_PasteInsert | MDI.EDMASK_PasteMix |
				MDI.EDMASK_Reverse | MDI.EDMASK_SearchAudio | MDI.EDMASK_SelectAll);

			// Track-wide delete and insert items need more tracks than SeqMgr.g_fHideTrack1 + 1,
			// and a view that is not modal.
			if (((ITracks)g.Tracks).Count() > SeqMgr.g_fHideTrack1 + 1 && m_fModal == false)
				fMenuMask |= (MDI.EDMASK_AllTracksDelSel | MDI.EDMASK_AllTracksInsRests);

			if (AddinMgr.g_handlerPmix != null && Autom.Active() != null) fMenuMask |= (MDI.EDMASK_Undo);

			if (m_waveEdit != null && ClipUtl.WaveClipCb(m_waveEdit) > 0)
				fEditMask |= (MDI.EDMASK_PasteOver | MDI.EDMASK_PasteInsert |
					MDI.EDMASK_PasteMix);

			if (m_fModal == false)
				fMenuMask |= (MDI.EDMASK_StartEndTimes);

			Wave waveEdit = m_waveEdit;
			if (waveEdit != null)
			{
				cSampleMin = Wvm.CSamplesInWave(waveEdit);

				if (cSampleMin <= 0)
					cSampleMin = 1;
			}
			else
				cSampleMin = 1;

			// The zoom scroll value is an exponent, so 3 means 8 samples per pixel.
			cSamplesPerPixel = 1 << m_pformWave. XZoomScroll.Value;

			// An 800-pixel view of 400 samples at 4 samples per pixel gives 3200/400/4 = 2, so the
			// selection must span more than 2 samples. A 100,000-sample wave gives 0.
			cSampleMin = (m_rcView.Width * 4) / cSampleMin / cSamplesPerPixel;

			if (m_iSampleSelEnd != -1 && Math.Abs(m_iSampleSelEnd - m_iSampleSelStart) > cSampleMin)
			{
				fEditMask |= (MDI.EDMASK_AllTracksDelSel | MDI.EDMASK_Copy | MDI.EDMASK_Cut |
					MDI.EDMASK_Delete | MDI.EDMASK_Reverse | MDI.EDMASK_Silent);

				szPlayTip = "Selection";
			}
			else if (m_fModal) szPlayTip = "this Sample";
			else
			{
				if (m_pformWave.ViewCount() > 1) szPlayTip = "active track";
				else szPlayTip = "this track";

				szPlayTip = szPlayTip + ". To play all tracks in the song, press the > button at the top of the screen.";
			}

			m_pformWave.SetPlayTooltip("Play " + szPlayTip);

			g.MDI.SetFocusCutCopy(iOwnerWave, fEditMask, fMenuMask);
		}

		/// <summary>
		/// Lets the dialog choose up to three output files: the part before the selection, the
		/// selection and the part after. The method unloads the wave, copies those ranges straight
		/// from its file, reloads it, and then deletes parts from the track as the dlgResult bits
		/// ask. Painting and note updates are frozen throughout.
		/// </summary>
		public void EditSplitIntoWavFiles()
		{
			int f = 0;
			int iSample1st, iSample2nd;

			string szPath;
			int iSampleStart;
			int iSampleEnd;
			string[] rgszPath;
			DlgSplitAudio dlg;
			int samplesInWave;
			int bytesSample;

			bool fViewFreeze = false;
			int fDirty = 0;
			int wExtra = 0;
			int iWave;

			int dlgResult;
			int iSampCreateTrack, cSampCreateTrack;

			iSampleEnd = (int)(m_iSampleSelEnd);

			if (iSampleEnd >= 0)
			{
				iSampleStart = (int)(m_iSampleSelStart);
				if (iSampleStart > iSampleEnd)
				{
					int sT = iSampleStart;
					m_iSampleSelStart = iSampleEnd;
					m_iSampleSelEnd = sT;
				}
			}

			iSample1st = m_iSampleSelStart;
			iSample2nd = m_iSampleSelEnd;
			// With no selection the middle part is empty and sits at the cursor.
			if (iSample2nd < 0) iSample2nd = iSample1st;

			dlg = new DlgSplitAudio();

			rgszPath = null;
			dlgResult = 0;

			MDI.CenterWindowInMDI(dlg);

			Wave waveEdit = m_waveEdit;
			if (waveEdit != null)
			{
				samplesInWave = Wvm.CSamplesInWave(waveEdit);
			}
			else
				samplesInWave = 0;

			if (dlg.ShowDlg(iSample1st, iSample2nd, samplesInWave, ref rgszPath, ref dlgResult))
			{
				SelectionHilite(false, null);

				MDI.UpdateAllInvalidRegions();

				m_pformWave.SetIgnorePaint(true);

				Core.SetFreezeTrkNotesUpdate(true);

				fViewFreeze = true;

				szPath = Wvm.WavePathOfTrack(m_iTrack);
				iWave = Wvm.IWaveOfPath(szPath);		// Unload this file.

				// The wave is unloaded so its file can be read directly. m_waveEdit stays null
				// until ReloadMixinWave and SetTrack attach it again.
				if (iWave >= 0)
				{
					Wvm.WaveUnload(Wvm.g_rgWave[iWave]);
					m_waveEdit = null;
				}

				samplesInWave = 0;
				iSampCreateTrack = 0;
				bytesSample = 0;

				if (WaveConv.ReadWavHeader(szPath, ref f,
					ref samplesInWave, ref iSampCreateTrack, ref fDirty,
					ref bytesSample, ref wExtra, true))
				{
					// Valid wave that was just saved.
					cSampCreateTrack = bytesSample * iSampCreateTrack / 8;
					// The product of bytesSample and iSampCreateTrack, divided by 8, is the
					// divisor for samplesInWave. The count after the selection is the quotient
					// minus iSample2nd, so 16 × 2 / 8 = 4 and 400,000/4 − 60,000 = 40,000.
					if (cSampCreateTrack <= 0) cSampCreateTrack = 1;
					cSampCreateTrack = samplesInWave / cSampCreateTrack - iSample2nd;

					// A part is written only when its path and its length are both non-empty. A
					// failed copy stops the later parts and every deletion.
					if ((string.IsNullOrEmpty(rgszPath[0])) || iSample1st <= 0 ||
						WaveConv.CopyWavRange(szPath, rgszPath[0], f, 0, iSample1st, iSampCreateTrack, bytesSample))
					{
						if ((string.IsNullOrEmpty(rgszPath[1])) || iSample2nd <= iSample1st ||
							WaveConv.CopyWavRange(szPath, rgszPath[1], f, iSample1st,
								iSample2nd - iSample1st, iSampCreateTrack, bytesSample))
						{
							if ((string.IsNullOrEmpty(rgszPath[2])) || cSampCreateTrack <= 0 ||
								WaveConv.CopyWavRange(szPath, rgszPath[2], f, iSample2nd, cSampCreateTrack,
								iSampCreateTrack, bytesSample))
							{
								// The wave is reloaded before any deletion so DeleteSamples acts
								// on it. Setting iWave to -1 keeps the fallback reload below from
								// running too.
								if (iWave != -1)
								{
									Wvm.ReloadMixinWave(iWave, m_iTrack);

									SetTrack(m_iTrack);

									iWave = -1;
								}

								// Bits 1, 2 and 4 remove the part before, the selection and the
								// part after. Neighbouring bits are merged into one deletion, and
								// each merged bit is cleared.
								if ((dlgResult & 1) != 0)
								{
									if ((dlgResult & 2) != 0)
									{
										iSample1st = iSample2nd;
										dlgResult &= ~2;        // 2 no longer needed.
									}
									if ((dlgResult & 4) != 0 && iSample1st == iSample2nd)
									{
										iSample1st = CSamplesInMyWave();
										iSample2nd = iSample1st;

										dlgResult &= ~4;    // 4 no longer needed.
									}
									// 1 is the bit we care about now.

									DeleteSamples(0, iSample1st);
									// After the leading cut, later positions move left by the
									// removed count.
									iSample2nd = iSample2nd - iSample1st;
									iSample1st = 0;
								}

								if ((dlgResult & 2) != 0)
								{
									if ((dlgResult & 4) != 0)
									{
										iSample2nd = CSamplesInMyWave();

										dlgResult &= ~4;
									}

									DeleteSamples(iSample1st, iSample2nd - iSample1st);

									iSample2nd = iSample1st;
								}
								if ((dlgResult & 4) != 0)
									DeleteSamples(iSample2nd, CSamplesInMyWave() - iSample2nd);
							}
						}
					}
				}


				// When a step failed, the wave is reloaded unchanged and the selection resets to
				// 0.
				if (iWave != -1)
				{
					Wvm.ReloadMixinWave(iWave, m_iTrack);

					iSample1st = 0;
					iSample2nd = 0;
				}
			}

			SetTrack(m_iTrack);

			m_iSampleSelStart = iSample1st;
			m_iSampleSelEnd = iSample2nd;

			// An empty range becomes "no selection".
			if (iSample2nd <= iSample1st) m_iSampleSelEnd = -1;



			// Only a dialog that was accepted froze painting, so only then is it unfrozen.
			if (fViewFreeze)
			{
				Core.SetFreezeTrkNotesUpdate(false);

				m_pformWave.SetIgnorePaint(false);
			}

			SelectionHilite(true, null);

			if (dlgResult != 0)
			{
				// Show updated seq in track window.
				InvalidateMyView();
			}

			SetEditFocus();
		}

		/// <summary>
		/// Runs Edit menu commands by item number, after putting the selection in order.
		/// </summary>
		public void DispatchEdit(int iMenuItem)
		{
			int iSample1st;
			int cSamples;

			cSamples = m_iSampleSelEnd;
		
			if (cSamples >= 0)
			{
				iSample1st = m_iSampleSelStart;
				if (iSample1st > cSamples)
				{
					m_iSampleSelStart = cSamples;
					m_iSampleSelEnd = iSample1st;
				}
			}

			switch (iMenuItem)
			{
				case 0:
					Undo.UndoDispatch();
					break;

				case 1:
					Undo.RedoDispatch();
					break;

				case 2:
					if (EditCopy()) EditDelete();
					break;

				case 3:
					EditCopy();
					break;

				case 4:
					EditPaste(0);
					break;

				case 5:
					if (AsBase.UiCtrl.IsShiftKeyPressed()) EditPaste(2);
					else EditPaste(6);
					break;

				case 6:
					EditPaste(1);
					break;

				case 8:
					EditDelete();
					break;

				case 10:
					EditClear();
					break;

				case 11:
					EditReverse();
					break;

				case 13:
					SelectionHilite(false, null);
					EditSelectAll();
					SelectionHilite(true, null);
					break;

				case 17:
					Sel selPos = new Sel();

					// A successful track-wide time edit clears this view's selection.
					selPos.SetSamples(m_iSampleSelStart, m_iSampleSelEnd);

					if (TrkUtil.EditTrackInsDelTimeMenu(6, selPos))
					{
						m_iSampleSelEnd = -1;
					}
					break;

				case 18:
					Sel sel = new Sel();
					sel.SetSamples(m_iSampleSelStart, m_iSampleSelEnd);

					TrkUtil.EditTrackInsDelTimeMenu(7, sel);
					break;

				case 24:
					EnsureValidSelection();
					g.Core.EditStartEndTimes(m_iSampleSelStart, m_iSampleSelEnd, true);
					break;

				default:
					ErrMgr.DebugAssertFalseUlc(1493);
					break;
			}

			// A debug check of the wave after every command.
			Wvm.AssertValidWaveUlc(3002, m_waveEdit);
		}

		public bool CopyToClipboard(int ob, int cbSel)
		{
			Wave waveEdit = m_waveEdit;

			if (waveEdit != null)
			{
				// Copies the given byte range. Returns false only when no wave is attached.
				ClipUtl.WaveClipCopy(waveEdit, ob, cbSel);
				return true;
			}
			return false;
		}

		public void EditSelectAll()
		{
			m_iSampleSelStart = 0;

			Wave waveEdit = m_waveEdit;
			int cSamplesInWave;
			if (waveEdit != null)
			{
				cSamplesInWave = Wvm.CSamplesInWave(waveEdit);
			}
			else
				cSamplesInWave = 0;

			// The end is inclusive, so it is the last index. An empty wave gives -1, which means
			// no selection.
			m_iSampleSelEnd = cSamplesInWave - 1;

			SetEditFocus();
		}

		/// <summary>
		/// Converts the selection to a byte offset and length, clamped to the data size. At 2 bytes
		/// per sample, start 10 and end 19 give offset 20 and length 20. With no selection the
		/// length is 0 and the offset is the cursor.
		/// </summary>
		public void GetSelectedBytes(ref int ob, ref int cbSel)
		{
			if (m_waveEdit == null)
			{
				ob = 0;
				cbSel = 0;
			}
			else
			{
				EnsureValidSelection();

				ob = Wvm.BytesPerSample(m_waveEdit) * m_iSampleSelStart;

				if (ob > ((Wave)m_waveEdit).CbData)
					ob = (int)((Wave)m_waveEdit).CbData;

				if (m_iSampleSelEnd == -1)
					cbSel = 0;
				else
					cbSel = Wvm.BytesPerSample(m_waveEdit) * (1 - m_iSampleSelStart + m_iSampleSelEnd);

				if (ob + cbSel > ((Wave)m_waveEdit).CbData)
				{
					ErrMgr.DebugAssertFalseUlc(1535);

					cbSel = (int)((Wave)m_waveEdit).CbData - ob;
					if (cbSel < 0) cbSel = 0;
				}
			}
		}

		public int CSamplesInMyWave()
		{
			Wave waveEdit = m_waveEdit;
			if (waveEdit != null)
			{
				return Wvm.CSamplesInWave(waveEdit);
			}
			return 0;
		}

		public int BytesPerSampleInMyWave()
		{
			return Wvm.BytesPerSample(m_waveEdit);
		}

		public int MsecDuration()
		{
			// Track indexes run from 1 to the track count.
			if (m_iTrack > 0 && m_iTrack <= ((ITracks)g.Tracks).Count())
				return Wvm.MsecDurationWaveTrack((int)m_iTrack);

			return 0;
		}

		/// <summary>
		/// Draws only when both clip areas overlap the view. When the summary is missing, it
		/// rereads it for the visible samples and draws a min/max line into the bitmap. It then
		/// copies the bitmap, labels the track when several views share the form, marks the
		/// record/play range, and restores the selection inversion and cursor.
		/// </summary>
		public void Draw
		(
			Graphics canvas,
			Rectangle rcClipRectangle,
			int iSample1stVis,
			int cSamplesView,
			int cSamplesMax,
			Pen penFg
		)
		{
			int count;
			bool fClearRect;
			int n;
			int cSamplesInWave;

			Graphics canvasT;

			int hr;

			RectangleF rcViewRF = (RectangleF)m_rcView;
			RectangleF rcCurrFRRF = canvas.VisibleClipBounds;


			if (rcCurrFRRF.IntersectsWith(rcViewRF) && rcClipRectangle.IntersectsWith(m_rcView))
			{
				Color colorBackground;
				colorBackground = RegUtilAs1.GetRegColor(1);

				canvasT = null;

				Bitmap bmRedraw = m_bmRedraw;
				if (bmRedraw != null)
				{
					// A resized view discards the bitmap so it is recreated at the new size.
					if (bmRedraw.Width != m_rcView.Width ||
						m_bmRedraw.Height != m_yHeight)
					{
						if (m_bmRedraw != null)
							m_bmRedraw.Dispose();

						m_bmRedraw = null;
					}
				}

				fClearRect = false;

				Wave waveEdit = m_waveEdit;
				if (waveEdit != null)
				{
					cSamplesInWave = Wvm.CSamplesInWave(waveEdit);
				}
				else
					cSamplesInWave = 0;

				n = cSamplesView;
				// Limits the drawn count to samples that exist. With a 10,000-sample wave, first
				// visible sample 9,000 and a view of 4,000, n is 1,000. A start past the end
				// clears the view.
				if (cSamplesInWave != 0 && cSamplesView != 0)
				{
					if (iSample1stVis + cSamplesView > cSamplesInWave)
					{
						n = cSamplesInWave - iSample1stVis;
						if (n <= 0)	 fClearRect = true;
					}
				}
				else
					fClearRect = true;

				// A new or cleared bitmap no longer matches the summary, so the summary is dropped
				// to force a redraw.
				if (m_bmRedraw == null || fClearRect)
				{
					if (m_bmRedraw == null)
						m_bmRedraw = new Bitmap(m_rcView.Width, m_yHeight, canvas);

					canvasT = Graphics.FromImage(m_bmRedraw);

					canvasT.Clear(colorBackground);

					m_rgbMinMax = null;
				}

				bool fSkipOutput = false;
				bool fAbort = false;

				if (fClearRect == false)
				{
					// Full-scale value from the sample size, with 24 bits for sizes other than 8
					// and 16.
					int val = 1 << 24;

					if (((Wave)m_waveEdit).BitsPerSample == 16)
					{
						val = 1 << 16;
					}
					else
					if (((Wave)m_waveEdit).BitsPerSample == 8)
					{
						val = 1 << 8;
					}

					if (RegUtilAs.TestRegBit(107))
					{
						// For example, height 200, zoom 3 and 16 bits give 8 × 200 / 65536 ≈
						// 0.024.
						m_yScale = (1 << m_pformWave.YZoomScroll.Value) * m_yHeight;
						m_yScale = m_yScale / val;
						m_yScaleDraw = 1;
					}
					else
					{
						m_yScale = 0;
						m_yScaleDraw = m_yHeight * (1.0 / 260.0);
					}

					if (m_rgbMinMax == null)
					{
						m_cPointsInWindow = m_rcView.Width;
						if (m_cPointsInWindow > (int)(TrkWave.g_cPixelsInWaveDisplay))
						{
							// Only show max this many points for disk read performance.
							m_cPointsInWindow = (int)(TrkWave.g_cPixelsInWaveDisplay);
						}

						double yScale = m_yScale;

						// The point count is scaled to the part present. With 800 points and n =
						// 1000 of 4000 samples, 200 points are requested.
						IntPtr hsample = (IntPtr)((Wave)m_waveEdit).ReadSummary1(
							3,
							iSample1stVis,
							n,
							(int)((m_cPointsInWindow * (long)n) / cSamplesView),
							ref yScale,
							out m_cPointsValidData,
							out hr
						);

						// Without summary data the bitmap is not shown, but the selection and
						// cursor are still restored.
						if (hr == HR_AUDIO_NO_SUMMARYINFO)
						{
							m_rgbMinMax = null;
							fSkipOutput = true;
						}
						else if (ErrMgr.MsgIfHresult(hr) || m_cPointsValidData == 0)
						{
							// An error or empty data returns before anything is copied to the
							// screen.
							fAbort = true;
						}
						else
						{
							m_rgbMinMax = AsBase.InteropUtil.RgbOfHandle(hsample, m_cPointsValidData * 2);

							if (RegUtilAs.TestRegBit(107))
							{
								m_cBitsDynRange = (short)(((Wave)m_waveEdit).BitsPerSample -
									m_pformWave.YZoomScroll.Value);
							}
							else
							{
								int lScale = (int)(m_yScaleDraw * val * yScale / m_yHeight);

								int bitsPerSample = ((Wave)m_waveEdit).BitsPerSample;

								m_cBitsDynRange = (short)(bitsPerSample -
									MathUtl.Log2((int)lScale));
							}

							if (m_cBitsDynRange < 1) m_cBitsDynRange = 1;
							if (m_cBitsDynRange > 32) m_cBitsDynRange = 32;

							if (canvasT == null)
							{
								canvasT = Graphics.FromImage(m_bmRedraw);
								canvasT.Clear(colorBackground);
							}

							TrkWave formWave = m_pformWave;
							{
								if (formWave.ViewHasFocus(this))
									formWave.UpdateDynamicRangeDisplay(m_cBitsDynRange);
							}

							m_xScale = 1;

							if (m_cPointsInWindow > 0)
							{
								// 800 pixels for 400 points gives 2 pixels per point.
								m_xScale = (m_rcView.Width) / (double)(m_cPointsInWindow);
							}

							canvasT.DrawLine(Pens.White, 0, m_yZero, m_rcView.Width, m_yZero);

							int x, max, min;

							byte[] dar = m_rgbMinMax;

							// The first pair is read as min then max and seeds the line at its
							// midpoint. Later pairs are read as max then min, so each point draws
							// a vertical stroke joined to the previous one.
							min = dar[0];
							max = dar[1];

							// Bytes above 127 are wrapped to negative values, giving −128..127.
							if (min > 127) min -= 256;
							if (max > 127) max -= 256;

							m_yLinePrev = YClip((max + min)/2);

							m_xLinePrev = 0;

							x = 1;

							for (count = m_cPointsValidData; x < count; ++x)
							{
								double val1 = m_xScale * x;
								if (val1 > m_rcView.Right)
									break;

								dar = m_rgbMinMax;

								max = dar[x*2+0];
								min = dar[x*2+1];

								if (max > 127) max -= 256;
								if (min > 127) min -= 256;

								LineTo(canvasT, x, max, penFg);
								LineTo(canvasT, x, min, penFg);
							}
						}
					}
				}

				// The bitmap's Graphics is released before the bitmap is drawn to the screen.
				if (canvasT != null) canvasT.Dispose();

				if (fAbort) return;

				if (!fSkipOutput)
				{
					if (m_bmRedraw != null)
					{
						canvas.DrawImage(m_bmRedraw, (float)m_rcView.Left, (float)m_rcView.Top);
					}

					if (m_pformWave.ViewCount() > 1)
					{
						string trackName = TrkUtil.TrackName((int)m_iTrack);

						m_pformWave.DrawText(canvas, trackName, Brushes.White,
							(float)m_rcView.Left, (float)m_rcView.Bottom - 10, false, false);
					}

					// A 3-pixel yellow bar along the top marks the record/play range, drawn only
					// when both times are set.
					if (RecPlay.MsecStartRecPlay() >= 0 && RecPlay.MsecEndRecPlay() >= 0)
					{
						int x1 = 0, x2 = 0;
						int sample1st, sample2nd;

						sample1st = SeqMgr.SamplesOfMsec(RecPlay.MsecStartRecPlay());
						sample2nd = SeqMgr.SamplesOfMsec(RecPlay.MsecEndRecPlay());

						XofSampleRange(sample1st, sample2nd, ref x1, ref x2);

						if (x1 >= 0 && x2 >= 0)
						{
							canvas.FillRectangle(Brushes.Yellow, (float)x1, (float)m_rcView.Top, (float)(x2 - x1), 3);
						}
					}
				}

				// Painting erased the inverted cursor and selection, so both states are reset
				// before being restored.
				m_xCursorOld = 0;

				m_fSelectionHilited = false;

				if (m_pformWave.ViewHasFocus(this)) SelectionHilite(true, canvas);

				ShowMyCursor(false, false);
			}
		}

		public void MouseMove(MouseEventArgs e)
		{
			Cursor c;

			if (g.Core.Cursor == Cursors.WaitCursor)
				c = Cursors.WaitCursor;
			else
				if (e.X >= m_rcView.Left &&
					e.X <= m_rcView.Right &&
					e.Y >= m_rcView.Top &&
					e.Y <= m_rcView.Bottom)
				{
					m_pformWave.Cursor = Cursors.Default;
					c = Cursors.IBeam;
				}
				else
					c = Cursors.Default;

			m_pformWave.Cursor = c;

			// Only a left-button drag extends the selection, clipped to the view.
			byte button = (byte)(e.Button == MouseButtons.Left ? 1 : 0);

			SelectionExtend(e, button == 1);
		}

		public void MouseDown(MouseEventArgs e)
		{
			// Right-click inside the waveform moves the cursor there when the click is outside the
			// selection, or anywhere when nothing is selected, and then shows the context menu. A
			// left click starts a new selection, or with Shift extends from the anchor.
			m_pformWave.ContextMenuStrip = null;

			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				EnsureValidSelection();

				int sample = MySampleOfXY(e.X, e.Y, false);

				if (sample >= 0)
				{
					// In waveform.
					if (sample < m_iSampleSelStart || sample > m_iSampleSelEnd)
					{
						// Outside of current sel.
						SelectionHilite(false, null);
						m_iSampleSelStart = sample;
						m_xSelStart = e.X;
						SelectionClear();
					}

					ContextMenuBuild();
					m_pformWave.ContextMenuStrip = (ContextMenuStrip)g.MDI.mnuWavContextBar;
					m_pformWave.ContextMenuStrip.Show(m_pformWave, new Point(e.X, e.Y));
				}
			}
			else
			{
				if (!AsBase.UiCtrl.IsShiftKeyPressed())
				{
					SelectionClear();
				}
				else
				{
					// Shift with no selection turns the cursor into a selection anchor.
					if (-1 == m_iSampleSelEnd) m_iSampleSelEnd = m_iSampleSelStart;
				}

				SelectionExtend(e, false);

				if (m_fModal == false)
				{
					// The song position is the track's offset in samples plus the cursor.
					PosMgr.SetPosSample(SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(m_iTrack)) +
						m_iSampleSelStart, false);
				}
				else
				{
					m_pformWave.SetSamplePos(m_iSampleSelStart);
				}
			}
		}

		public void MouseUp(MouseEventArgs e)
		{
			int x = e.X;

			if (x >= m_rcView.Left && x <= m_rcView.Right)
			{
				SelectionExtend(e, true);

				// A release within 3 pixels of the press counts as a click and drops the
				// selection.
				if (Math.Abs(m_xSelStart - x) < 3)
				{
					SelectionClear();
				}

				PosMgr.SetPosSample(
					SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(m_iTrack)) +
					m_iSampleSelStart,
					false);
			}

			SetEditFocus();
		}

		public void EnsureValidSelection()
		{
			int sample2nd;
			int sample1st;

			// Swaps start and end so that start ≤ end. It does nothing when there is no selection.
			sample2nd = (int)m_iSampleSelEnd;

			if (sample2nd >= 0)
			{
				sample1st = (int)m_iSampleSelStart;
				if (sample1st > sample2nd)
				{
					int sT = sample1st;

					m_iSampleSelStart = sample2nd;
					m_iSampleSelEnd = sT;
				}
			}
		}

		public void SelectionClear()
		{
			// The inversion is undone while the old selection still defines its area.
			SelectionHilite(false, null);

			m_iSampleSelEnd = -1;

			if (m_fModal == false)
			{
				PosMgr.SetPosSample(SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(m_iTrack)) +
					m_iSampleSelStart, false);
			}
			else
				ShowMyCursor(true, false);

			SetEditFocus();
		}


		public void SelectionHilite([MarshalAs(UnmanagedType.U1)] bool fHilite)
		{
			SelectionHilite(fHilite, null);
		}


		public void SelectionHilite
		(
			[MarshalAs(UnmanagedType.U1)]
				bool fHilite,
				Graphics canvas
		)
		{
			int i1, i2;

			int cSamplesInWave = 0;
			int cSamplesVisible = 0;
			int iSample1stDelta;

			// Works only on a change, because inverting twice erases. It maps the selection to
			// visible sample offsets by subtracting the scroll origin and inverts the matching
			// rectangle. With width 800, 799 samples visible and offsets 199..399, the rectangle
			// starts 200 pixels in and is 200 wide.
			if (fHilite != m_fSelectionHilited)
			{
				m_pformWave.GetCSamplesVisible(ref cSamplesInWave, ref cSamplesVisible);

				double wDValue = m_pformWave.PosScroll.Value;
				iSample1stDelta = (int)(TrkWave.ScrollFactor() * cSamplesVisible * (wDValue));

				i1 = m_iSampleSelStart - iSample1stDelta;
				if (i1 < 0) i1 = 0;

				int iSample2nt = m_iSampleSelEnd;

				if (iSample2nt == -1)
				{
					i2 = i1;
				}
				else
				{
					i2 = iSample2nt - iSample1stDelta;

					if (i1 > i2)
					{
						int sT = i1;

						i1 = (int)i2;

						i2 = sT;
					}
				}

				if (i1 < 0) i1 = 0;
				if (i1 > cSamplesInWave) i1 = cSamplesInWave;
				if (i2 < 0) i2 = 0;
				if (i2 > cSamplesInWave) i2 = cSamplesInWave;

				if (i2 > 0 || i1 < cSamplesInWave)
				{
					// An empty selection draws nothing, but the recorded state still changes.
					if (i1 != i2)
					{
						int yStart;

						ShowMyCursor(false, false);

						yStart = m_rcView.Top;

						float fI1 = i1;

						float fWidth = m_rcView.Width * fI1 / (cSamplesInWave + 1);

						RectangleF rcFR = new RectangleF
						(
							(float)m_rcView.Left + 1 + fWidth,
							(float)yStart,
							(float)m_rcView.Width * ((float)i2 - fI1) / (cSamplesInWave + 1f),
							(float)m_yHeight
						);

						RectangleF rcFRT = rcFR;

						// Clip to visible portion.
						if (canvas != null)
						{
							// During painting, the inversion is clipped to the area being
							// repainted.
							RectangleF rcVisibleClip = canvas.VisibleClipBounds;

							rcFRT.Intersect(rcVisibleClip);

							UiDraw.InvertRect(canvas, (int)rcFRT.Left,
								(int)rcFRT.Top, (int)rcFRT.Right,
								(int)rcFRT.Bottom);
						}
						else
						{
							UiDraw.InvertRect((Control)m_pformWave, rcFRT);
						}
					}
				}

				m_fSelectionHilited = fHilite;
			}
		}

		/// <summary>
		/// Returns the ordered first sample and count, true only for more than one sample. Start 30
		/// and end 10 give first 10 and count 21. No selection gives the whole wave and false; a
		/// single sample gives a count of 0.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SelectionCur(ref int lSample1st, ref int cSamples)
		{
			int bt1;
			int bt2;

			if (m_iSampleSelEnd == -1)
			{
				lSample1st = 0;
				cSamples = Wvm.CSamplesInWave(m_waveEdit);
				return false;
			}
			else
			{
				bt1 = m_iSampleSelStart;
				lSample1st = m_iSampleSelStart;

				bt2 = (int)m_iSampleSelEnd;

				if (bt2 < bt1)
				{
					lSample1st = bt2;
					bt2 = bt1;
				}

				cSamples = bt2 - lSample1st + 1;

				if (cSamples == 1)
					cSamples = 0;
				else if (cSamples > 0)
					return true;

				return false;
			}
		}

		public int CursorPos()
		{
			return m_iSampleSelStart;
		}

		public void ShowMyCursor
		(
			[MarshalAs(UnmanagedType.U1)]
				bool fCursorVisible,
			[MarshalAs(UnmanagedType.U1)]
				bool fScrollIfNecessary
		)
		{
			int cSamples = 0;
			int cSamplesInWave = 0;
			int iSample1st;
			int ix;
			int xPos;
			int xOld;
			int iyStart, iyEnd;

			// While a selection is shown, no cursor line is drawn.
			if (m_fSelectionHilited && m_iSampleSelEnd != -1) return;

			iyStart = m_rcView.Top + 8;
			iyEnd = m_rcView.Bottom - 8;

			m_pformWave.GetCSamplesVisible(ref cSamplesInWave, ref cSamples);

			if (cSamples != 0)
			{
				TrkWave w = m_pformWave;

				iSample1st = w.SamplePos();

				// When not playing, the form's position is a song position, so the track's offset
				// is removed.
				if (w.IsPlaying() == false)
				{
					// iSamplePos is orginally only for playback of all tracks. 
					// if playing a selection, do not subtract.
					// it is just for showing the playing position on the screen.
					int iPosSamples = SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(m_iTrack));

					iSample1st = iSample1st - iPosSamples;
				}

				if (iSample1st > cSamples) iSample1st = cSamples - 1;
				if (iSample1st < 0) iSample1st = 0;

				double val;

				double wDValue = m_pformWave.PosScroll.Value;

				ix = iSample1st - (int)(TrkWave.ScrollFactor() * cSamples * wDValue);

				val = (m_rcView.Width * ((double)ix)) / (cSamplesInWave + 1);

				xPos = (int)(m_rcView.Left + val);

				xOld = m_xCursorOld;

				// Returns when the position and the visibility are both unchanged.
				if (xPos == xOld && (byte)(xOld == 0 ? 0 : 1) == (byte)(fCursorVisible ? 1 : 0))
					return;

				if (xOld != 0)
				{
					// Inverting the old line again erases it.
					UiDraw.InvertLine((Control)m_pformWave, xOld, iyEnd, xOld, iyStart);

					m_xCursorOld = 0;
				}
				if (ix > 0 && ix <= cSamplesInWave && fCursorVisible == true)
				{
					UiDraw.InvertLine((Control)m_pformWave, xPos, iyEnd, xPos, iyStart);

					m_xCursorOld = xPos;
				}
				// With no selection, the displayed position becomes the anchor.
				if (m_iSampleSelEnd == -1) m_iSampleSelStart = iSample1st;
			}
		}

		public void SetViewFocus([MarshalAs(UnmanagedType.U1)] bool fHasFocus)
		{
			SelectionHilite(fHasFocus, null);
			if (fHasFocus) m_pformWave.UpdateDynamicRangeDisplay(m_cBitsDynRange);
		}

		private int CbClipboard()
		{
			Wave waveEdit = m_waveEdit;
			if (waveEdit != null)
			{
				return ClipUtl.WaveClipCb(waveEdit);
			}
			return 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool DragDrop(int action, string fullpathWav, int x)
		{
			// If they attempt to drop something on a wave track, we should
			// assume they meant an audio file for the track. So here, we will
			// import the file to the track, as long as they're doing a left
			// drag, onto the view.

			if (x >= m_rcView.Left && x <= m_rcView.Right)
			{
				// Only action 1 imports the file, but any drop within the view's x range counts as
				// handled.
				if (action == 1)
				{
					WaveConv.WaveImportToTrack((int)m_iTrack, fullpathWav, true);
				}

				return true;
			}

			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		bool EditCopy()
		{
			// The clipboard is cleared before the size check, so a copy that is too large leaves
			// it empty. Cut deletes only when this returns true.
			int cbSel = 0, ob = 0;
			byte ok = 0;

			GetSelectedBytes(ref ob, ref cbSel);
			ClipUtl.ClearClipboard(m_iTrack);

			if (cbSel > ClipUtl.WaveCbCopyMax())
			{
				ErrMgr.MsgWarning0(
					"Copying this much audio data to the clipboard could crash Windows.\r" +
					"\nPlease try the Track / Clone menu, or importing this track's .WAV file instead.");
				return false;
			}
			else
			{
				Wave waveEdit = m_waveEdit;
				if (waveEdit != null)
				{
					ClipUtl.WaveClipCopy(waveEdit, ob, cbSel);
					ok = 1;
				}
			}

			return ok != 0;
		}

		void EditPaste(int flags)
		{
			// Replaces a selection by deleting it first, then pastes at the cursor. For an insert
			// (flags bit 1) in a normal track, later events shift by the pasted sample count. If
			// the paste fails and leaves the wave empty, the wave is unloaded.
			long cbMax;
			int cb = 0, ob = 0;

			if (m_waveEdit != null && SeqMgr.SongFileNeedsAName())
			{
				PageMgr.HourGlass(true);

				if (m_iSampleSelEnd != -1) EditDelete();

				GetSelectedBytes(ref ob, ref cb);

				cbMax = Wvm.CbMaxAudioTrack(m_waveEdit);

				int cbWaveOld = ((Wave)m_waveEdit).CbData;

				if (ClipUtl.WaveClipPaste(m_waveEdit, ob, cbMax, flags))
				{
					if ((flags & 1) != 0 && m_fModal == false && m_iTrack > 0)
					{
						CtrlUtl.InsertDelete(m_iTrack, m_iSampleSelStart, CbClipboard() / Wvm.BytesPerSample(m_waveEdit));
					}
				}
				else
				if (((Wave)m_waveEdit).CbData == 0 && cbWaveOld > 0)
				{
					// Paste failed and I removed all data.
					Wvm.WaveUnload(m_waveEdit);
					PageMgr.DelayReshowMixer(true);
				}

				InvalidateWaveTrack();

				PageMgr.HourGlass(false);
				}
		}

		void EditClear()
		{
			int cSamples = 0, iSample1st = 0;

			if (m_waveEdit != null)
			{
				// With no selection, SelectionCur yields the whole wave, so all of it is silenced.
				SelectionCur(ref iSample1st, ref cSamples);
				Wvm.ClearSamples(m_waveEdit, iSample1st, cSamples);

				InvalidateWaveTrack();
			}
		}

		private void MyClearSamples(int iSample1st, int cSamples)
		{
			Wvm.ClearSamples(m_waveEdit, iSample1st, cSamples);
			InvalidateWaveTrack();
		}

		void EditDelete()
		{
			int cbSel = 0, ob = 0;

			if (m_waveEdit != null)
			{
				GetSelectedBytes(ref ob, ref cbSel);

				DeleteBytes(ob, cbSel);
			}
		}

		void DeleteBytes(int ob, int cbSel)
		{
			int cbSample;

			// After a deletion, later events shift left by the deleted samples. At 4 bytes per
			// sample, offset 400 and length 800 give InsertDelete(track, 100, −200).
			if (Wvm.WaveDeleteBytes(m_waveEdit, ob, cbSel))
			{
				SelectionClear();

				InvalidateWaveTrack();

				if (m_fModal == false)
				{
					cbSample = Wvm.BytesPerSample(m_waveEdit);
					CtrlUtl.InsertDelete(m_iTrack, ob / cbSample, -(cbSel / cbSample));
				}
			}
		}

		private void DeleteSamples(int lSample1, int cSamples)
		{
			int cbSample;

			// Turns sample positions into the byte range that DeleteBytes expects.
			cbSample = Wvm.BytesPerSample(m_waveEdit);

			DeleteBytes(cbSample * lSample1, cbSample * cSamples);
		}

		void EditReverse()
		{
			int cbSel = 0, ob = 0;
			bool fSelectedAll;

			fSelectedAll = false;

			// With no selection, the whole wave is reversed and the selection is cleared
			// afterwards.
			if (m_iSampleSelEnd == -1)
			{
				fSelectedAll = true;
				EditSelectAll();
			}

			GetSelectedBytes(ref ob, ref cbSel);

			if (cbSel != 0)
			{
				int cbSample;

				cbSample = Wvm.BytesPerSample(m_waveEdit);

				PageMgr.HourGlass(true);

				((Wave)m_waveEdit).Reverse(ob / cbSample, cbSel / cbSample);

				InvalidateWaveTrack();

				PageMgr.HourGlass(false);

				if (fSelectedAll) SelectionClear();
			}
		}

		int MySampleOfXY(float x, float y, [MarshalAs(UnmanagedType.U1)] bool fClip)
		{
			int cSamples, sample;

			Wave waveEdit = m_waveEdit;
			if (waveEdit != null)
			{
				cSamples = Wvm.CSamplesInWave(waveEdit);
			}
			else
				cSamples = 0;

			// Clamps to the last sample. A negative result means outside the waveform; an empty
			// wave gives -1.
			sample = m_pformWave.SampleOfXY(x, y, fClip);

			if (sample >= cSamples)
				sample = cSamples - 1;

			return (sample);
		}

		// Map local Y, then draw line form last position to this one.

		// DRAWING HELPER.
		private void LineTo(Graphics canvas, int xParm, int yParm, Pen pen)
		{
			// Draws from the previous point to this summary point, with y clipped to 0..height.
			int yClient;
			int xClient;
			double xRN;
			int hgt;

			xRN = m_xScale * xParm;

			yClient = (int)(m_yScaleDraw * yParm) + m_yZero;

			// Clipping.
			hgt = (int)m_yHeight;

			if (yClient > hgt) yClient = hgt;
			if (yClient < 0) yClient = 0;

			xClient = (int)xRN;

			canvas.DrawLine(pen, m_xLinePrev, m_yLinePrev, xClient, yClient);

			m_xLinePrev = xClient;
			m_yLinePrev = yClient;
		}

		// DRAWING HELPER.
		private int YClip(int yParm)
		{
			// Same mapping as LineTo without drawing. Draw uses it to seed the first point.
			int yClient;

			yClient = (int)(m_yScaleDraw * yParm) + m_yZero;

			// Clipping.
			int hgt = (int)m_yHeight;

			if (yClient > hgt) yClient = hgt;
			if (yClient < 0) yClient = 0;

			return yClient;
		}

		void CoreTrackOurPos()
		{
			// Sends this view's cursor to the song position, offset by the track's start.
			PosMgr.SetPosSample(SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(m_iTrack))
				+ m_iSampleSelStart,
				false);
		}


		void SelectionExtend(MouseEventArgs e, [MarshalAs(UnmanagedType.U1)] bool fClip)
		{
			// Only the left button extends. The first move with no selection sets the anchor, and
			// later moves set the end and re-invert.
			int sample = MySampleOfXY(e.X, e.Y, fClip);

			if (e.Button == MouseButtons.Left && sample >= 0)
			{
				int sampleTemp = m_iSampleSelEnd;

				if (sampleTemp == -1 || sample != sampleTemp)
				{
					// Update current selection.
					if (sampleTemp == -1)
					{
						m_iSampleSelStart = sample;
						m_xSelStart = e.X;
					}
					else
					{
						// Turn off hiliteing. Turned back on later.
						SelectionHilite(false, null);
					}

					m_iSampleSelEnd = sample;
					SelectionHilite(true, null);

					SetEditFocus();
				}
			}
		}

		// Find visual extent (in x pixels) of selection bounds.
		// -1 if none visible.
		void XofSampleRange(int iSample1, int iSample2, ref int x1, ref int x2)
		{
			// Maps two samples to pixels relative to the scroll origin, ordering and clamping them
			// to the visible count. Both are -1 when nothing is visible. With width 800, 799
			// visible and offsets 100..300, x runs from Left+100 to Left+300.
			int iSampleOrign = 0;

			int cSamplesInView;
			int cSamplesTotal = 0;
			int iPosition;

			m_pformWave.GetCSamplesVisible(ref iSampleOrign, ref cSamplesTotal);

			double wDValue = m_pformWave.PosScroll.Value;

			iPosition = (int)(TrkWave.ScrollFactor() * cSamplesTotal * wDValue);

			cSamplesInView = cSamplesTotal - iPosition - 1;

			if (iSampleOrign > cSamplesInView) iSampleOrign = cSamplesInView;

			iSample1 = iSample1 - iPosition;

			if (iSample1 < 0) iSample1 = 0;

			iSample2 = iSample2 - iPosition;

			if (iSample1 > iSample2)
			{
				int s = iSample1;
				iSample1 = (int)iSample2;
				iSample2 = s;
			}

			if (iSample1 < 0) iSample1 = 0;
			if (iSample1 > iSampleOrign) iSample1 = iSampleOrign;
			if (iSample2 < 0) iSample2 = 0;
			if (iSample2 > iSampleOrign) iSample2 = iSampleOrign;

			x1 = -1;
			x2 = -1;

			if (iSample2 > 0 || iSample1 < iSampleOrign)
			{
				double valT = iSampleOrign + 1;

				double val1 = (m_rcView.Width * ((double)iSample1))/ valT;
				x1 = (int)(m_rcView.Left + val1);

				double val2 = (m_rcView.Width * ((double)iSample2))/ valT;
				x2 = (int)(m_rcView.Left + val2);
			}
		}

		/// <summary>
		/// Results in DoChangeVolume. InvalidateTrack only redraws, while ResetTrack offers the
		/// second ChangeAmplitude call.
		/// </summary>
		private const int InvalidateTrack = 0;
		private const int ResetTrack = 1;
		/// <summary>
		/// Owner code passed to SetFocusCutCopy for wave views.
		/// </summary>
		private const int iOwnerWave = 2;
		/// <summary>
		/// HRESULT from ReadSummary1 that Draw treats as "no summary, skip output".
		/// </summary>
		private const int HR_AUDIO_NO_SUMMARYINFO = -2147216873;

		const int CB_CLIPBOARD = 441000 * (2 * /*stereo*/ 1);
	}
}
