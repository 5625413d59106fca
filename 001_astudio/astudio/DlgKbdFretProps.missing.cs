using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgKbdFretProps
	{
		// The tunings string iString can take, from six semitones above the style's default down to
		// six below (index 6 the default, as ComboString_SelectedIndexChanged reads it), with the
		// string's tuning selected.
		public unsafe void FillStringTuneCombo(int iString)
		{
			ComboBox cb = m_rgComboString[iString];
			bool fIgnoreEvents = m_fIgnoreEvents;
			m_fIgnoreEvents = true;
			int iNoteDefault = GuitarTuning.StringTuneDefault(m_iStyle, iString);
			cb.Items.Clear();
			for (int i = 0; i <= 12; i++)
				UiCtrl.CtrlAddItem(cb, ChordUtil.NameOfNote1(iNoteDefault + 6 - i, 0, null, ChordUtil.NAMEFLAG_English | ChordUtil.NAMEFLAG_Octave), iNoteDefault + 6 - i);
			UiCtrl.SetListIndexOfItemData(cb, m_gtr.NoteOfFretString(0, iString));
			m_fIgnoreEvents = fIgnoreEvents;
		}
	}
}
