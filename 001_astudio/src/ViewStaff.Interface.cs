using System;
using AsNative;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;

namespace astudio
{
	//////////////////////////////////////////////////////////////////////////////////////////////
    // ViewStaff class: This class encapsulates the TrkStaff concept of a staff, so that other
    // classes (such as TrkCompose) don't have to concern themselves with it.
    public partial class ViewStaff : IAddins.IViewStaffPrint
    {
        /// <summary>
        /// Returns the staff height in zoomed units. It also caches the staff style and clef count
        /// in fields that other members read, so call it before code that relies on m_cClefs.
        /// </summary>
        public virtual float StaffHeight() {
			// Calc height of a standard 11-inch wide 2-track staff
			if (m_iTrackSave < 1 ||
				m_iTrackSave > g.Tracks.Count()) {
				m_iStaffStyle = 2;
			} else {
				m_iStaffStyle = TrkUtil.TrackStaffStyle(m_iTrackSave);
			}
			m_cClefs = TrkUtil.ClefsOfStyle(m_iStaffStyle);
			// Styles that TrackClefsMultStyles reports as 2 get 8 extra units, 168 instead of 160.
			int height = (TrkUtil.TrackClefsMultStyles(m_iTrackSave) != 2 ? 160 : 168);
			int heightEF = height;
			if ((m_flagsType & 4096) != 0) {
				// Subtracting a negated product adds room. For example, a lyric font scale of 1.0
				// adds 25 units and 1.5 adds 37, because the cast truncates 37.5.
				heightEF -= (int)((float)m_scaleLyricFont * -25f);	// add room for lyrics
			}
			// Single-staff styles drop 80 units, so a plain 160 becomes 80 before lyric room and
			// zoom are applied.
			switch (m_iStaffStyle) {
			case 13:
			case 14:
			case 16:
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 24:
			case 26:
				// These staves have a single 5-line staff and a single clef
				heightEF -= 80;
				break;
			}
			// Scaled by vertical zoom only. At zoom 1.5, a height of 160 becomes 240.
			return (float)m_zoomY * heightEF;
		}
		public virtual void SetBarNums(int iBarNum, int cBars) {
			m_iBarNum = iBarNum;
			m_cBars = cBars;
		}
		public virtual int GetBarNums() {
			return m_cBars;
		}
		public void HandleShortCut(int iShortcut) {
			if (m_pformTrkStaff == null) return;
			EnsureSelEndAfterStart();
			switch (iShortcut) {
			case 0:
			case 1:
			case 24:
				ForEachSelectedNote(iShortcut, 0, true);
				return;
			case 14:
			case 15:
			case 49:
			case 50: {	// note attr menu.
					// Only the first attribute with measure kind 0 at the raw selection start is
					// used, and then the loop ends.
					for (int iNoteAttr = 0, cAttrs = m_cNoteAttrSorted; iNoteAttr < cAttrs; ++iNoteAttr) {
						if (m_rgNoteAttr[iNoteAttr].iMeasureKind == 0 &&
							m_rgNoteAttr[iNoteAttr].ticksDrawn == m_ticksSelStartRawMin) {
							ToolStripMenuItem mi = null;
							// If the menu item is supposed to autoclick, handle it.
							if (iShortcut == 50) {
								mi = g.MDI.mnuNoteAttr_TieToNext;
							} else if (iShortcut == 49) {
								mi = g.MDI.mnuNoteAttr_BeamToNext;
							} else if (iShortcut == 15) {
								mi = g.MDI.mnuNoteAttr_Properties;
							}
							// Automatically click the menu item if indicated.
							if (mi != null) {
								DoNoteAttrMenu((int)mi.Tag, iNoteAttr);
							} else {
								// Show the popup menu near the keyboard cursor.
								Size size = m_pformTrkStaff.ClientSize;
								int yvOffset = (int)m_rcView.Top;
								Point point = new Point(size.Width / 2, (size.Height / 2) + yvOffset);
								// With no auto-click item, the menu is shown at the client centre,
								// offset by the view top.
								NoteAttrMenuBuildAndDispatch(iNoteAttr, false, point);
							}
							// End outer loop.
							break;
						}
					}
					return;
				}
			}
			
			if (m_iTrackSave < 1 ||
				m_iTrackSave > g.Tracks.Count()) {
				return;
			}
			switch (iShortcut) {
			case 44:	// shift duration
			case 45:	// shift duration
			case 46:	// shift duration
			case 47:	// shift duration
				// Codes 44 and 45 stretch to the right, and 46 and 47 to the left. 45 and 47 set
				// the extra flag.
				bool fRight = (iShortcut <= 45);
				byte rb;
				switch (iShortcut) {
				case 45:
				case 47:
					rb = 1;
					break;
				default:
					rb = 0;
					break;
				}
				StretchCompressToStartOfMeasure(m_ticksSelStartRawMin, fRight, rb != 0);
				g.Core.FileContentChanged();
				break;
			}
		}
		
