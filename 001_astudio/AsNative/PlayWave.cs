/*
 * Plays a range of frames, either from an in-memory copy of a wave's bytes or from a Mix read on
 * demand, and paces the writes to an AudioOutDev by a stopwatch. The expected order is SetSrcWave,
 * then Send to fix the range and open the device, then SetPause(0) to start a background thread
 * running Play. SetPause with a nonzero flag, or Close, stops that thread and waits for it. The
 * thread and the caller share m_cPlayed, m_fStop, m_th and Pause. When the range runs out without
 * a stop, the thread marks itself paused and posts Handle_DonePlayingWave to the host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// The audio player: plays a range of a wave's samples to the audio out device in real time, starting unpaused.
	public class PlayWave : AsNative.IPlayWave
	{
		readonly HostSound m_hsnd;
		AudioOutDev m_dev;
		byte[] m_rgbData;
		Mix m_mix;	// or the source is a mix, played in the device's bits
		/// <summary>
		/// m_cbFrame is the number of bytes per frame, 4 for stereo 16-bit; these defaults hold
		/// until SetSrcWave changes them.
		/// </summary>
		int m_cbFrame = 4, m_iSamplesPerSec = 44100, m_cChannels = 2, m_cBitsPerSample = 16, m_idevOut;
		int m_iSample1st, m_cSamples, m_cPlayed;
		short m_volL = 0x7FFF, m_volR = 0x7FFF;
		int m_iVol127 = 64;
		Thread m_th;
		volatile bool m_fStop;

		internal PlayWave(HostSound hsnd)
		{
			m_hsnd = hsnd;
			Pause = 1;
		}

		public int IsOpen { get; set; }
		public sbyte Pause { get; set; }
		/// <summary>
		/// Position counts from the start of the wave: with a range starting at 1000, setting 1500
		/// makes m_cPlayed 500.
		/// </summary>
		public int Position { get { return m_iSample1st + m_cPlayed; } set { m_cPlayed = value - m_iSample1st; } }

		public int GetDevIdOut() { return m_idevOut; }

		public int SetDevIdOut(short iDev)
		{
			if (iDev < 0 || iDev >= AudioOutDev.Count)
				return Midi.E_BADDEVICEID;
			m_idevOut = iDev;
			return 0;
		}

		public int SetBitsPerSample(short cBitsPerSample)
		{
			m_cBitsPerSample = cBitsPerSample;
			return 0;
		}

		// The wave's samples and format: those in memory, else read from its file
		public int SetSrcWave(AsNative.ISrcWave pSrcWave)
		{
			// Close disposes the device, so the next Send opens a new one with the new format.
			Close();
			m_rgbData = null;
			m_mix = pSrcWave as Mix;
			if (m_mix != null)
			{
				m_cChannels = m_mix.Channels;
				m_iSamplesPerSec = m_mix.SamplesPerSec;
				m_cBitsPerSample = m_mix.BitsPerSample;
				return 0;
			}
			iWave wave = pSrcWave as iWave;
			if (wave != null && wave.CbData > 0)
			{
				m_cChannels = wave.Channels;
				m_iSamplesPerSec = wave.SamplesPerSecond;
				m_cBitsPerSample = wave.BitsPerSample;
				m_cbFrame = wave.BytesPerFrame;
				m_rgbData = new byte[wave.CbData];
				Array.Copy(wave.Data, m_rgbData, wave.CbData);
				return 0;
			}
			// With no data and no path, m_rgbData stays null and 0 is still returned; Send then
			// reports E_FILEFORMAT.
			if (wave == null || string.IsNullOrEmpty(wave.Path))
				return 0;
			byte[] rgb = File.ReadAllBytes(wave.Path);
			// Walks the RIFF chunks after the 12-byte RIFF/WAVE header; odd chunk sizes are padded
			// to even, so a 17-byte chunk at 12 moves ib to 12 + 8 + 18 = 38.
			for (int ib = 12; ib + 8 <= rgb.Length; ib += 8 + ((BitConverter.ToInt32(rgb, ib + 4) + 1) & ~1))
			{
				// The size is clamped to the bytes left, so a truncated data chunk is still read.
				int cb = Math.Min(BitConverter.ToInt32(rgb, ib + 4), rgb.Length - ib - 8);
				string strId = System.Text.Encoding.ASCII.GetString(rgb, ib, 4);
				if (strId == "fmt ")
				{
					// These are WAVEFORMATEX fields after the 8-byte chunk header: channels at 2,
					// rate at 4 and bits at 14.
					m_cChannels = BitConverter.ToInt16(rgb, ib + 10);
					m_iSamplesPerSec = BitConverter.ToInt32(rgb, ib + 12);
					m_cBitsPerSample = BitConverter.ToInt16(rgb, ib + 22);
					m_cbFrame = Math.Max(1, m_cChannels * m_cBitsPerSample / 8);
				}
				else if (strId == "data")
				{
					m_rgbData = new byte[cb];
					Array.Copy(rgb, ib + 8, m_rgbData, 0, cb);
				}
			}
			return m_rgbData == null ? Midi.E_FILEFORMAT : 0;
		}

		// Readies cSamples samples from sample iSample1st (-1: to the end) on the opened device, paused
		public int Send(int iSample1st, int cSamples)
		{
			if (m_rgbData == null && m_mix == null)
				return Midi.E_FILEFORMAT;
			if (m_mix != null)
				m_cbFrame = m_cChannels * m_cBitsPerSample / 8;
			int cFrames = m_mix != null ? int.MaxValue : m_rgbData.Length / m_cbFrame;
			m_iSample1st = Math.Max(0, Math.Min(iSample1st, cFrames));
			// With 1000 frames, Send(900, 500) plays 100 frames, and Send(-5, -1) plays all 1000
			// starting from frame 0.
			m_cSamples = cSamples < 0 ? cFrames - m_iSample1st : Math.Min(cSamples, cFrames - m_iSample1st);
			m_cPlayed = 0;
			if (m_dev == null)
				m_dev = new AudioOutDev(m_cChannels, m_iSamplesPerSec, m_cBitsPerSample);
			IsOpen = 1;
			Pause = 1;
			return 0;
		}

		public int SetPause(int fPause)
		{
			if (fPause != 0 || IsOpen == 0)
			{
				StopThread();
				Pause = 1;
				return 0;
			}
			// Unpausing again while the thread runs changes nothing.
			if (m_th == null)
			{
				m_fStop = false;
				m_th = new Thread(Play);
				m_th.IsBackground = true;
				// Pause is cleared before Start, so this line cannot overwrite the thread's own
				// Pause = 1 at the end of the range.
				Pause = 0;
				m_th.Start();
			}
			return 0;
		}

		// Hands the device 10 msec at a time as it plays them; at the end tells the handler
		void Play()
		{
			Stopwatch sw = Stopwatch.StartNew();
			// cPlayedAtStart anchors the clock at the current position, so a resumed play is timed
			// from there; cChunk is 10 msec, 441 frames at 44100 Hz.
			int cPlayedAtStart = m_cPlayed, cChunk = Math.Max(1, m_iSamplesPerSec / 100);
			while (!m_fStop && m_cPlayed < m_cSamples)
			{
				int cDue = cPlayedAtStart + (int)(sw.Elapsed.TotalSeconds * m_iSamplesPerSec);
				// Waits until a whole chunk, or the end of the range, is due: at 44100 Hz nothing
				// is written for the first 10 msec, and then 441 frames are.
				if (cDue < m_cPlayed + cChunk && cDue < m_cSamples)
				{
					Thread.Sleep(2);
					continue;
				}
				int c = Math.Min(cChunk, m_cSamples - m_cPlayed);
				if (m_mix != null)
					m_dev.Write(m_mix.Read(m_iSample1st + m_cPlayed, c, (short)m_cBitsPerSample), 0, c * m_cbFrame);
				else
					m_dev.Write(m_rgbData, (m_iSample1st + m_cPlayed) * m_cbFrame, c * m_cbFrame);
				m_cPlayed += c;
			}
			// A stop from StopThread skips this, so the handler hears only of a range played to
			// its end.
			if (!m_fStop)
			{
				Pause = 1;
				m_th = null;
				m_hsnd.Post(h => h.Handle_DonePlayingWave());
			}
		}

		void StopThread()
		{
			Thread th = m_th;
			m_fStop = true;
			// Join is skipped on the play thread itself, which would otherwise wait on itself
			// forever.
			if (th != null && th != Thread.CurrentThread)
				th.Join();
			m_th = null;
		}

		public void Close()
		{
			// The thread is stopped before the device is disposed, so it is not left writing to
			// that device.
			StopThread();
			Pause = 1;
			IsOpen = 0;
			if (m_dev != null)
				m_dev.Dispose();
			m_dev = null;
		}

		// The built-in effects, 0 reverb and 1 EQ (stand-ins: NativeEff); no DirectX effects here
		public int CreateEff(int iNative, out AsNative.IEff peff)
		{
			peff = (iNative == 0 || iNative == 1) ? new NativeEff(iNative) : null;
			return peff != null ? 0 : Midi.E_NOTSUPPORTED;
		}

		public int GetVolumeOut(out short iLeft, out short iRight)
		{
			iLeft = m_volL;
			iRight = m_volR;
			return 0;
		}

		public int SetVolumeOut(short iLeft, short iRight)
		{
			m_volL = iLeft;
			m_volR = iRight;
			return 0;
		}

		// Property 10 the device's master volume (0..127), hr 0 when the device has one
		public int PropInt(int iProp, out int hr)
		{
			// Any other property gives hr 1 and the value 0; m_iVol127 starts at 64.
			hr = iProp == 10 ? 0 : 1;
			return iProp == 10 ? m_iVol127 : 0;
		}

		public void SetPropInt(int iProp, int iVal)
		{
			if (iProp == 10)
				m_iVol127 = iVal;
		}

		// The peak of the first channel (0..32767) over 10 msec from sample iPos
		public int VUMeterPlay(int iPos)
		{
			int iPeak = 0;
			// Only in-memory 16-bit data is measured; a mix or any other bit depth reads as 0.
			if (m_rgbData == null || m_cBitsPerSample != 16)
				return 0;
			// The window is rate / 100 frames, 441 at 44100 Hz; a negative iPos starts at 0 but
			// still ends at iPos plus the window.
			for (int i = Math.Max(iPos, 0); i < iPos + m_iSamplesPerSec / 100 && (i + 1) * m_cbFrame <= m_rgbData.Length; i++)
				iPeak = Math.Max(iPeak, Math.Abs((int)BitConverter.ToInt16(m_rgbData, i * m_cbFrame)));
			// Math.Abs(-32768) is 32768, so the result is capped at 32767.
			return Math.Min(iPeak, 32767);
		}
	}
}
