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
		public int SetFormat(short cChannels, int nSamplesPerSec, short cBitsPerSample, int flags)
		{
			if (cChannels < 1 || nSamplesPerSec <= 0)
				return iWave.E_FAIL;
			Channels = cChannels;
			SamplesPerSec = nSamplesPerSec;
			BitsPerSample = cBitsPerSample;
			return 0;
		}

		// Adds source pSrcWave playing from the start of the mix; cVolUnits is the mix's volume units times 63, which a
		// source's volume (0..127) is a share of. hEvent: its event handle (AddEvent), iSrc: its index (SetPanVol, VUMeterPlay)
		public int AddWave2(AsNative.ISrcWave pSrcWave, int cVolUnits, int flags, out int hEvent, out int iSrc, int reserved)
		{
			lock (m_rgSrc)
			{
				hEvent = iSrc = m_rgSrc.Count;
				if (pSrcWave == null)
					return iWave.E_FAIL;
				m_rgSrc.Add(new Src { src = pSrcWave, cUnits = Math.Max(1, cVolUnits) });
			}
			return 0;
		}

		// Starts the source of event hEvent (again) from its first sample at mix sample iSampleStart, at once when that
		// has passed; int.MaxValue holds it until its next event
		public int AddEvent(int hEvent, int iSampleStart)
		{
			lock (m_rgSrc)
			{
				if (hEvent < 0 || hEvent >= m_rgSrc.Count)
					return iWave.E_FAIL;
				m_rgSrc[hEvent].iStart = iSampleStart == int.MaxValue ? long.MaxValue : Math.Max(iSampleStart, m_iPos);
			}
			return 0;
		}

		// Source iSrc's pan (0 left, 64 center, 127 right) and volume (0..127)
		public int SetPanVol(int iSrc, int iPan, int iVol)
		{
			lock (m_rgSrc)
			{
				if (iSrc < 0 || iSrc >= m_rgSrc.Count)
					return iWave.E_FAIL;
				m_rgSrc[iSrc].iPan = Math.Max(0, Math.Min(127, iPan));
				m_rgSrc[iSrc].iVol = Math.Max(0, Math.Min(127, iVol));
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

		// The player reads cSamples frames from mix sample iSample1st in cBitsPerSample bits per sample
		internal byte[] Read(int iSample1st, int cSamples, short cBitsPerSample)
		{
			iWave waveOut = new iWave { Channels = Channels, SamplesPerSecond = SamplesPerSec, BitsPerSample = cBitsPerSample };
			waveOut.CbData = cSamples * waveOut.BytesPerFrame;
			int cbSample = waveOut.BytesPerFrame / Channels;
			lock (m_rgSrc)
			{
				for (int i = 0; i < cSamples; i++)
					for (int ch = 0; ch < Channels; ch++)
					{
						double v = 0;
						foreach (Src s in m_rgSrc)
							v += Sample(s, iSample1st + i, ch);
						waveOut.SetSample(i * waveOut.BytesPerFrame + ch * cbSample, v);
					}
				m_iPos = iSample1st + cSamples;
			}
			return waveOut.Data;
		}

		// The peak (0..32767) of source iSrc over 10 msec from mix sample iPos
		public int VUMeterPlay(int iSrc, int iPos)
		{
			double peak = 0;
			lock (m_rgSrc)
			{
				if (iSrc < 0 || iSrc >= m_rgSrc.Count)
					return 0;
				for (int i = Math.Max(0, iPos); i < iPos + SamplesPerSec / 100; i++)
					for (int ch = 0; ch < Channels; ch++)
						peak = Math.Max(peak, Math.Abs(Sample(m_rgSrc[iSrc], i, ch)));
			}
			return (int)Math.Min(32767, peak * 32767);
		}
	}
}
