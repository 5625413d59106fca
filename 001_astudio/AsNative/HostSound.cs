using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// The sound engine: the clock, the MIDI engine, properties, and the events it sends the program.
	public class HostSound : AsNative.IHostSound
	{
		// Clock parameters (1 frame rate, 2 transport mask, 3 active track, 10 clock source, 11 time signature, 12 tempo);
		// 7 and 8 the start and end of playing (in ticks of 15360 a quarter note, -1 or 0 for none), 9 looping from end to start
		public const int WE_CLK_SET_SAMPLE = 4, WE_CLK_MSEC = 5, WE_CLK_TICKS = 6, WE_CLK_SAMPLE = 4, WE_CLK_REC_START = 15;
		public const int WE_CLK_START = 7, WE_CLK_END = 8, WE_CLK_LOOP = 9;
		const int CLK_FPS = 1, CLK_TRANSPORT = 2, CLK_TIMESIG = 11, CLK_TEMPO = 12;
		const int msecTimer = 50;

		IAsNativeEventHandler m_handler;
		Midi m_midi;
		IAsRewire m_rewire;
		readonly Dictionary<int, int> m_dictProp = new Dictionary<int, int>();
		readonly Dictionary<int, int> m_dictClk = new Dictionary<int, int>();
		readonly int[] m_rgBufsMax = new int[8];
		System.Threading.Timer m_timer;
		int m_fTimerQueued, m_evf;
		// the clock: song msec at the last set, running while MIDI plays or the transport runs (bit 4, not held by bit 2)
		readonly Stopwatch m_swClk = new Stopwatch();
		double m_msecClk;
		bool m_fMidiRuns;
		int m_iSamplesPerSec = 44100;

		public HostSound()
		{
			m_dictClk[CLK_FPS] = 30;
		}

		internal IAsNativeEventHandler Handler { get { return m_handler; } }

		// Runs a handler call on the handler's thread (a form's), or here when the handler is no control
		internal void Post(Action<IAsNativeEventHandler> act)
		{
			IAsNativeEventHandler h = m_handler;
			Control ctl = h as Control;
			if (h == null)
				return;
			if (ctl == null)
			{
				act(h);
				return;
			}
			if (!ctl.IsHandleCreated || ctl.IsDisposed)
			{
				m_fTimerQueued = 0;		// a dropped timer tick must not stop the next ones
				return;
			}
			try
			{
				ctl.BeginInvoke(act, h);
			}
			catch (InvalidOperationException)
			{
			}
		}

		public void SetEventHandler(AsNative.IAsNativeEventHandler handler)
		{
			m_handler = handler;
			if (m_timer != null)
				m_timer.Dispose();
			m_timer = null;
			if (handler != null)
				m_timer = new System.Threading.Timer(s => TimerTick(), null, msecTimer, msecTimer);
		}

		void TimerTick()
		{
			if (Interlocked.CompareExchange(ref m_fTimerQueued, 1, 0) == 0)
				Post(h => { m_fTimerQueued = 0; h.Handle_Timer(); });
		}

		public void CreateMidi(out AsNative.Midi midi)
		{
			if (m_midi == null)
				m_midi = new Midi(this);
			midi = m_midi;
		}

		public int CreateSequence(out AsNative.MidiSequence seq)
		{
			seq = new MidiSequence();
			return 0;
		}

		/*---- clock ----*/
		double MsecClock()
		{
			return m_msecClk + m_swClk.Elapsed.TotalMilliseconds;
		}

		// MIDI playback starts (at msec) or stops the clock
		internal void ClockRun(double msec, bool fRun)
		{
			if (fRun)
				SetMsecClock(msec);
			m_fMidiRuns = fRun;
			UpdateClockRun();
		}

		void SetMsecClock(double msec)
		{
			m_msecClk = msec;
			if (m_swClk.IsRunning)
				m_swClk.Restart();
			else
				m_swClk.Reset();
		}

		void UpdateClockRun()
		{
			int mask;
			m_dictClk.TryGetValue(CLK_TRANSPORT, out mask);
			bool fRun = m_fMidiRuns || ((mask & 4) != 0 && (mask & 2) == 0);
			if (fRun && !m_swClk.IsRunning)
				m_swClk.Start();
			else if (!fRun && m_swClk.IsRunning)
			{
				m_msecClk = MsecClock();
				m_swClk.Reset();
			}
		}

		MidiSequence Seq { get { return m_midi != null ? m_midi.Sequence : null; } }

		public int ClockGetParam(int iParam)
		{
			int iVal;
			switch (iParam)
			{
				case WE_CLK_MSEC:
					return (int)MsecClock();
				case WE_CLK_SAMPLE:
					return (int)(MsecClock() * m_iSamplesPerSec / 1000.0);
				case WE_CLK_TICKS:
					return Seq != null ? Midi.TicksOfMsec(Seq, MsecClock()) : 0;
				case CLK_TIMESIG:
					return (4 << 8) | 4;
				case CLK_TEMPO:
					int tempo = 500000, ticksTempo = 0;
					if (Seq != null)
						Seq.FindTempoAt(ClockGetParam(WE_CLK_TICKS), ref tempo, ref ticksTempo);
					return tempo;
			}
			m_dictClk.TryGetValue(iParam, out iVal);
			return iVal;
		}

		public void ClockSetParam(int iParam, int iVal)
		{
			if (iParam == WE_CLK_SET_SAMPLE)
			{
				SetMsecClock(iVal * 1000.0 / m_iSamplesPerSec);
				return;
			}
			m_dictClk[iParam] = iVal;
			if (iParam == CLK_TRANSPORT)
				UpdateClockRun();
			else if (iParam == WE_CLK_REC_START && iVal != 0 && m_midi != null)
				m_midi.RestartMidiIn();
		}

		/*---- properties ----*/
		public int GetPropInt(int iProp)
		{
			int iVal;
			switch (iProp)
			{
				case IHostSound.CKB_MEM_AVAIL:
					return KbMemInfo("MemAvailable:");
				case IHostSound.CKB_MEM_FREE:
					return KbMemInfo("MemFree:");
				case 12:	// device counts: MIDI out, MIDI in, audio out, audio in
					return MidiOutDev.Count | MidiInDev.Count << 4 | 1 << 8 | 1 << 12;
			}
			m_dictProp.TryGetValue(iProp, out iVal);
			return iVal;
		}

		static int KbMemInfo(string strKey)
		{
			if (File.Exists("/proc/meminfo"))
				foreach (string strLine in File.ReadAllLines("/proc/meminfo"))
					if (strLine.StartsWith(strKey))
						return (int)Math.Min(int.MaxValue, long.Parse(strLine.Substring(strKey.Length).Trim().Split(' ')[0]));
			return 0;
		}

		public int SetPropInt(int iProp, int iVal)
		{
			m_dictProp[iProp] = iVal;
			return 0;
		}

		public int get_BufsAlloc(int iKind) { return 0; }
		public int get_BufsMax(int iKind) { return m_rgBufsMax[iKind]; }
		public void set_BufsMax(int iKind, int cBufs) { m_rgBufsMax[iKind] = cBufs; }

		public string StrOfHresult(int hr)
		{
			switch (hr)
			{
				case Midi.E_BADDEVICEID: return "The MIDI device is not available.";
				case Midi.E_NOTSUPPORTED: return "Not supported by the device.";
				case Midi.E_FILEFORMAT: return "There is no song to play.";
			}
			return "Error 0x" + hr.ToString("X8");
		}

		// No background (audio) work runs here, so no error comes from it
		public int BackgroundErr(out int hr, out int iTrack)
		{
			hr = 0;
			iTrack = -1;
			return 0;
		}

		// Flags gathered since the last call
		public int EventFlags() { return Interlocked.Exchange(ref m_evf, 0); }

		// The engine keeps no log of its own
		public System.IntPtr LogBuf(out int cb)
		{
			cb = 0;
			return IntPtr.Zero;
		}

		// Copies cbHi:cbLo bytes (high 30-bit part, low part) from pathSrc at offSrcHi:offSrcLo into pathDst at offDstHi:offDstLo
		public int CopyFileRange(string pathSrc, string pathDst, int offSrcHi, int offSrcLo, int cbHi, int cbLo, int offDstHi, int offDstLo)
		{
			long cb = ((long)cbHi << 30) | (uint)cbLo;
			using (FileStream fsSrc = File.OpenRead(pathSrc))
			using (FileStream fsDst = File.OpenWrite(pathDst))
			{
				fsSrc.Position = ((long)offSrcHi << 30) | (uint)offSrcLo;
				fsDst.Position = ((long)offDstHi << 30) | (uint)offDstLo;
				byte[] rgb = new byte[65536];
				while (cb > 0)
				{
					int cbRead = fsSrc.Read(rgb, 0, (int)Math.Min(cb, rgb.Length));
					if (cbRead <= 0)
						return unchecked((int)0x80004005);
					fsDst.Write(rgb, 0, cbRead);
					cb -= cbRead;
				}
			}
			return 0;
		}

		public void SetRewire(AsNative.IAsRewire pRewire) { m_rewire = pRewire; }

		/*---- audio players ----*/
		public void CreateMix(out AsNative.Mix pmix) { pmix = new Mix(); }
		// No ASIO driver and no DirectShow here
		public int CreatePlayAsio(out AsNative.PlayAsio pPlayAsio) { pPlayAsio = null; return Midi.E_NOTSUPPORTED; }

		public int CreatePlayDirShow(out AsNative.IPlayDirShow pPlayDirShow) { pPlayDirShow = null; return Midi.E_NOTSUPPORTED; }
		// Both open the one audio output
		public int CreatePlayWaveOut(out AsNative.IPlayWave pPlayWave)
		{
			pPlayWave = new PlayWave(this);
			return 0;
		}

		public int CreatePlayCoreAudio(out AsNative.IPlayWave pPlayWave) { return CreatePlayWaveOut(out pPlayWave); }

		/*---- audio in ----*/
		readonly Dictionary<iWave, Thread> m_dictRec = new Dictionary<iWave, Thread>();

		// Records from the wave's input device (SetDevIdIn) in the wave's format: what the device hears from now on
		// is appended to the wave's samples as it arrives (under lock of the wave), until WaveInStop
		public int WaveInStart(AsNative.iWave wave)
		{
			if (wave.GetDevIdIn() < 0 || wave.GetDevIdIn() >= AudioInDev.Count)
				return Midi.E_BADDEVICEID;
			lock (m_dictRec)
			{
				if (m_dictRec.ContainsKey(wave))
					return 0;
				AudioInDev dev = new AudioInDev();
				Thread th = new Thread(() => Record(wave, dev));
				th.IsBackground = true;
				m_dictRec[wave] = th;
				th.Start();
			}
			return 0;
		}

		void Record(iWave wave, AudioInDev dev)
		{
			Stopwatch sw = Stopwatch.StartNew();
			long cDone = 0;
			for (;;)
			{
				Thread th;
				lock (m_dictRec)
					if (!m_dictRec.TryGetValue(wave, out th) || th != Thread.CurrentThread)
						return;
				long cDue = (long)(sw.Elapsed.TotalSeconds * wave.SamplesPerSecond);
				if (cDue > cDone)
					lock (wave)
						dev.Read(wave, (int)(cDue - cDone));
				cDone = cDue;
				Thread.Sleep(10);
			}
		}

		public int WaveInStop(AsNative.iWave wave)
		{
			Thread th;
			lock (m_dictRec)
			{
				if (!m_dictRec.TryGetValue(wave, out th))
					return 0;
				m_dictRec.Remove(wave);
			}
			th.Join();
			return 0;
		}
	}
}
