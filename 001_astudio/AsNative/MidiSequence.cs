/*
 * Holds a song's tracks in memory and moves them to and from a Standard MIDI File. Load reads the
 * file at Path and parses the header and each MTrk chunk into Trk objects; Save writes them back
 * with one end-of-track meta per chunk. The tempo methods rebuild a sorted tempo map from every
 * track's tempo events on each call and use it to convert between ticks and milliseconds. Rewind
 * and GetNextEvent1 share m_rgevNext, one cursor per track, to merge all tracks into time order.
 * Unload drops those cursors, so the next GetNextEvent1 rewinds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AsBase;

namespace AsNative
{
	// A song: its tracks, read from and written to a Standard MIDI File at Path.
	public class MidiSequence : ISequence
	{
		public const int hrBadFile = -2147217388;	// CS_E_INVALID_FORMAT: not a Standard MIDI File
		const int usecDefault = 500000;

		AsNative.Tracks m_tracks = new AsNative.Tracks();
		int m_flags;
		MidiEvent[] m_rgevNext;
		sbyte m_fModified;
		int m_verSaved;	// the tracks' versions when Modified was set: a track changed since marks the song modified

		public MidiSequence()
		{
			// A new song defaults to 480 ticks per quarter note and format 1; Load replaces both
			// from the file header.
			TimeDivision = 480;
			Format = 1;
		}

		public int Format { get; set; }
		/// <summary>
		/// Modified reads 1 when it was set nonzero or when the sum of track versions differs from
		/// the sum recorded at the last set; setting it records the current sum, so setting it to 0
		/// clears both.
		/// </summary>
		public sbyte Modified { get { return (sbyte)(m_fModified != 0 || Ver() != m_verSaved ? 1 : 0); } set { m_fModified = value; m_verSaved = Ver(); } }
		public string Path { get; set; }
		public int TimeDivision { get; set; }
		public AsNative.Tracks Tracks { get { return m_tracks; } set { m_tracks = value; } }

		int ISequence.Modified { get { return Modified; } set { Modified = (sbyte)value; } }
		void ISequence.Load() { Load(); }
		void ISequence.Save() { Save(); }
		void ISequence.SetTempoAt(int ticks, int tempo) { SetTempoAt(ticks, tempo); }

		int Ver()
		{
			int ver = 0;
			// Tracks are indexed 1..Count, as everywhere in this class.
			for (int i = 1; i <= m_tracks.Count(); i++)
				ver += m_tracks[i].Version;
			return ver;
		}

		/*---- file ----*/
		public int Load()
		{
			byte[] rgb;
			try
			{
				rgb = File.ReadAllBytes(Path);
			}
			catch (IOException ex)
			{
				// Read failures return an HRESULT before the loaded tracks are touched; 0x80070005
				// is access denied.
				return ex.HResult;
			}
			catch (UnauthorizedAccessException)
			{
				return unchecked((int)0x80070005);
			}
			// The old tracks go first because Parse appends to m_tracks; a failed parse unloads
			// again, so no partial song stays.
			Unload();
			int hr = Parse(rgb);
			if (hr != 0)
				Unload();
			// Modified is cleared even when parsing failed.
			Modified = 0;
			return hr;
		}

		/// <summary>
		/// Reads cb bytes at off as a big-endian number, as SMF headers store them; e.g. bytes 01
		/// E0 with cb 2 give 480.
		/// </summary>
		static int Be(byte[] rgb, int off, int cb)
		{
			int v = 0;
			for (int i = 0; i < cb; i++)
				v = (v << 8) | rgb[off + i];
			return v;
		}

		int Parse(byte[] rgb)
		{
			// The file needs at least the 14-byte header: the MThd id, a header length of at least
			// 6, then format, track count and division. The first chunk starts right after the
			// stated header length, so any extra header bytes are skipped.
			if (rgb.Length < 14 || Be(rgb, 0, 4) != 0x4D546864 || Be(rgb, 4, 4) < 6)
				return hrBadFile;
			int off = 8 + Be(rgb, 4, 4);
			Format = Be(rgb, 8, 2);
			int cTrk = Be(rgb, 10, 2);
			TimeDivision = Be(rgb, 12, 2);
			// A set top bit in the division means SMPTE timing, which is refused, as are a zero
			// division and formats above 2.
			if (Format > 2 || (TimeDivision & 0x8000) != 0 || TimeDivision == 0)
				return hrBadFile;
			// Chunks are read until cTrk MTrk chunks are found or the bytes run out; chunks with
			// other ids are skipped by their length.
			while (off + 8 <= rgb.Length && m_tracks.Count() < cTrk)
			{
				int cb = Be(rgb, off + 4, 4);
				int offData = off + 8;
				// A 4-byte length of 2^31 or more reads as a negative int and is caught here.
				if (cb < 0 || offData + cb > rgb.Length)
					return hrBadFile;
				if (Be(rgb, off, 4) == 0x4D54726B)	// MTrk
				{
					int hr;
					// AddAt appends an empty track, which ParseTrack then fills.
					m_tracks.AddAt(m_tracks.Count() + 1, out hr);
					if ((hr = ParseTrack(rgb, offData, offData + cb, m_tracks[m_tracks.Count()])) != 0)
						return hr;
				}
				off = offData + cb;
			}
			// Fewer MTrk chunks than the header promises fail the load.
			return m_tracks.Count() == cTrk ? 0 : hrBadFile;
		}

		/// <summary>
		/// Reads a variable-length quantity: 7 bits per byte, with the high bit set on all but the
		/// last byte, at most 4 bytes; e.g. 81 48 gives 1*128+72 = 200. It returns -1 when the
		/// bytes end or a fifth byte would be needed.
		/// </summary>
		static int VarLen(byte[] rgb, ref int off, int offLim)
		{
			int v = 0;
			for (int i = 0; i < 4; i++)
			{
				if (off >= offLim)
					return -1;
				byte b = rgb[off++];
				v = (v << 7) | (b & 0x7f);
				if ((b & 0x80) == 0)
					return v;
			}
			return -1;
		}

		static int ParseTrack(byte[] rgb, int off, int offLim, Trk trk)
		{
			// running status: the last channel status, kept across meta and sysex events as
			// files in use have it
			int statusRun = 0, delta = 0;
			while (off < offLim)
			{
				int d = VarLen(rgb, ref off, offLim);
				if (d < 0 || off >= offLim)
					return hrBadFile;
				delta += d;
				int status = statusRun;
				// A data byte (below 0x80) here reuses the running status instead of consuming a
				// status byte.
				if (rgb[off] >= 0x80)
					status = rgb[off++];
				else if (status == 0)
					return hrBadFile;	// running status without a status
				// Only channel statuses become running status; meta and sysex events leave it
				// unchanged.
				if (status < 0xF0)
					statusRun = status;
				if (status == 0xFF || status == 0xF0 || status == 0xF7)
				{
					// A meta event carries a type byte before its length; sysex (F0, F7) has only
					// the length.
					int meta = status == 0xFF && off < offLim ? rgb[off++] : 0;
					int cb = VarLen(rgb, ref off, offLim);
					if (cb < 0 || off + cb > offLim)
						return hrBadFile;
					byte[] rgbData = new byte[cb];
					Array.Copy(rgb, off, rgbData, 0, cb);
					off += cb;
					// Kinds hold the status in the high byte and the meta type in the low byte: a
					// tempo meta (FF 51) has kind 0xFF51, a sysex F0 has 0xF000.
					int kind = status == 0xFF ? 0xFF00 | meta : (status << 8);
					// End of track ends the parse without being stored, and any bytes after it in
					// the chunk are ignored; Save writes a fresh one.
					if (status == 0xFF && meta == 0x2F)
						break;
					trk.Append(delta, kind, 0, 0, rgbData);
				}
				else if (status >= 0xF0)
					return hrBadFile;
				else
				{
					// Program change (Cx) and channel pressure (Dx) have one data byte, the other
					// channel messages two; every data byte must be below 0x80.
					int cData = (status & 0xE0) == 0xC0 ? 1 : 2;
					if (off + cData > offLim || rgb[off] >= 0x80 || (cData > 1 && rgb[off + 1] >= 0x80))
						return hrBadFile;
					trk.Append(delta, status << 8, rgb[off], cData > 1 ? rgb[off + 1] : 0, null);
					off += cData;
				}
				delta = 0;
			}
			return 0;
		}

		public int Save()
		{
			List<byte> rgb = new List<byte>();
			int cTrk = m_tracks.Count();
			// Format 0 holds a single track, so a song with more tracks is saved as format 1.
			int format = cTrk > 1 && Format == 0 ? 1 : Format;
			rgb.AddRange(new byte[] { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, (byte)format,
				(byte)(cTrk >> 8), (byte)cTrk, (byte)(TimeDivision >> 8), (byte)TimeDivision });
			for (int i = 1; i <= cTrk; i++)
			{
				Trk trk = m_tracks[i];
				int cb = trk.ByteCount;
				Trk.Parsed p;
				// Bytes up to the first stored end-of-track event are written; with none, the
				// whole track is written.
				for (int off = 0; off < trk.ByteCount && trk.Parse(off, 2, out p) == 0; off += p.len)
					if (Trk.KindOf(p) == Trk.KIND_END) { cb = off; break; }
				// The chunk length adds 4 for the end-of-track event appended below: delta 0, FF
				// 2F, length 0.
				int cbChunk = cb + 4;
				rgb.AddRange(new byte[] { 0x4D, 0x54, 0x72, 0x6B, (byte)(cbChunk >> 24), (byte)(cbChunk >> 16), (byte)(cbChunk >> 8), (byte)cbChunk });
				for (int b = 0; b < cb; b++)
					rgb.Add(trk.m_rgb[b]);
				rgb.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });
			}
			try
			{
				File.WriteAllBytes(Path, rgb.ToArray());
			}
			catch (IOException ex)
			{
				return ex.HResult;
			}
			catch (UnauthorizedAccessException)
			{
				return unchecked((int)0x80070005);
			}
			// Only a successful write clears Modified.
			Modified = 0;
			return 0;
		}

		public void Unload()
		{
			m_tracks.Clear();
			m_flags = 0;
			// A null cursor array makes the next GetNextEvent1 rewind over the current tracks.
			m_rgevNext = null;
		}

		/*---- tempo map ----*/
		// tempo events of all tracks in time order: {ticks, usec per quarter note}
		List<int[]> TempoMap()
		{
			List<int[]> rg = new List<int[]>();
			for (int i = 1; i <= m_tracks.Count(); i++)
			{
				MidiEvent ev;
				int hr, k;
				if (m_tracks[i].FirstEvent(out ev) < 0)
					continue;
				for (; (k = ev.GetKind(out hr)) != Trk.KIND_END; ev.AdvanceToNextEvent())
				{
					string s = ev.GetStringParam(out hr);
					// A tempo meta's three data bytes are a big-endian count of microseconds per
					// quarter note; e.g. 07 A1 20 gives 500000, 120 beats per minute.
					if (k == Trk.KIND_TEMPO && s.Length >= 3)
						rg.Add(new int[] { ev.GetTicks(out hr), (s[0] << 16) | (s[1] << 8) | s[2] });
				}
			}
			rg.Sort((a, b) => a[0].CompareTo(b[0]));
			return rg;
		}

		// the tempo at ticks and the tick it starts at; S_FALSE when the song has no tempo event
		public int FindTempoAt(int ticks, ref int tempo, ref int ticksTempo)
		{
			List<int[]> rg = TempoMap();
			// With no tempo event at or before ticks, 500000 usec per quarter note from tick 0 is
			// returned.
			tempo = usecDefault;
			ticksTempo = 0;
			foreach (int[] t in rg)
				if (t[0] <= ticks)
				{
					tempo = t[1];
					ticksTempo = t[0];
				}
			return rg.Count > 0 ? 0 : 1;
		}

		static byte[] TempoBytes(int usec)
		{
			return new byte[] { (byte)(usec >> 16), (byte)(usec >> 8), (byte)usec };
		}

		// changes the tempo event at ticks or adds one there (to track 1)
		public int SetTempoAt(int ticks, int tempo)
		{
			if (tempo <= 0 || m_tracks.Count() < 1)
				return Trk.E_FAIL;
			for (int i = 1; i <= m_tracks.Count(); i++)
			{
				MidiEvent ev;
				int hr, k;
				m_tracks[i].FirstEvent(out ev);
				// Within each track the scan stops at the first event past ticks; a tempo event
				// exactly at ticks is replaced by deleting it and inserting the new one at the
				// same tick.
				for (; (k = ev.GetKind(out hr)) != Trk.KIND_END && ev.GetTicks(out hr) <= ticks; ev.AdvanceToNextEvent())
					if (k == Trk.KIND_TEMPO && ev.GetTicks(out hr) == ticks)
					{
						ev.DeleteEvent();
						MidiEvent evNew;
						m_tracks[i].InsertAt(null, ticks, Trk.KIND_TEMPO, 0, 0, TempoBytes(tempo), out evNew);
						return 0;
					}
			}
			MidiEvent evIns;
			// With no tempo event at ticks in any track, the new one goes into track 1.
			return m_tracks[1].InsertAt(null, ticks, Trk.KIND_TEMPO, 0, 0, TempoBytes(tempo), out evIns);
		}

		// removes every tempo event and puts one at tick 0 of track 1
		public int SetConstantTempo(int tempo)
		{
			if (tempo <= 0 || m_tracks.Count() < 1)
				return Trk.E_FAIL;
			for (int i = 1; i <= m_tracks.Count(); i++)
			{
				MidiEvent ev;
				int hr, k;
				m_tracks[i].FirstEvent(out ev);
				while ((k = ev.GetKind(out hr)) != Trk.KIND_END)
				{
					// DeleteEvent leaves ev on the following event, so the cursor advances only
					// when nothing was deleted.
					if (k == Trk.KIND_TEMPO)
						ev.DeleteEvent();
					else
						ev.AdvanceToNextEvent();
				}
			}
			MidiEvent evIns;
			return m_tracks[1].InsertAt(null, 0, Trk.KIND_TEMPO, 0, 0, TempoBytes(tempo), out evIns);
		}

		// msec of tick ticksGoal; ticksLeft (ticks left unmapped) is always 0 since the map covers every tick
		public int MillisecsOfTicks1(int ticksGoal, ref int ticksLeft, out double msec)
		{
			// Sums each tempo segment as its ticks times usec per quarter divided by ticks per
			// quarter, up to the change at or past ticksGoal; e.g. with no tempo events, division
			// 480 and ticksGoal 960: 960*500000/480 = 1000000 usec, so 1000 msec.
			double usec = 0;
			int ticks = 0, tempo = usecDefault;
			foreach (int[] t in TempoMap())
			{
				if (t[0] >= ticksGoal)
					break;
				usec += (double)(t[0] - ticks) * tempo / TimeDivision;
				ticks = t[0];
				tempo = t[1];
			}
			usec += (double)(ticksGoal - ticks) * tempo / TimeDivision;
			ticksLeft = 0;
			msec = usec / 1000.0;
			return 0;
		}

		public int TicksOfMillisecs(int msec, ref int ticksLeft, out int ticksAt)
		{
			// This is the inverse of MillisecsOfTicks1: segments are taken while their end stays
			// within msec, and the rest converts at the tempo in force, truncated to whole ticks.
			// For example, 1000 msec at 500000 usec and division 480 gives 960.
			double usec = 0, usecGoal = msec * 1000.0;
			int ticks = 0, tempo = usecDefault;
			foreach (int[] t in TempoMap())
			{
				double usecNext = usec + (double)(t[0] - ticks) * tempo / TimeDivision;
				if (usecNext > usecGoal)
					break;
				usec = usecNext;
				ticks = t[0];
				tempo = t[1];
			}
			ticksLeft = 0;
			ticksAt = ticks + (int)((usecGoal - usec) * TimeDivision / tempo);
			return 0;
		}

		// ticks of the last event of any track
		public void Duration(int fIncludeDisabledTracks, out int ticksDur)
		{
			// Each track's last event's ticks are compared and the largest wins; the result is 0
			// when no track has events.
			ticksDur = 0;
			for (int i = 1; i <= m_tracks.Count(); i++)
			{
				MidiEvent ev;
				int hr;
				if (m_tracks[i].LastEvent(out ev) == 0)
					ticksDur = Math.Max(ticksDur, ev.GetTicks(out hr));
			}
		}

		// bit 0: at most one time signature, bit 1: constant tempo (at most one tempo event)
		public int GetSongFlags()
		{
			int cTimeSig = 0;
			for (int i = 1; i <= m_tracks.Count(); i++)
			{
				MidiEvent ev;
				int hr;
				// FirstEventOf finds each track's first time signature and AdvanceToNext steps
				// through the rest, counting over all tracks.
				m_tracks[i].FirstEventOf(Trk.KIND_TIMESIG, 1, out ev);
				while (ev != null && ev.GetKind(out hr) == Trk.KIND_TIMESIG)
				{
					cTimeSig++;
					ev.AdvanceToNext(Trk.KIND_TIMESIG);
				}
			}
			// Bits 0 and 1 are always recomputed here; the other bits come from SetSongFlags.
			return (m_flags & ~3) | (cTimeSig <= 1 ? 1 : 0) | (TempoMap().Count <= 1 ? 2 : 0);
		}

		public void SetSongFlags(int flags) { m_flags = flags; }

		/*---- playing order ----*/
		public void Rewind()
		{
			// There is one cursor per track at its first event, indexed like the tracks from 1, so
			// slot 0 stays null.
			m_rgevNext = new MidiEvent[m_tracks.Count() + 1];
			for (int i = 1; i <= m_tracks.Count(); i++)
				m_tracks[i].FirstEvent(out m_rgevNext[i]);
		}

		// the next event of all tracks in time order: ticks, evkind the kind, dw the message
		// (status | p1 << 8 | p2 << 16), iTrack the track; S_FALSE and kind 0xFFFF at the end
		public int GetNextEvent1(ref int ticks, ref int evkind, ref int dw, ref short iTrack)
		{
			if (m_rgevNext == null)
				Rewind();
			int iBest = -1, tBest = int.MaxValue, hr;
			for (int i = 1; i < m_rgevNext.Length; i++)
			{
				MidiEvent ev = m_rgevNext[i];
				// The track whose current event has the smallest ticks is chosen; the strict
				// comparison gives ties to the lowest track number.
				if (ev != null && ev.GetKind(out hr) != Trk.KIND_END && ev.GetTicks(out hr) < tBest)
				{
					iBest = i;
					tBest = ev.GetTicks(out hr);
				}
			}
			if (iBest < 0)
			{
				evkind = Trk.KIND_END;
				return 1;
			}
			MidiEvent evBest = m_rgevNext[iBest];
			int kind = evBest.GetKind(out hr);
			int chan = evBest.GetChan(out hr);
			ticks = tBest;
			evkind = kind;
			// Channel kinds carry the status nibble in the high byte, so kind >> 8 restores it
			// with the channel added: a note on at channel 2, note 60, velocity 100 gives 0x92 |
			// 60 << 8 | 100 << 16. Meta and sysex kinds give dw 0.
			dw = kind < 0xF000 ? ((kind >> 8) | chan) | (evBest.GetP1(out hr) << 8) | (evBest.GetP2(out hr) << 16) : 0;
			iTrack = (short)iBest;
			// The chosen track's cursor moves on, so the next call returns the following event.
			evBest.AdvanceToNextEvent();
			return 0;
		}
	}
}
