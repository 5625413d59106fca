using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class TrkRoll
	{
		// PC keys play the rows of the active view: a key assigned to a sound (LoopMgr key mappings) plays
		// that sound's row, other keys the rows as they play drums on the keyboard (PageMgr.MapKeyToDrum);
		// Ctrl and Alt keys are left to the menu shortcuts.
		public bool KeyEvent(int keyCode, int iShiftAltCtrl)
		{
			if ((iShiftAltCtrl & (KMASK.Ctrl | KMASK.Alt)) != 0 || m_iViewActive < 0 || m_iViewActive >= m_cView)
				return false;
			ViewRoll vr = m_rgView[m_iViewActive];
			int iInst = -1;
			int irgInst = LoopMgr.GetKeyToSndMappingOfKey(keyCode, iShiftAltCtrl & ~KMASK.KeyUp, ref iInst) ? vr.IrgInstOfInst(iInst) : -1;
			if (irgInst >= 0 && TrkUtil.TrackKind(vr.TrackIndex) == 0)
				irgInst = vr.CInst() - irgInst - 1;		// ViewRoll.KeyEvent counts a piano track's rows from the other end
			else if (irgInst < 0)
				irgInst = PageMgr.MapKeyToDrum(keyCode);
			if (irgInst < 0)
				return false;
			vr.KeyEvent(irgInst, (iShiftAltCtrl & KMASK.KeyUp) != 0);
			return true;
		}

		// Moves ticks back onto the grid when starts snap to it.
		public int Quantize1(int ticks)
		{
			if (!m_fSnapToGridStart || m_durationGrid <= 0)
				return ticks;
			return ticks - ticks % m_durationGrid;
		}

		// The piano roll takes the keys and the Edit items that its views' DispatchEdit handles (MDI.DispatchEdit).
		public void SetEditFocus()
		{
			long mask = MDI.EDMASK_Cut | MDI.EDMASK_Copy | MDI.EDMASK_PasteMix | MDI.EDMASK_PasteInsert |
				MDI.EDMASK_Delete | MDI.EDMASK_SelectAll | MDI.EDMASK_Undo | MDI.EDMASK_InsertMidiEvent | MDI.EDMASK_ReplaceWithLoop;
			g.MDI.SetFocusCutCopy(MDI.EDIT_FOCUS_Rhythm, mask, mask);
			PageMgr.SetKeyHandler(PageMgr.KEY_FOCUS_Rhythm);
		}

		// "Add Sounds...": the dialog adds rows (drums, loops, samples, riffs) to the active view
		// or sets a note track's range, starting from the view's range. Each tab left before OK
		// applies its rows too, so the roll is laid out again afterwards, as Edit Samples does.
		public void ShowAddSoundsDialog()
		{
			int iView = m_iViewActive;
			if (iView < 0 || iView >= m_cView || m_pdlgAddSound != null)
				return;
			ViewRoll vrActive = m_rgView[iView];
			int iNote1, cMidiNotes, cInstShow;
			vrActive.GetNoteRange(out iNote1, out cMidiNotes, out cInstShow);
			int cNonMidiNotesPrev = vrActive.CNonMidiNotes();

			m_pdlgAddSound = new DlgAddSound();
			try {
				m_pdlgAddSound.ShowDlg(MyITrackActive(), 4, iNote1, cMidiNotes, cInstShow);
			}
			finally {
				m_pdlgAddSound = null;
			}
			PromptScrollToTopForNewSounds(cNonMidiNotesPrev, vrActive);
			Layout();
		}
	}
}
