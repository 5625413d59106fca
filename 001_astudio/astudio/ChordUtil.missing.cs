using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ChordUtil
	{
		// cNotes note names from iNoteFirst, highest first (a full list's index is 127 - note, as
		// DlgAddSound and MidiRoute select), spelled in iKey, each with its note as item data.
		public static unsafe void FillNoteNames(System.Windows.Forms.ComboBox cb, int iKey, int flags, int iNoteFirst, int cNotes)
		{
			cb.Items.Clear();
			for (int iNote = Math.Min(127, iNoteFirst + cNotes - 1); iNote >= iNoteFirst; --iNote)
				UiCtrl.CtrlAddItem(cb, NameOfNote1(iNote, iKey, null, flags | NAMEFLAG_English | NAMEFLAG_Octave), iNote);
		}
		// Labels the notes AddChordLabelsSel collected at ticks (those that start there, or those
		// of the measure) with the chord they make: a root among them with the intervals of a type
		// of m_rgChordIntervals (the fullest types first; a 9th needs its 9th too), FindInterval
		// matching only notes of the root's duration. With FCHORD_IndividualNoteChordLabels a
		// single note (in any octaves) is labelled with its name; with FCHORD_NameAsIfKeyOfC names
		// are spelled in C major, else in the track's key there. evPreserve is the caller's place
		// in the track, kept across the change.
		public static unsafe void FindChords(ITrack trk, int[] rgiNote, int[] rgNoteDuration, int cNotes, int ticks, int flagsLabel, ref MidiEvent evPreserve)
		{
			if (cNotes <= 0)
				return;
			int iKey = (flagsLabel & FCHORD_NameAsIfKeyOfC) != 0 ? 0 : TrkUtil.TrackKey1(trk, ticks);
			string strLabel = null;
			for (int ci = 0; ci <= CI_MAX && strLabel == null; ci++)
			{
				for (int irgRoot = 0; irgRoot < cNotes; irgRoot++)
				{
					if (FindInterval(rgiNote, rgNoteDuration, cNotes, irgRoot, m_rgChordIntervals[ci].i1)
						&& FindInterval(rgiNote, rgNoteDuration, cNotes, irgRoot, m_rgChordIntervals[ci].i2)
						&& FindInterval(rgiNote, rgNoteDuration, cNotes, irgRoot, m_rgChordIntervals[ci].i3)
						&& (ci > CI_HighestWith5Notes || FindInterval(rgiNote, rgNoteDuration, cNotes, irgRoot, 14)))
					{
						strLabel = NameOfNote(rgiNote[irgRoot], iKey, null) + IrgChordName(ci);
						break;
					}
				}
			}
			if (strLabel == null && (flagsLabel & FCHORD_IndividualNoteChordLabels) != 0)
			{
				int irg = 1;
				while (irg < cNotes && rgiNote[irg] % 12 == rgiNote[0] % 12)
					irg++;
				if (irg == cNotes)
					strLabel = NameOfNote(rgiNote[0], iKey, null);
			}
			if (strLabel != null)
				InsertChordSymbol(trk, ticks, strLabel, ref evPreserve);
		}

		// The chord Harmonize1 starts from: of the triads of the key (with CHORDHARM_Include7ths
		// its 7th chords too) that hold the soprano note, the one whose voices move least from
		// chordPrev's (with no previous chord the first of I, V, IV, vi, ii, iii, vii), its other
		// tones in close position below the soprano and, for a triad, its root an octave below
		// them. A note out of the key is harmonized in the nearest key (by sharps and flats) that
		// holds it. A null chord when there is none.
		public static unsafe Chord HarmonizeOld(int iNoteSoprano, Chord chordPrev, int flags, int iKey)
		{
			int[] rgDegree = { 0, 4, 3, 5, 1, 2, 6 };
			Chord chordBest = new Chord();
			chordBest.NullChord();
			int mode, root;
			ModeRootOfKey(iKey, &mode, &root);
			int iKeyChord = -100;
			for (int d = 0; d <= 14 && iKeyChord == -100; d++)
			{
				int rootT = root + ((d & 1) != 0 ? (d + 1) / 2 : -d / 2);
				int iKeyT = KeyOfModeRoot(mode, rootT);
				if (rootT >= 0 && rootT <= 14 && iKeyT <= 24 && IsNoteInKey(iNoteSoprano, iKeyT))
					iKeyChord = iKeyT;
			}
			if (iKeyChord == -100 || iNoteSoprano < 24 || iNoteSoprano > 127)
				return chordBest;
			int[] rgNotePrev = new int[6];
			int cNotesPrev = 0;
			while (cNotesPrev < 6 && (rgNotePrev[cNotesPrev] = chordPrev.NoteOfChord(cNotesPrev)) >= 0)
				cNotesPrev++;
			int costBest = int.MaxValue;
			for (int iKind = 0; iKind <= 2; iKind += 2)
			{
				if (iKind == 2 && (flags & CHORDHARM_Include7ths) == 0)
					break;
				int cTones = iKind == 2 ? 4 : 3;
				for (int irgDegree = 0; irgDegree < rgDegree.Length; irgDegree++)
				{
					Chord chord = new Chord(iKind, rgDegree[irgDegree], iKeyChord, 0, 0, 0);
					int iNoteRoot = chord.NoteOfChordKind(0);
					List<int> rgNotes = new List<int>();
					rgNotes.Add(iNoteSoprano);
					bool fHasSoprano = false;
					for (int iTone = 0; iTone < cTones; iTone++)
					{
						int dNote = ((iNoteSoprano - chord.NoteOfChordKind(iTone)) % 12 + 12) % 12;
						if (dNote == 0)
							fHasSoprano = true;
						else
							rgNotes.Add(iNoteSoprano - dNote);
					}
					if (!fHasSoprano)
						continue;
					rgNotes.Sort();
					if (cTones == 3)
						rgNotes.Insert(0, rgNotes[0] - 1 - ((rgNotes[0] - 1 - iNoteRoot) % 12 + 12) % 12);
					int iOctave = (rgNotes[0] - iNoteRoot) / 12;
					if (rgNotes[0] < 0 || rgNotes[0] < iNoteRoot || iOctave > 7)
						continue;
					chord.SetOctave(iOctave);
					chord.RemoveAllNotes();
					bool fOk = true;
					foreach (int iNote in rgNotes)
						fOk = fOk && chord.AddNote(iNote, false);
					for (int i = 0; fOk && i < 6; i++)
						fOk = chord.NoteOfChord(i) == (i < rgNotes.Count ? rgNotes[i] : -1);
					if (!fOk)
						continue;
					int cost = irgDegree + iKind;
					if (cNotesPrev > 0)
					{
						cost = 0;
						for (int i = 0; i < rgNotes.Count; i++)
							cost += Math.Abs(rgNotes[i] - rgNotePrev[Math.Min(i, cNotesPrev - 1)]);
					}
					if (cost < costBest)
					{
						costBest = cost;
						chordBest = chord;
					}
				}
			}
			return chordBest;
		}
		public static unsafe int IStaffOfNote(int iNote, int iKey)
		{
			short iDegree, accidental;
			return IStaffOfNote(iNote, iKey, &iDegree, &accidental);
		}
		// The key's tonic as it is spelled in the key, e.g. "Eb", with the mode when fWithMode.
		public static unsafe string NameOfKey(int iKey, bool fWithMode)
		{
			int mode, root;
			ModeRootOfKey(iKey, &mode, &root);
			int iNoteTonic = m_rgiNoteFlatNaturalSharp[m_rgiNoteFlatNaturalSharpOfMode[mode] + root];
			string str = NameOfNote1(60 + (iNoteTonic + 12) % 12, KeyOfModeRoot(mode, root), null, NAMEFLAG_English);
			return fWithMode ? str + " " + m_rgModeName[mode] : str;
		}
		// The note's letter as the staff of iKey writes it (IStaffOfNote), its sharps or flats, and
		// with NAMEFLAG_Octave its octave (60 is C4; NAMEFLAG_OctaveC: on C only).
		public static unsafe string NameOfNote1(int iNote, int iKey, short* accidental, int flags)
		{
			short iDegree, acc;
			int iStaff = IStaffOfNote(iNote, iKey, &iDegree, &acc);
			if (accidental != null)
				*accidental = acc;
			if (iStaff < 0)
				return "";
			int iNatural = (iStaff / 7) * 12 + s_rgNoteOfLetter[iStaff % 7];
			int dNote = iNote - iNatural;
			if ((flags & NAMEFLAG_SharpNeverFlat) != 0 && dNote < 0)
			{
				iStaff--;
				iNatural = (iStaff / 7) * 12 + s_rgNoteOfLetter[iStaff % 7];
				dNote = iNote - iNatural;
			}
			string str = "CDEFGAB".Substring(iStaff % 7, 1) + (dNote > 0 ? new string('#', dNote) : new string('b', -dNote));
			if ((flags & NAMEFLAG_Octave) != 0 || ((flags & NAMEFLAG_OctaveC) != 0 && iStaff % 7 == 0))
				str += Convert.ToString(iNatural / 12 - 1);
			return str;
		}
		static int[] s_rgNoteOfLetter = { 0, 2, 4, 5, 7, 9, 11 };
	}
}
