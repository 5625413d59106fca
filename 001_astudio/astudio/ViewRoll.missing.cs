/*
 * Runs a piano-roll view where each row of m_rgInst is a note, drum, sample, loop or riff, and the
 * horizontal axis is ticks. TicksOfX and XOfTicks convert between pixels and ticks through the
 * form's grid, which they reread on every call. m_ticksLeft anchors both conversions and is set by
 * scrolling and UpdatePos. A mouse press, MouseMove and MouseUp do one of three things: extend a
 * selection when the press is above the grid, drag the note found at the press, or insert or
 * delete a note on release. MouseUp sets m_xDragPrev to -1, which MouseMove reads as no press.
 * Most edits capture undo first and end by invalidating the loop and the views.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewRoll
	{
		// the context menu of the names column (MDI tags 0..14) for the row under the mouse-down
		public void ContextMenuHandler(int iMenu)
		{
			int iLoopAct = 0;
			// The row comes from the mouse-down y, so the menu acts on the row that was clicked,
			// not on where the menu is now.
			int irgInst = IrgInstOfY(m_yMouseDown);
			int inst = irgInst >= 0 ? m_rgInst[irgInst].iInst : -1;
			// ClassOfIInst returns the kind of row (0 note, 1 sample, 2 loop, 3 riff, as
			// NameOfIrgInst names them) and writes the item index into iLoopAct.
			int iClass = LoopMgr.ClassOfIInst(inst, ref iLoopAct);
			switch (iMenu) {
				case 0:
					m_pformRoll.SetTrackShow(LoopMgr.ITrackOrLoopOfLoop(iLoopAct), true);
					break;
				case 1:
					// With no row under the click, the view's own loop is opened instead.
					PageMgr.ShowStaffEditorForLoop(irgInst >= 0 ? iLoopAct : m_iLoop);
					break;
				case 2:
					DlgMsg rt = new DlgMsg((int)DlgTemplateIds.DlgMsgOneText);
					rt.Text = LoopMgr.IsLoop(m_iLoop) ? "Enter a new name for this loop" : "Enter a new name for this track";
					rt.AddText(LoopMgr.LoopName(m_iLoop));
					// Cancel leaves both names unchanged.
					if (rt.ShowFormCentered() != DialogResult.Cancel) {
						string strName = rt.GetText();
						TrkUtil.SetTrackAttr1(m_trk, 0, strName);
						// A track's name is also set on the saved track index, not only on m_trk.
						if (!LoopMgr.IsLoop(m_iLoop)) {
							TrkUtil.SetTrackAttr(m_iTrackSave, 0, strName);
						}
						m_pformRoll.InvalidateAllViews(true);
						g.Core.FileContentChanged();
					}
					break;
				case 3:
					m_pformRoll.SetTrackShow(LoopMgr.ITrackOrLoopOfLoop(m_iLoop), false);
					break;
				case 4:
					// Undo is captured before the loop goes away, and Layout then rebuilds the
					// form without it.
					MyCaptureUndo("Delete Loop");
					LoopMgr.DeleteLoop(m_iLoop, false);
					m_pformRoll.Layout();
					break;
				case 5:
					if (irgInst >= 0) {
						HideIrgInst(irgInst);
					}
					break;
				case 6:
					if (iClass == 0) {
						ShowDlgChangeNotes(iLoopAct);
					}
					break;
				case 7:
					if (irgInst >= 0) {
						MyCaptureUndo("Delete");
						MidiEvent ev = null;
						// The search starts from null, and ev is handed to MyDeleteNote by ref
						// before each next search, so the loop ends when no note is left on the
						// row.
						while (EvOfNextTicksNoteOn(ref ev, irgInst)) {
							MyDeleteNote(ref ev);
						}
						MyInvalidateLoop();
						InvalidateAllViews(false);
					}
					break;
				case 8:
					m_pformRoll.ShowAddSoundsDialog();
					break;
				case 9:
					if (AddInstForAllNotesInTrack(0)) {
						m_pformRoll.Layout();
					}
					break;
				case 10:
					// Selects the whole track, from 0 to its duration, before replacing it with a
					// loop.
					m_ticksSelStart = 0;
					m_ticksSelEnd = TrkUtil.TrackDur1(m_trk);
					EditReplaceWithLoop();
					break;
				case 11:
					if (iClass == 1) {
						DlgSamples.ShowDlgSamples(iLoopAct, true);
					}
					break;
				case 12:
					if (irgInst >= 0) {
						int keyCode, iShiftAltCtrl;
						unsafe {
							LoopMgr.GetKeyToSndMappingOfInst(inst, &keyCode, &iShiftAltCtrl);
						}
						// The key read before the dialog is kept so a changed key can have its old
						// mapping cleared.
						int keyCodeOld = keyCode;
						if (new DlgAssignSoundToKey().ShowDlg(ref keyCode, ref iShiftAltCtrl)) {
							if (keyCodeOld != -1 && keyCodeOld != keyCode) {
								// A key that moved away from its old value gets inst -1 on the old
								// key.
								LoopMgr.KeyToSndAddMapping(keyCodeOld, 0, -1);
							}
							if (keyCode != -1) {
								LoopMgr.KeyToSndAddMapping(keyCode, iShiftAltCtrl, inst);
							}
						}
					}
					break;
				case 13:
				case 14:
					if (iClass == 2) {
						// Items 13 and 14 both play the loop; only 14 passes true.
						LoopMgr.LoopPlay(iLoopAct, 0, iMenu == 14);
					}
					break;
				default:
					PageMgr.ErrSound();
					break;
			}
		} // ContextMenuHandler
		// rows come from the note background; a line at each square, darker at each measure
		public void DrawGrid()
		{
			// The row background is drawn first, so the grid lines lie on top of it.
			DrawBlacknoteBackground();
			int ticksSquare = TicksPerSquare();
			// Snaps down to a square boundary: m_ticksLeft 250 with 120-tick squares starts at
			// 240.
			int ticks = m_ticksLeft - m_ticksLeft % ticksSquare;
			int iMeasure = 0;
			int ticksMeasure = TrkUtil.TrackFindTimeAtMeasure1(m_trk, 0);
			for (; ticks <= m_ticksRight; ticks += ticksSquare) {
				// Walks measures forward until one starts at or after this line; a line is dark
				// only when it falls exactly on a measure start.
				while (ticksMeasure < ticks) {
					ticksMeasure = TrkUtil.TrackFindTimeAtMeasure1(m_trk, ++iMeasure);
				}
				int x = XOfTicks(ticks);
				// Lines left of or right of the grid area are skipped.
				if (x >= m_xLeftGrid && x <= m_xRightGrid) {
					m_canvas.DrawLine(ticks == ticksMeasure ? Pens.DimGray : Pens.Gainsboro, x, m_yTopGrid, x, m_yBottomGrid);
				}
			}
		} // DrawGrid
		// the measure numbers along the selection bar
		public void DrawSelTimes()
		{
			// Measures are walked from 0 until one starts past the right edge; the numbers drawn
			// are 1-based.
			for (int iMeasure = 0; ; iMeasure++) {
				int ticks = TrkUtil.TrackFindTimeAtMeasure1(m_trk, iMeasure);
				if (ticks > m_ticksRight) {
					break;
				}
				int x = XOfTicks(ticks);
				// Measures starting before the left edge are skipped.
				if (ticks >= m_ticksLeft && x < m_xRightGrid) {
					m_canvas.DrawLine(Pens.DimGray, x, m_yTopSel, x, m_yTopGrid - 1);
					m_canvas.DrawString((iMeasure + 1).ToString(), m_pformRoll.Font, Brushes.Black, x + 1, m_yTopSel);
				}
			}
		} // DrawSelTimes
		// fDelete takes out the note under ticks on row irgInst; fInsert puts one there when none was taken out
		public void InsertDeleteNote(int irgInst, int ticks, bool fInsert, bool fDelete)
		{
			int iPosition;
			// Rows outside 0..m_cInst-1 are ignored.
			if (irgInst < 0 || irgInst >= m_cInst) {
				return;
			}
			MidiEvent ev = EvOfTicksNoteOn(ticks, irgInst, out iPosition);
			if (ev != null) {
				// A note is found but deleting was not asked for, so nothing changes and nothing
				// is repainted.
				if (!fDelete) {
					return;
				}
				MyDeleteNote(ref ev);
			} else if (fInsert) {
				// The new note starts at the quantized tick and uses the form's note duration; the
				// row is played as feedback.
				InsertInst(m_rgInst[irgInst].iInst, m_pformRoll.Quantize1(ticks), m_pformRoll.GetNoteDuration());
				PlayIrgInst(irgInst);
			} else {
				return;
			}
			MyInvalidateLoop();
			// -1 asks TestTicksDur to check the track length without a known end tick.
			TestTicksDur(-1);
			InvalidateGrid();
		} // InsertDeleteNote

		// a played or keyed note goes in at the position, which then moves past it
		public void InsertInstAtCurPos(int msecEvent, int inst, bool fEcho)
		{
			// Needs a saved track and a row showing this inst.
			if (m_iTrackSave < 0 || IrgInstOfIInst(inst) < 0) {
				return;
			}
			int ticks = m_pformRoll.Quantize1(MyGetPositionTicks());
			int ticksDur = m_pformRoll.GetNoteDuration();
			MyCaptureUndo("Insert");
			InsertInst(inst, ticks, ticksDur);
			// Only inst values below 128 are echoed.
			if (fEcho && inst < 128) {
				MyPlayRhythmNote(inst);
			}
			// Tells MouseUp that a note already went in during this press, so the release does not
			// add another one.
			m_fInsertedNoteWhileMouseDown = true;
			MyInvalidateLoop();
			TestTicksDur(ticks + ticksDur);
			// While stopped, the position moves past the note; a note at 480 with duration 120
			// moves it to 600.
			if (!RecPlay.IsPlaying()) {
				MySetPosition(ticks + ticksDur, false);
			}
			InvalidateGrid();
		} // InsertInstAtCurPos

		// a MIDI note, or the track's event that names a sample, loop or riff
		void InsertInst(int inst, int ticks, int ticksDur)
		{
			int iItem = 0;
			// The class chooses the event kind: a channel note, a sample reference or a loop
			// reference.
			int iClass = LoopMgr.ClassOfIInst(inst, ref iItem);
			if (iClass == 0) {
				// The note velocity comes from the form's volume slider, converted by
				// Vol127OfVolUser.
				TrkUtil.NoteInsertChan(m_trk, iItem, ticks, ticksDur, PageMgr.Vol127OfVolUser(m_pformRoll.SliderVolume.Value), -1, 0);
			} else if (iClass == 1) {
				TrkUtil.InsertSeqSpecificEvent1(m_trk, ticks, TrkUtil.SeqSpecific((int)TRKMETASTATE.PMSG_SampleRef) + AsBase.StrUtl.Str3fff(iItem));
			} else if (iClass == 2) {
				// The loop event holds the saved loop index followed by two zero fields.
				TrkUtil.InsertSeqSpecificEvent1(m_trk, ticks, TrkUtil.SeqSpecific((int)TRKMETASTATE.PMSG_TrackLoop) +
					AsBase.StrUtl.Str3fff(LoopMgr.ILoopSave(iItem)) + AsBase.StrUtl.Str3fff(0) + AsBase.StrUtl.StrOfLong(0));
			} else {
				// Riffs, and any other class, cannot be inserted here.
				PageMgr.ErrSound();
			}
		} // InsertInst

		// no button: the cursor tells what a drag would do; left button: drag the note grabbed at
		// mouse-down (its start, end or whole), or extend the selection in the selection bar
		public void MouseMove(MouseEventArgs e)
		{
			int iPosition;
			// Moves above the selection bar or below the frame are ignored.
			if (e.Y < m_yTopSel || e.Y > m_rcFrame.Bottom) {
				return;
			}
			if (e.Button == MouseButtons.None) {
				Cursor cursor = Cursors.Default;
				int irgInst = IrgInstOfY(e.Y);
				// The splitter band shows the split cursor before any note test is made.
				if (e.Y > m_yTopSplitter && e.Y < m_yBottomSplitter) {
					cursor = Cursors.HSplit;
				} else if (irgInst >= 0 && e.X >= m_xLeftGrid && e.X <= m_xRightGrid) {
					EvOfTicksNoteOn(TicksOfX(e.X), irgInst, out iPosition);
					iPosition = iPosition & POS_OverMask;
					// The middle of a note offers a move; its start or end offers a resize.
					cursor = iPosition == POS_OverMidNote ? Cursors.SizeAll : iPosition == POS_OverNone ? Cursors.Default : Cursors.SizeWE;
				}
				m_pformRoll.Cursor = cursor;
				return;
			}
			// Only left-button moves during a press count, since MouseUp sets m_xDragPrev to -1.
			if (e.Button != MouseButtons.Left || m_xDragPrev == -1) {
				return;
			}
			// A press above the grid, in the selection bar, makes this move extend the selection.
			if (m_yMouseDown < m_yTopGrid) {
				SelectionExtend(e.Button, e.X);
				return;
			}
			if (m_evNoteOnDrag == null) {
				// A drag starts only after the mouse moves 3 pixels in x or y; a move of 2,2 does
				// nothing.
				if (Math.Abs(e.X - m_xMouseDown) < 3 && Math.Abs(e.Y - m_yMouseDown) < 3) {
					return;
				}
				int irgInst = IrgInstOfY(m_yMouseDown);
				if (irgInst < 0) {
					return;
				}
				// The note under the press is found, together with the part that was grabbed
				// (start, end or middle).
				m_evNoteOnDrag = EvOfTicksNoteOn(TicksOfX(m_xMouseDown), irgInst, out m_iDragPosition);
				if (m_evNoteOnDrag == null) {
					return;
				}
				// Once a drag starts, the release no longer deletes the note.
				m_fMouseUpDelNote = false;
				int iT;
				// m_rcDrag starts as the note's own rectangle on its row.
				NoteRect(ref m_rcDrag, ((IMidiEvent)m_evNoteOnDrag).GetTicks(out iT),
					LoopMgr.TicksDurOfIInst(m_evNoteOnDrag, m_rgInst[irgInst].iInst), irgInst, false);
				m_irgInstDragNew = irgInst;
				// On each move the rectangle is inverted at its old place here and at its new
				// place at the end.
				InvertNoteRect();
			} else {
				InvertNoteRect();
			}
			int dx = e.X - m_xDragPrev;
			int iPos = m_iDragPosition & POS_OverMask;
			if (iPos == POS_OverStartOfNote) {
				// Moving the start keeps the rectangle at least 1 pixel wide, and its right edge
				// fixed.
				m_rcDrag = Rectangle.FromLTRB(Math.Min(m_rcDrag.Left + dx, m_rcDrag.Right - 1), m_rcDrag.Top, m_rcDrag.Right, m_rcDrag.Bottom);
			} else if (iPos == POS_OverEndOfNote) {
				// Moving the end keeps the left edge fixed and the width at least 1 pixel.
				m_rcDrag = Rectangle.FromLTRB(m_rcDrag.Left, m_rcDrag.Top, Math.Max(m_rcDrag.Right + dx, m_rcDrag.Left + 1), m_rcDrag.Bottom);
			} else {
				// A whole-note drag moves freely in x but jumps by whole row heights in y.
				m_rcDrag.Offset(dx, 0);
				int irgNew = IrgInstOfY(e.Y);
				if (irgNew >= 0 && irgNew != m_irgInstDragNew) {
					m_rcDrag.Offset(0, (irgNew - m_irgInstDragNew) * m_heightSquare);
					m_irgInstDragNew = irgNew;
				}
			}
			// Keeps the position so the next move adds only its own delta.
			m_xDragPrev = e.X;
			m_yDragPrev = e.Y;
			InvertNoteRect();
		} // MouseMove

		// ends a drag (the note goes where it was dragged), a click (inserts or deletes a note)
		// or a selection
		public void MouseUp(MouseEventArgs e)
		{
			// Any release clears the press; only a left release after a press goes on.
			if (m_xDragPrev == -1 || e.Button != MouseButtons.Left) {
				m_xDragPrev = -1;
				return;
			}
			m_xDragPrev = -1;
			if (m_yMouseDown < m_yTopGrid) {
				SelectionExtend(e.Button, e.X);
				// Clearing the flag makes the next press start a new selection anchor.
				m_fSelectionExtendOnStack = false;
				EnsureSelEndAfterStart();
				// A selection with no length becomes just a position at its start.
				if (m_ticksSelEnd == m_ticksSelStart) {
					m_ticksSelEnd = -1;
					MySetPosition(m_ticksSelStart, false);
				}
				InvalidateSel();
				return;
			}
			if (m_evNoteOnDrag != null) {
				// Removes the last drag outline before the note is moved.
				InvertNoteRect();
				MidiEvent ev = m_evNoteOnDrag;
				// The drag state is cleared first, so the next press starts a new drag.
				m_evNoteOnDrag = null;
				int irgInst = IrgInstOfY(m_yMouseDown);
				int iT;
				int ticksOld = ((IMidiEvent)ev).GetTicks(out iT);
				int ticksDurOld = LoopMgr.TicksDurOfIInst(ev, m_rgInst[irgInst].iInst);
				// The new start comes from the outline's left edge minus one pixel, is clamped at
				// 0, and is then quantized.
				int ticksNew = m_pformRoll.Quantize1(Math.Max(0, TicksOfX(m_rcDrag.Left - 1)));
				int ticksDurNew = ticksDurOld;
				int iPos = m_iDragPosition & POS_OverMask;
				if (iPos == POS_OverStartOfNote) {
					// Dragging the start keeps the end fixed: a note at 480 lasting 240 dragged to
					// 600 lasts 120.
					ticksDurNew = ticksOld + ticksDurOld - ticksNew;
				} else if (iPos == POS_OverEndOfNote) {
					ticksNew = ticksOld;
					// Dragging the end keeps the start and measures the duration from the
					// outline's pixel edges.
					ticksDurNew = TicksOfX(m_rcDrag.Right + PIXELS_FUDGE) - TicksOfX(m_rcDrag.Left - 1);
				}
				// A note is never given less than 1 tick.
				if (ticksDurNew < 1) {
					ticksDurNew = 1;
				}
				// Undo is taken and the note rewritten only if its start, duration or row changed.
				if (ticksNew != ticksOld || ticksDurNew != ticksDurOld || m_irgInstDragNew != irgInst) {
					MyCaptureUndo("Move note");
					int inst = m_rgInst[m_irgInstDragNew].iInst;
					int iVol = ((IMidiEvent)ev).GetP2(out iT);
					// An event of kind 0x9000 that lands on a row below 128 keeps its own
					// velocity; anything else is inserted again through InsertInst.
					bool fMidi = ((IMidiEvent)ev).GetKind(out iT) == 0x9000;
					MyDeleteNote(ref ev);
					if (fMidi && inst < 128) {
						TrkUtil.NoteInsertChan(m_trk, inst, ticksNew, ticksDurNew, iVol, -1, 0);
					} else {
						InsertInst(inst, ticksNew, ticksDurNew);
					}
					MyInvalidateLoop();
					TestTicksDur(ticksNew + ticksDurNew);
				}
				InvalidateGrid();
				return;
			}
			// A plain click, with no drag and no keyed note during the press, inserts or deletes
			// at the press position.
			if (!m_fInsertedNoteWhileMouseDown && e.X >= m_xLeftGrid && e.X <= m_xRightGrid) {
				int irgInst = IrgInstOfY(m_yMouseDown);
				if (irgInst >= 0) {
					MyCaptureUndo(m_fMouseUpDelNote ? "Delete" : "Insert");
					// The two flags are opposites, so a click either inserts or deletes, never
					// both.
					InsertDeleteNote(irgInst, TicksOfX(m_xMouseDown), !m_fMouseUpDelNote, m_fMouseUpDelNote);
				}
			}
			m_fMouseUpDelNote = false;
		} // MouseUp
		// the row's name, kept in m_rgInst once made
		public unsafe string NameOfIrgInst(int irgInst)
		{
			// Names are built once and kept in m_rgInst.
			if (String.IsNullOrEmpty(m_rgInst[irgInst].strName)) {
				int iItem = 0;
				int iClass = LoopMgr.ClassOfIInst(m_rgInst[irgInst].iInst, ref iItem);
				string strName;
				if (iClass == 1) {
					strName = SampleMgr.SampleName(iItem);
				} else if (iClass == 2) {
					strName = LoopMgr.LoopName(iItem);
				} else if (iClass == 3) {
					strName = RiffMgr.NameOfHriff(iItem);
				} else if (m_iKindTrack == 1) {
					strName = TrkUtil.DrumName(m_iTrackSave, (byte)iItem);
				} else {
					// The note name is followed by an octave of iItem / 12 - 1, so item 60 ends in
					// "4".
					strName = ChordUtil.NameOfNote(iItem, 0, null) + (iItem / 12 - 1).ToString();
				}
				m_rgInst[irgInst].strName = strName;
			}
			return m_rgInst[irgInst].strName;
		} // NameOfIrgInst
		// the note menu (MDI.mnuNoteAttrBar tags) acts on the note under the right-click
		public void NoteAttrMenu(int iMenuItem)
		{
			int iPosition, iT;
			// Clears the form's modal flag before the menu action runs.
			MDI.InModalDialog = false;
			int irgInst = IrgInstOfY(m_yMenu);
			// Uses the right-click point stored by NoteAttrMenuBuild.
			MidiEvent ev = irgInst < 0 ? null : EvOfTicksNoteOn(TicksOfX(m_xMenu), irgInst, out iPosition);
			// Only select all, undo and redo work without a note under the click.
			if (ev == null && iMenuItem != 31 && iMenuItem != 32 && iMenuItem != 33) {
				return;
			}
			int ticks = ev == null ? 0 : ((IMidiEvent)ev).GetTicks(out iT);
			int ticksDur = ev == null ? 0 : LoopMgr.TicksDurOfIInst(ev, m_rgInst[irgInst].iInst);
			switch (iMenuItem) {
				case 1:
				case 2:
					MyCaptureUndo(iMenuItem == 1 ? "Lengthen note" : "Shorten note");
					// Lengthen and shorten change the duration by one grid step; a change that
					// would give 0 or less is not applied.
					int ticksDurNew = ticksDur + (iMenuItem == 1 ? m_durationGrid : -m_durationGrid);
					if (((IMidiEvent)ev).GetKind(out iT) == 0x9000 && ticksDurNew > 0) {
						int iVol = ((IMidiEvent)ev).GetP2(out iT);
						int iNote = ((IMidiEvent)ev).GetP1(out iT);
						MyDeleteNote(ref ev);
						TrkUtil.NoteInsertChan(m_trk, iNote, ticks, ticksDurNew, iVol, -1, 0);
					}
					break;
				case 17:
					// Returns at once, so the shared invalidation at the end is skipped.
					ShowDlgChangeNotes(m_rgInst[irgInst].iInst);
					return;
				case 23:
					// A 5-tick note splits into 2 ticks at its start and 3 ticks starting 2 ticks
					// later.
					if (((IMidiEvent)ev).GetKind(out iT) == 0x9000 && ticksDur > 1) {
						MyCaptureUndo("Split into two notes");
						int iVol = ((IMidiEvent)ev).GetP2(out iT);
						int iNote = ((IMidiEvent)ev).GetP1(out iT);
						MyDeleteNote(ref ev);
						TrkUtil.NoteInsertChan(m_trk, iNote, ticks, ticksDur / 2, iVol, -1, 0);
						TrkUtil.NoteInsertChan(m_trk, iNote, ticks + ticksDur / 2, ticksDur - ticksDur / 2, iVol, -1, 0);
					}
					break;
				case 31:
					m_ticksSelStart = 0;
					m_ticksSelEnd = TrkUtil.TrackDur1(m_trk);
					InvalidateSel();
					return;
				case 32:
					Undo.UndoDispatch();
					break;
				case 33:
					Undo.RedoDispatch();
					break;
				case 34:
					MyCaptureUndo("Delete");
					MyDeleteNote(ref ev);
					break;
				case 35:
				case 36:
					// The selection covers the note, at least 1 tick long, so copy and cut act on
					// it.
					m_ticksSelStart = ticks;
					m_ticksSelEnd = ticks + Math.Max(1, ticksDur);
					InvalidateSel();
					// Cut deletes the note only when the copy succeeded.
					if (EditCopy() && iMenuItem == 35) {
						MyCaptureUndo("Cut");
						MyDeleteNote(ref ev);
					}
					break;
				case 37:
					MyCaptureUndo("Paste");
					// Paste goes in at the note's start with no selection end.
					m_ticksSelStart = ticks;
					m_ticksSelEnd = -1;
					EditPaste(TrkUtil.MERGETRACK_DEFAULT_Paste);
					break;
				default:
					PageMgr.ErrSound();
					return;
			}
			// Every action that changes the loop ends with this repaint.
			MyInvalidateLoop();
			TestTicksDur(-1);
			InvalidateAllViews(false);
		} // NoteAttrMenu

		// shows the piano roll's items of the note menu when a note lies under (x, y)
		public bool NoteAttrMenuBuild(int x, int y)
		{
			int iPosition;
			// No menu is shown unless a note lies under the point inside the grid.
			int irgInst = IrgInstOfY(y);
			if (irgInst < 0 || x < m_xLeftGrid || x > m_xRightGrid ||
				EvOfTicksNoteOn(TicksOfX(x), irgInst, out iPosition) == null) {
				return false;
			}
			// Kept for NoteAttrMenu, which runs after the menu closes.
			m_xMenu = x;
			m_yMenu = y;
			MDI mdi = g.MDI;
			foreach (ToolStripItem mi in mdi.mnuNoteAttrBar.Items) {
				// Items without an int tag are hidden.
				int iTag = mi.Tag is int ? (int)mi.Tag : -1;
				mi.Visible = iTag == 1 || iTag == 2 || iTag == 17 || iTag == 22 || iTag == 23 || (iTag >= 31 && iTag <= 37);
			}
			return true;
		} // NoteAttrMenuBuild
		// the position scroll bar moved: a loop view scrolls itself, a track view moves the song position
		public void PosScrollChanging(int iValNew, bool fDelayUpdateReferences)
		{
			// A track view hands the change to the global position.
			if (!m_fPosScrollViewIsLocal) {
				PosMgr.PosScrollChanging(iValNew, fDelayUpdateReferences);
				return;
			}
			// Turns the scroll value back into ticks, rounded: value 101 with factor 0.5 gives
			// 202.
			int ticks = (int)(iValNew / m_dScrollFactor + 0.5);
			if (ticks > m_ticksScrollMax) {
				ticks = m_ticksScrollMax;
			}
			// The new left edge is capped at m_ticksScrollMax and snapped down to a square
			// boundary.
			m_ticksLeft = Math.Max(0, ticks - ticks % TicksPerSquare());
			SetScroll();
			InvalidateFrame();
		} // PosScrollChanging
		// moves the position to ticksPos; with Shift the selection runs from the old position to it
		public void Reposition(int ticksPos, int iShiftAltCtrl)
		{
			int ticksPrev = MyGetPositionTicks();
			ticksPos = Math.Max(0, ticksPos);
			// With Shift, the old position becomes the anchor if there is no selection yet;
			// otherwise only the end moves.
			if ((iShiftAltCtrl & KMASK.Shift) != 0) {
				if (m_ticksSelEnd == -1) {
					m_ticksSelStart = ticksPrev;
				}
				m_ticksSelEnd = ticksPos;
			} else {
				// Without Shift, any selection is dropped.
				m_ticksSelEnd = -1;
			}
			MySetPosition(ticksPos, false);
			InvalidateSel();
		} // Reposition

		// the selection bar: the mouse-down starts the selection on the grid, moves extend it
		public void SelectionExtend(MouseButtons mb, int xMouse)
		{
			if (mb != MouseButtons.Left) {
				return;
			}
			// The x is clamped to the grid, so dragging past either edge selects up to that edge.
			xMouse = Math.Max(m_xLeftGrid, Math.Min(m_xRightGrid, xMouse));
			int ticks = m_pformRoll.Quantize1(TicksOfX(xMouse));
			// Only the first call of a press sets the anchor; MouseUp clears the flag.
			if (!m_fSelectionExtendOnStack) {
				m_fSelectionExtendOnStack = true;
				m_ticksSelStart = ticks;
				s_fNoSelectionHintNeeded = true;
			}
			m_ticksSelEnd = ticks;
			m_fSelectingRight = ticks >= m_ticksSelStart;
			InvalidateSel();
		} // SelectionExtend
		// the ticks at the right edge follow from the left edge and the grid
		public void SetScroll()
		{
			m_ticksRight = TicksOfX(m_xRightGrid);
			// Only the active view with its own scroll updates the scroll bar.
			if (m_fActiveView && m_fPosScrollViewIsLocal) {
				m_pformRoll.UpdatePosScrollView(PosMgr.PosScrollOfTicks(m_ticksLeft, m_dScrollFactor));
			}
		} // SetScroll
		public int TicksOfX(int x)
		{
			m_pformRoll.GetDurationGrid(ref m_durationGrid, ref m_iNoteDiv);
			// One square holds m_durationGrid*2/m_iNoteDiv ticks over m_widthSquare pixels; with
			// 240, 4 and 20, a point 50 px right of the grid edge is 300 ticks past m_ticksLeft.
			return m_ticksLeft + (int)((double)(x - m_xLeftGrid) * m_durationGrid * 2d / ((double)Math.Max(1, m_iNoteDiv) * m_widthSquare));
		} // TicksOfX

		// ticks of one grid square
		int TicksPerSquare()
		{
			m_pformRoll.GetDurationGrid(ref m_durationGrid, ref m_iNoteDiv);
			// With a grid of 240 and a division of 4, a square is 120 ticks; the result is never
			// below 1.
			return Math.Max(1, m_durationGrid * 2 / Math.Max(1, m_iNoteDiv));
		} // TicksPerSquare
		// a position off the view (or fForceTop) scrolls the view to start at it
		public void UpdatePos(int ticksPos, bool fForceTop)
		{
			// While this flag is set, position updates from elsewhere are ignored.
			if (m_fIgnoreUpdatePos) {
				return;
			}
			m_ticksPos = ticksPos;
			// A position off screen, or a forced one, scrolls the view so it starts at that
			// position's square.
			if (fForceTop || ticksPos < m_ticksLeft || ticksPos >= m_ticksRight) {
				m_ticksLeft = Math.Max(0, ticksPos - ticksPos % TicksPerSquare());
				SetScroll();
				InvalidateFrame();
			} else {
				// A position already in view only repaints the selection area.
				InvalidateSel();
			}
		} // UpdatePos
		public int XOfTicks(int ticks)
		{
			m_pformRoll.GetDurationGrid(ref m_durationGrid, ref m_iNoteDiv);
			// The inverse of TicksOfX: with 240, 4 and 20, a tick 300 past m_ticksLeft is 50 px
			// right of the grid edge.
			return m_xLeftGrid + (int)((double)(ticks - m_ticksLeft) * m_iNoteDiv * m_widthSquare / (m_durationGrid * 2d));
		} // XOfTicks
	}
}
