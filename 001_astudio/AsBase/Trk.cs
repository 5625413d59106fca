/*
 * Stores one track as a growable byte buffer of MIDI events and answers the ITrack queries by
 * walking that buffer from its start with Parse. Each walk adds up the events' deltas to get
 * absolute ticks. Most edits go through Replace, which moves the tail of the buffer, adjusts m_cb
 * and increments Version. SetDelta and InsertAt rewrite the following event's delta so that its
 * absolute time survives an insert or a move. The offsets that InsertAt, Event and EventAtOffset
 * hand out name positions in m_rgb, so any later insert or delete before such an offset shifts it.
 * Every walk stops at the first bytes that Parse rejects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AsNative;

namespace AsBase
{
	// A track is its event bytes in Standard MIDI File form (delta ticks, full status byte,
	// no running status, no end-of-track event); events are read in place at their offsets.
	public class Trk : AsNative.ITrack
	{
		public const int S_OK = 0, S_FALSE = 1;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int hrBadParm = -2147217388;	// an event data byte >= 0x80 (RepairSong)
		public const int hrBadEvent = -2147217388;	// CS_E_INVALID_FORMAT: bytes that are no event
		/// <summary>
		/// KindOf yields KIND_END for meta type 0x2F and 0xFF00 plus the type byte for other metas,
		/// e.g. meta 0x51 gives 0xFF51.
		/// </summary>
		public const int KIND_END = 0xFFFF, KIND_TEMPO = 0xFF51, KIND_TIMESIG = 0xFF58;

		/// <summary>
		/// Capacity can exceed the content; only the first m_cb bytes belong to the track.
		/// </summary>
		internal byte[] m_rgb = new byte[64];
		int m_cb;

		/// <summary>
		/// Gives the one channel used by the channel events, -1 when there are none, or -2 when
		/// they are mixed. Meta and sysex events are skipped, and the scan ends at the first
		/// unparseable event.
		/// </summary>
		public int Chan
		{
			get
			{
				int chan = -1;
				for (int off = 0; off < m_cb; )
				{
					Parsed p;
					if (Parse(off, 2, out p) != S_OK)
						break;
					if (p.status < 0xF0)
					{
						if (chan == -1)
							chan = p.status & 0xF;
						else if (chan != (p.status & 0xF))
							return -2;	// more than one channel
					}
					off += p.len;
				}
				return chan;
			}
		}
		public int Flags { get; set; } = 1;	// 1: plays (TrkUtil.UpdateMidiTrackEnabled)
		public int Index { get; set; }
		public AsNative.PatchLib PatchLib { get; set; }
		/// <summary>
		/// Each method here that changes the bytes increments it, including Transpose when no note
		/// moved.
		/// </summary>
		public int Version { get; set; }

		// most notes sounding at once
		public int VoiceCount
		{
			// Counts up on a note-on with velocity above 0 and down on a note-off or a velocity-0
			// note-on, never below 0, across every pitch and channel. For example, on, on, off, on
			// gives 1, 2, 1, 2 and a result of 2.
			get
			{
				int c = 0, cMax = 0;
				Parsed p;
				for (int off = 0; off < m_cb && Parse(off, 2, out p) == S_OK; off += p.len)
				{
					if ((p.status & 0xF0) == 0x90 && p.p2 > 0)
						cMax = Math.Max(cMax, ++c);
					else if ((p.status & 0xF0) == 0x80 || (p.status & 0xF0) == 0x90)
						c = Math.Max(0, c - 1);
				}
				return cMax;
			}
		}

		public int ByteCount
		{
			get { return m_cb; }
			// Growing zero-fills the new bytes so they hold no stale data; a negative value leaves
			// an empty track.
			set { Reserve(value); if (value > m_cb) Array.Clear(m_rgb, m_cb, value - m_cb); m_cb = Math.Max(0, value); Version++; }
		}

		public int EventCount
		{
			// Counts events up to the first one Parse rejects.
			get
			{
				int c = 0;
				Parsed p;
				for (int off = 0; off < m_cb && Parse(off, 2, out p) == S_OK; off += p.len)
					c++;
				return c;
			}
		}

		/*---- byte level ----*/
		public struct Parsed
		{
			/// <summary>
			/// delta is in ticks; p1 and p2 are the data bytes of a channel event; meta is the meta
			/// type; dataOff and dataLen locate the payload; len is the whole event, delta
			/// included.
			/// </summary>
			public int delta, status, p1, p2, meta, dataOff, dataLen, len;
		}

		void Reserve(int cb)
		{
			// Grows to at least double the old size so repeated appends rarely reallocate, e.g. a
			// 64-byte buffer that needs 70 bytes becomes 128.
			if (cb > m_rgb.Length)
				Array.Resize(ref m_rgb, Math.Max(cb, m_rgb.Length * 2));
		}

		/// <summary>
		/// Reads at most four bytes (28 bits) and advances off past them; fOk stays false when the
		/// buffer ends or a fourth byte still has its continuation bit. For example, bytes 0x81
		/// 0x00 give 128.
		/// </summary>
		static int VarLen(byte[] rgb, int cb, ref int off, out bool fOk)
		{
			int v = 0;
			fOk = false;
			for (int i = 0; i < 4 && off < cb; i++)
			{
				byte b = rgb[off++];
				v = (v << 7) | (b & 0x7f);
				if ((b & 0x80) == 0) { fOk = true; return v; }
			}
			return v;
		}

		internal static void PutVarLen(List<byte> rgb, int v)
		{
			// Builds the groups in reverse inside buf, setting the continuation bit on all but the
			// lowest, then emits the highest first. For example, 128 makes buf 0x81 and writes
			// 0x81 then 0x00.
			int buf = v & 0x7f;
			while ((v >>= 7) > 0)
				buf = (buf << 8) | 0x80 | (v & 0x7f);
			while (true)
			{
				rgb.Add((byte)buf);
				if ((buf & 0x80) == 0) break;
				buf >>= 8;
			}
		}

		// mode bit 2 accepts data bytes >= 0x80 (read as they are), as RepairSong's mode 2 does
		public int Parse(int off, int mode, out Parsed p)
		{
			p = new Parsed();
			int o = off;
			bool fOk;
			p.delta = VarLen(m_rgb, m_cb, ref o, out fOk);
			if (!fOk || o >= m_cb)
				return hrBadEvent;
			p.status = m_rgb[o++];
			// No running status: a data byte where a status byte belongs rejects the event.
			if (p.status < 0x80)
				return hrBadEvent;
			// Meta (FF type length data) and sysex (F0 or F7, length, data) carry a
			// length-prefixed payload that must fit in m_cb.
			if (p.status == 0xFF || p.status == 0xF0 || p.status == 0xF7)
			{
				if (p.status == 0xFF)
				{
					if (o >= m_cb) return hrBadEvent;
					p.meta = m_rgb[o++];
				}
				p.dataLen = VarLen(m_rgb, m_cb, ref o, out fOk);
				if (!fOk || o + p.dataLen > m_cb)
					return hrBadEvent;
				p.dataOff = o;
				p.len = o + p.dataLen - off;
				return S_OK;
			}
			// Other system status bytes, 0xF1 to 0xFE, are not accepted.
			if (p.status >= 0xF0)
				return hrBadEvent;
			// Status 0xC0 to 0xDF has one data byte and all other channel events have two, e.g. 00
			// 90 3C 64 parses with len 4, p1 60 and p2 100.
			int cData = (p.status & 0xE0) == 0xC0 ? 1 : 2;
			if (o + cData > m_cb)
				return hrBadEvent;
			p.dataOff = o;
			p.p1 = m_rgb[o];
			p.p2 = cData > 1 ? m_rgb[o + 1] : 0;
			p.len = o + cData - off;
			// len is already set, so a caller may step past a rejected event; FirstEvent passes
			// mode 0 and is strict, while the walks here pass 2.
			if ((p.p1 | p.p2) >= 0x80 && (mode & 2) == 0)
				return hrBadParm;
			return S_OK;
		}

		/// <summary>
		/// A channel event's kind keeps its status byte in bits 8-15, channel included, e.g. status
		/// 0x93 gives 0x9300; every sysex gives 0xF000.
		/// </summary>
		public static int KindOf(Parsed p)
		{
			if (p.status == 0xFF)
				return p.meta == 0x2F ? KIND_END : 0xFF00 | p.meta;
			if (p.status >= 0xF0)
				return 0xF000;
			return (p.status & 0xF0) << 8;
		}

		internal void Replace(int off, int cbOld, IList<byte> rgbNew)
		{
			// A null list deletes cbOld bytes without inserting any.
			int cbNew = rgbNew == null ? 0 : rgbNew.Count;
			// Room is reserved before the tail moves so that a growing replace has space;
			// Array.Copy moves overlapping ranges within one array correctly in either direction.
			Reserve(m_cb - cbOld + cbNew);
			Array.Copy(m_rgb, off + cbOld, m_rgb, off + cbNew, m_cb - off - cbOld);
			for (int i = 0; i < cbNew; i++)
				m_rgb[off + i] = rgbNew[i];
			m_cb += cbNew - cbOld;
			Version++;
		}

		// rewrites the delta of the event at off; returns the change in bytes
		internal int SetDelta(int off, int delta)
		{
			int o = off;
			bool fOk;
			VarLen(m_rgb, m_cb, ref o, out fOk);
			List<byte> rgb = new List<byte>();
			// A negative delta is written as 0. The varlen may change size, e.g. 100 (one byte)
			// becoming 200 (two bytes) returns +1, so callers must shift later offsets by the
			// result.
			PutVarLen(rgb, Math.Max(0, delta));
			Replace(off, o - off, rgb);
			return rgb.Count - (o - off);
		}

		internal static List<byte> EventBytes(int delta, int kind, int iParm1, int iParm2, byte[] rgbData)
		{
			List<byte> rgb = new List<byte>();
			PutVarLen(rgb, delta);
			if (kind >= 0xF000)
			{
				if (kind >= 0xFF00)
				{
					rgb.Add(0xFF);
					// KIND_END is written as meta 0x2F and any other 0xFFxx kind uses its low byte
					// as the meta type.
					rgb.Add((byte)(kind == KIND_END ? 0x2F : kind & 0xFF));
				}
				else
					rgb.Add((byte)(kind >> 8 == 0xF7 ? 0xF7 : 0xF0));
				rgbData = rgbData ?? new byte[0];
				PutVarLen(rgb, rgbData.Length);
				rgb.AddRange(rgbData);
			}
			else
			{
				// The status comes from bits 8-15 of kind, so kind 0x9300 gives status 0x93; data
				// bytes are cut to 7 bits.
				rgb.Add((byte)(0x80 | (kind >> 8)));
				rgb.Add((byte)(iParm1 & 0x7f));
				// Kinds 0xC000 to 0xDFFF get one data byte, matching what Parse expects.
				if ((kind & 0xE000) != 0xC000)
					rgb.Add((byte)(iParm2 & 0x7f));
			}
			return rgb;
		}

		internal void Append(int delta, int kind, int iParm1, int iParm2, byte[] rgbData)
		{
			// The delta counts from the last event in the buffer.
			Replace(m_cb, 0, EventBytes(delta, kind, iParm1, iParm2, rgbData));
		}

		// inserts after the events at or before ticks, starting the walk at evFrom (or the start)
		public int InsertAt(AsNative.MidiEvent evFrom, int ticks, int kind, int iParm1, int iParm2, byte[] rgbData, out AsNative.MidiEvent evNew)
		{
			int off = 0, t = 0, i = 0;
			if (evFrom != null && evFrom.Trk == this && evFrom.Ticks <= ticks)
			{
				// Starting at evFrom's own time minus its delta makes the walk re-read evFrom; the
				// check above keeps that start at or before the target tick.
				off = evFrom.TrackOffset; t = evFrom.Ticks - evFrom.Delta(); i = evFrom.Index;
			}
			Parsed p;
			// Passes every event at or before ticks, so the new event lands after existing events
			// at the same tick.
			while (off < m_cb && Parse(off, 2, out p) == S_OK && t + p.delta <= ticks)
			{
				t += p.delta; off += p.len; i++;
			}
			if (off < m_cb && Parse(off, 2, out p) == S_OK)
				SetDelta(off, t + p.delta - ticks);
			Replace(off, 0, EventBytes(ticks - t, kind, iParm1, iParm2, rgbData));
			// i counts the events walked past, so it is the new event's index.
			evNew = new AsNative.MidiEvent(this, off, ticks, i);
			return S_OK;
		}

		/*---- ITrack ----*/
		public void CompareTimeSig(AsNative.ITrack trkOther, out int ticks, out int timeSig1, out int timeSig2)
		{
			// ticks: -2 when this track has no time signature (the other becomes the reference),
			// -1 when they agree, else the tick of the first difference; timeSig1/timeSig2: the two signatures
			List<int[]> rg1 = TimeSigs(), rg2 = ((Trk)trkOther).TimeSigs();
			ticks = -1; timeSig1 = timeSig2 = 0;
			if (rg1.Count == 0 && rg2.Count > 0) { ticks = -2; return; }
			// When the other track has no time signatures, ticks stays -1 whatever this track
			// holds.
			if (rg2.Count == 0) return;
			for (int i = 0; i < Math.Max(rg1.Count, rg2.Count); i++)
			{
				int[] a = i < rg1.Count ? rg1[i] : null, b = i < rg2.Count ? rg2[i] : null;
				if (a == null || b == null || a[0] != b[0] || a[1] != b[1])
				{
					// When one list is shorter, the tick of the other's entry is used; otherwise
					// the earlier of the two differing ticks is reported.
					ticks = a == null ? b[0] : (b == null ? a[0] : Math.Min(a[0], b[0]));
					timeSig1 = a == null ? 0 : a[1];
					timeSig2 = b == null ? 0 : b[1];
					return;
				}
			}
		}

		List<int[]> TimeSigs()
		{
			List<int[]> rg = new List<int[]>();
			int t = 0;
			Parsed p;
			for (int off = 0; off < m_cb && Parse(off, 2, out p) == S_OK; off += p.len)
			{
				t += p.delta;
				if (KindOf(p) == KIND_TIMESIG && p.dataLen >= 2)
					rg.Add(new int[] { t, (m_rgb[p.dataOff] << 8) | m_rgb[p.dataOff + 1] });
			}
			return rg;
		}

		public int DeleteBytes(int off, int cb)
		{
			// Only the range is checked; the offsets are not checked against event boundaries.
			if (off < 0 || cb < 0 || off + cb > m_cb)
				return E_FAIL;
			Replace(off, cb, null);
			return S_OK;
		}

		public void EraseTrack()
		{
			// Keeps the buffer's capacity for reuse.
			m_cb = 0;
			Version++;
		}

		// the event of index iEvent (0 = first); mode is the parse mode
		public int Event(int iEvent, int mode, out AsNative.MidiEvent ev)
		{
			ev = null;
			if (iEvent < 0)
				return E_FAIL;
			int off = 0, t = 0;
			Parsed p;
			for (int i = 0; ; i++)
			{
				// Past the last event, ev marks the end (offset m_cb, index equal to the event
				// count); asking for exactly that index gives S_OK and anything beyond gives
				// S_FALSE.
				if (off >= m_cb)
				{
					ev = new AsNative.MidiEvent(this, off, t, i);
					return i == iEvent ? S_OK : S_FALSE;
				}
				int hr = Parse(off, mode, out p);
				if (hr != S_OK)
				{
					// A parse error returns its code and sets ev only when the failing event is
					// the one asked for.
					if (i == iEvent) { ev = new AsNative.MidiEvent(this, off, t, i); }
					return hr;
				}
				if (i == iEvent)
				{
					// Ticks is absolute, so the event's own delta is added.
					ev = new AsNative.MidiEvent(this, off, t + p.delta, i);
					return S_OK;
				}
				t += p.delta;
				off += p.len;
			}
		}

		public int EventAtOffset(int offset, out AsNative.MidiEvent ev)
		{
			ev = null;
			int off = 0, t = 0, i = 0;
			Parsed p;
			while (off < offset && off < m_cb && Parse(off, 2, out p) == S_OK)
			{
				t += p.delta; off += p.len; i++;
			}
			// The offset must be an event start or m_cb, otherwise E_FAIL; m_cb gives the end
			// position with S_OK.
			if (off != offset)
				return E_FAIL;
			if (off < m_cb && Parse(off, 2, out p) == S_OK)
				t += p.delta;
			ev = new AsNative.MidiEvent(this, off, t, i);
			return S_OK;
		}

		public int FirstEvent(out AsNative.MidiEvent ev) { return Event(0, 0, out ev); }
		public int FirstEvent1(int mode, out AsNative.MidiEvent ev) { return Event(0, mode, out ev); }

		// first event of the given kind (at: AT_FIND); at the end of the track when there is none
		public int FirstEventOf(int kind, int at, out AsNative.MidiEvent ev)
		{
			int hr = FirstEvent(out ev);
			if (hr < 0)
				return hr;
			int k;
			// Steps forward until GetKind reports the wanted kind or KIND_END, so ev always ends
			// on a match or at the end.
			while (ev.GetKind(out k) != kind && ev.GetKind(out k) != KIND_END)
				ev.AdvanceToNextEvent();
			return S_OK;
		}

		public System.IntPtr GetBytes(int off, int cb, out int cbRead)
		{
			// The count is cut to the bytes left after off, and is 0 when off is at or past the
			// end.
			cbRead = Math.Max(0, Math.Min(cb, m_cb - off));
			return InteropUtil.HandleOfRgb(m_rgb, off, cbRead);
		}

		// copies cb bytes from handle h into the track at offset off (the caller sized ByteCount)
		public int PutBytes1(int h, int off, int reserved, int cb)
		{
			if (off < 0 || cb < 0)
				return E_FAIL;
			// Writing inside the existing content overwrites it; m_cb only grows to cover off + cb
			// and never shrinks.
			Reserve(off + cb);
			Buffer.BlockCopy(InteropUtil.RgbOfHandle(new IntPtr(h), cb), 0, m_rgb, off, cb);
			m_cb = Math.Max(m_cb, off + cb);
			Version++;
			return S_OK;
		}

		// evkindUse gives no channel; the channel is in bits 8-11 of evkind; offNew: offset of the new event
		public void InsertEvent(int evkindUse, int ticks, int evkind, short iParm1, short iParm2, out int offNew)
		{
			AsNative.MidiEvent ev;
			// Always walks from the track's start.
			InsertAt(null, ticks, evkind, iParm1, iParm2, null, out ev);
			offNew = ev.TrackOffset;
		}

		// ticksPrev: ticks of an earlier insert where the search may start; offNew: offset of the new event
		public void InsertEventBefore(object evFrom, int ticksPrev, int ticks, int evkind, short iParm1, short iParm2, ref int offNew)
		{
			AsNative.MidiEvent ev;
			// evFrom shortens the walk only when it is a MidiEvent of this track at or before
			// ticks; otherwise the walk starts at the beginning.
			InsertAt(evFrom as AsNative.MidiEvent, ticks, evkind, iParm1, iParm2, null, out ev);
			offNew = ev.TrackOffset;
		}

		public int LastEvent(out AsNative.MidiEvent ev)
		{
			ev = null;
			int off = 0, t = 0, i = 0, offLast = -1, tLast = 0;
			Parsed p;
			while (off < m_cb && Parse(off, 2, out p) == S_OK)
			{
				t += p.delta; offLast = off; tLast = t; off += p.len; i++;
			}
			// No parseable event gives S_FALSE and a null ev; otherwise the index is the event
			// count minus one.
			if (offLast < 0)
				return S_FALSE;
			ev = new AsNative.MidiEvent(this, offLast, tLast, i - 1);
			return S_OK;
		}

		// moves the events of each further channel into a new track after the last one
		public int SplitTrack(AsNative.Tracks tracks)
		{
			int chanFirst = -1;
			Dictionary<int, Trk> mpChanTrk = new Dictionary<int, Trk>();
			Dictionary<int, int> mpChanTicks = new Dictionary<int, int>();
			int off = 0, t = 0, tKept = 0;
			Parsed p;
			while (off < m_cb && Parse(off, 2, out p) == S_OK)
			{
				t += p.delta;
				// Meta and sysex events have no channel and stay in this track, as do events on
				// the first channel met.
				int chan = p.status < 0xF0 ? p.status & 0xF : -1;
				if (chan >= 0 && chanFirst == -1)
					chanFirst = chan;
				if (chan < 0 || chan == chanFirst)
				{
					// Rewrites the kept event's delta from the last kept tick, so its absolute
					// time stays after events between them are removed.
					SetDelta(off, t - tKept);
					// SetDelta may change the event's length, so it is parsed again before off
					// advances.
					Parse(off, 2, out p);
					tKept = t;
					off += p.len;
					continue;
				}
				if (!mpChanTrk.ContainsKey(chan))
				{
					int hr;
					// The new track is read back as the last one in tracks, and each later channel
					// gets its own track.
					tracks.AddAt(tracks.Count() + 1, out hr);
					mpChanTrk[chan] = tracks[tracks.Count()];
					mpChanTicks[chan] = 0;
				}
				byte[] rgb = new byte[p.len];
				Array.Copy(m_rgb, off, rgb, 0, p.len);
				Trk trk = mpChanTrk[chan];
				trk.Replace(trk.m_cb, 0, rgb);
				// The moved event's delta is recomputed from the last event moved to that track,
				// keeping its absolute time there.
				trk.SetDelta(trk.m_cb - p.len, t - mpChanTicks[chan]);
				mpChanTicks[chan] = t;
				// Removing the event leaves off at the next event, and t already includes the
				// removed delta, so nothing is lost.
				Replace(off, p.len, null);
			}
			return S_OK;
		}

		public void Transpose(short cSteps)
		{
			Parsed p;
			for (int off = 0; off < m_cb && Parse(off, 2, out p) == S_OK; off += p.len)
			{
				int k = KindOf(p);
				// Note-off, note-on and key-pressure keys are shifted and clamped to 0..127, e.g.
				// 120 + 12 gives 127; other events are left unchanged.
				if (k == 0x8000 || k == 0x9000 || k == 0xA000)
					m_rgb[p.dataOff] = (byte)Math.Max(0, Math.Min(127, p.p1 + cSteps));
			}
			// The loop writes m_rgb directly, bypassing Replace, so Version is incremented here.
			Version++;
		}
	}
}
