using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;
using astudio;

namespace AsBase
{
	/// <summary>
	/// The notes drill of Practice > Notes (page PAGE_PracticeNotes): the status line names a note,
	/// the user plays it on a MIDI keyboard (MIDI handler 9) or on the keys of the on-screen
	/// keyboard; a right note brings the next one, a wrong one sounds the error sound.
	/// </summary>
	public static class PracNotes
	{
		static int s_iNoteDrill = -1;
		static int s_cRight;
		static int s_cTries;

		public static void LessonsInit()
		{
			s_iNoteDrill = -1;
			s_cRight = 0;
			s_cTries = 0;
		}

		public static void DrillNotes()
		{
			LessonsInit();
			g.Core.ShowFields(1);		// the tape row, whose status line shows the drill
			g.Core.SetMixrHeight(-1);
			MDI.AddForm(g.Core);
			MDI.AddWin(4);				// the keyboard to play on
			PageMgr.SetKeyHandler(PageMgr.KEY_FOCUS_Lesson);
			SynthMgr.SetMidiHandler(9);
			NextNote();
		}

		static unsafe void NextNote()
		{
			s_iNoteDrill = 48 + g.Rnd.Next(25);		// C3..C5
			ShowDrill();
		}

		static unsafe void ShowDrill()
		{
			g.Core.ShowStatus("Play " + ChordUtil.NameOfNote1(s_iNoteDrill, 0, null, ChordUtil.NAMEFLAG_English | ChordUtil.NAMEFLAG_Octave)
				+ "      " + s_cRight + " of " + s_cTries + " right", Color.LightYellow, false);
		}

		// Note-ons (0x9000) of the MIDI input while the drill runs.
		public static void HandleMidiEvent(int evkind, int iNote)
		{
			if (s_iNoteDrill < 0 || (evkind & 0xF000) != 0x9000)
				return;
			s_cTries++;
			if (iNote == s_iNoteDrill)
			{
				s_cRight++;
				NextNote();
			}
			else
			{
				PageMgr.ErrSound();
				ShowDrill();
			}
		}

		// PC keys play the on-screen keyboard.
		public static bool KeyEvent(int keyCode, int iShiftAltCtrl)
		{
			return s_iNoteDrill >= 0 && Kybd.Active() != null && Kybd.Active().HandleKey(keyCode, iShiftAltCtrl, 100);
		}

		public static void NotesEnd()
		{
			s_iNoteDrill = -1;
			SynthMgr.SetMidiHandlerDefault();
			if (PageMgr.GetKeyHandler() == PageMgr.KEY_FOCUS_Lesson)
				PageMgr.SetKeyHandler(PageMgr.KEY_FOCUS_NONE);
			g.Core.HideStatus();
		}
	}
}
