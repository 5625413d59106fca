using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgAddSound
	{
		// Applies tab iTab to the roll's active view: the notes tab of a note track sets its note
		// range (a wrong number sets fCancel); a list tab adds the checked items as rows and removes
		// the unchecked ones. True when the view changed.
		public unsafe bool ApplyChanges(int iTab, ref bool fCancel)
		{
			TrkRoll roll = TrkRoll.Active();
			if (roll == null)
				return false;
			if (iTab == TAB_MidiNotes && m_trkkind != 1)
			{
				int cMidiNotes = (int) UiPrompt.ValidNumber(TextNumNotesToScroll.Text, 1, 128);
				int cInstShow = (cMidiNotes < 1) ? 0 : (int) UiPrompt.ValidNumber(TextNumNotesToShow.Text, 1, 128);
				if (cInstShow < 1)
				{
					fCancel = true;
					return false;
				}
				int iNote1 = UiCtrl.ItemDataOfSelectedIndex(ComboLowestNote);
				if (iNote1 == m_iNote1 && cMidiNotes == m_cMidiNotes && cInstShow == m_cInstShow)
					return false;
				m_iNote1 = iNote1;
				m_cMidiNotes = cMidiNotes;
				m_cInstShow = cInstShow;
				roll.SetNoteRange(iNote1, cMidiNotes, cInstShow);
				return true;
			}
			int iInstBase = iTab == TAB_Loops ? LoopMgr.IINST_BASE_LOOP : iTab == TAB_Samples ? LoopMgr.IINST_BASE_SAMPLE
				: iTab == TAB_Riffs ? LoopMgr.IINST_BASE_RIFF : LoopMgr.IINST_BASE_MIDI;
			bool fChangedAny = false;
			for (int i = 0; i < ProgList.Items.Count; i++)
			{
				int iItem = UiCtrl.ItemDataOfIndex(ProgList, i);
				bool fAdd = UiCtrl.IsItemSelected(ProgList, i);
				if (iItem >= 0 && fAdd != roll.IsInstVisibleInActiveView(iItem + iInstBase))
				{
					bool fChanged = false;
					roll.AddInstToActiveView(iItem + iInstBase, fAdd, &fChanged);
					fChangedAny |= fChanged;
				}
			}
			return fChangedAny;
		}
	}
}
