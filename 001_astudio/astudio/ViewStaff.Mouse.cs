using System;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
{
	public partial class ViewStaff : IAddins.IViewStaffPrint
	{
		int m_iNotePitchDragNew = -1;	// the pitch a note is being dragged to

		// left: the caret (or, with Shift, the selection end) goes to the mouse, and a note under it
		// may be dragged to another pitch; on the selected decoration it starts moving or sizing
		// it; right: the note menu of the note under the mouse, or else of the selection it is in
		public unsafe void MouseDown(MouseEventArgs e)
		{
			if (m_pform == null || m_pformTrkStaff == null || RecPlay.IsPlayingOrRecording()) {
				return;
			}
			float x = XViewOfZoom(e.X);
			float y = YViewOfZoom(e.Y);
			m_xvMouseDown = x;
			m_yvMouseDown = y;
			m_buttonsDown |= (int)e.Button;
			m_inaPitchDrag = -1;
			m_iNotePitchDragNew = -1;
			if (DecorSelected()) {
				m_iSizingMouseDown = DecorSizing(e);
				if (m_iSizingMouseDown != 0) {
					return;
				}
				SelectionClear();
			}
			bool fLyricOnly;
			int ina = INoteAttrOfXY(x, y, &fLyricOnly);
			if (e.Button == MouseButtons.Right) {
				if (ina >= 0) {
					NoteAttrMenuBuildAndDispatch(ina, fLyricOnly, e.Location);
				} else if (InSelectedRange(x, y)) {
					NoteAttrMenuBuildAndDispatch(-1, false, e.Location);
				}
				return;
			}
			if (e.Button != MouseButtons.Left) {
				return;
			}
			if ((Control.ModifierKeys & Keys.Shift) != 0) {
				SelectionExtend1(x, y, true);
				return;
			}
			SelectionHilite(false);
			ResetSelEnd();
			if (ina >= 0 && !fLyricOnly && m_rgNoteAttr[ina].iNote <= 128) {
				m_inaPitchDrag = ina;
			}
			SelectionExtend1(x, y, false);
		}

		// shows the song position under the mouse; with the left button down it drags the pitch of
		// the note pressed on, or extends the selection
		public void MouseMove(MouseEventArgs e)
		{
			if (m_pform == null || m_pformTrkStaff == null) {
				return;
			}
			float x = XViewOfZoom(e.X);
			float y = YViewOfZoom(e.Y);
			g.Core.MousePosTicks(m_stShared.TicksOfXv((int)x));
			if ((e.Button & MouseButtons.Left) == 0 || RecPlay.IsPlayingOrRecording() || m_iSizingMouseDown != 0) {
				return;
			}
			if (m_inaPitchDrag != -1) {
				int iNoteRawOrig = 0;
				if (PitchDragEv(ref iNoteRawOrig) != null) {
					int iStaff = MyIStaffOfY(y);
					if (iStaff >= m_iStaffLowNote && iStaff <= m_iStaffHighNote) {
						int iNote = ChordUtil.NoteOfIStaff(iStaff, m_iKey);
						if (iNote != m_iNotePitchDragNew && iNote != iNoteRawOrig) {
							PitchDragHiliteOff();
							PitchDragHiliteOnNote(m_rgNoteAttr[m_inaPitchDrag].xvNotehead, iNote);
							m_iNotePitchDragNew = iNote;
						}
					}
					return;
				}
			}
			SelectionExtend(e);
		}

		// a double click on a note opens its properties
		public unsafe void DblClick()
		{
			bool fLyricOnly;
			int ina = INoteAttrOfXY(m_xvMouseDown, m_yvMouseDown, &fLyricOnly);
			if (ina >= 0 && !fLyricOnly && m_rgNoteAttr[ina].iNote <= 128) {
				ShowNoteProperties(ina);
			}
		}

		// the head (and accidental) of iNote drawn at xv where it would sit on the staff
		public unsafe void PitchDragHiliteOnNote(float xv, int iNote)
		{
			short iDegree = 0;
			short accidental = 0;
			int iStaff = ChordUtil.IStaffOfNote(iNote, m_iKey, &iDegree, &accidental);
			if (iStaff < m_iStaffLowNote || iStaff > m_iStaffHighNote) {
				return;
			}
			float yv = YMyStaff1(iStaff, 0);
			if (yv != -10000f) {
				PitchDragHiliteOn(xv, yv, accidental);
			}
		}

		// the note dragged to another pitch gets it; false when no pitch was dragged
		public bool PitchDragMouseUp(float xv)
		{
			int iNoteNew = m_iNotePitchDragNew;
			m_iNotePitchDragNew = -1;
			PitchDragHiliteOff();
			if (m_inaPitchDrag == -1 || iNoteNew < 0) {
				return false;
			}
			int iNoteRawOrig = 0;
			MidiEvent ev = PitchDragEv(ref iNoteRawOrig);
			m_inaPitchDrag = -1;
			if (ev == null || iNoteNew == iNoteRawOrig || PageMgr.WarnLockedScore()) {
				return false;
			}
			if (m_percMap != null) {
				iNoteNew = m_percMap.MidiNoteOfDrum(m_percMap.DrumOfStaffNote(iNoteNew));
				if (iNoteNew < 0) {
					return true;
				}
			}
			int hr;
			MyCaptureUndo("Drag note's pitch");
			MidiEvent evOff = TrkUtil.EvMatchingNoteOff(ev);
			ev.SetP1(out hr, (short)iNoteNew);
			if (evOff != null) {
				evOff.SetP1(out hr, (short)iNoteNew);
			}
			SynthMgr.PlayNote(iNoteNew, Math.Max(0, TrkUtil.TrackChan1(m_trk)), m_iTrackSave, TrkUtil.NoteVol(ev), 450);
			g.Core.FileContentChanged();
			return true;
		}

		// Left/Right go to the previous/next note, Home/End to the start/end of the track; with
		// Shift the selection end moves instead of the caret
		public void SelectionExtendKeys(int keyCode, int iShiftAltCtrl)
		{
			if (m_pformTrkStaff == null || m_trk == null) {
				return;
			}
			bool fShift = (iShiftAltCtrl & KMASK.Shift) != 0;
			int ticksFrom = (fShift && m_ticksSelEnd != -1) ? m_ticksSelEnd : m_ticksSelStart;
			int ticks;
			int ina;
			switch (keyCode) {
			case (int)Keys.Right:
				ina = INoteAttrOfTicksLow(ticksFrom + 1);
				while (ina < m_cNoteAttrSorted && (m_rgNoteAttr[ina].iMeasureKind != 0 || m_rgNoteAttr[ina].ticksQ <= ticksFrom)) {
					ina++;
				}
				ticks = ina < m_cNoteAttrSorted ? m_rgNoteAttr[ina].ticksQ : Math.Max(ticksFrom, m_ticksEndOfTrack);
				break;
			case (int)Keys.Left:
				ina = INoteAttrOfTicksHigh(ticksFrom - 1, false);
				while (ina >= 0 && m_rgNoteAttr[ina].iMeasureKind != 0) {
					ina--;
				}
				ticks = ina >= 0 ? m_rgNoteAttr[ina].ticksQ : 0;
				break;
			case (int)Keys.Home:
				ticks = 0;
				break;
			case (int)Keys.End:
				ticks = TrkUtil.TrackDur1(m_trk);
				break;
			default:
				return;
			}
			SelectionHilite(false);
			if (fShift) {
				if (m_ticksSelEnd == -1) {
					UnquantizedRangeOf(m_ticksSelStart, ref m_ticksSelStartRawMin, ref m_ticksSelStartRawMax);
				}
				m_ticksSelEnd = ticks;
				UnquantizedRangeOf(ticks, ref m_ticksSelEndRawMin, ref m_ticksSelEndRawMax);
				m_yvSelTop = 5f;
				m_yvSelBottom = m_yvHeight - 5f;
				PosMgr.SetPosTicks(ticks);
			} else {
				ResetSelEnd();
				PosMgr.SetPosTicks(ticks);
				SetInsertionPoint(ticks);
				ShowInsertionPoint(ticks);
			}
			SelectionHilite(true);
			UpdateNotePropsSelection(false);
		}

		// the selection, or else the note (chord) or rest after the caret (or before it): in insert
		// mode its time goes too
		public void DeleteNoteOrRestAtCursor(bool fDeleteAfterCursor)
		{
			if (m_trk == null || PageMgr.WarnLockedScore()) {
				return;
			}
			EnsureSelEndAfterStart();
			bool fDeleteTime = !RegUtilAs.TestRegBit(226);
			int ticksLow;
			int ticksHigh;
			if (m_ticksSelEnd != -1 && m_ticksSelEnd != m_ticksSelStart) {
				ticksLow = m_ticksSelStart;
				ticksHigh = m_ticksSelEnd;
			} else {
				int ticks = m_ticksSelStart;
				int ina = fDeleteAfterCursor ? INoteAttrOfTicksLow(ticks) : INoteAttrOfTicksHigh(ticks - 1, false);
				while (ina >= 0 && ina < m_cNoteAttrSorted && m_rgNoteAttr[ina].iMeasureKind != 0) {
					ina += fDeleteAfterCursor ? 1 : -1;
				}
				if (ina < 0 || ina >= m_cNoteAttrSorted) {
					PageMgr.ErrSound();
					return;
				}
				ticksLow = Math.Min(m_rgNoteAttr[ina].ticksQ, m_rgNoteAttr[ina].ticksNoteRaw);
				ticksHigh = -1;
				for (int inaNext = ina + 1; inaNext < m_cNoteAttrSorted && ticksHigh == -1; inaNext++) {
					if (m_rgNoteAttr[inaNext].iMeasureKind == 0 && m_rgNoteAttr[inaNext].ticksQ > m_rgNoteAttr[ina].ticksQ) {
						ticksHigh = m_rgNoteAttr[inaNext].ticksQ;
					}
				}
				if (ticksHigh == -1) {
					ticksHigh = Math.Max(m_rgNoteAttr[ina].ticksQ + Math.Max(1, m_rgNoteAttr[ina].ticksDurQ), TrkUtil.TrackDur1(m_trk));
				}
				if (!fDeleteAfterCursor && ticks > ticksLow) {
					ticksHigh = Math.Min(ticksHigh, ticks);
				}
			}
			MyCaptureUndo("Delete");
			SelectionHilite(false);
			DeleteNotes(ticksLow, ticksHigh, fDeleteTime);
			ResetSelEnd();
			PosMgr.SetPosTicks(ticksLow);
			g.Core.FileContentChanged();
		}
	}
}
