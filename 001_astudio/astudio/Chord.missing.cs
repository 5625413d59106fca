using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial struct Chord
	{
		// Kind in bits 16-19 (see the constructor's layout).
		public int KindOfChord()
		{
			return (m_chord >> 16) & 15;
		}

		// Moves each sounding voice i by octaves into rgVoiceLowNote[i]..rgVoiceHighNote[i].
		public void LimitVoices(int[] rgVoiceLowNote, int[] rgVoiceHighNote)
		{
			int[] rgNotes = new int[6];
			for (int i = 0; i <= 5; i++)
				rgNotes[i] = NoteOfChord(i);
			for (int i = 0; i <= 5 && i < rgVoiceLowNote.Length && i < rgVoiceHighNote.Length; i++)
			{
				int iNote = rgNotes[i];
				if (iNote < 0)
					continue;
				while (iNote < rgVoiceLowNote[i] && MoveNoteByOctave(iNote, 1))
					iNote += 12;
				while (iNote > rgVoiceHighNote[i] && MoveNoteByOctave(iNote, -1))
					iNote -= 12;
			}
		}

		// Spreads a close chord: the second voice from the bottom goes an octave up when that
		// stays at or below iNoteMax, else the second from the top an octave down when that stays
		// at or above iNoteMin.
		public void OpenPosition(int iNoteMin, int iNoteMax)
		{
			int cNotes = 0;
			while (cNotes <= 5 && NoteOfChord(cNotes) >= 0)
				cNotes++;
			if (cNotes < 3)
				return;
			int iNote = NoteOfChord(1);
			if (iNote + 12 <= iNoteMax && MoveNoteByOctave(iNote, 1))
				return;
			iNote = NoteOfChord(cNotes - 2);
			if (iNote - 12 >= iNoteMin)
				MoveNoteByOctave(iNote, -1);
		}

		// Moves the sounding note iNote one octave up (dOctave 1) or down (-1) in the octave mask,
		// if that octave bit exists and is free.
		bool MoveNoteByOctave(int iNote, int dOctave)
		{
			for (int iTone = 0; iTone <= 5; iTone++)
			{
				int iNoteKind = NoteOfChordKind(iTone);
				if (iNoteKind < 0)
					continue;
				int d = iNote - iNoteKind - OctaveOfChord() * 12;
				if (d < 0 || d % 12 != 0 || d / 12 > 3)
					continue;
				int iBit = iTone * 4 + d / 12;
				int iBitNew = iBit + dOctave;
				if ((m_octaveMask & (1 << iBit)) == 0 || d / 12 + dOctave < 0 || d / 12 + dOctave > 3 || (m_octaveMask & (1 << iBitNew)) != 0)
					continue;
				m_octaveMask = m_octaveMask & ~(1 << iBit) | (1 << iBitNew);
				m_rgNotesInChord = 0;
				return true;
			}
			return false;
		}
	}
}
