/*
 * Exposes a native MIDI event through the add-in interface: each member reads or advances the
 * wrapped event, and error codes are discarded.
 */
using System;

namespace astudio
{
	public sealed class MidiEvWrap : IAddins.IMidiEvWrap
	{
		private AsNative.MidiEvent m_ev;

		public MidiEvWrap(AsNative.MidiEvent ev)
		{
			m_ev = ev;
		}

#region IAddins.IMidiEvWrap members
		/// <summary>
		/// MIDIEVENT_PlayerTimer, MidiEvent.MIDIEVENT_PlayerStart, ...
		/// </summary>
		public int Kind
		{
			get
			{
				int iErr;
				return m_ev.GetKind(out iErr);
			}
		}

		public int Time
		{
			get
			{
				int iErr;
				return m_ev.GetTicks(out iErr);
			}
		}

		public int Parm1
		{
			get
			{
				int iErr;
				return m_ev.GetP1(out iErr);
			}
		}

		public int Duration
		{
			get
			{
				int iVal = 0, iErr;
				// Duration is read only for note-class events; other kinds, or an exception, give
				// 0.
				if ((m_ev.GetKind(out iErr) & (int)MIDIEVENT.ClassMask) == (int)MIDIEVENT.Note)
				{
					try
					{
						iVal = m_ev.GetDuration(out iErr);
					}
					catch (Exception)
					{
					}
				}
				return iVal;
			}
		}

		public bool IsValid
		{
			get
			{
				// The event counts as valid when bit 4 of State is set.
				return ((m_ev.State >> 4) & 1) != 0;
			}
		}

		public int AdvanceToNextEvent()
		{
			return m_ev.AdvanceToNextEvent();
		}

		public int AdvanceToNext(int evkind)
		{
			return m_ev.AdvanceToNext(evkind);
		}
#endregion
	}
}
