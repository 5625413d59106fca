/*
 * Supports dragging a note's pitch. PitchDragEv resolves m_inaPitchDrag to its track event and
 * checks its staff position, cancelling the drag by setting it to −1 when there is no event or the
 * position is out of range. PitchDragHiliteOn draws the preview notehead and accidental, keeping
 * the data needed to restore the screen and the last drawn position.
 */
using System.Windows.Forms;
using AsNative;
using asUiCtrls;

namespace astudio
{
	public partial class ViewStaff : IAddins.IViewStaffPrint
    {
		/// <summary>
		/// Returns the dragged note's event, or null, in which case m_inaPitchDrag is −1.
		/// iNoteRawOrig receives the event's MIDI note before any percussion mapping.
		/// </summary>
		private MidiEvent PitchDragEv(ref int iNoteRawOrig)
		{
			int iNoteA;
			int iNote;
			int iNoteStaff;
			int ina;
			int iEv;
			MidiEvent evSound = null;

			ina = (int)(this.m_inaPitchDrag);
			if (ina != -1)
			{
				iEv = (int)(this.m_rgNoteAttr[ina].iTrkEv);
				if (iEv != -1)
				{
					ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(this.m_trk, iEv, ref evSound));
				}
				if (evSound == null)
				{
					this.m_inaPitchDrag = -1;
				}
				else
				{
					int nv;
					nv = TrkUtil.NoteOfEvent(evSound);
					iNoteRawOrig = nv;
					iNoteA = nv;

					iNote = iNoteA;
					// The percussion map turns the MIDI note into a staff note. A negative result
					// falls back to note 60.
					if (this.m_percMap != null)
					{
						byte bFUnmapPerc = 0;

						iNote = this.m_percMap.StaffNoteOfMidiNote(iNoteA, ref bFUnmapPerc);
						if (iNote < 0)
						{
							iNote = 60;
						}
					}

					iNoteStaff = ChordUtil.IStaffOfNote(iNote, this.m_iKey);

					ina = (int)(this.m_inaPitchDrag);
					NOTEATTR[] rgNote;
					rgNote = this.m_rgNoteAttr;
					// Adds the note's stored difference between its shifted and plain staff
					// positions. A result outside m_iStaffLowNote..m_iStaffHighNote cancels the
					// drag.
					iNoteStaff = rgNote[ina].iStaffOShifted - rgNote[ina].iStaff + iNoteStaff;
					if (iNoteStaff < this.m_iStaffLowNote || iNoteStaff > this.m_iStaffHighNote)
					{
						evSound = null;
						this.m_inaPitchDrag = -1;
					}
				}
			}
			return (evSound);
		}
		/// <summary>
		/// Draws with screen capture so the pixels under the images can be restored later. The
		/// accidental goes 10 pixels left of the notehead.
		/// </summary>
		private void PitchDragHiliteOn(float xv, float yv, int accidental)
		{
			float xj;
			float yj;
			xj = (float)((double)this.m_rcView.Left + this.m_zoomX * xv);
			yj = (float)((double)this.m_rcView.Top + this.m_zoomY * yv);
			this.m_imgPitchDragRestore = MyImageDraw1(IMGF.DQNoteNS, xj, yj, (float)1.0, true);
			if (accidental != 0)
			{
				this.m_imgPitchDragRestoreAcc = MyImageDraw1(ImgOfAccidental(accidental), xj - (float)10.0, yj, (float)1.0, true);
			}
			this.m_xvPitchDragPrev = xv;
			this.m_yvPitchDragPrev = yv;
			this.m_accidentalPitchDragPrev = accidental;
		}
	}
}