		public void SetLyricVerse(int ticksPos, int iVerse, string strVerse) {
			string	strPrevEv   = "";
			string	nextEv      = "";
			MidiEvent evLy = null;
			// If there is a lyric event present then clobber just the
			//	word in the specified verse; leave others verses alone.
			if (FindLyric(ticksPos, ref evLy)) {
				// Get current lyric in entirety, then chop off desired part
				//	and replace it with the new string.
				string strLyric = TrkUtil.LyricOfEvent(evLy);
				int	ichStart = 0, ichEnd = 0;
				TrkUtil.GetLineFromStr1(iVerse, strLyric, ref ichStart, ref ichEnd);
				if (ichStart >= 0) {
					strPrevEv = AsBase.StrUtl.Left(strLyric, ichStart);	// start of lyric
				} else {
					// Verse doesn't exist: Append new lyric syllable to end of last existing verse
					strPrevEv = strLyric;
				}
				// set portion of lyric following end of string
				if (ichEnd >= 0) {
					int	ichNextEv = ichEnd + 1;
					if (ichNextEv < strLyric.Length) {
						nextEv = strLyric.Substring(ichNextEv);
						if (nextEv == "\r\n") {
							nextEv = "";
						}
					}
				}
				TrkUtil.EventDeleteKeepPtr(ref evLy, false);
			} else {
				int inaPos = INoteAttrOfTicksHigh(ticksPos, true);
				if (inaPos < 0 || inaPos >= m_cNoteAttrSorted ||
					(m_rgNoteAttr[inaPos].ticksQ != ticksPos &&
					 m_rgNoteAttr[inaPos].ticksNoteRaw != ticksPos)) {
					PageMgr.ErrSound();
					return;
				}
			}
			TrkUtil.InsertLyric(m_trk, iVerse, ticksPos, ref strPrevEv, ref strVerse, ref nextEv);
		}
		
