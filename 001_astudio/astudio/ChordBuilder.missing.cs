/*
 * Runs the chord builder form. AfterConstructed creates the per-voice note combos, lock boxes and
 * easy-view buttons, then restores settings from the registry; every handler depends on those
 * arrays. Next Chord builds a list of chords that fit the current kind, degree, key, note range
 * and locked notes, then steps through it. ShowChord copies the current chord into the combos and
 * the label that Insert writes into the track. m_fIgnoreEvents is set while controls are changed
 * in code, and m_fFetchFromCache false forces the list to be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ChordBuilder
	{
		// The key the key dialog returns for "Match Any Key" (the "none" data of ChordUtil.FillKeySigCombo).
		const int KEY_Any = -8;
		static string[] m_rgDegreeName = { "I", "II", "III", "IV", "V", "VI", "VII" };

		// Chords that meet the constraints; Next Chord steps through them until a constraint changes.
		List<Chord> m_rgChordCache = new List<Chord>();
		/// <summary>
		/// Index of the shown chord in m_rgChordCache; it wraps modulo the list's count.
		/// </summary>
		int m_iChordNext;

		public unsafe void AfterConstructed()
		{
			// Held set while the controls are filled and preset, and cleared just before the
			// single ConstraintsChanged call at the end.
			m_fIgnoreEvents = true;
			m_chord.NullChord();
			m_iKey = 0;
			m_rgComboNote = new ComboBox[MAX_NOTES];
			m_rgCheckLock = new CheckBox[MAX_NOTES];
			for (int i = 0; i < MAX_NOTES; i++)
			{
				// Voice 0 is the lowest note, so it sits in the bottom row.
				int iRow = MAX_NOTES - 1 - i;
				ComboBox combo = new ComboBox();
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				combo.Tag = i;
				combo.Location = MDI.ScalePoint(5, 15 + iRow * 23);
				combo.Size = MDI.ScaleSize(105, 21);
				// "(none)" carries item data -1. A lock on a combo showing it imposes nothing in
				// FitsConstraints.
				UiCtrl.CtrlAddItem(combo, "(none)", -1);
				for (int iNote = 0; iNote <= 127; iNote++)
					UiCtrl.CtrlAddItem(combo, ChordUtil.NameOfNote1(iNote, 0, null, ChordUtil.NAMEFLAG_English | ChordUtil.NAMEFLAG_Octave), iNote);
				combo.SelectedIndexChanged += new EventHandler(ComboNote_SelectedIndexChanged);
				CheckBox check = new CheckBox();
				check.Text = "Lock";
				check.Location = MDI.ScalePoint(115, 17 + iRow * 23);
				check.Size = MDI.ScaleSize(50, 17);
				// Hidden until ShowChord puts a note in this voice.
				check.Visible = false;
				check.CheckedChanged += new EventHandler(CheckLock_CheckedChanged);
				ToolTip1.SetToolTip(check, "Keep this note in the next chords generated.");
				m_rgComboNote[i] = combo;
				m_rgCheckLock[i] = check;
				FrameNotes.Controls.Add(combo);
				FrameNotes.Controls.Add(check);
			}
			m_rgCmdNote = new RadioButton[12];
			for (int i = 0; i < 12; i++)
			{
				RadioButton cmd = new RadioButton();
				cmd.Tag = i;
				// One button per pitch class, named from notes 60 to 71 with no octave; Tag 0..11
				// is the pitch class.
				cmd.Text = ChordUtil.NameOfNote1(60 + i, 0, null, ChordUtil.NAMEFLAG_English);
				cmd.CheckedChanged += new EventHandler(CmdNote_CheckedChanged);
				m_rgCmdNote[i] = cmd;
				FrameEasyNotes.Controls.Add(cmd);
			}
			m_rgCmdKind = new RadioButton[20];
			for (int i = 0; i < 20; i++)
			{
				RadioButton cmd = new RadioButton();
				cmd.Tag = i;
				// m_mpCmdToCi maps the button to a chord type. The type with an empty name is
				// shown as "M".
				cmd.Text = ChordUtil.IrgChordName(m_mpCmdToCi[i]);
				if (cmd.Text == "")
					cmd.Text = "M";
				ToolTip1.SetToolTip(cmd, ChordUtil.IrgChordNameLong(m_mpCmdToCi[i]));
				cmd.CheckedChanged += new EventHandler(CmdKind_CheckedChanged);
				m_rgCmdKind[i] = cmd;
				FrameEasyKind.Controls.Add(cmd);
			}
			for (int iKind = 0; iKind <= 9; iKind++)
				UiCtrl.CtrlAddItem(ComboKind, ChordUtil.ChordKindName(iKind), iKind);
			for (int iDegree = 0; iDegree <= 6; iDegree++)
				UiCtrl.CtrlAddItem(ComboDegree, m_rgDegreeName[iDegree], iDegree);
			// Starting at note 0 with a count of 128 lists every MIDI note, highest first.
			ChordUtil.FillNoteNames(ComboNoteMax, 0, 0, 0, 128);
			ChordUtil.FillNoteNames(ComboNoteMin, 0, 0, 0, 128);

			m_iChordKind = RegUtilAs.GetRegSettingLong(SZ_CHBKd, 0);
			m_iDegree = RegUtilAs.GetRegSettingLong(SZ_CHBD, 0);
			m_iNoteMax = RegUtilAs.GetRegSettingLong(SZ_CHBMx, 84);
			m_iNoteMin = RegUtilAs.GetRegSettingLong(SZ_CHBMn, 48);
			// Clamped because these values index m_rgCmdNote (12 entries) and m_rgCmdKind (20
			// entries) directly below.
			m_iCmdNote = (short)Math.Max(0, Math.Min(11, RegUtilAs.GetRegSettingLong(SZ_CHBcn, 0)));
			m_iCmdKind = (short)Math.Max(0, Math.Min(19, RegUtilAs.GetRegSettingLong(SZ_CHBck, 0)));
			UiCtrl.SetListIndexOfItemData(ComboKind, m_iChordKind);
			UiCtrl.SetListIndexOfItemData(ComboDegree, m_iDegree);
			UiCtrl.SetListIndexOfItemData(ComboNoteMax, m_iNoteMax);
			UiCtrl.SetListIndexOfItemData(ComboNoteMin, m_iNoteMin);
			m_rgCmdNote[m_iCmdNote].Checked = true;
			m_rgCmdKind[m_iCmdKind].Checked = true;
			UiCtrl.SetCheckBox(CheckMoreThan4NotesOK, m_iChordKind == 8 || m_iChordKind == 9);
			UiCtrl.SetCheckBox(CheckAdvanced, RegUtilAs.TestRegBit(225));
			SetKeyText();
			m_fIgnoreEvents = false;
			ConstraintsChanged();
		}

		void SetKeyText()
		{
			CmdKey.Text = m_iKey == KEY_Any ? "Any Key" : ChordUtil.NameOfKey(m_iKey, true);
		}

		// Inserts the notes shown at the song position, with the composer's note length and
		// volume, and in the easy view the chord's label when Insert Label is set.
		public void CmdInsert_Click(object sender, System.EventArgs e)
		{
			ITrack trk = m_trk;
			if (trk == null)
				return;
			int[] rgNotes = new int[6];
			int cNotes = FillArrayWithNotes(rgNotes);
			if (cNotes == 0)
				return;
			TrkCompose compose = TrkCompose.Active();
			int ticks = PosMgr.GetPosTicks();
			// Without an active composer, notes are a quarter note long at volume 64.
			int ticksDur = compose != null ? compose.NoteDuration(-1) : SeqMgr.TicksPerQNote();
			int iVol = compose != null ? PageMgr.Vol127OfVolUser(compose.GetNoteVol()) : 64;
			for (int i = 0; i < cNotes; i++)
				TrkUtil.NoteInsertChan(trk, rgNotes[i], ticks, ticksDur, iVol, -1, 0);
			if (CheckInsertLabel.Visible && UiCtrl.TestCheckBox(CheckInsertLabel) && !string.IsNullOrEmpty(m_strLabelCur))
				TrkUtil.InsertChordLabel(trk, ticks, m_strLabelCur);
			g.Core.FileContentChanged();
		}

		public unsafe void CmdKey_Click(object sender, System.EventArgs e)
		{
			int iKey = m_iKey;
			// The dialog writes the chosen key through the pointer and may return KEY_Any. An
			// unchanged key leaves the cache as it is.
			ChordUtil.ShowKeySigDialog(&iKey, CmdKey.PointToScreen(new Point(0, CmdKey.Height)), ChordUtil.DLGKEY_MatchAnyKey);
			if (iKey == m_iKey)
				return;
			m_iKey = iKey;
			SetKeyText();
			ConstraintsChanged();
		}

		// Shows the next chord that meets the constraints; after a constraint changed
		// (m_fFetchFromCache false) the list of such chords is built anew and the first is shown.
		public unsafe void CmdNextChord_Click(object sender, System.EventArgs e)
		{
			if (m_rgComboNote == null)
				return;
			// Example of the step: with 3 cached chords and index 2, the next index is (2 + 1) % 3
			// = 0.
			if (!m_fFetchFromCache || m_rgChordCache.Count == 0)
			{
				FillChordCache();
				m_iChordNext = 0;
				m_fFetchFromCache = true;
			}
			else
				m_iChordNext = (m_iChordNext + 1) % m_rgChordCache.Count;
			// No fitting chord gives a null chord; ShowChord then clears the combos and hides Play
			// and Insert.
			if (m_rgChordCache.Count == 0)
				m_chord.NullChord();
			else
				m_chord = m_rgChordCache[m_iChordNext];
			ShowChord();
		}

		unsafe void FillChordCache()
		{
			m_rgChordCache.Clear();
			int iKind, iKeyFirst, iKeyLast, iDegree, iNoteMin = m_iNoteMin, iNoteMax = m_iNoteMax, flags = 0;
			bool fAdvanced = UiCtrl.TestCheckBox(CheckAdvanced);
			// Easy view: the note and kind buttons give kind, key, degree, lowest note and flags.
			// Only that one key is tried, with no upper note limit.
			if (!fAdvanced)
			{
				int iKey;
				MapEasyNoteKindToKindKeyDegree(&iKind, &iKey, &iDegree, &iNoteMin, &flags);
				iKeyFirst = iKeyLast = iKey;
				iNoteMax = 127;
			}
			else
			{
				iKind = m_iChordKind;
				iDegree = m_iDegree;
				iKeyFirst = iKeyLast = m_iKey;
				// Any Key tries every key from -7 to 7, 15 in all.
				if (m_iKey == KEY_Any)
				{
					iKeyFirst = -7;
					iKeyLast = 7;
				}
				if (UiCtrl.TestCheckBox(CheckMoreThan4NotesOK))
					flags |= Chord.BIT_MoreThan4NotesOK;
			}
			bool fOpen = fAdvanced && UiCtrl.TestCheckBox(CheckOpenPosition);
			// Every key, octave 0..7 and inversion 0..4 is tried; for Any Key that is 15 × 8 × 5 =
			// 600 candidates.
			for (int iKey = iKeyFirst; iKey <= iKeyLast; iKey++)
			{
				for (int iOctave = 0; iOctave <= 7; iOctave++)
				{
					for (int inversion = 0; inversion <= 4; inversion++)
					{
						Chord chord = new Chord(iKind, iDegree, iKey, iOctave, inversion, flags);
						if (fOpen)
							chord.OpenPosition(iNoteMin, iNoteMax);
						if (!FitsConstraints(chord, iNoteMin, iNoteMax, fAdvanced))
							continue;
						// Different key, octave or inversion values can give the same chord. Only
						// the first one found is kept, so Next Chord never repeats a chord.
						bool fDup = false;
						foreach (Chord chordT in m_rgChordCache)
							fDup = fDup || chordT.IsEqualTo(chord);
						if (!fDup)
							m_rgChordCache.Add(chord);
					}
				}
			}
		}

		// All notes lie in iNoteMin..iNoteMax and every locked note is one of them.
		bool FitsConstraints(Chord chord, int iNoteMin, int iNoteMax, bool fAdvanced)
		{
			int cNotes = 0;
			for (int i = 0; i <= 5; i++)
			{
				int iNote = chord.NoteOfChord(i);
				if (iNote < 0)
					continue;
				if (iNote < iNoteMin || iNote > iNoteMax)
					return false;
				cNotes++;
			}
			if (cNotes == 0)
				return false;
			// Locks count only in the advanced view, and only for visible, checked boxes whose
			// combo holds a real note.
			for (int i = 0; fAdvanced && i < MAX_NOTES; i++)
			{
				if (!m_rgCheckLock[i].Visible || !UiCtrl.TestCheckBox(m_rgCheckLock[i]))
					continue;
				int iNoteLocked = UiCtrl.ItemDataOfSelectedIndex(m_rgComboNote[i]);
				bool fFound = false;
				for (int j = 0; j <= 5 && !fFound; j++)
					fFound = chord.NoteOfChord(j) == iNoteLocked;
				if (iNoteLocked >= 0 && !fFound)
					return false;
			}
			return true;
		}

		// Puts the chord's notes in the note combos, and its name in m_strLabelCur.
		unsafe void ShowChord()
		{
			// The previous value is restored afterwards, so a call made while events are already
			// ignored leaves them ignored.
			bool fIgnore = m_fIgnoreEvents;
			m_fIgnoreEvents = true;
			bool fNull = m_chord.IsNull();
			for (int i = 0; i < MAX_NOTES; i++)
			{
				int iNote = fNull ? -1 : m_chord.NoteOfChord(i);
				// Without a chord the locked notes stay as the user set them.
				if (fNull && UiCtrl.TestCheckBox(m_rgCheckLock[i]))
					continue;
				UiCtrl.SetListIndexOfItemData(m_rgComboNote[i], iNote);
				// A voice's lock box appears only when that voice has a note.
				m_rgCheckLock[i].Visible = iNote >= 0;
			}
			m_fIgnoreEvents = fIgnore;
			m_strLabelCur = "";
			if (!fNull)
			{
				int iKey = m_chord.KeyOfChord();
				int iRoot = m_chord.NoteOfChordKind(0);
				// The root is reduced to a pitch class even when negative (for example -1 gives
				// 11, named from note 71). It is spelled in the chord's key with no octave, then
				// the chord-type suffix is appended.
				m_strLabelCur = ChordUtil.NameOfNote1(60 + (iRoot % 12 + 12) % 12, iKey, null, ChordUtil.NAMEFLAG_English) +
					ChordUtil.IrgChordName(ChordUtil.CiOfKindDegree(m_chord.KindOfChord(), m_chord.DegreeOfChord()));
			}
			// The frame title shows the current chord's name when there is one.
			FrameNotes.Text = fNull ? "Notes in Chord" : "Notes in Chord: " + m_strLabelCur;
			CmdPlay.Visible = !fNull;
			CmdInsert.Visible = !fNull;
		}

		// flags 2 shows the builder in its tab page, 64 hides it.
		public void ShowHideInContainer(int flags, System.Windows.Forms.TabPage ctrlContainer)
		{
			// Both bits can be set together. For example flags 66 shows the builder and then hides
			// it, leaving m_pformActive cleared if it pointed here.
			if ((flags & 2) != 0)
			{
				Location = new Point(0, 0);
				Visible = true;
				m_pformActive = this;
			}
			if ((flags & 64) != 0)
			{
				Visible = false;
				if (m_pformActive == this)
					m_pformActive = null;
			}
		}
	}
}
