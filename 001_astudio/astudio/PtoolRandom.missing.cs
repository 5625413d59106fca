using System;
using AsBase;

namespace astudio
{
	partial class PtoolRandom
	{
		int m_iNotePlaying = -1;

		//======================================================================
		//
		// TimerHook
		//
		// Each interval ends the note playing and starts a random one between the
		// lowest and highest note, taken from the key's notes unless the key is KEY_ANY.
		//
		public virtual void TimerHook()
		{
			int msecNow = Environment.TickCount;
			if (m_hTool == -1 || msecNow - m_msecPrev < m_msecInterval) return;
			m_msecPrev = msecNow;

			if (m_iNotePlaying >= 0)
			{
				Performer.OutEvent(m_hTool, Module1.kxy, 0, (128 | m_iChan) << 8, m_iNotePlaying, 0);
				m_iNotePlaying = -1;
				if (m_hTool == -1) return; // Performer.OutEvent erred out.
			}

			int iLow = Math.Max(0, Math.Min(m_iNoteLow, m_iNoteHigh));
			int iHigh = Math.Min(127, Math.Max(m_iNoteLow, m_iNoteHigh));
			int[] rgNote = new int[iHigh - iLow + 1];
			int cNotes = 0;
			for (int iNote = iLow; iNote <= iHigh; ++iNote)
				if (m_iKey == KEY_ANY || ChordUtil.IsNoteInKey(iNote + 120, m_iKey))	// +120: same pitch class, never below the keynote
					rgNote[cNotes++] = iNote;
			if (cNotes == 0) return;

			m_iNotePlaying = rgNote[g.Rnd.Next(cNotes)];
			Module1.kxy = Module1.kxy + 1;
			if (Module1.kxy > Int16.MaxValue) Module1.kxy = 0;
			Performer.OutEvent(m_hTool, Module1.kxy, 0, (144 | m_iChan) << 8, m_iNotePlaying, m_iVol);
		}
	}
}
