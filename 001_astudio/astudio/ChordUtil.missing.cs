using System;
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
		public static void FindChords(AsNative.ITrack p0, int[] p1, int[] p2, int p3, int p4, int p5, ref AsNative.MidiEvent p6) { throw new NotImplementedException(); }
		public static astudio.Chord HarmonizeOld(int p0, astudio.Chord p1, int p2, int p3) { throw new NotImplementedException(); }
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
