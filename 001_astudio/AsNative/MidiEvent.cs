using System;
using System.Text;
using AsBase;

namespace AsNative
{
	// A position in a track: the event at a byte offset, its absolute ticks and its index.
	public class MidiEvent : AsNative.IMidiEvent
	{
		public const int flagValidBit = 16, flagSeqSpecificBit = 32;
		internal static readonly Encoding s_enc = Encoding.GetEncoding(28591);	// bytes as chars

		Trk m_trk;
		int m_off, m_ticks, m_index;

		public MidiEvent(Trk trk, int off, int ticks, int index)
		{
			m_trk = trk; m_off = off; m_ticks = ticks; m_index = index;
		}

		internal Trk Trk { get { return m_trk; } }
		internal int Ticks { get { return m_ticks; } }
		internal int Index { get { return m_index; } }

		int Parse(out Trk.Parsed p) { return m_trk.Parse(m_off, 2, out p); }
		bool AtEnd { get { Trk.Parsed p; return m_off >= m_trk.ByteCount || Parse(out p) != 0; } }

		internal int Delta() { Trk.Parsed p; return Parse(out p) == 0 ? p.delta : 0; }

		public static int flagValid { get { return flagValidBit; } }
		public static int MIDIT_NOTEOFF { get { return 0x8000; } }
		public static int MIDIT_NOTEON { get { return 0x9000; } }
		public static int MIDIT_TEXTEVENT { get { return 0xFF01; } }

		// 16: the event is a real event (not the end of the track); 32: a sequencer-specific
		// event that has a kind
		public int State
		{
			get
			{
				Trk.Parsed p;
				if (m_off >= m_trk.ByteCount || Parse(out p) != 0 || Trk.KindOf(p) == Trk.KIND_END)
					return 0;
				return flagValidBit | (Trk.KindOf(p) == 0xFF7F && p.dataLen > 0 ? flagSeqSpecificBit : 0);
			}
		}

		public int TrackOffset { get { return m_off; } }

		// moves to the next event of kind evkind; S_FALSE at the end of the track
		public int AdvanceToNext(int evkind)
		{
			int hr, k;
			while ((hr = AdvanceToNextEvent()) == 0)
				if (GetKind(out k) == evkind)
					return 0;
			return hr;
		}

		// S_OK onto the next event, the end of the track (kind KIND_END) included; S_FALSE at the end
		public int AdvanceToNextEvent()
		{
			Trk.Parsed p;
			if (m_off >= m_trk.ByteCount)
				return 1;
			int hr = Parse(out p);
			if (hr != 0)
				return hr;
			if (Trk.KindOf(p) == Trk.KIND_END)
				return 1;
			m_off += p.len;
			m_index++;
			if (m_off >= m_trk.ByteCount)
				return 0;
			if ((hr = Parse(out p)) != 0)
				return hr;
			m_ticks += p.delta;
			return 0;
		}

		public int Clone(out AsNative.MidiEvent evClone)
		{
			evClone = new MidiEvent(m_trk, m_off, m_ticks, m_index);
			return 0;
		}

		public void Clone1(out AsNative.MidiEvent evClone, int flags) { Clone(out evClone); }

		// removes the event; this then refers to the event that followed, which keeps its time
		public int DeleteEvent()
		{
			Trk.Parsed p;
			if (m_off >= m_trk.ByteCount)
				return 1;
			int hr = m_trk.Parse(m_off, 0, out p);
			if (hr != 0)
				return hr;
			int ticksPrev = m_ticks - p.delta;
			m_trk.Replace(m_off, p.len, null);
			if (m_off < m_trk.ByteCount && Parse(out p) == 0)
			{
				m_trk.SetDelta(m_off, m_ticks - ticksPrev + p.delta);
				Parse(out p);
				m_ticks = ticksPrev + p.delta;
			}
			else
				m_ticks = ticksPrev;
			return 0;
		}

		public int GetChan(out int hr)
		{
			Trk.Parsed p;
			hr = Parse(out p);
			return hr == 0 && p.status < 0xF0 ? p.status & 0xF : -1;
		}

		// ticks from this note on to its note off (0 when there is none)
		public int GetDuration(out int hr)
		{
			hr = 0;
			MidiEvent evOff = MatchingNoteOff();
			return evOff == null ? 0 : evOff.m_ticks - m_ticks;
		}

