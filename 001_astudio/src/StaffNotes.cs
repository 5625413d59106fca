namespace astudio
{
	/// <summary>
	/// This class contains an array of info
	/// about the state of each note as we traverse the
	/// tabulature track for display on the staff.
	/// This lets us keep track of which notes are
	/// tied (to former notes), and tells us how
	/// far notes of the same pitch extend beyond
	/// the current measure, so we can suppress
	/// OFFs till the proper time.
	/// This lets us notate all the notes precisely,
	/// despite the fact that MIDI timing is roughly
	/// quantized down at the staff's power of possible note
	/// durations.
	/// 
	/// Hence, it lets us display the MIDI more accurately
	/// and it resolves various display issues that are
	/// avoided when examining individual menu regions
	/// of the notes display.
	/// </summary>
	public class StaffNotes
	{
		private NOTESCALEATTR[] m_rgNote;

		public StaffNotes()
		{
			// One entry per MIDI note number 0 to 127.
			m_rgNote = new NOTESCALEATTR[128];
		}

		public void SetIna(int iNote, int ina)
		{
			m_rgNote[iNote].ina = unchecked((short)ina);
		}
		public int Ina(int iNote)
		{
			return m_rgNote[iNote].ina;
		}

		/// <summary>
		/// Must be called at the start of each staff line; ticksNoteOn -1 with ticksNoteOff 0 makes
		/// IsNoteOn false for every pitch.
		/// </summary>
		public void StartLine()
		{ 
			int iNote = 0;
			do {
				m_rgNote[iNote].ina = unchecked((short)NoteAttr_NotDown);
				m_rgNote[iNote].ticksNoteOn = -1;
				m_rgNote[iNote].ticksNoteOff = 0;
				m_rgNote[iNote].iTrkEvPrevMeas = -1;
				m_rgNote[iNote].flags = 0;
				iNote++;
			} while (iNote < 128);
		}

		public static int NoteAttr_NotDown = -1;
		//Indicates that this pitch wasn't on during the previous line
		public static int NoteAttr_JustBeforeCurrentLine = -2;
		//Indicates that the note started just before the start of the
		//current line. Makes it easier to show the ties.
		
		public void NoteOnJustBeforeCurrentLine(int iNote, int ticks)
		{
			//Indicates that this note was already on and
			//started before the start of the current line.
			m_rgNote[iNote].ina = unchecked((short)NoteAttr_JustBeforeCurrentLine);
			m_rgNote[iNote].ticksNoteOn = ticks;
		}

		public void NoteOn(int iNote, int ticksNoteOn, int ticksNoteOff, bool fTieBreak)
		{
			// The bound allows 128, which is past the last array index.
			if (iNote >= 0 && iNote <= 128)
			{

				int cur = m_rgNote[iNote].ticksNoteOff;
				//Note: Only set OffTime if the NoteOff is later, or if
				//the NoteOff isn't set.
				if (ticksNoteOff > cur || cur == AsK.MUSICTIME_IMMEDIATE_momentary) {
					m_rgNote[iNote].ticksNoteOff = ticksNoteOff;
				}
				if (fTieBreak)
					m_rgNote[iNote].flags |= unchecked((sbyte)FLAG_TieToPrev);
				else
					m_rgNote[iNote].flags &= unchecked((sbyte)~FLAG_TieToPrev);
				m_rgNote[iNote].ticksNoteOn = ticksNoteOn;
			}
		}

		public void NoteOff(int iNote, int ticksNoteOff, bool fTieBreak)
		{
			if (iNote >= 0 && iNote <= 128)
			{
				if (fTieBreak)
				{
					//Note: A new note of the same pitch was previously
					//set to occur immediately after.
					//Don't clear FLAG_TieToPrev
					int curOff = m_rgNote[iNote].ticksNoteOff;
					// With a tie break the note ends only if no later off time is already
					// recorded, and the tie flag is kept.
					if (curOff <= ticksNoteOff || curOff == AsK.MUSICTIME_IMMEDIATE_momentary)
					{
						m_rgNote[iNote].ticksNoteOn = AsK.NA;
						m_rgNote[iNote].ticksNoteOff = ticksNoteOff;
					}
				}
				else
				{
					m_rgNote[iNote].ticksNoteOn = AsK.NA;
					m_rgNote[iNote].ticksNoteOff = ticksNoteOff;
					m_rgNote[iNote].flags &=
						unchecked((sbyte)~(FLAG_TieToPrev + FLAG_NoteOn));
				}
			}
		}

		/// <summary>
		/// Bit values combined in NOTESCALEATTR.flags.
		/// </summary>
		public static int FLAG_TieToPrev = 1;
		public static int FLAG_NoteOn = 2;


		public bool IsNoteOn(int iNote)
		{
			int ticksNoteOn = m_rgNote[iNote].ticksNoteOn;
			// A note is on only when its start is non-negative and before its off time; NA start
			// or an off time at or before start reads as off.
			return (m_rgNote[iNote].ticksNoteOff > ticksNoteOn
				&& ticksNoteOn >= 0) ? true : false;
		}
		
		public bool IsNoteTiedToPrev(int iNote)
		{
			// Flags is sbyte, so it is cast to byte before masking.
			return unchecked((byte)m_rgNote[iNote].flags & unchecked((byte)FLAG_TieToPrev)) != 0;
		}

		public void NoteStartedBeforeMeasure(int iNote, int iTrkEv, bool fTieBreak)
		{
			m_rgNote[iNote].iTrkEvPrevMeas = iTrkEv;
			m_rgNote[iNote].flags &= unchecked((sbyte)~FLAG_TieToPrev);
			if (fTieBreak)
				m_rgNote[iNote].flags |= unchecked((sbyte)(FLAG_TieToPrev));
			else
				m_rgNote[iNote].ina = unchecked((short)NoteAttr_JustBeforeCurrentLine);
		}

		/// <summary>
		/// Reads and clears in one step, so the previous-measure event is returned at most once.
		/// </summary>
		public int TrkEventIndexOfNoteOnPrevMeasureReset(int iNote)
		{
			int iTrkEvPrevMeas = m_rgNote[iNote].iTrkEvPrevMeas;
			m_rgNote[iNote].iTrkEvPrevMeas = AsK.NA;
			return iTrkEvPrevMeas;
		}

		public int TicksNoteStarted(int iNote)
		{
			int ticksNoteOn = m_rgNote[iNote].ticksNoteOn;
			if (m_rgNote[iNote].ticksNoteOff <= ticksNoteOn) {
				return AsK.NA;
			} else {
				return ticksNoteOn;
			}
		}
		public int TicksNoteOff(int iNote)
		{
			return m_rgNote[iNote].ticksNoteOff;
		}

		public bool DidNoteStartJustBeforeCurrentLine(int iNote)
		{
			return (m_rgNote[iNote].ina == NoteAttr_JustBeforeCurrentLine);
		}

		
		/// <summary>
		/// Renumbers every pitch whose ina equals inaOld.
		/// </summary>
		public void UpdateIna(int inaOld, int inaNew)
		{
			for (int iNote = 127; iNote >= 0; iNote--) { 
				NOTESCALEATTR[] rg = m_rgNote;
				if (rg[iNote].ina == inaOld) {
					rg[iNote].ina = unchecked((short)inaNew);
				}
			}
		}


		/// <summary>
		/// Exchanges two ina values across all pitches in one pass, so neither overwrites the
		/// other.
		/// </summary>
		public void SwapIna(int ina1, int ina2)
		{
			for (int iNote = 127; iNote >= 0; iNote--) { 
				NOTESCALEATTR[] rg = m_rgNote;
				short ina = rg[iNote].ina;
				if (ina == ina1) {
					rg[iNote].ina = unchecked((short)ina2);
				} else if (ina == ina2) {
					rg[iNote].ina = unchecked((short)ina1);
				}
			}
		}

		// ************ Private ************



		private struct NOTESCALEATTR
		{
			public short ina;
			//NA null
			//NoteAttr_JustBeforeCurrentLine indicates note iNote was already on when the
			//line started and started a little before the beginning of this line.
			//specifies the staff column at which this note is beginning.
			//It is placed as fas from the left as possible.
			//This places quarter notes as close to beat lines as possible.

			public int ticksNoteOn;//clock where this note started.
			public int ticksNoteOff;//Clock time where this note would stop
			//unless interrupted by another note on or OFF note of the same pitch,
			//"Interrupted/Overridden" notes are too confusing to read and not that important
			//in amateur music.
			public int iTrkEvPrevMeas;//Track event of a note that started in a previous
			//measure, or NA;
			public sbyte flags;//booleans can't be marshaled, so we marshal them as
			//sbytes
		}
	}
}
