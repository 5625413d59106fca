/*
 * Handles selection and editing for the staff view. It maps mouse positions to ticks and clefs,
 * extends a drag selection with timed auto-scroll, and maps quantized selection ends back to raw
 * note times. It then passes the selected tick and pitch range to track copy, paste and delete
 * helpers. The selection is held in m_ticksSelStart/m_ticksSelEnd, where an end of −1 means only
 * an insertion point. Each has Raw Min/Max companions filled by UnquantizedRangeOf. A clef
 * selection limits pitches to above or below m_iNoteMidStaff. SetEditFocus republishes which edit
 * commands are available.
 */
using System;
using System.Windows.Forms;
using AsNative;
using IAddins;
using asUiCtrls;

namespace astudio
{
	public partial class ViewStaff : IAddins.IViewStaffPrint
    {
		/// <summary>
		/// Returns the track's note-on event for note attribute ina. It returns null when ina is
		/// outside the sorted range, fLyricOnly is true, or the note has no event index. A failing
		/// HRESULT is reported through ErrMgr.
		/// </summary>
		private MidiEvent EvNoteAttr(int ina, bool fLyricOnly)
		{
			MidiEvent evDel = null;

			if (ina >= 0 && ina < this.m_cNoteAttrSorted && !fLyricOnly)
			{
				int iEvDel;
				iEvDel = this.m_rgNoteAttr[ina].iTrkEvNoteOn;
				if (iEvDel >= 0)
				{
					ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(this.m_trk, iEvDel, ref evDel));
				}
			}
			return (evDel);
		}
		/// <summary>
		/// With two clefs, y below 86 is the upper clef (1), and y within 75 of the bottom (beyond
		/// m_yvHeight − 75) is the lower clef (2). For height 300, y &gt; 225 gives 2. Anything
		/// else, and every y with one clef, gives CLEFSEL_Both.
		/// </summary>
		private int ClefOfY(float yv)
		{
			if (this.m_cClefs == 2)
			{
				if (yv < (float)(86.0))
				{
					return (1);
				}
				if (yv > ((float)(this.m_yvHeight - 5.0) - (float)(70.0)))
				{
					return (2);
				}
			}
			return CLEFSEL_Both;
		}
		/// <summary>
		/// Swaps start and end together with their raw min/max companions so each pair stays
		/// matched. Nothing happens when they are equal or the end is −1.
		/// </summary>
		private void EnsureSelEndAfterStart()
		{
			int iEnd;
			int iStart;
			iStart = this.m_ticksSelStart;
			iEnd = this.m_ticksSelEnd;
			if (iStart != iEnd && iEnd != -1 && iStart > iEnd)
			{
				int tmp;
				tmp = (int)(iStart);
				this.m_ticksSelStart = (int)(iEnd);
				this.m_ticksSelEnd = (int)(tmp);
				tmp = (int)(this.m_ticksSelStartRawMin);
				this.m_ticksSelStartRawMin = (int)(this.m_ticksSelEndRawMin);
				this.m_ticksSelEndRawMin = (int)(tmp);
				tmp = (int)(this.m_ticksSelStartRawMax);
				this.m_ticksSelStartRawMax = (int)(this.m_ticksSelEndRawMax);
				this.m_ticksSelEndRawMax = (int)(tmp);
			}
		}
		/// <summary>
		/// The upper clef gives m_iNoteMidStaff..127 and the lower gives 0..m_iNoteMidStaff, so the
		/// middle note belongs to both. Both clefs give 0..127.
		/// </summary>
		private void GetSelNoteRange(ref int iNoteLow, ref int iNoteHigh)
		{
			int iClef;
			iClef = ClefSelected();
			iNoteLow = 0;
			iNoteHigh = 127;
			if (iClef == 1)
			{
				iNoteLow = this.m_iNoteMidStaff;
			}
			else
			if (iClef == 2)
			{
				iNoteHigh = this.m_iNoteMidStaff;
			}
		}
		/// <summary>
		/// Only the left button extends the selection. The position is converted to view units and
		/// passed on with fSelExtend false.
		/// </summary>
		private void SelectionExtend(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				float xvSel;
				float yvSel;
				int xj;
				int yj;
				xj = (int)(e.X);
				xvSel = (float)(((double)xj - this.m_rcView.Left) / this.m_zoomX);
				yj = (int)(e.Y);
				yvSel = (float)(((double)yj - this.m_rcView.Top) / this.m_zoomY);
				SelectionExtend1(xvSel, yvSel, false);
			}
		}
		/// <summary>
		/// Moves the selection end to the tick under the pointer, auto-scrolling by measures when
		/// the drag nears an edge. It then updates the play position or insertion point, the
		/// vertical selection band and the edit commands. Finally it recomputes the raw ranges of
		/// both ends.
		/// </summary>
		private void SelectionExtend1(float xvSel, float yvSel, bool fSelExtend)
		{
			StaffTime stLocal = this.m_stShared;
			bool fMouseBeyondLeft;
			bool fMouseBeyondRight;
			bool fMouseBeyondTopBottom;
			bool fScrolled;
			int ticksEnd;
			int ticksWidth;
			int ticksPositionEvent;
			int ticksPosition;
			int iL;
			int ticks;
			int ticksStart;
			bool fSelectionHiliteWas;
			int itsNowWhen;
			int itsNowSinceDrag;
			int itsDelayMin;
			int iClef;
			bool fDragScroll;
			int ticksMeasure;
			int ticksSelStart;
			Exception exC = null;
			float xvLeftMax;
			float xvRightMin;
			int ticksLastNote;

			// The pointer x is moved 7 units left before being converted to ticks.
			ticks = stLocal.TicksOfXv((int)(xvSel - (float)(7.0)));
			ticksStart = this.m_ticksStart;
			xvLeftMax = stLocal.XvOfTicks(ticksStart);
			ticksLastNote = this.m_ticksLastNote;
			xvRightMin = stLocal.XvOfTicks(ticksLastNote);
			if (this.m_iEvSampleRefSelected != -1)
			{
				this.m_iEvSampleRefSelected = -1;
				PageMgr.InvalidateWinIfVisible(this.m_pformTrkStaff);
			}
			// Upper tick limit: the loop track's duration when m_iLoop is set, otherwise the
			// song's duration, plus one quarter note. For example, 1920 + 480 = 2400.
			if (this.m_iLoop != -1)
			{
				iL = TrkUtil.TrackDur1(this.m_trk);
			}
			else
			{
				iL = SeqMgr.TicksDuration();
			}
			ticksWidth = (int)(SeqMgr.TicksPerQNote() + iL);
			if (ticks > ticksWidth)
			{
				ticks = (int)(ticksWidth);
			}
			fMouseBeyondLeft = (int)(((byte)((xvSel < this.m_xvMouseDown) ? 1 : 0))) != 0;
			fMouseBeyondRight = (int)(((byte)((xvSel > this.m_xvMouseDown) ? 1 : 0))) != 0;
			// Despite its name, this tests only whether x is within 100 of the left edge.
			fMouseBeyondTopBottom = (xvSel < (float)(100.0));
			fDragScroll = (xvSel >= (float)(this.m_xvWidth - (float)(120.0)));
			if (ticks >= 0)
			{
				// Skips all work when the end already equals ticks, the pointer's clef matches the
				// selected clef, and x lies between the view start and the last note.
				if (this.m_ticksSelEnd == -1 || ClefOfY(yvSel) != ClefSelected() || (ticks != this.m_ticksSelEnd || !(xvSel >= xvLeftMax) || !(xvSel <= xvRightMin)))
				{
					// Re-entry guard: a nested call made while this one runs does nothing. The
					// flag is cleared only after the raw ranges below are recomputed.
					if (!(this.m_fSelectionExtendOnStack))
					{
						try
						{
							this.m_fSelectionExtendOnStack = true;
							fSelectionHiliteWas = this.m_fSelectionHilited;
							iL = (int)(this.m_ticksSelEnd);
							//Constrain our mouse position within the editing area.
							if (iL == -1)
							{
								if (xvSel < (float)(0.0))
								{
									xvSel = (float)(0.0);
								}
								if (xvSel > this.m_xvWidth)
								{
									xvSel = (float)(this.m_xvWidth);
								}
							}
							fScrolled = false;
							if (iL == -1 && !fSelExtend)
							{
								this.m_ticksSelStart = (int)(ticks);
							}
							else
							{
								// Auto-scroll applies when dragging left near the left edge while
								// the view is past tick 0, or dragging right inside the right 120
								// units. It steps at most once per second, or every 333 ms when
								// the pointer is outside 0..m_xvWidth.
								if (ticks != 0 && ((fMouseBeyondTopBottom && fMouseBeyondLeft && (int)(this.m_ticksStart) > 0) || (fDragScroll && fMouseBeyondRight)))
								{
									itsDelayMin = 1000;						//1 second
									if (xvSel < (float)(0.0) || xvSel > this.m_xvWidth)
									{
										itsDelayMin = (int)(itsDelayMin / 3);
									}
									itsNowWhen = System.Environment.TickCount;
									itsNowSinceDrag = (int)(itsNowWhen - this.m_msecScrollSelectPrev);
									if ((Math.Abs(itsNowSinceDrag) > itsDelayMin))
									{
										ticksPosition = 0;
										this.m_msecScrollSelectPrev = (int)(itsNowWhen);
										this.m_xvScrollSelectPrev = xvSel;
										this.m_yvScrollSelectPrev = yvSel;
										ticksMeasure = (int)(TrkUtil.TrackTicksPerMeasure1(this.m_trk, (int)(this.m_ticksStart)));

										//Save ticksSelStart so we can restore it after possible ticksSelEnd change

										ticksSelStart = (int)(this.m_ticksSelStart);

										if (fMouseBeyondLeft)
										{
											if (xvSel < (float)(this.m_rcView.Left))
											{
												// Scrolls by one measure, or four measures when the
												// pointer is past the edge. For example, start 3840
												// with a 960-tick measure beyond the left edge gives
												// 0.
												ticksPosition = (int)((int)(this.m_ticksStart) - (ticksMeasure << 2));
											}
											else
											{
												ticksPosition = (int)((int)(this.m_ticksStart) - ticksMeasure);
											}
											if (ticksPosition < 0)
											{
												ticksPosition = (int)(0);
											}
										}
										else
										if (fMouseBeyondRight)
										{
											if (xvSel > this.m_xvWidth)
											{
												ticksPosition = (int)((ticksMeasure << 2) + (int)(this.m_ticksStart));
											}
											else
											{
												ticksPosition = (int)((int)(this.m_ticksStart) + ticksMeasure);
											}
										}
										SelectionHilite(false);
										PosMgr.SetPosTicksFlags(ticksPosition, 1);
										ResetSelEnd();

										//Restore ticksSelStart because ResetSelEnd() unconditionally sets it to -1

										this.m_ticksSelStart = (int)(ticksSelStart);

										//Adjust selection end if mouse dragged to the right.

										//(Clamping selection end should handle case where mouse dragged beyond
										//last note-on (or m_ticksLastNote) )

										if (fMouseBeyondRight)
										{
											// A right drag extends the selection to the last note,
											// clamped to ticksWidth. A left drag ends it at the
											// new view start.
											ticksEnd = (int)(m_ticksLastNote);
											if (ticksEnd > ticksWidth)
											{
												ticksEnd = (int)(ticksWidth);
											}
										}
										else
										{
											ticksEnd = (int)(ticksPosition);
										}
										this.m_ticksSelEnd = (int)(ticksEnd);
										// Timer hook 256 is set after each scroll step and cleared
										// once the pointer leaves the scroll zones.
										Core.SetTimerHook(256);
									}
									// fScrolled is set even when the delay has not yet passed, so
									// the normal end update below is skipped while in a scroll
									// zone.
									fScrolled = true;
								}
								else
								{
									Core.ClearTimerHook(256);
								}
							}

							if (!fScrolled)
							{
								//Hilite selection if different from last position, or moved from inside selection to outside.

								//Because odd things happen when selection is not hilited, we need to hilite the
								//selection also when selection is changed by shift-click (even though equal to insertion pt.)

								iL = (int)(this.m_ticksSelEnd);
								if (iL != ticks && (iL != -1 || this.m_ticksSelStart != ticks) || iL != -1 && (ClefOfY(yvSel) != ClefSelected()))
								{
									SelectionHilite(false);
								}

								this.m_ticksSelEnd = (int)(ticks); //Update selection end but don't update curPos until insertion pt determined.

								ticksPositionEvent = (int)(PosMgr.GetPosTicksEv());
								// If the play position is already at ticks, only the insertion
								// point or hilite is handled. Otherwise the position moves through
								// PosMgr.SetPosTicks, wrapped in DelayScroll/ResumeScroll during a
								// drag.
								if (ticksPositionEvent == ticks && PosMgr.GetPosTicks() == ticks)
								{
									if (!fSelExtend)
									{
										SetInsertionPoint(ticks);
									}
									else
									{
										if (this.m_xvTicksLastDrawn >= (float)(0.0))
										{
											//Drew insertion point where selection end. But so as not to be
											//confused with a selection, we turn this off.
											SelectionHilite(false);
										}
									}
								}
								else
								{
									if (fDragScroll || fMouseBeyondRight) //prevents drag select wiping out event edit fields
									{
										this.m_pformTrkStaff.DelayScroll();
									}
									// With CopyMePage active, dragging to tick 0 drops the end and
									// leaves an insertion point.
									if (CopyMePage.IsActive() && ticks == 0)
									{
										this.m_ticksSelEnd = (int)(-1);
									}
									PosMgr.SetPosTicks(ticks);
									if (fDragScroll || fMouseBeyondRight) //prevents drag select wiping out event edit fields
									{
										this.m_pformTrkStaff.ResumeScroll();
									}
								}
							}

							//Set position of selection top/bottom line
							this.m_yvSelTop = (float)(5.0);
							this.m_yvSelBottom = (float)((float)this.m_yvHeight - (float)(5.0));
							if (this.m_cClefs == 2)
							{
								iClef = ClefOfY(yvSel);
								if (iClef == 1)
								{
									this.m_yvSelBottom = this.m_yvSelTop + (float)(81.0);
								}
								else
								if (iClef == 2)
								{
									this.m_yvSelTop = this.m_yvSelBottom - (float)(70.0);
								}
							}

							// If this call removed the hilite, pending paint is flushed (unless a
							// paint is already in progress) and the hilite is redrawn.
							if (fSelectionHiliteWas && !(this.m_fSelectionHilited))
							{
								if (!(this.m_pformTrkStaff.IsPaintOnStack()))
								{
									this.m_pformTrkStaff.Update();
								}
								SelectionHilite(true);
							}
							SetEditFocus();
						}
						catch (System.Exception ex)
						{
							exC = ex;
							LogUtil.LogExceptionUlc(7489, exC);
						}
						UnquantizedRangeOf(this.m_ticksSelStart, ref this.m_ticksSelStartRawMin, ref this.m_ticksSelStartRawMax);
						UnquantizedRangeOf(this.m_ticksSelEnd, ref this.m_ticksSelEndRawMin, ref this.m_ticksSelEndRawMax);
						this.m_fSelectionExtendOnStack = false;
					}
				}
			}
		}
		/// <summary>
		/// For a quantized tick, the minimum is the lowest raw start among notes quantized to start
		/// there. The maximum is the highest raw start or raw end among notes quantized to start or
		/// end there. Notes at raw 478 and 485, both quantized to 480, give 478..485. With no
		/// match, both fall back to the quantized value.
		/// </summary>
		private void UnquantizedRangeOf(int ticksQuantized, ref int ticksRawMin, ref int ticksRawMax)
		{
			int ina;
			int ticks;
			ticksRawMin = int.MaxValue;
			ticksRawMax = -1;
			ina = 0;
			if (0 < this.m_cNoteAttrSorted)
			{
				do
				{
					if (this.m_rgNoteAttr[ina].ticksQ == ticksQuantized)
					{
						ticks = (int)(this.m_rgNoteAttr[ina].ticksNoteRaw);
						if (ticksRawMin > ticks)
						{
							ticksRawMin = (int)(ticks);
						}
						ticks = (int)(this.m_rgNoteAttr[ina].ticksNoteRaw);
						if (ticksRawMax < ticks)
						{
							ticksRawMax = (int)(ticks);
						}
					}
					if ((int)(this.m_rgNoteAttr[ina].ticksDurQ + this.m_rgNoteAttr[ina].ticksQ) == ticksQuantized)
					{
						ticks = (int)(this.m_rgNoteAttr[ina].ticksDurRaw + this.m_rgNoteAttr[ina].ticksNoteRaw);
						if (ticksRawMax < ticks)
						{
							ticksRawMax = (int)(ticks);
						}
					}
					ina = ina + 1;
				} while (ina < this.m_cNoteAttrSorted);
			}
			if (ticksRawMin == int.MaxValue)
			{
				ticksRawMin = (int)(ticksQuantized);
			}
			if (ticksRawMax == (int)((-1)))
			{
				ticksRawMax = (int)(ticksQuantized);
			}
		}
		#region Editing
		/// <summary>
		/// Selects from 0 to the track's duration, with raw values equal to the quantized ones.
		/// maskClef 1 limits the band to y 5..86, and 2 limits it to the last 70 units above the
		/// bottom.
		/// </summary>
		private void EditSelectAll(int maskClef)
		{
			SelectionHilite(false);
			int ticksWidth;
			this.m_ticksSelStartRawMax = 0;
			this.m_ticksSelStartRawMin = 0;
			this.m_ticksSelStart = 0;
			ticksWidth = TrkUtil.TrackDur1(this.m_trk);
			this.m_ticksSelEndRawMax = (int)(ticksWidth);
			this.m_ticksSelEndRawMin = (int)(ticksWidth);
			this.m_ticksSelEnd = (int)(ticksWidth);
			float tmp;
			this.m_yvSelTop = (float)(5.0);
			tmp = (float)((float)this.m_yvHeight - 5.0);
			this.m_yvSelBottom = (float)(tmp);
			switch (maskClef)
			{
				case 1:
					this.m_yvSelBottom = (float)(86.0);
					break;
				case 2:
					this.m_yvSelTop = (float)(tmp - (float)(70.0));
					break;
			}
			if ((int)(this.m_ticksSelStart) != 0 || ticksWidth != -1 || !(this.m_fSelectionHilited))
			{
				SetInsertionPoint(0);
				SelectionHilite(true);
			}
			SelectionHilite(true);
			SetEditFocus();
		}
		/// <summary>
		/// Builds two EDMASK sets, mtk from the current selection and clipboard and madUI for the
		/// UI, and passes them with mode 3. Without a form, or with m_flagsType bit 32, it passes
		/// mode 1 with empty masks.
		/// </summary>
		private void SetEditFocus()
		{
			int iE;
			long mtk;
			long madUI;
			if (this.m_pformTrkStaff == null || (this.m_flagsType & 32) != 0)
			{
				g.MDI.SetFocusCutCopy(1, 0L, 0L);
				return;
			}
			mtk = MDI.EDMASK_InsertNotation | MDI.EDMASK_InsertRiff | MDI.EDMASK_InsertMidiEvent | MDI.EDMASK_AllTracksInsRests | MDI.EDMASK_ChangeNotes;
			madUI = MDI.EDMASK_InsertNotation | MDI.EDMASK_InsertMidiEvent | MDI.EDMASK_ChangeNotes | MDI.EDMASK_Undo | MDI.EDMASK_PasteInsert | MDI.EDMASK_PasteMix | MDI.EDMASK_PasteSpecial | MDI.EDMASK_SelectAll | MDI.EDMASK_StartEndTimes | MDI.EDMASK_StretchCompressTime | MDI.EDMASK_Invert | MDI.EDMASK_Reverse;
			// Paste commands depend on ClipboardHasMidiData(true); all-tracks paste depends on
			// ClipboardHasMidiData(false).
			if (ClipUtl.ClipboardHasMidiData(true))
			{
				mtk |= MDI.EDMASK_PasteInsert | MDI.EDMASK_PasteSpecial | MDI.EDMASK_PasteMix;
			}
			if (ClipUtl.ClipboardHasMidiData(false))
			{
				mtk |= MDI.EDMASK_AllTracksPaste;
			}
			// Only one case adds delete-type commands. A selected decoration comes first, then a
			// selected sample reference, then a tick range.
			if (DecorSelected())
			{
				mtk |= MDI.EDMASK_Delete;
			}
			else
			if (this.m_iEvSampleRefSelected >= 0)
			{
				mtk |= MDI.EDMASK_Delete | MDI.EDMASK_Copy | MDI.EDMASK_Cut;
			}
			else
			{
				iE = (int)(this.m_ticksSelEnd);
				// Range commands need an end that is set and differs from the start. All-tracks
				// commands are added only outside loop mode, and Reverse only when both clefs are
				// selected.
				if (iE != -1 && iE != this.m_ticksSelStart)
				{
					mtk |= MDI.EDMASK_StretchCompressTime | MDI.EDMASK_Invert | MDI.EDMASK_Delete | MDI.EDMASK_Cut | MDI.EDMASK_Copy | MDI.EDMASK_CopyToRiff | MDI.EDMASK_Silent;
					if (this.m_iLoop == -1)
					{
						mtk |= MDI.EDMASK_AllTracksPaste | MDI.EDMASK_Cut | MDI.EDMASK_MoveToTrack | MDI.EDMASK_AllTracksCopy | MDI.EDMASK_AllTracksDelSel;
					}
					if (ClefSelected() == CLEFSEL_Both)
					{
						mtk |= MDI.EDMASK_Reverse;
					}
				}
			}
			int itrkLast;
			itrkLast = g.Tracks.Count() - 1;
			// The all-tracks UI commands are offered when the last track index exceeds
			// SeqMgr.g_fHideTrack1 and no loop is set.
			if (itrkLast > SeqMgr.g_fHideTrack1)
			{
				if (this.m_iLoop == -1)
				{
					madUI |= MDI.EDMASK_AllTracksInsRests | MDI.EDMASK_AllTracksPaste | MDI.EDMASK_MoveToTrack | MDI.EDMASK_AllTracksCopy | MDI.EDMASK_AllTracksDelSel;
				}
			}
			g.MDI.SetFocusCutCopy(3, mtk, madUI);
		}
		/// <summary>
		/// Clears the clipboard for m_iTrackSave, then copies one of two things. A selected sample
		/// reference is copied, if it is a sequencer-specific event of kind 31, as an 0xFF7F meta
		/// event into clipboard track 1. Otherwise the notes in the clef's pitch range within the
		/// selection are copied. It always returns true.
		/// </summary>
		private bool EditCopy()
		{
			int ticksEnd;
			int iLowNote;
			int iHighNote;
			int ticksStart;
			int iEvRef;
			MidiEvent evRef = null;
			int iClef;
			ClipUtl.ClearClipboard(this.m_iTrackSave);
			iEvRef = (int)(this.m_iEvSampleRefSelected);
			if (iEvRef >= 0)
			{
				evRef = null;
				if (TrkUtil.HrEventOfIndex(this.m_trk, iEvRef, ref evRef) >= 0 && TrkUtil.IsSeqSpecificEvent(evRef, 31))
				{
					TrkUtil.InsertMetaEvent1(ClipUtl.Seq().Tracks[1], 0, 0xFF7F, TrkUtil.EvStringParm(evRef));
				}
			}
			else
			{
				iClef = ClefSelected();
				iLowNote = 0;
				iHighNote = 127;
				if (iClef == 1)
				{
					iLowNote = this.m_iNoteMidStaff;
				}
				else
				if (iClef == 2)
				{
					iHighNote = (int)(this.m_iNoteMidStaff);
				}
				ticksStart = (int)(this.m_ticksSelStart);
				// A start equal to the end collapses to −1, so MergeTrack1 gets an end of −1. For
				// a reversed selection the raw values are taken crosswise, so the copy spans the
				// outer raw edges of both ends.
				if (ticksStart == (int)(this.m_ticksSelEnd))
				{
					this.m_ticksSelEnd = (int)((-1));
				}
				if ((int)(this.m_ticksSelEnd) == (int)((-1)))
				{
					ticksEnd = (int)((-1));
				}
				else if (ticksStart > (int)(this.m_ticksSelEnd))
				{
					ticksStart = (int)(this.m_ticksSelEndRawMin);
					ticksEnd = (int)(this.m_ticksSelStartRawMax);
				}
				else
				{
					ticksEnd = (int)(this.m_ticksSelEndRawMax);
					ticksStart = (int)(this.m_ticksSelStartRawMin);
				}
				int dummyResult = 0;
				TrkUtil.MergeTrack1(this.m_trk, ClipUtl.Seq().Tracks[1], ticksStart, ticksEnd, 0, iLowNote, iHighNote, 0, TrkUtil.MERGETRACK_DEFAULT_Copy | TrkUtil.MT_Notes, ref dummyResult);
			}
			return (true);
		}
		private bool EditCopyAllTracks()
		{
			return TrkUtil.CopyAllTracks1(this.m_iTrackSave, this.m_ticksSelStart, this.m_ticksSelEnd);
		}
		private void EditPasteAllTracks()
		{
			TrkUtil.PasteAllTracks1(this.m_pformTrkStaff, this.m_iTrackSave, this.m_ticksSelStart, this.m_ticksSelEnd);
		}
		private void EditPaste(int lFlags)
		{
			TrkUtil.MidiEditPaste1(this.m_trk, this.m_pformTrkStaff, this.m_ticksSelStart, this.m_ticksSelEnd, lFlags);
		}
		/// <summary>
		/// Puts the tick range in order, then deletes within the clef's pitch range, with both
		/// limits included, through TrkDelSel1.
		/// </summary>
		private void DeleteNotes(int ticksSelStart, int ticksSelEnd, bool fDeleteTime)
		{
			//Delete notes within specified range
			if (ticksSelStart > ticksSelEnd)
			{
				int dw;
				dw = (int)(ticksSelStart);
				ticksSelStart = (int)(ticksSelEnd);
				ticksSelEnd = (int)(dw);
			}
			int iLow = 0;
			int iHigh;
			int iClef;
			Sel sel;
			iClef = ClefSelected();
			iHigh = 127;
			if (iClef == 1)
			{
				iLow = this.m_iNoteMidStaff;
			}
			else
			if (iClef == 2)
			{
				iHigh = this.m_iNoteMidStaff;
			}
			if ((iLow != 0 || iHigh != 127))
			{
				//Only part of the notes are selected: keep the time
				fDeleteTime = false;
			}
			sel = new Sel();
			sel.SetTicks(ticksSelStart, ticksSelEnd);
			TrkUtil.TrkDelSel1(this.m_trk, sel, fDeleteTime, this.m_pformTrkStaff, this, iLow, iHigh, true);
		}
		#endregion Editing
	}
}
