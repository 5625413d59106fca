using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// The MIDI engine: devices, ports, routing, the current sequence's playback and the metronome.
	public class Midi : AsNative.IMidi
	{
		public const int E_NOTSUPPORTED = unchecked((int)0x8004100E);
		public const int E_BADDEVICEID = unchecked((int)0x80041015);	// also "port needs to be attached"
		public const int E_PORT_NOT_STARTED = E_BADDEVICEID;
		public const int E_FILEFORMAT = unchecked((int)0x80041014);
		public const int S_NO_SYSEX = unchecked((int)0x80041018);
		const int DEVPROP_IsRouteSource = 10;
		const int ST_STOPPED = 1, ST_PAUSED = 2, ST_PREROLLING = 3, ST_PREROLLED = 4, ST_PLAYING = 5, ST_MASK = 0xFF;

		struct PlayEv
		{
			public double msec;	// from the start of playing
			public int dw, iTrack;
			public MidiOutPort port;
		}

		class Route
		{
			public MidiInPort portIn;
			public MidiOutPort portOut;	// null: every started port
			public int mask, p1, p2, parms;
		}

		readonly HostSound m_hsnd;
		readonly List<MidiOutPort> m_rgPortOut = new List<MidiOutPort>();
		readonly List<MidiInPort> m_rgPortIn = new List<MidiInPort>();
		readonly List<Route> m_rgRoute = new List<Route>();
		readonly Queue<int> m_qPlayerPiano = new Queue<int>();
		int m_iStatus, m_flags, m_iTrackPlayerPiano = -1, m_iSyncMode;
		List<PlayEv> m_rgPlay;
		int m_ticksPlayFrom, m_ticksPlayEnd;
		double m_msecPlayFrom;
		Thread m_thPlay;
		volatile bool m_fStopPlay;
		// metronome
		MidiOutPort m_portMet;
		Mix m_mixMet;
		readonly int[] m_rghMetWave = { -1, -1, -1 };
		int m_msecMetLatency, m_iMetState = (int)METSTATE_TYPE.STOP, m_cMetStates;
		short m_iChanMet = 9, m_volMet = 100, m_cTicksLeadin, m_iNoteLeadin = 37, m_iNoteAccent = 76, m_iNoteBeat = 77;

		internal Midi(HostSound hsnd)
		{
			m_hsnd = hsnd;
		}

		public AsNative.MidiSequence Sequence { get; set; }
		public int LedStatus { get; set; }
		public int MsecSlaveTimeCodeOffset { get; set; }
		internal bool IsPlaying { get { return m_iStatus >= ST_PLAYING; } }

		// Set: the track whose notes are shown; get: the next queued key (bit 7 down, low 7 bits note), -1 when none
		public int PlayerPianoStatus
		{
			get { lock (m_qPlayerPiano) return m_qPlayerPiano.Count > 0 ? m_qPlayerPiano.Dequeue() : -1; }
			set { m_iTrackPlayerPiano = value; }
		}

		/*---- devices ----*/
		// Out device -1 is the MIDI mapper, 0 the stand-in port; properties as in MIDIOUTCAPS:
		// 1 manufacturer, 2 product, 3 driver version, 4 technology, 5 voices, 6 notes, 7 channel mask, 8 support
		public int DevPropOutInt(short idevOut, short iProp, out int iVal)
		{
			iVal = 0;
			if (idevOut < -1 || idevOut >= MidiOutDev.Count)
				return E_BADDEVICEID;
			switch (iProp)
			{
				case 3: iVal = 0x100; break;
				case 4: iVal = idevOut == -1 ? midiDeviceTechnology.kkMidiDevOut_MAPPER : 1 /* MOD_MIDIPORT */; break;
				case 7: iVal = 0xFFFF; break;
			}
			return 0;
		}

		public int DevPropOutStr(short idevOut, short iProp, out string str)
		{
			str = null;
			if (idevOut < -1 || idevOut >= MidiOutDev.Count)
				return E_BADDEVICEID;
			str = idevOut == -1 ? "MIDI Mapper" : MidiOutDev.Name;
			return 0;
		}

		// In properties as in MIDIINCAPS: 1 manufacturer, 2 product, 3 driver version, 8 support; 10 source of a routing
		public int DevPropInInt(short idevIn, short iProp, out int iVal)
		{
			iVal = 0;
			if (idevIn < 0 || idevIn >= MidiInDev.Count)
				return E_BADDEVICEID;
			if (iProp >= 4 && iProp <= 7)
				return E_NOTSUPPORTED;
			if (iProp == 3)
				iVal = 0x100;
			else if (iProp == DEVPROP_IsRouteSource)
				lock (m_rgRoute)
					iVal = m_rgRoute.Exists(r => r.portIn.DevIdIn == idevIn) ? 1 : 0;
			return 0;
		}

		public int DevPropInStr(short idevIn, short iProp, out string str)
		{
			str = null;
			if (idevIn < 0 || idevIn >= MidiInDev.Count)
				return E_BADDEVICEID;
			str = MidiInDev.Name;
			return 0;
		}

		void IMidi.DevPropInStr(short idevIn, int iProp, out string str) { DevPropInStr(idevIn, (short)iProp, out str); }
		int IMidi.DevPropOutInt(short idevOut, int iProp, out int iVal) { return DevPropOutInt(idevOut, (short)iProp, out iVal); }
		int IMidi.DevPropOutStr(short idevOut, int iProp, out string str) { return DevPropOutStr(idevOut, (short)iProp, out str); }

		public AsNative.MidiInPort GetMidiInPort(out int hr)
		{
			MidiInPort port = new MidiInPort(this);
			m_rgPortIn.Add(port);
			hr = 0;
			return port;
		}

		public AsNative.MidiOutPort GetMidiOutPortForDev(short idevOut, out int hr)
		{
			MidiOutPort port = new MidiOutPort(this, idevOut);
			m_rgPortOut.Add(port);
			hr = 0;
			return port;
		}

		// No ReWire host and no VST instruments here
		public AsNative.MidiOutPort GetMidiOutPortForRewire(int iRewireDevBus, out int hr) { hr = E_NOTSUPPORTED; return null; }
		public AsNative.MidiOutPort GetMidiOutPortForVSTi(AsNative.VstEffect pvst, out int hr) { hr = E_NOTSUPPORTED; return null; }

		public void SetFlags(int flags) { m_flags = flags; }
		public void SetSyncMode(short iSyncMode) { m_iSyncMode = iSyncMode; }

		/*---- routing ----*/
		// mask (1 on, 8 transpose down, 1024 controllers, 2048 notes iParm1..iParm2), parms transpose << 16 | chan to << 8 | chan from (16 any)
		public int AddRouting(AsNative.MidiInPort portIn, int mask, int iParm1, int iParm2, AsNative.MidiOutPort portOut, int parms)
		{
			if (portIn == null)
				return E_BADDEVICEID;
			lock (m_rgRoute)
				m_rgRoute.Add(new Route { portIn = portIn, mask = mask, p1 = iParm1, p2 = iParm2, portOut = portOut, parms = parms });
			return 0;
		}

		public void DeleteAllRouting()
		{
			lock (m_rgRoute)
				m_rgRoute.Clear();
		}

		// Sends what matches a routing of the port on; returns whether a routing took it
		bool RouteEvent(MidiInPort portIn, int dw)
		{
			int status = dw & 0xFF, iParm1 = dw >> 8 & 0x7F, iParm2 = dw >> 16 & 0x7F;
			if (status < 0x80 || status >= 0xF0)
				return false;
			bool fRouted = false;
			lock (m_rgRoute)
			{
				foreach (Route r in m_rgRoute)
				{
					if (r.portIn != portIn || (r.mask & 1) == 0)
						continue;
					int cmd = status & 0xF0, iChanFrom = r.parms & 0xFF, iChanTo = r.parms >> 8 & 0xFF, iTranspose = r.parms >> 16 & 0xFF;
					bool fNote = cmd == 0x80 || cmd == 0x90 || cmd == 0xA0;
					if ((r.mask & 3072) == 2048 && (!fNote || iParm1 < r.p1 || iParm1 > r.p2))
						continue;
					if ((r.mask & 3072) == 1024 && cmd != 0xB0)
						continue;
					if (iChanFrom != 16 && (status & 15) != iChanFrom)
						continue;
					int q1 = iParm1;
					if (fNote)
						q1 = Math.Max(0, Math.Min(127, iParm1 + ((r.mask & 8) != 0 ? -iTranspose : iTranspose)));
					int statusOut = cmd | (iChanTo != 16 ? iChanTo : status & 15);
					foreach (MidiOutPort port in r.portOut != null ? new List<MidiOutPort> { r.portOut } : m_rgPortOut)
						if (port.GetOutStart() != 0)
							port.Send(port.DevMsec, statusOut, q1, iParm2);
					fRouted = true;
				}
			}
			return fRouted;
		}

		// From a started MIDI in port: msec is Environment.TickCount when it arrived
		internal void MidiIn(MidiInPort port, int msec, int dw)
		{
			if (RouteEvent(port, dw))
				return;
			int msecSinceRecStarted = msec - m_hsnd.ClockGetParam(HostSound.WE_CLK_REC_START);
			int idevIn = port.DevIdIn;
			m_hsnd.Post(h => h.Handle_MidiEvent(idevIn, msecSinceRecStarted, dw));
		}

		// Recording starts: the started in ports start again, so their devices' times count from here
		internal void RestartMidiIn()
		{
			foreach (MidiInPort port in m_rgPortIn)
				if (port.GetInStart() != 0)
				{
					port.SetInStart(0);
					port.SetInStart(1);
				}
		}

		/*---- status and playback ----*/
		public int GetStatus() { return m_iStatus; }

		// The low byte is the state: 0 off, 1 stopped, 2 paused, 3 prerolling, 4 prerolled, 5 playing
		public int SetStatus(int iStateWithFlags)
		{
			int iState = iStateWithFlags & ST_MASK;
			if (iStateWithFlags == IMidi.AS_INPUT_INACTIVE)
				foreach (MidiInPort port in m_rgPortIn)
					port.SetInStart(0);
			if (iState < ST_PREROLLING)
			{
				StopPlaying(iState < ST_PAUSED);
				m_iStatus = iState;
				return 0;
			}
			if (m_iStatus >= ST_PLAYING)
				return 0;
			if (m_iStatus != ST_PREROLLED || iState == ST_PREROLLING)
			{
				int hr = Preroll();
				if (hr != 0)
					return hr;
				m_iStatus = ST_PREROLLED;
			}
			if (iState >= ST_PLAYING)
			{
				m_fStopPlay = false;
				m_hsnd.ClockRun(m_msecPlayFrom, true);
				m_thPlay = new Thread(Play);
				m_thPlay.IsBackground = true;
				m_iStatus = iState;
				m_thPlay.Start();
			}
			return 0;
		}

		// Lists the sequence's channel events from the clock's position up to its end, each with its time and its
		// track's port; a track plays while its play bit (Flags 1) is on, the program's tracks with their volume and pan
		int Preroll()
		{
			if (Sequence == null)
				return E_FILEFORMAT;
			m_msecPlayFrom = m_hsnd.ClockGetParam(HostSound.WE_CLK_MSEC);
			m_ticksPlayFrom = TicksOfMsec(Sequence, m_msecPlayFrom);
			m_ticksPlayEnd = TicksOfClockParam(HostSound.WE_CLK_END);
			if (m_ticksPlayEnd <= 0)
				m_ticksPlayEnd = int.MaxValue;
			List<PlayEv> rg = new List<PlayEv>();
			Dictionary<int, MidiOutPort> dictPort = new Dictionary<int, MidiOutPort>();
			ISequence seq = Sequence;
			int ticks = 0, kind = 0, dw = 0;
			short iTrack = 0;
			seq.Rewind();
			while (seq.GetNextEvent1(ref ticks, ref kind, ref dw, ref iTrack) == 0 && kind != 0xFFFF)
			{
				int cmd = dw & 0xF0;
				// Meta events and system exclusive are not sent; before the start only the channel state is (no notes)
				if (kind >= 0xF000 || cmd < 0x80 || ticks >= m_ticksPlayEnd || (Sequence.Tracks[iTrack].Flags & 1) == 0
					|| (ticks < m_ticksPlayFrom && (cmd == 0x80 || cmd == 0x90 || cmd == 0xA0)))
					continue;
				MidiOutPort port;
				if (!dictPort.TryGetValue(iTrack, out port))
				{
					dictPort[iTrack] = port = PortOfTrack(iTrack);
					if (port != null && m_hsnd.Handler is astudio.Core && Sequence == astudio.g.Seq)
						foreach (int ctrl in new[] { 7, 10 })
							rg.Add(new PlayEv { iTrack = iTrack, port = port, dw = 0xB0 | (dw & 15) | ctrl << 8
								| (ctrl == 7 ? astudio.TrkUtil.TrackVol(iTrack) : astudio.TrkUtil.TrackPan(iTrack)) << 16 });
				}
				if (port == null)
					continue;
				rg.Add(new PlayEv { iTrack = iTrack, dw = dw, port = port,
					msec = ticks < m_ticksPlayFrom ? 0 : MsecOfTicks(Sequence, ticks) - m_msecPlayFrom });
			}
			if (rg.Count > 0 && !rg.Exists(ev => ev.port.GetOutStart() != 0))
				return E_PORT_NOT_STARTED;
			m_rgPlay = rg;
			if ((m_iSyncMode & 15) == 2)
				SendSyncPosition();
			return 0;
		}

		// The program's port for the track, else the first started port
		MidiOutPort PortOfTrack(int iTrack)
		{
			MidiOutPort port = null;
			if (m_hsnd.Handler is astudio.Core && Sequence == astudio.g.Seq)
				port = astudio.SynthMgr.GetMidiOutPort(astudio.TrkUtil.TrackPort(iTrack));
			return port ?? m_rgPortOut.Find(p => p.GetOutStart() != 0);
		}

		void StopPlaying(bool fStopClock)
		{
			Thread th = m_thPlay;
			if (th != null)
			{
				m_fStopPlay = true;
				if (th != Thread.CurrentThread)
					th.Join();
				m_thPlay = null;
				foreach (MidiOutPort port in m_rgPortOut)
					if (port.GetOutStart() != 0)
						port.AllNotesOff(port.DevMsec);
			}
			m_hsnd.ClockRun(0, false);
		}

		// Sends each event at its time; metronome clicks on every beat while it is on; as sync master beat clock (24 a
		// quarter note) or MTC quarter frames; at the end, playing goes on from the clock's start when it loops, else
		// the end of the song is told once
		void Play()
		{
			Stopwatch sw = new Stopwatch();
			List<PlayEv> rg = null;
			int iEv = 0, tpq = Math.Max(Sequence.TimeDivision, 1), ticksClick = 0, iSync = 0;
			int fps = Math.Max(m_hsnd.ClockGetParam(HD_CLOCK.HDCP_FPS), 24);
			bool fDone = false, fMaster = (m_iSyncMode & 15) == 2, fMtc = (m_iSyncMode & 0x100) != 0;
			double msecEnd = 0, msecBase = 0;	// the time where the loop started
			bool fEnd = false;
			while (!m_fStopPlay)
			{
				if (rg == null)
				{
					if (!sw.IsRunning)
					{
						sw.Start();
						foreach (MidiOutPort port in m_rgPortOut)
							port.m_msecPlayBase = port.DevMsec;
					}
					rg = m_rgPlay;
					iEv = iSync = 0;
					ticksClick = (m_ticksPlayFrom + tpq - 1) / tpq * tpq;
					fEnd = m_ticksPlayEnd != int.MaxValue;
					msecEnd = fEnd ? MsecOfTicks(Sequence, m_ticksPlayEnd) - m_msecPlayFrom : 0;
					if (fMaster && !fMtc)
						SendSync(m_ticksPlayFrom == 0 ? 0xFA : 0xFB);
				}
				if (iEv >= rg.Count && !fDone && sw.Elapsed.TotalMilliseconds - msecBase >= msecEnd)
				{
					if (fMaster && !fMtc)
						SendSync(0xFC);
					if (fEnd && m_hsnd.ClockGetParam(HostSound.WE_CLK_LOOP) != 0)
					{
						foreach (MidiOutPort port in m_rgPortOut)
							if (port.GetOutStart() != 0)
								port.AllNotesOff(port.DevMsec);
						m_hsnd.ClockRun(MsecOfTicks(Sequence, Math.Max(TicksOfClockParam(HostSound.WE_CLK_START), 0)), true);
						if (Preroll() == 0)
						{
							msecBase += msecEnd;
							foreach (MidiOutPort port in m_rgPortOut)
								port.m_msecPlayBase += (long)Math.Round(msecEnd);
							rg = null;
							continue;
						}
					}
					m_hsnd.Post(h => h.Handle_DonePlayingMidi());
					fDone = true;
				}
				double msecLim = fDone || !fEnd ? double.MaxValue : msecEnd;
				double msecEv = iEv < rg.Count ? rg[iEv].msec : double.MaxValue;
				double msecClick = m_iMetState == (int)METSTATE_TYPE.STOP || m_iMetState == (int)METSTATE_TYPE.LEADIN ? double.MaxValue
					: MsecOfTicks(Sequence, ticksClick) - m_msecPlayFrom;
				double msecSync = !fMaster || fDone ? double.MaxValue : fMtc ? iSync * 250.0 / fps
					: MsecOfTicks(Sequence, m_ticksPlayFrom + (int)((long)iSync * tpq / 24)) - m_msecPlayFrom;
				double msec = Math.Min(msecEv, Math.Min(msecClick, msecSync));
				if (msec >= msecLim || msec == double.MaxValue)
				{
					Thread.Sleep(5);
					continue;
				}
				while (!m_fStopPlay && sw.Elapsed.TotalMilliseconds - msecBase < msec)
					Thread.Sleep(1);
				if (m_fStopPlay)
					break;
				if (msec == msecSync)
				{
					SendSync(fMtc ? QuarterFrame(iSync, fps) : new[] { 0xF8 });
					iSync++;
					continue;
				}
				if (msec == msecClick)
				{
					Click(ticksClick % (4 * tpq) == 0 ? 1 : 2, msec, m_cMetStates);
					ticksClick += tpq;
					continue;
				}
				PlayEv ev = rg[iEv++];
				ev.port.Send(ev.port.m_msecPlayBase + (long)Math.Round(ev.msec), ev.dw & 0xFF, ev.dw >> 8 & 0x7F, ev.dw >> 16 & 0x7F);
				int cmd = ev.dw & 0xF0;
				if ((m_flags & 4) != 0 && ev.iTrack == m_iTrackPlayerPiano && (cmd == 0x80 || cmd == 0x90))
				{
					lock (m_qPlayerPiano)
						m_qPlayerPiano.Enqueue((ev.dw >> 8 & 0x7F) | (cmd == 0x90 && (ev.dw >> 16 & 0x7F) != 0 ? 128 : 0));
					m_hsnd.Post(h => h.Handle_PlayerPianoEvent());
				}
			}
		}

		/*---- sync master ----*/
		// The ports of external MIDI devices (technology MOD_MIDIPORT), each device once, get the system messages
		void SendSync(params int[] rgb)
		{
			List<int> rgDev = new List<int>();
			foreach (MidiOutPort port in m_rgPortOut)
				if (port.GetOutStart() != 0 && port.GetPropInt(4) == 1 && !rgDev.Contains(port.GetDevIdOut()))
				{
					rgDev.Add(port.GetDevIdOut());
					if (rgb[0] != 0xF0)
						port.Send(port.DevMsec, rgb[0], rgb.Length > 1 ? rgb[1] : 0, rgb.Length > 2 ? rgb[2] : 0);
					else
					{
						port.SysexOutInit();
						foreach (int b in rgb)
							port.SysexOutByte((short)b);
						port.SysexOutPut();
					}
				}
		}

		// Where playing starts: the song position in sixteenth notes, or the MTC full frame
		void SendSyncPosition()
		{
			int[] rgTime = Smpte(m_msecPlayFrom, Math.Max(m_hsnd.ClockGetParam(HD_CLOCK.HDCP_FPS), 24));
			int pos = (int)((long)m_ticksPlayFrom * 4 / Math.Max(Sequence.TimeDivision, 1));
			if ((m_iSyncMode & 0x100) == 0)
				SendSync(0xF2, pos & 0x7F, pos >> 7 & 0x7F);
			else
				SendSync(0xF0, 0x7F, 0x7F, 1, 1, rgTime[0], rgTime[1], rgTime[2], rgTime[3], 0xF7);
		}

		// Hours (with the rate code in bits 5-6), minutes, seconds and frames of a song time
		static int[] Smpte(double msec, int fps)
		{
			long frames = (long)(msec * fps / 1000);
			int rate = fps == 24 ? 0 : fps == 25 ? 1 : 3;
			return new int[] { (int)(frames / (fps * 3600)) % 24 | rate << 5, (int)(frames / (fps * 60) % 60), (int)(frames / fps % 60), (int)(frames % fps) };
		}

		// Quarter frame iSync of playing: piece iSync % 8 of the time where its group of eight started
		int[] QuarterFrame(int iSync, int fps)
		{
			int iPiece = iSync % 8;
			int[] rgTime = Smpte(m_msecPlayFrom + (iSync - iPiece) * 250.0 / fps, fps);
			int val = rgTime[3 - iPiece / 2];
			return new int[] { 0xF1, iPiece << 4 | (iPiece % 2 == 0 ? val & 15 : val >> 4) };
		}

		int TicksOfClockParam(int iParam)
		{
			return (int)((long)m_hsnd.ClockGetParam(iParam) * Math.Max(Sequence.TimeDivision, 1) / 15360);
		}

		/*---- metronome ----*/
		// Click iClick (0 lead-in, 1 accent, 2 beat): a short note on the metronome's port, or its wave started
		// in the mix, none at volume 0 (silent when not playing, or after the lead-in); told to the handler unless the
		// state was set again since cMetStates (Met.Sync counts the lead-in's clicks as they are told)
		void Click(int iClick, double msec, int cMetStates)
		{
			MidiOutPort port = m_portMet;
			int iNote = iClick == 0 ? m_iNoteLeadin : iClick == 1 ? m_iNoteAccent : m_iNoteBeat;
			if (m_volMet != 0 && port != null && port.GetOutStart() != 0)
			{
				long msecDev = port.m_msecPlayBase + (long)Math.Round(msec);
				port.Send(msecDev, 0x90 | m_iChanMet, iNote, m_volMet);
				port.Send(msecDev, 0x80 | m_iChanMet, iNote, 0);
			}
			else if (m_volMet != 0 && port == null && m_mixMet != null)
				m_mixMet.AddEvent(m_rghMetWave[iClick], 0);
			m_hsnd.Post(h => { if (cMetStates == m_cMetStates) h.Handle_MetronomeClick(); });
		}

		// portOut null: clicks are audio, the waves of SetMetWave started in mix pmix; msecLatency latency in msec
		public int SetMetDevice(AsNative.MidiOutPort portOut, AsNative.Mix pmix, int msecLatency)
		{
			m_portMet = portOut;
			m_mixMet = pmix;
			m_msecMetLatency = msecLatency;
			return 0;
		}

		public int SetMetParms(short iChan, short iVol, short cTicksLeadin, short iNoteLeadin, short iNoteAccent, short iNoteBeat)
		{
			m_iChanMet = iChan;
			m_volMet = iVol;
			m_cTicksLeadin = cTicksLeadin;
			m_iNoteLeadin = iNoteLeadin;
			m_iNoteAccent = iNoteAccent;
			m_iNoteBeat = iNoteBeat;
			return 0;
		}

		// Lead-in clicks one beat apart at the tempo of the position, before playing starts; with the last one the
		// state goes back to the one before, so the beats go on clicking while playing. START_WAVE while not playing
		// clicks on every beat after the clock's position at the song's tempo, until the state is set again or
		// playing starts
		public int SetMetState(int iState)
		{
			int iStateBeats = m_iMetState == (int)METSTATE_TYPE.LEADIN ? (int)METSTATE_TYPE.WAVE : m_iMetState;
			int cMetStates = Interlocked.Increment(ref m_cMetStates);
			m_iMetState = iState;
			if (iState == (int)METSTATE_TYPE.START_WAVE && Sequence != null && !IsPlaying)
			{
				MidiSequence seq = Sequence;
				int tpq = Math.Max(seq.TimeDivision, 1);
				double msecFrom = m_hsnd.ClockGetParam(HostSound.WE_CLK_MSEC);
				int ticksClick = TicksOfMsec(seq, msecFrom + 1) / tpq * tpq + tpq;	// the clock's whole msec can fall before its beat
				if (m_portMet != null)
					m_portMet.m_msecPlayBase = m_portMet.DevMsec;
				Thread thBeats = new Thread(() =>
				{
					Stopwatch sw = Stopwatch.StartNew();
					for (; ; ticksClick += tpq)
					{
						double msec = MsecOfTicks(seq, ticksClick) - msecFrom;
						while (cMetStates == m_cMetStates && !IsPlaying && sw.Elapsed.TotalMilliseconds < msec)
							Thread.Sleep(1);
						if (cMetStates != m_cMetStates || IsPlaying)
							return;
						Click(ticksClick % (4 * tpq) == 0 ? 1 : 2, msec, cMetStates);
					}
				});
				thBeats.IsBackground = true;
				thBeats.Start();
			}
			if (iState == (int)METSTATE_TYPE.LEADIN && Sequence != null)
			{
				int tempo = 500000, ticksTempo = 0, cClicks = m_cTicksLeadin + 1;
				Sequence.FindTempoAt(m_hsnd.ClockGetParam(HostSound.WE_CLK_TICKS), ref tempo, ref ticksTempo);
				if (m_portMet != null)
					m_portMet.m_msecPlayBase = m_portMet.DevMsec;
				Thread th = new Thread(() =>
				{
					Stopwatch sw = Stopwatch.StartNew();
					for (int i = 0; i < cClicks && m_iMetState == (int)METSTATE_TYPE.LEADIN; i++)
					{
						double msec = i * tempo / 1000.0;
						while (sw.Elapsed.TotalMilliseconds < msec)
							Thread.Sleep(1);
						if (i == cClicks - 1)
							Interlocked.CompareExchange(ref m_iMetState, iStateBeats, (int)METSTATE_TYPE.LEADIN);
						Click(0, msec, cMetStates);
					}
				});
				th.IsBackground = true;
				th.Start();
			}
			return 0;
		}

		// Click iClick's wave is the mix's event handle hWave
		public int SetMetWave(int iClick, int hWave)
		{
			if (iClick < 0 || iClick >= m_rghMetWave.Length)
				return iWave.E_FAIL;
			m_rghMetWave[iClick] = hWave;
			return 0;
		}

		/*---- time ----*/
		internal static double MsecOfTicks(MidiSequence seq, int ticks)
		{
			double msec;
			int ticksLeft = 0;
			if (seq.MillisecsOfTicks1(ticks, ref ticksLeft, out msec) != 0)
				return 0;
			if (ticksLeft > 0)
			{
				int tempo = 500000, ticksTempo = 0;
				seq.FindTempoAt(ticks, ref tempo, ref ticksTempo);
				msec += (double)tempo * ticksLeft / (Math.Max(seq.TimeDivision, 1) * 1000.0);
			}
			return msec;
		}

		internal static int TicksOfMsec(MidiSequence seq, double msec)
		{
			int ticks = 0, ticksLeft = 0;
			if (msec <= 0 || seq.TicksOfMillisecs((int)msec, ref ticksLeft, out ticks) != 0)
				return 0;
			return ticks + ticksLeft;
		}
	}
}