		MidiEvent MatchingNoteOff()
		{
			Trk.Parsed p, q;
			if (Parse(out p) != 0 || (p.status & 0xF0) != 0x90 || p.p2 == 0)
				return null;
			MidiEvent ev = new MidiEvent(m_trk, m_off, m_ticks, m_index);
			while (ev.AdvanceToNextEvent() == 0)
			{
				ev.Parse(out q);
				if (q.p1 == p.p1 && (q.status == (0x80 | (p.status & 0xF)) || (q.status == p.status && q.p2 == 0)))
					return ev;
			}
			return null;
		}

		public int GetIndex(out int hr) { hr = 0; return m_index; }

		public int GetKind(out int hr)
		{
			Trk.Parsed p;
			hr = 0;
			if (m_off >= m_trk.ByteCount)
				return Trk.KIND_END;
			hr = Parse(out p);
			if (hr != 0)
				return Trk.KIND_END;
			// a controller's kind carries its number (0xB007 volume), its value is P2
			return Trk.KindOf(p) == 0xB000 ? 0xB000 | p.p1 : Trk.KindOf(p);
		}

		public int GetP1(out int hr) { Trk.Parsed p; hr = Parse(out p); return p.p1; }
		public int GetP2(out int hr) { Trk.Parsed p; hr = Parse(out p); return p.p2; }

		// the data of a meta or sysex event, one char per byte
		public string GetStringParam(out int hr)
		{
			Trk.Parsed p;
			hr = Parse(out p);
			if (hr != 0 || p.status < 0xF0)
				return "";
			return s_enc.GetString(m_trk.m_rgb, p.dataOff, p.dataLen);
		}

		public int GetTicks(out int hr) { hr = 0; return m_ticks; }
		public int GetTicksBefore(out int hr) { hr = 0; return Delta(); }
		public AsNative.ITrack GetTrack(out int hr) { hr = 0; return m_trk; }

		// kind byte of a sequencer-specific (FF 7F) event, after its 05 0F id (the 3 byte
		// prefix TrkUtil.SeqSpecific writes; callers read their data from offset 3); -1 for other events
		public int SeqSpecificKind()
		{
			Trk.Parsed p;
			if (Parse(out p) != 0 || Trk.KindOf(p) != 0xFF7F || p.dataLen < 3)
				return -1;
			return m_trk.m_rgb[p.dataOff + 2];
		}

		public int SetChan(short iChan)
		{
			Trk.Parsed p;
			int hr = Parse(out p);
			if (hr != 0 || p.status >= 0xF0)
				return hr != 0 ? hr : Trk.E_FAIL;
			m_trk.m_rgb[p.dataOff - 1] = (byte)((p.status & 0xF0) | (iChan & 0xF));
			m_trk.Version++;
			return 0;
		}

		public void SetP1(out int hr, short iParm1) { hr = SetData(0, iParm1); }
		public void SetP2(out int hr, short iParm2) { hr = SetData(1, iParm2); }

		int SetData(int i, int v)
		{
			Trk.Parsed p;
			int hr = Parse(out p);
			if (hr != 0 || p.status >= 0xF0 || (i == 1 && (p.status & 0xE0) == 0xC0))
				return hr != 0 ? hr : Trk.E_FAIL;
			m_trk.m_rgb[p.dataOff + i] = (byte)v;
			m_trk.Version++;
			return 0;
		}

		// the event and all after it move with the new delta
		public int SetTicksBefore(int ticksBefore)
		{
			if (m_off >= m_trk.ByteCount || ticksBefore < 0)
				return Trk.E_FAIL;
			int d = Delta();
			m_trk.SetDelta(m_off, ticksBefore);
			m_ticks += ticksBefore - d;
			return 0;
		}

		// ticks of the note on of note iNote still held at this event, -1 when it is not down
		public int TicksNoteDown(short iNote)
		{
			int ticksDown = -1;
			Trk.Parsed p;
			int t = 0;
			for (int off = 0; off <= m_off && off < m_trk.ByteCount && m_trk.Parse(off, 2, out p) == 0; off += p.len)
			{
				t += p.delta;
				if (p.p1 != iNote || p.status >= 0xA0)
					continue;
				if ((p.status & 0xF0) == 0x90 && p.p2 > 0)
					ticksDown = ticksDown < 0 ? t : ticksDown;
				else
					ticksDown = -1;
			}
			return ticksDown;
		}
	}
}
