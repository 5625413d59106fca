using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class TrkCompose
	{
		// the key signature from the start of the measure at the song position on
		public unsafe void CmdKeySig_Click(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(CmdKeySig);
			if (m_trk == null || m_pformTrkStaff == null)
				return;
			int ticksMeasureStart = TrkUtil.TrackMeasureStart1(m_trk, PosMgr.GetPosTicks());
			int iKeyOld = TrkUtil.TrackKey1(m_trk, ticksMeasureStart);
			int iKey = iKeyOld;
			ChordUtil.ShowKeySigDialog(&iKey, CmdKeySig.PointToScreen(new Point(0, CmdKeySig.Height)), 0);
			if (iKey != iKeyOld)
			{
				m_pformTrkStaff.UpdateKey(iKey, ticksMeasureStart);
				g.Core.FileContentChanged();
			}
			UpdateControls();
		}

		// the time signature from the start of the measure at the song position on
		public void ComboTimeSig_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(ComboTimeSig);
			if (m_fIgnoreEvents || m_trk == null)
				return;
			int ticksMeasureStart = TrkUtil.TrackMeasureStart1(m_trk, PosMgr.GetPosTicks());
			SeqMgr.SetTimeSigCombo(m_trk, ticksMeasureStart, ComboTimeSig);
			PageMgr.InvalidateWinIfVisible1(m_pformTrkStaff);
			UpdateControls();
		}
		// a fret released on another fret than it was pressed on: the note inserted at the press
		// bends to the released pitch (within the 2 semitones of a standard bend range) half way
		// through, and is set straight again at its end
		public void HandleNoteOffWithPitchBend(int iNoteOn, ref int iNote)
		{
			SynthMgr.HandleMidiEvent(0x8000, 0, iNoteOn, 0);
			if (m_trk == null || UiCtrl.TestCheckBox(CheckLockScore) || RecPlay.IsPlaying())
				return;
			iNote = iNoteOn + Math.Max(-2, Math.Min(2, iNote - iNoteOn));
			int ticksDur = NoteDuration(-1);
			int iBend = Math.Max(0, Math.Min(16383, 8192 + (iNote - iNoteOn) * 4096));
			int iChan = Math.Max(0, TrkUtil.TrackChan1(m_trk));
			MyCaptureUndo("Pitch bend");
			TrkUtil.InsertMidiEvent1(m_trk, m_ticksPrevNoteOn + ticksDur / 2, 0xE000, iChan, iBend & 127, iBend >> 7);
			TrkUtil.InsertMidiEvent1(m_trk, m_ticksPrevNoteOn + ticksDur, 0xE000, iChan, 0, 64);
			g.Core.FileContentChanged();
		}

		// a decoration picked from a menu goes in at the song position, as if dropped there; each
		// menu's items map to the palette's decorations, and the pedal items to the sustain controller
		public static void InsertDecoration(AsBase.MenuBarId idMenu, int iMenuItem)
		{
			sbyte[] mpItemToDecor;
			if (m_pformTrkStaff == null || m_pformTrkStaff.ViewMain() == null || m_trk == null)
				return;
			int ticks = PosMgr.GetPosTicks();
			switch (idMenu)
			{
			case MenuBarId.ITrkCompos: mpItemToDecor = new sbyte[] { 29, 30, 5, 16, 32, 33, 20, 21, -3 }; break;
			case MenuBarId.ITrkCompos2: mpItemToDecor = new sbyte[] { 0, 1, 19, 31, 14, 15, 12, 13, 17, 18 }; break;
			case MenuBarId.IMusicHarmany:
				if (iMenuItem == 8 || iMenuItem == 9)
				{
					MyCaptureUndo("Pedal");
					TrkUtil.InsertMidiEvent1(m_trk, ticks, 0xB000, Math.Max(0, TrkUtil.TrackChan1(m_trk)), 64, iMenuItem == 8 ? 127 : 0);
					g.Core.FileContentChanged();
					return;
				}
				mpItemToDecor = new sbyte[] { 3, 4, 6, 7, 8, 9, 10, 11 };
				break;
			default: mpItemToDecor = new sbyte[] { 22, 23, 24, 25, 26, 27, 28 }; break;
			}
			if (iMenuItem < 0 || iMenuItem >= mpItemToDecor.Length)
				return;
			m_pformTrkStaff.ViewMain().DecorDropAtTicks(mpItemToDecor[iMenuItem], ticks);
			g.Core.FileContentChanged();
		}

		// the note (or, harmonizing, the chord under it) of the kind chosen at ticksPos; in insert
		// mode time is opened for it first, except for a further note of the chord just started
		// there; the song position moves past it
		public void InsertNoteOrChord(int iNote, int ticksPos, int iHarmonize)
		{
			if (m_trk == null || iNote < 0 || iNote > 127)
				return;
			int ticksDur = NoteDuration(ticksPos);
			bool fChordNote = (ticksPos == m_ticksPrevNoteOn && ticksPos != PosMgr.GetPosTicks());
			if (!fChordNote && !RegUtilAs.TestRegBit(226))
				InsertTimeAtCurPos(ticksPos, ticksDur);
			int[] rgNotes = new int[] { iNote };
			if (iHarmonize != 0 && (m_flagsHarmonize & ChordUtil.CHORDHARM_Enable) != 0)
			{
				Chord chord = ChordUtil.Harmonize1(iNote, m_chordPrev, m_flagsHarmonize, TrkUtil.TrackKey1(m_trk, ticksPos),
					m_rgVoiceLowNote, m_rgVoiceHighNote);
				if (!chord.IsNull())
				{
					rgNotes = new int[4];
					int cNotes = 0;
					for (; cNotes < 4 && chord.NoteOfChord(cNotes) >= 0; cNotes++)
						rgNotes[cNotes] = chord.NoteOfChord(cNotes);
					Array.Resize(ref rgNotes, cNotes);
					m_chordPrev = chord;
				}
				m_iNoteHarmPrev = (short)iNote;
				m_ticksHarmPrev = ticksPos;
			}
			int iChan = Math.Max(0, TrkUtil.TrackChan1(m_trk));
			foreach (int iNoteIns in rgNotes)
			{
				TrkUtil.NoteInsert1(m_trk, m_iTrack, iNoteIns, ticksPos, ticksDur, m_iVolNote127, 0);
				if (iHarmonize != 0)
					SynthMgr.PlayNote(iNoteIns, iChan, m_iTrack, m_iVolNote127, 450);
			}
			if (m_iTrack > 0)
				TrkUtil.DeleteExtraEndOfRests(m_trk);
			m_ticksPrevNoteOn = ticksPos;
			PosMgr.SetPosTicks(ticksPos + ticksDur);
			g.Core.FileContentChanged();
			if (rgNotes.Length > 1)
				ShowHideHarmonizeAnother(true);
		}
		// the volume typed for the next note inserted; text that is no volume puts the old one back
		public void TextVol_LostFocus(object sender, System.EventArgs e)
		{
			int iVol;
			if (m_fIgnoreEvents)
				return;
			if (int.TryParse(TextVol.Text.Trim(), out iVol))
				SetNoteVolume(PageMgr.Vol127OfVolUser(Math.Max(SliderVolume.Minimum, Math.Min(SliderVolume.Maximum, iVol))));
			else
				SetNoteVolume(m_iVolNote127);
		}
	}
}