		public string GetLyricVerse(int ticksPos, int iVerse) {
			MidiEvent evLy = null;
			if (FindLyric(ticksPos, ref evLy)) {
				string strLyric = TrkUtil.LyricOfEvent(evLy);
				bool oDividerUse = false;
				return TrkUtil.GetLineFromStr(iVerse, strLyric, ref oDividerUse);
			} else {
				return "";
			}
		}
		public void UpdateFonts() {
			IAddins.IFontAttrs refLyric = SeqMgr.GetSongLyricsFont();
			m_faLyric = refLyric;
			m_scaleLyricFont = (refLyric.Size/LYRIC_FONT_SIZE_DEFAULT);
			m_faLyric.Size = m_faLyric.Size * m_zoom;
			RegUtilAs1.GetRegFontAttrs(4, ref m_faVa, m_zoom);
			RegUtilAs1.GetRegFontAttrs(5, ref m_faTriplet, m_zoom);
		}
		public void SetNlenMinNote(int nlenMinNote) {
			Quantize.GetRegNlenMinNote();  // hack to pickup initial value on launch.
			m_nlenMinNote = nlenMinNote;
		}
		public void SetInsertionPoint(int ticksPos) {
			if (m_pformTrkStaff == null || (m_flagsType & 256) != 0) {
				return;
			}
			int ticksSelEnd = m_ticksSelEnd;
			// Do not allow moving the selection point if there's a currently valid selection range
			if (ticksSelEnd != -1 && ticksSelEnd != m_ticksSelStart) {
				return;
			}
			// Do not move the selection point if the user is in the middle of an insert note operation.
			int keyHandler = PageMgr.GetKeyHandler();
			if (keyHandler == 4) {
				return;
			}
			// Do nothing if the selection is already at the desired location, to prevent slowing down the display of selected audio waves.
			if (m_stShared.XvOfTicks1(ticksPos) == m_xvTicksLastDrawn) {
				m_ticksSelStart = ticksPos;
			} else {
				// Must erase and then redisplay the selection caret if this view has it highlighted.
				bool fSelectionHilitedPrev = m_fSelectionHilited;
				// The old caret is erased before m_ticksSelStart changes, because inversion must
				// redraw at the same x.
				if (fSelectionHilitedPrev) {
					SelectionHilite(false);
				}
				int ticksStartPrev = m_ticksSelStart;
				// If the caret sits at or past the end of track and the request targets the end of
				// track, the caret keeps its later position.
				if (ticksStartPrev == m_ticksSelEnd &&
					m_ticksEndOfTrack == ticksPos &&
					ticksStartPrev > ticksPos) {
					ticksPos = ticksStartPrev;
				}
				m_ticksSelStart = ticksPos;
				if (CopyMePage.IsActive()) {
					m_ticksSelEnd = -1;
				}
				if (fSelectionHilitedPrev) {
					SelectionHilite(true);
				}
			}
			m_ticksPosIndicatorPrev = ticksPos;	// so that the selection cursor will go where the user expects if scrolled off screen.
		}
		[return:MarshalAs(UnmanagedType.U1)]//from:bool
		public bool IsCursorOverNoteOrStartOrEndOfTrack() {
			if (m_ticksSelEnd == -1) {
				int ticks = m_ticksSelStart;
				int inaScan = INoteAttrOfTicksLow(ticks);
				if (inaScan >= m_cNoteAttrSorted) {
					return true;	// end of displayed track / start of selection track can be altered via keystroke.
				}
				NOTEATTR refTrack = m_rgNoteAttr[inaScan];
				if (ticks == refTrack.ticksQ || ticks == refTrack.ticksNoteRaw) {
					return true;
				}
			}
			return false;
		}
		public void MouseUp(MouseEventArgs e) {
			if (m_pform == null || m_pformTrkStaff == null ||
				RecPlay.IsPlayingOrRecording()) {
				return;
			}
			var x = XViewOfZoom(e.X);
			var y = YViewOfZoom(e.Y);
			m_buttonsDown &= ~(int)e.Button;
			Core.ClearTimerHook(256);
			if (m_pdlgModelessStartTime != null) {
				// Copied first, because hiding the modeless dialog reparses and clears
				// m_inaModelessStartTime.
				int inaActive = m_inaModelessStartTime;   // save before modeless hide dlg, since reparse clears it.
				if (inaActive >= 0) {
					MidiEvent ev = EvNoteAttr(inaActive, false);
					if (ev != null) {
						int ticksNew = 0;
						// Release at the press position, with no properties form shown, counts as
						// a click: it opens note properties instead of moving the note.
						if (x == m_xvMouseDown && y == m_yvMouseDown && 
							!NoteProps.IsEditFormVisible()) {
							int fIgnore = 0;
							m_pdlgModelessStartTime.ModelessStartTimeHide(true, ref fIgnore);
							ShowNoteProperties(inaActive);
							g.Core.FileContentChanged();
						} else {
							m_pdlgModelessStartTime.ModelessStartTimeHide(false, ref ticksNew);
							int ticksOfSeq;
							// Undo is captured and the note is shifted only when the dragged time
							// differs from the current one.
							if (ticksNew != ev.GetTicks(out ticksOfSeq)) {
								MyCaptureUndo("Drag note's time");
								TrkUtil.ShiftNoteStart(ev, ticksNew);
								g.Core.FileContentChanged();
							}
						}
					}
				}
				m_inaModelessStartTime = -1;
				if (m_pdlgModelessStartTime != null) {
					m_pdlgModelessStartTime.Dispose();
				}
				m_pdlgModelessStartTime = null;
			} else {
				// was previously sizing a note laterally.
				m_iSizingMouseDown = 0;
				if (DecorSelected()) {
					var ev = m_evDecorSelected;
					if (ev != null && (ev.State & 16) != 0) {
						if (m_fDecorMoved) {
							SelectionClear();
							PageMgr.InvalidateWinIfVisible(m_pformTrkStaff);
							m_fDecorMoved = false;
						}
						// leave m_fDecorSelected set.
					}
				} else if (PitchDragMouseUp(x) || SampleRefMouseUp(x)) {
					// so special case handling below is not performed.
				} else {
					int inaPitchDrag = m_inaPitchDrag;
					// A left click that moves less than 2 units, with a grid set, no pitch drag
					// and a compose form, drops a note at the grid position.
					if (m_nlenGrid != 0 && !RegUtilAs.TestRegBit(192) &&
						Math.Abs(x - m_xvMouseDown) < 2 && Math.Abs(y - m_yvMouseDown) < 2 && 
						e.Button == MouseButtons.Left &&
						inaPitchDrag == -1 && TrkCompose.Active() != null) {
						if (TrkCompose.IsEditFormVisible()) {
							int iStaff = MyIStaffOfY(m_yvMouseDown);
							int ticksNote = TicksOfXvGrid(m_xvMouseDown);
							NoteDrop2(TrkCompose.Active().NoteDuration(ticksNote), ticksNote, iStaff, 0);
						}
						ResetSelEnd();
						// fall through to reset insertion point below.
					} else {
						SelectionExtend(e);
						Debug.Assert(Math.Abs(x - m_xvMouseDown) <= 2 && Math.Abs(y - m_yvMouseDown) <= 2 ||
							m_ticksSelEnd == -1 || m_ticksSelStart != m_ticksSelEnd);
						// A drag that ends where it began leaves no range.
						if (m_ticksSelEnd == m_ticksSelStart) {
							ResetSelEnd();
						}
						if (Math.Abs(x - m_xvMouseDown) > 2 || Math.Abs(y - m_yvMouseDown) > 2) {
							UpdateNotePropsSelection(false);	// moved selection - must update this modeless.
						}
					}
				}
			}
			// Must update insertion point for keyboard input on a mouse click.
			if (m_ticksSelEnd == -1) {
				ShowInsertionPoint(m_ticksSelStart);
			}
			SelectionHilite(true);
		}
		public void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew) {//track index change affects us?
			if (iTrack == m_iTrackSave) {
				SelectionClear();
			}
		}
		public void CaptureSelectionState(int[] rgSelState, int iEntry1st) {
			rgSelState[iEntry1st] = m_ticksSelStart;
			rgSelState[iEntry1st + 1] = m_ticksSelEnd;
			rgSelState[iEntry1st + 2] = m_ticksSelStartRawMin;
			rgSelState[iEntry1st + 3] = m_ticksSelStartRawMax;
			rgSelState[iEntry1st + 4] = m_ticksSelEndRawMin;
			rgSelState[iEntry1st + 5] = m_ticksSelEndRawMax;
		}
		public void RestoreSelectionState(int[] rgSelState, int iEntry1st) {
			bool fSelectionHilitedPrev = m_fSelectionHilited;
			SelectionHilite(false);
			PosMgr.SetPosTicks(rgSelState[iEntry1st]);
			m_ticksSelStart        = rgSelState[iEntry1st];
			m_ticksSelEnd          = rgSelState[iEntry1st + 1];
			m_ticksSelStartRawMin  = rgSelState[iEntry1st + 2];
			m_ticksSelStartRawMax  = rgSelState[iEntry1st + 3];
			m_ticksSelEndRawMin    = rgSelState[iEntry1st + 4];
			m_ticksSelEndRawMax    = rgSelState[iEntry1st + 5];
			if (fSelectionHilitedPrev) {
				SelectionHilite(true);
			}
			UpdateNotePropsSelection(true);
		}
		[return:MarshalAs(UnmanagedType.U1)]//from:bool
		public unsafe bool GetSelection(/*[out]*/int* ticksSelLeft, /*[out]*/int* ticksSelRight,
                				 int getSelStyle) {
			// Normalize selected range.
			int ticksSelStart = m_ticksSelStart;
			// Side effect: an empty range (start equals end) is stored as no range, end -1.
			if (ticksSelStart == m_ticksSelEnd) {
				m_ticksSelEnd = -1;
			}
			int ticksSelEnd = m_ticksSelEnd;
			if (ticksSelEnd == -1) {
				*ticksSelLeft  = ticksSelStart;
				*ticksSelRight = -1;
				return false;
			}
			// Start after end means the selection was dragged leftward, so the outputs are
			// swapped. Style 0 returns quantized ticks, style 2 returns the outermost raw ticks,
			// and other values return the exclusive inner raw bounds.
			if (ticksSelStart > ticksSelEnd) {
				if (getSelStyle == 0) {
					*ticksSelLeft  = ticksSelEnd;
					*ticksSelRight = m_ticksSelStart;
				} else if (getSelStyle == 2) {
					*ticksSelLeft  = m_ticksSelEndRawMin;
					*ticksSelRight = m_ticksSelStartRawMax;
				} else {  // exclusive
					// When the start's raw max equals the end's raw min, the two notes share a
					// tick, so the min is used to avoid an empty range.
					int ticksLeft = (m_ticksSelStartRawMax == m_ticksSelEndRawMin ? m_ticksSelEndRawMin
						                                                          : m_ticksSelEndRawMax);
					*ticksSelLeft = ticksLeft;
					*ticksSelRight = m_ticksSelStartRawMin;
				}
			} else {
				if (getSelStyle == 0) {
					*ticksSelLeft  = ticksSelStart;
					*ticksSelRight = m_ticksSelEnd;
				} else if (getSelStyle == 2) {
					*ticksSelLeft  = m_ticksSelStartRawMin;
					*ticksSelRight = m_ticksSelEndRawMax;
				} else {  // exclusive
					int ticksLeft = (m_ticksSelStartRawMax == m_ticksSelEndRawMin ? m_ticksSelStartRawMin
																				  : m_ticksSelStartRawMax);
					*ticksSelLeft = ticksLeft;
					*ticksSelRight = m_ticksSelEndRawMin;
				}
			}
			return true;
		}
		public void ScrollSelectTimer() {
			if (0 == UiCtrl.GetKeyState(VK.LBUTTON)) {
				Core.ClearTimerHook(256);		// ensure we abort in case mouse button loss is not getting to us.
			} else {
				// force cursor to scroll off screen to get desired scroll in anticipation of mouse being off window.
				int ticks = m_stShared.TicksOfXv((int)m_xvScrollSelectPrev);
				g.Core.MousePosTicks(ticks);
				SelectionExtend1(m_xvScrollSelectPrev, m_yvScrollSelectPrev, true);
			}
		}
		public void SelectionClear() {
			bool fSelectionHilitedPrev = m_fSelectionHilited;
			SelectionHilite(false);
			m_evDecorSelected = null;
			m_iDecorEvSel = -1;
			m_iEvSampleRefSelected = -1;
			m_ticksSelEndRawMax = m_ticksSelEndRawMin = m_ticksSelEnd = -1;
			// End markers are cleared before the highlight is restored, so only the caret is
			// redrawn.
			SetEditFocus();
			if (fSelectionHilitedPrev) {
				SelectionHilite(true);
			}
		}
		public void ResetSelEnd() {
			m_ticksSelEndRawMax = m_ticksSelEndRawMin = m_ticksSelEnd = -1;
		}
		public int ClefSelected() {
			int flagsClefSel = 0;
			if (m_ticksSelEnd != -1) {
				// A selection touching the bottom margin (height minus 5) selects the lower clef,
				// and one touching the top margin (5) selects the upper clef. Single-clef staves
				// always report both.
				if (m_yvSelBottom == m_yvHeight - 5f) {
					flagsClefSel = 2;
				}
				if (m_yvSelTop    == 5f) {
					flagsClefSel |= 1;
				}
				if (m_cClefs == 1) {
					flagsClefSel = CLEFSEL_Both;
				}
			}
			return flagsClefSel;
		}
		[return:MarshalAs(UnmanagedType.U1)]//from:bool
		public bool TransposeSelection(int iNoteTranspose, int flags) {
            EnsureSelEndAfterStart();
			// Flag 4 lets transposition run with no range, from the caret to the caret.
			if (m_ticksSelEnd == -1 && (flags & 4) == 0) {
				return false;
			}

			int iNoteStaffMin;
			int iNoteStaffMax;
			int flagsClefSel = ClefSelected();
			Debug.Assert((m_cClefs == 2 && flagsClefSel != 0) || (m_cClefs == 1 && flagsClefSel == CLEFSEL_Both));
			// Upper clef selected means notes from the mid-staff note up to 127, lower clef means
			// 0 up to the mid-staff note, and both means the full MIDI range 0..127.
			if (flagsClefSel == 1) {
				iNoteStaffMax = 127;
				iNoteStaffMin = m_iNoteMidStaff;
			} else if (flagsClefSel == 2) {
				iNoteStaffMax = m_iNoteMidStaff;
				iNoteStaffMin = 0;
			} else {
				iNoteStaffMax = 127;
				iNoteStaffMin = 0;
			}
			// No range end: the raw range collapses to the caret tick.
			int ticksMax = m_ticksSelEndRawMax;
			if (ticksMax == -1) {
				ticksMax = m_ticksSelStart;
			}
			TrkUtil.TransposeTrackTieBreakEvents(m_trk, iNoteTranspose, m_ticksSelStartRawMin, ticksMax, iNoteStaffMin, iNoteStaffMax, flags, false);
			return true;
		}
		public void MouseOverKybdKey(int iNote) {
			if (-1 == m_ticksSelEnd) {
				// Detect if this is same as last.
				if (iNote != m_iNoteMouseOverKybdPrev) {
					int iStaff = ChordUtil.IStaffOfNote(iNote, m_iKey);
					float yvStaff = YMyStaff1(iStaff, 0);

					// Only for movement over valid target.
					if (yvStaff >= 0 ||
						m_iNoteMouseOverKybdPrev >= 0) {
						// The caret is redrawn only if it was drawn before, so one that was hidden
						// stays hidden.
						int fUpdateCaret = (m_xvTicksLastDrawn != -1 ? 1 : 0);
						SelectionHilite(false);
						PitchDragHiliteOff();
						PitchDragHiliteOnNote(m_stShared.XvOfTicks(m_ticksSelStart) - 3f, iNote);
						if (fUpdateCaret != 0) {
							ShowInsertionPoint(m_ticksPosIndicatorPrev);
							SelectionHilite(true);
						}
						m_iNoteMouseOverKybdPrev = iNote;
					}
				}
			}
		}
		public void NoteAttrMenu(int iMenuItem) {
        	MDI.InModalDialog = false;
            var inaMenu = m_inaMenu;
            DoNoteAttrMenu(iMenuItem, inaMenu);
		}
		public void DecorDrop(int iDecor, float xz, float yz) {
			float xv = (float)((xz - m_rcView.Left) / m_zoomX);
			float yv = (float)((yz - m_rcView.Top) / m_zoomY);
			// Quantized drops shift left by 23 units for the quarter-note space, and unquantized
			// drops by 6.
			float xvGrid = xv - (m_nlenGrid == 0 ? (float)6 : (float)23);	// Must account for quarter note space on quantized insertion.
			int ticksXv = m_stShared.TicksOfXv((int)xvGrid);
			MyCaptureUndo("Drop");
			if (iDecor == -2 ||
				iDecor == 17 ||
				iDecor == 18) {
				int ticksMeasureStart = 0;
				// The measure length is returned and the measure start is written to
				// ticksMeasureStart. ticksInsert is the start of the previous measure, clamped to
				// 0 in the first measure.
				int nbrMeasureDontCare = TrkUtil.TrackTicksPerMeasure1(m_trk, ticksXv, ref ticksMeasureStart);
				int ticksInsert = ticksMeasureStart - nbrMeasureDontCare;
				if (ticksInsert < 0) ticksInsert = 0;
				if (iDecor == -2) {
					// Order matters. Decoration 17 is inserted, then the info decoration at the
					// measure start, then 18, so the info gets a lower event ID than the end
					// repeat.
					TrkUtil.InsertDecoration1(m_trk, 17, ticksInsert, ticksMeasureStart, -6, 0, -29);
					DecorDrop1(1,	// ticksMeasureStart should be first insert, info should have lower EvID than endrepeat
							   ticksMeasureStart,
							   xv, yv, 0);
					TrkUtil.InsertDecoration1(m_trk, 18, ticksMeasureStart, ticksMeasureStart + nbrMeasureDontCare, -20, 0, -12);
				} else {
					TrkUtil.InsertDecoration1(m_trk, iDecor, ticksMeasureStart, ticksMeasureStart + nbrMeasureDontCare, -6, 0, -11);
				}
				return;
			} else if (iDecor == -3) {
				MyCaptureUndo("Up Beat");
				TrkUtil.InsertUpBeat(m_trk, ticksXv);
				// No coordinates apply, so the drop is finished here.
				return; // Since there are no coordinates to place this onto.
			}
			DecorDrop1(iDecor, ticksXv, xv, yv, 0);
		}
		public void NoteDrop2(int ticksDuration, int ticksNote, int iStaff, int flagsEv) {
			// Save and restore the selection, because inserting a note shifts it behind the scenes.
			if (iStaff < 0) {
				ErrMgr.DebugAssertFalseUlc(12294);
				return;
			}
			int ticksPosSave = PosMgr.GetPosTicks();
			// Staff numbers of 256 and above encode a sample table index, iStaff - 256. An index
			// at or beyond SampleCount is ignored.
			if (iStaff >= 256) {
				// Note: staff numbers from 256 up indicate a dropped sample.
				int iTable = iStaff - 256;
				if (iTable < SampleMgr.SampleCount()) {
					MyCaptureUndo("Sample drop");
					string strT = TrkUtil.SeqSpecific(31) + StrUtl.Str3fff(iTable);
					TrkUtil.InsertSeqSpecificEvent1(m_trk, ticksNote, strT);	// use generic powerful proc
					Wvm.InvalidateWaveMix();	// Force recalc & redraw of wave segments
					g.Core.FileContentChanged();
				}
			} else {
				//  Avoid collision in overlapping drop.  Do not allow drop
				//	of a note if there's another note which starts anywhere within this note's duration.
				int iKey = TrkUtil.TrackKey1(m_trk, ticksNote);
				int iNote = ChordUtil.NoteOfIStaff(iStaff, iKey);
				// Dropping is refused if the same pitch already starts within [ticksNote,
				// ticksNote + duration).
				if (!TrkUtil.IsNoteIn1(m_trk, ticksNote, ticksDuration + ticksNote, iNote, null, true)) {
					int yzVol;
					if (TrkCompose.IsEditFormVisible()) {
						yzVol = PageMgr.Vol127OfVolUser(TrkCompose.Active().GetNoteVol());
					} else {
						// Middle velocity 64 is used when no compose form supplies a volume.
						yzVol = 64;
					}
					MyCaptureUndo("Note drop");
					TrkUtil.NoteInsert1(m_trk, m_iTrackSave, iNote, ticksNote, ticksDuration, yzVol, flagsEv);
					g.Core.FileContentChanged();
					g.Core.DoUpdates();
				}
			}
			// Restored on every path, because inserting shifts the position behind the scenes.
			PosMgr.SetPosTicks(ticksPosSave);
		}
		public int IStaffOfZoomedY(float yz) {
			float yv = (float)((yz - m_rcView.Top) / m_zoomY);
			int iStaff = MyIStaffOfY(yv);
			return IStaffOfPercNote(iStaff);
		}
		public void AddChordLabels() {
			EnsureSelEndAfterStart();
			MyCaptureUndo("Add Chord Labels");
			ChordUtil.AddChordLabelsSel(m_trk, m_ticksSelStartRawMin, m_ticksSelEndRawMax);
			if (TrkStaff.IsEditFormVisible()) {
				TrkStaff.Active().Refresh();	// In case we're in simultaneous live update mode
			}
		}
		public int TicksOfXvGrid(float xv) {
			// Must account for NOTE_LEFT_X here, even though ticks are the same.
			float xvGrid = xv - (m_nlenGrid == 0 ? (float)6 : (float)23);	// Must account for quarter note space on quantized insertion.
			return m_stShared.TicksOfXv((int)xvGrid);
		}
		public unsafe void GetViewRange(int* ticksLow, int* ticksHigh) {
			*ticksHigh = -1;//-1 indicates no noteattr info.
			if (m_cNoteAttrSorted > 0) {
				*ticksLow  = m_rgNoteAttr[0].ticksQ;
				*ticksHigh = m_rgNoteAttr[m_cNoteAttrSorted-1].ticksQ;
			}
		}
		[return:MarshalAs(UnmanagedType.U1)]//from:bool
		public bool IsEvUpperClef(MidiEvent ev) {
			Debug.Assert(ev != null);
			int ticksOfSeq;
			if (m_cClefs == 1) {
				return true;
			}
			if (m_trk == null) {
				ErrMgr.DebugAssertFalseUlc(12416);
				return false;//bail out
			}
			int ticks = ev.GetTicks(out ticksOfSeq);
			if (ticks >= m_ticksStart && ticks <= m_ticksLastNote && (ev.State & 1) != 0) {
				int ina = INoteAttrOfEvent(ev);
				if (ina >= 0) {
					// The note attributes are older than the track. The stored index may be stale,
					// so the scan searches forward for the same pitch and falls back to comparing
					// against the mid-staff note.
					if (m_verNoteAttr < m_trk.Version) {
						int iNoteRaw = TrkUtil.NoteOfEvent(ev);
						int inaBound = m_cNoteAttrSorted;
						if (ina < inaBound) {
							NOTEATTR[] rgNaScan;
							do {
								rgNaScan = m_rgNoteAttr;
								if (rgNaScan[ina].iNoteRaw == iNoteRaw) {
									return IsNoteAttrUpperClef(ina);
								}
							} while (++ina < inaBound);
						}
						return iNoteRaw >= m_iNoteMidStaff;
					}
					return IsNoteAttrUpperClef(ina);
				}
			}
			// Event is outside the visible track, not an attack, or not found in the note attributes.
			int iStaff = ChordUtil.IStaffOfNote(TrkUtil.NoteOfEvent(ev), m_iKey);
			string strT = null;
			string strLyric = null;
			int flagsDummy = TrkUtil.GetNoteFlagsAndLyricEv(1, ev, ref strT, ref strLyric);
			bool fUpper = (iStaff <= m_iStaffMidStaff) ;
			// Flag 8 reverses the clef chosen by pitch.
			if ((flagsDummy & 8) != 0) {
				fUpper = !fUpper;
			}
			return fUpper;
		}
		public void NotePropsChanged() {
			NoteProps.Active();
			this.UpdateChangedNoteProps(NoteProps.Active(), m_inaNoteProps);
		}
		public void SelectionHilite([MarshalAs(UnmanagedType.U1)]bool fHilite) {
			// Drawing uses inversion, so drawing twice erases. This guard keeps the on and off
			// calls balanced, and callers rely on it when they toggle off, change the selection,
			// then toggle back on.
			if (fHilite == m_fSelectionHilited) {
				return;// no change nothing to do.
			}
			if (m_ticksSelEnd != -1 && m_ticksSelStart != m_ticksSelEnd) {
				int ticksLeft = m_ticksSelStart;
				int ticksRight = m_ticksSelEnd;
				if (ticksRight < ticksLeft) {
					ticksLeft = m_ticksSelEnd; ticksRight = m_ticksSelStart;
				}
				float x1;
				float x2;
				StaffTime st = m_stShared;
				x1  = st.XvOfTicks(ticksLeft);
				x2 = st.XvOfTicks(ticksRight);
				if (x1 == x2) {
					// If both ticks are to the left of the lyric offset
					// quarter note offset, then fake some space in for the selection highlight.
					if (ticksLeft <= m_ticksStart && ticksRight <= m_ticksStart) {
						x1 = x2 - 10f;
					}
				}
				if (x1 != x2) {
					if (x2 < x1) {
						float tmp = x2;
						x2 = x1;
						x1 = tmp;
					}
					// Past the last drawn note, XvOfTicks1 is used so the band reaches the track
					// end.
					if (ticksRight > m_ticksLastNoteDrawn) {
						x2 = st.XvOfTicks1(ticksRight);  // selection is beyond last note - extend to track end.
					}
					int left  = (int)XZoomOfView(x1 - (float)11);
					int right = (int)XZoomOfView(x2 - (float)10);
					int top   = (int)YZoomOfView(m_yvSelTop);
					int bot   = (int)YZoomOfView(m_yvSelBottom);
					if (m_canvas != null) {
						UiDraw.InvertRect(m_canvas, left, top, right, bot);
					} else if (m_pformTrkStaff != null) {
						UiDraw.InvertRect(m_pformTrkStaff, left, top, right, bot);
					}
				}
			} else if (DecorSelected()) {
				DecorDraw(m_evDecorSelected, 5);
				DecorDraw(m_evDecorSelected, 6);
				DecorDraw(m_evDecorSelected, 1);
			} else {
				// Draw locator line up and down.
				if (m_pformTrkStaff == null || !m_pformTrkStaff.Visible ||
					(!fHilite && m_xvTicksLastDrawn < 0)) {
					return;
				}

				// Normal (non-emf) path will enter following code, to avoid onscreen flicker.
				bool fCreateDispose = (m_canvas == null);
				if (fCreateDispose) {
					MyCreateGraphics();
				}
				if (fHilite) {
					m_xvTicksLastDrawn = m_stShared.XvOfTicks1(m_ticksSelStart);
				}
				int x2 = (int)XZoomOfView(m_xvTicksLastDrawn);
				int yvTop = (int)YZoomOfView(5);
				UiDraw.InvertLine(m_canvas, x2, yvTop, x2, (int)this.m_rcView.Bottom - 5);
				// Resetting to -1 marks the caret as not drawn, so the next hide request returns
				// early.
				if (!fHilite) {
					m_xvTicksLastDrawn = -1;
				}

				if (fCreateDispose) {
					PageMgr.Dispose(m_canvas);
					m_canvas = null;
				}
			}
			m_fSelectionHilited = fHilite;
		}
		public void UpdateKey(int iKey, int ticksPos) {
			if (m_trk != null) {
				TrkUtil.SetTrackKey1(m_trk, ticksPos, iKey);
				if (TrkCompose.IsEditFormVisible()) {
					TrkCompose.Active().UpdateKey();
				}
			}
		}
        private unsafe void MapXtoTicksAndXOffset(float xv, /*[out]*/int* ticks, /*[out]*/float* xvOffsetEv) {
			// round xview coord to insertion point/drop location 'ticks', 
			// calc rounding error and put in 'xvOffsetEv'
            int xvInt = (int)xv;
            var st = m_stShared;
			int ticksInsert = st.TicksOfXv1(xvInt);
			int ticksScan;

			*ticks = ticksInsert;
			*xvOffsetEv = xv - st.XvOfTicks(ticksInsert);

			ticksScan = st.TicksOfXv(xvInt);
			float pScannedOffsetEv = xv - st.XvOfTicks(ticksScan);
			// Two candidate ticks are tried, and the one whose x lies nearer xv wins. On a tie the
			// TicksOfXv1 result is kept.
			if (Math.Abs(pScannedOffsetEv) < Math.Abs(*xvOffsetEv)) {
				*ticks      = ticksScan;
				*xvOffsetEv = pScannedOffsetEv;
                return;
            }
            return;
		}
		private int DecorIndexOfStrParm(String strParm) {
			return StrUtl.IffIn(strParm, 3);
		}
		private void DecorAppendEv() {
			int cb = m_cDecor;
			// Grows in steps of 10. The array is sized one past m_ubRgDecor, so index m_cDecor
			// stays valid when m_cDecor equals m_ubRgDecor.
			if (cb >= m_ubRgDecor) {
				cb = cb + 10;
				m_ubRgDecor = cb;
				Array.Resize(ref m_rgEvDecor, m_ubRgDecor + 1);
			}
			if (m_cDecor <= m_ubRgDecor) {
				m_evScan.Clone(out m_rgEvDecor[m_cDecor]);
				++m_cDecor;
			}
		}
		private void DecorFlush(int ticksFlush, [MarshalAs(UnmanagedType.U1)]bool fEndOfLine) {
			if (m_cDecor == 0) {
				return;
			}
			// j counts events kept at the front of the list (deferred key signatures, time
			// signatures and barlines). iecLast is the first index that must survive the flush.
			int j = 0, iecLast = m_cDecor;
			int iec;
			// draw each event.  Deferred flush: pass numbers that are before ticksFlush, compress out numbers that are after
			for (int i=0; i < m_cDecor; ++i) {
				if (m_rgEvDecor[i] != null &&
					(m_rgEvDecor[i].State & 16) != 0) {
					int ticksEv;
					// Events are assumed to be in time order. The first event past ticksFlush ends
					// the pass, and it and everything after it are kept.
					if (m_rgEvDecor[i].GetTicks(out ticksEv) > ticksFlush) {
						if (i < iecLast) iecLast = i;
						break; // not done w/ this location, will get on next pass around.
					}
					if (!fEndOfLine) {
						string strt = m_rgEvDecor[i].GetStringParam(out ticksEv);
						// Defer key signature, time signature, and stone dead barline
						//	till end of line, so that all end-of-line layout
						//	actions happen together: stone dead barline going above keysig etc.
						switch (StrUtl.IffIn(strt, 3)) {
						case 2:
						case 29:
						case 30:
							// Since we're compressing out this event, move its ID to newly vacated slot.
							if (i != j) {
								m_rgEvDecor[j] = m_rgEvDecor[i];
							}
							++j;
							continue; // Look for next event at same location
						}
					}
					iec = DecorDraw(m_rgEvDecor[i], 1);
					if (iec == 1 && i < iecLast) {
						iecLast = i;
					}
				}
			}
			// When drawing to a hidden target at end of line, everything is dropped back to the
			// count saved for hidden drawing.
			if (m_fToHidden && fEndOfLine) {
				iecLast = m_cDecor;
				m_cDecor = m_cDecorPreserveHidden;
			}
			// Remove all elements from m_rgEvDecor < iecLast, preserving those >= iecLast.  Move up.
			if (iecLast > 0) {
				if (iecLast < m_cDecor) {
					do {
						m_rgEvDecor[j] = m_rgEvDecor[iecLast];
						++j;  ++iecLast;
					} while (iecLast < m_cDecor);
				}
				m_cDecor = j;
			}
			// Clear stale entries past the end of the list.
			int iecBound = m_cDecor;
			// Clears slots after the compacted list until it meets the first null. Growth always
			// allocates one more slot than m_ubRgDecor, which keeps a spare slot past the used
			// entries.
			if (m_rgEvDecor[iecBound] != null) {
				do {
					m_rgEvDecor[iecBound] = null;
					++iecBound;
				} while (m_rgEvDecor[iecBound] != null);
			}
		}
		private void DecorRelease() {
			m_cDecor = 0;
			if (m_rgEvDecor != null)
				Array.Clear(m_rgEvDecor, 0, m_rgEvDecor.Length);
			m_ubRgDecor = 0;
		}
		private void ShowDlgChangeNotes(int iNoteExisting) {
			var dlg = new DlgChangeNotes();
			int iFlags = 0;
			int iNoteReplace = 0;
			bool showDlgResult =
				dlg.ShowDlg(
					m_trk, true, ref iNoteExisting,
					ref iNoteReplace, ref iFlags);
			if (showDlgResult) {
				MyCaptureUndo("Change notes");
				if (TrkUtil.ReplaceNotes(m_trk, m_ticksSelStartRawMin, m_ticksSelEndRawMax, iNoteExisting, iNoteReplace, iFlags)) {
					PageMgr.InvalidateWinIfVisible(m_pformTrkStaff);
				}
			}
		}
    }

}//namespace astudio
