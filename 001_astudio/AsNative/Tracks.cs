using System;
using System.Collections.Generic;

namespace AsNative
{
	// The tracks of a sequence, numbered from 1 to Count() in file order; [0] is an empty track
	// that is never saved.
	public class Tracks : ITracks
	{
		public const short KIND_AUDIO_ = 2;
		internal List<track> m_rg = new List<track>();
		track m_trk0 = new track();

		public track this[int i] { get { return i == 0 ? m_trk0 : m_rg[i - 1]; } }

		public int Count() { return m_rg.Count; }

		public static short KIND_AUDIO { get { return KIND_AUDIO_; } }
		public static int TRACK_NONE { get { return -1; } }

		// a new empty track at index iTrack; the tracks from there on move up by one
		public void AddAt(int iTrack, out int hr)
		{
			hr = 0;
			if (iTrack == -1)
				iTrack = m_rg.Count + 1;	// -1 appends
			if (iTrack < 1 || iTrack > m_rg.Count + 1)
			{
				hr = unchecked((int)0x80070057);	// E_INVALIDARG
				return;
			}
			m_rg.Insert(iTrack - 1, new track());
			Renumber();
		}

		public void Remove(int iTrack)
		{
			if (iTrack >= 1 && iTrack <= m_rg.Count)
				m_rg.RemoveAt(iTrack - 1);
			Renumber();
		}

		internal void Clear() { m_rg.Clear(); }

		void Renumber()
		{
			for (int i = 0; i < m_rg.Count; i++)
				m_rg[i].Index = i + 1;
		}
	}
}
