using System;
using System.Collections.Generic;

namespace AsNative
{
	// The real-time wave mixer: the audio player reads from it, as from any wave source, the sum of the
	// sources added to it, each from the mix sample its event starts it at, scaled by its volume and pan,
	// in the format set with SetFormat.
	public class Mix : AsNative.IMix, AsNative.ISrcWave
	{
		class Src
		{
			public ISrcWave src;
			public int cUnits, iPan = 64, iVol = 127;
			public long iStart;
		}

		readonly List<Src> m_rgSrc = new List<Src>();
		long m_iPos;	// the next sample the player reads

		public short Channels { get; private set; }
		public int SamplesPerSec { get; private set; }
		public short BitsPerSample { get; private set; }

		public Mix()
		{
			SetFormat(2, 44100, 16, 0);
		}

		// channels, samples per second, bits per sample
		public int SetFormat(short p0, int p1, short p2, int p3)
		{
			if (p0 < 1 || p1 <= 0)
				return iWave.E_FAIL;
			Channels = p0;
			SamplesPerSec = p1;
			BitsPerSample = p2;
			return 0;
		}

		// Adds source p0 playing from the start of the mix; p1 is the mix's volume units times 63, which a
		// source's volume (0..127) is a share of. p3: its event handle (AddEvent), p4: its index (SetPanVol, VUMeterPlay)
		public int AddWave2(AsNative.ISrcWave p0, int p1, int p2, out int p3, out int p4, int p5)
		{
			lock (m_rgSrc)
			{
				p3 = p4 = m_rgSrc.Count;
				if (p0 == null)
					return iWave.E_FAIL;
				m_rgSrc.Add(new Src { src = p0, cUnits = Math.Max(1, p1) });
			}
			return 0;
		}

		// Starts the source of event p0 (again) from its first sample at mix sample p1, at once when that
		// has passed; int.MaxValue holds it until its next event
		public int AddEvent(int p0, int p1)
		{
			lock (m_rgSrc)
			{
				if (p0 < 0 || p0 >= m_rgSrc.Count)
					return iWave.E_FAIL;
				m_rgSrc[p0].iStart = p1 == int.MaxValue ? long.MaxValue : Math.Max(p1, m_iPos);
			}
			return 0;
		}

		// Source p0's pan (0 left, 64 center, 127 right) and volume (0..127)
		public int SetPanVol(int p0, int p1, int p2)
		{
			lock (m_rgSrc)
			{
				if (p0 < 0 || p0 >= m_rgSrc.Count)
					return iWave.E_FAIL;
				m_rgSrc[p0].iPan = Math.Max(0, Math.Min(127, p1));
				m_rgSrc[p0].iVol = Math.Max(0, Math.Min(127, p2));
			}
			return 0;
		}

		// Empties the mix
		public void Close()
		{
			lock (m_rgSrc)
			{
				m_rgSrc.Clear();
				m_iPos = 0;
			}
		}

		// Source s's part of frame iFrame of the mix in channel ch (-1..1); 0 outside its samples
		double Sample(Src s, long iFrame, int ch)
		{
			iWave wave = s.src as iWave;
			if (wave == null || iFrame < s.iStart)
				return 0;
			double v = SampleAt(wave, (double)(iFrame - s.iStart) * wave.SamplesPerSecond / SamplesPerSec, ch, Channels);
			double gain = s.iVol * 63.0 / s.cUnits;
			if (Channels == 2)
				gain *= ch == 0 ? (s.iPan <= 64 ? 1 : (127 - s.iPan) / 63.0) : (s.iPan >= 64 ? 1 : s.iPan / 64.0);
			return v * gain;
		}

		// Channel ch of wave frame x (nearest earlier frame) for cChOut output channels: a mono wave feeds
		// every channel, a stereo wave feeds mono as the average of its channels
		internal static double SampleAt(iWave wave, double x, int ch, int cChOut)
		{
			long i = (long)x, cFrames = wave.CbData / wave.BytesPerFrame;
			if (i < 0 || i >= cFrames)
				return 0;
			int ob = (int)i * wave.BytesPerFrame, cbSample = wave.BytesPerFrame / wave.Channels;
			if (cChOut == 1 && wave.Channels > 1)
			{
				double v = 0;
				for (int c = 0; c < wave.Channels; c++)
					v += wave.Sample(ob + c * cbSample);
				return v / wave.Channels;
			}
			return wave.Sample(ob + Math.Min(ch, wave.Channels - 1) * cbSample);
		}

		// The player reads p1 frames from mix sample p0 in p2 bits per sample
		internal byte[] Read(int p0, int p1, short p2)
		{
			iWave waveOut = new iWave { Channels = Channels, SamplesPerSecond = SamplesPerSec, BitsPerSample = p2 };
			waveOut.CbData = p1 * waveOut.BytesPerFrame;
			int cbSample = waveOut.BytesPerFrame / Channels;
			lock (m_rgSrc)
			{
				for (int i = 0; i < p1; i++)
					for (int ch = 0; ch < Channels; ch++)
					{
						double v = 0;
						foreach (Src s in m_rgSrc)
							v += Sample(s, p0 + i, ch);
						waveOut.SetSample(i * waveOut.BytesPerFrame + ch * cbSample, v);
					}
				m_iPos = p0 + p1;
			}
			return waveOut.Data;
		}

		// The peak (0..32767) of source p0 over 10 msec from mix sample p1
		public int VUMeterPlay(int p0, int p1)
		{
			double peak = 0;
			lock (m_rgSrc)
			{
				if (p0 < 0 || p0 >= m_rgSrc.Count)
					return 0;
				for (int i = Math.Max(0, p1); i < p1 + SamplesPerSec / 100; i++)
					for (int ch = 0; ch < Channels; ch++)
						peak = Math.Max(peak, Math.Abs(Sample(m_rgSrc[p0], i, ch)));
			}
			return (int)Math.Min(32767, peak * 32767);
		}
	}
}
