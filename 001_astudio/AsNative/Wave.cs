using System;
using System.Runtime.InteropServices;

namespace AsNative
{
	// Editing of wave data. Sample numbers count frames (one sample of every channel); a channel
	// mask of 3 (bit 0 left, bit 1 right) picks the channels that change.
	public class Wave : AsNative.iWave, ISrcWave
	{
		public bool IsOpen { get; set; }
		public int ClipCb { get { return s_rgbClip == null ? 0 : s_rgbClip.Length; } }

		int CbSample { get { return Math.Max(1, BitsPerSample / 8); } }
		int CFrames { get { return CbData / BytesPerFrame; } }

		bool FChan(int mask, int ch) { return Channels == 1 || (mask & (1 << ch)) != 0; }

		void Range(ref int iFirst, ref int c)
		{
			iFirst = Math.Max(0, Math.Min(iFirst, CFrames));
			c = Math.Max(0, Math.Min(c, CFrames - iFirst));
		}

		// multiplies by p3/p4; when the result would clip and p5 is 0, nothing changes and 1
		// is returned so that the caller can ask; p5 = 1 applies it, clipping
		public int ChangeAmplitude(int p0, int p1, int p2, short p3, short p4, int p5, out int p6)
		{
			p6 = 0;
			if (p4 == 0)
			{
				p6 = E_FAIL;
				return 0;
			}
			Range(ref p1, ref p2);
			double f = (double)p3 / p4;
			for (int pass = p5 != 0 ? 1 : 0; pass < 2; pass++)
				for (int i = p1; i < p1 + p2; i++)
					for (int ch = 0; ch < Channels; ch++)
					{
						if (!FChan(p0, ch))
							continue;
						int ob = i * BytesPerFrame + ch * CbSample;
						double v = Sample(ob) * f;
						if (pass == 0 && Math.Abs(v) > 1.0)
							return 1;
						if (pass == 1)
							SetSample(ob, v);
					}
			return 0;
		}

		// lowers the pitch by p3/p4 (DlgFilter: 13/24 is 11 half steps up): the range is resampled to p2 * p3 / p4 frames
		public int ChangePitch(int p0, int p1, int p2, short p3, short p4, int p5)
		{
			if (p3 <= 0 || p4 <= 0)
				return E_FAIL;
			Range(ref p1, ref p2);
			int cNew = (int)((long)p2 * p3 / p4), cbFrame = BytesPerFrame;
			byte[] rgbNew = new byte[cNew * cbFrame];
			byte[] rgbOld = m_rgb;
			for (int i = 0; i < cNew; i++)
			{
				double x = (double)i * p4 / p3;
				int i0 = Math.Min(p2 - 1, (int)x);
				int i1 = Math.Min(p2 - 1, i0 + 1);
				for (int ch = 0; ch < Channels; ch++)
				{
					int ob0 = (p1 + i0) * cbFrame + ch * CbSample, ob1 = (p1 + i1) * cbFrame + ch * CbSample;
					double v = FChan(p0, ch) ? Sample(ob0) + (Sample(ob1) - Sample(ob0)) * (x - i0) : Sample(Math.Min(ob0, (p1 + i) * cbFrame + ch * CbSample));
					m_rgb = rgbNew;
					SetSample(i * cbFrame + ch * CbSample, v);
					m_rgb = rgbOld;
				}
			}
			int cbOld = CbData, obFirst = p1 * cbFrame, cbRange = p2 * cbFrame;
			byte[] rgb = new byte[cbOld - cbRange + rgbNew.Length];
			Array.Copy(m_rgb, 0, rgb, 0, obFirst);
			Array.Copy(rgbNew, 0, rgb, obFirst, rgbNew.Length);
			Array.Copy(m_rgb, obFirst + cbRange, rgb, obFirst + rgbNew.Length, cbOld - obFirst - cbRange);
			m_rgb = rgb;
			CbData = rgb.Length;
			return 0;
		}

		// copies p1 bytes from offset p0 to the wave clipboard (0 bytes empties it)
		public int ClipCopy(int p0, int p1)
		{
			if (p1 <= 0)
			{
				s_rgbClip = null;
				return 0;
			}
			if (p0 < 0 || p0 + p1 > CbData)
				return E_FAIL;
			s_rgbClip = new byte[p1];
			Array.Copy(m_rgb, p0, s_rgbClip, 0, p1);
			s_bitsClip = BitsPerSample;
			s_chanClip = Channels;
			s_rateClip = SamplesPerSecond;
			return 0;
		}

		// the clipboard at the position; flags & 1 inserts it there, flags & 6 mixes it into the
		// samples there, else it replaces them; nothing is written past the end of the data; a
		// wave with a file saves it
		public int ClipPaste(int p0)
		{
			if (s_rgbClip == null)
				return 1;
			int ob = m_iSamplePos * BytesPerFrame;
			if ((p0 & 1) != 0 && ob <= CbData)
			{
				int cbOld = CbData, cbIns = s_rgbClip.Length - s_rgbClip.Length % BytesPerFrame;
				CbData = cbOld + cbIns;
				Array.Copy(m_rgb, ob, m_rgb, ob + cbIns, cbOld - ob);
			}
			byte[] rgbData = m_rgb;
			for (int i = 0; i + CbSample <= s_rgbClip.Length && ob + i + CbSample <= CbData; i += CbSample)
			{
				m_rgb = s_rgbClip;
				double v = Sample(i);
				m_rgb = rgbData;
				SetSample(ob + i, (p0 & 6) != 0 ? Sample(ob + i) + v : v);
			}
			return string.IsNullOrEmpty(Path) ? 0 : Save();
		}

		public void Close() { IsOpen = false; }

		// p0 DecodeWfx.GetReceiveString: the format's name; DecodeWfx.GetSamplingRateBits: its rate,
		// bits and channels; p1: handle of a WAVEFORMATEX
		public string DecodeWfxFormat(object p0, int p1, out int p2)
		{
			byte[] wfx = AsBase.InteropUtil.RgbOfHandle(new IntPtr(p1), 16);
			short tag = BitConverter.ToInt16(wfx, 0), cChan = BitConverter.ToInt16(wfx, 2), cBits = BitConverter.ToInt16(wfx, 14);
			int rate = BitConverter.ToInt32(wfx, 4);
			bool fPcm = tag == (short)WaveFormatValues.WFORMAT_TAG_PCM;
			p2 = fPcm ? DecodeWfx.Yes : DecodeWfx.Yes + 1;
			if (!Equals(p0, DecodeWfx.GetSamplingRateBits))
				return fPcm ? "PCM" : tag == (short)WaveFormatValues.WFORMAT_TAG_PCMFLOAT ? "IEEE Float" : "Format " + tag;
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000} kHz, {1} Bit, {2}",
				rate / 1000.0, cBits, cChan == 1 ? "Mono" : cChan == 2 ? "Stereo" : cChan + " Channels");
		}

		public int DevPropOutStr(int p0, int p1, out string p2) { p2 = ""; return 0; }

		// filters p2 frames from p1 with a Hamming-windowed sinc: the band from p3 to p4 (fractions of the rate;
		// p4 0: open end) stays and the rest is cut by p5 dB; p3 above p4 cuts the band from p4 to p3 instead.
		// p6 is the caller's length figure (0.58 / cutoff at the best quality, less at a lower one): 16 * p6 + 1
		// taps, whose transition (3.3 / taps) lies on the cut side of each cutoff, within an octave of it at the
		// best quality; the taps have unit gain in the band. p6 0 takes the average out, -1 normalizes to full scale.
		public int Filter1(int p0, int p1, int p2, double p3, double p4, double p5, short p6)
		{
			Range(ref p1, ref p2);
			int n = 8 * Math.Max(6, (int)p6);
			bool fStop = p4 > 0 && p3 > p4;
			double fLo = fStop ? p4 : p3, fHi = fStop ? p3 : p4 > 0 ? p4 : 0.5;
			double w = fStop ? -Math.Min(1.65 / (2 * n + 1), (fHi - fLo) / 4) : 1.65 / (2 * n + 1);
			fLo = fLo > 0 ? Math.Max(0, fLo - w) : 0;
			fHi = fHi < 0.5 ? Math.Min(0.5, fHi + w) : 0.5;
			double f0 = fLo == 0 ? 0 : fHi == 0.5 ? 0.5 : (fLo + fHi) / 2, gain = 0;
			double[] h = new double[2 * n + 1];
			for (int k = -n; k <= n; k++)
			{
				double sinc = k == 0 ? 2 * (fHi - fLo) : (Math.Sin(2 * Math.PI * fHi * k) - Math.Sin(2 * Math.PI * fLo * k)) / (Math.PI * k);
				h[k + n] = sinc * (0.54 + 0.46 * Math.Cos(Math.PI * k / n));
				gain += h[k + n] * Math.Cos(2 * Math.PI * f0 * k);
			}
			for (int k = 0; k <= 2 * n; k++)
				h[k] /= gain;
			double cut = 1 - Math.Pow(10, -p5 / 20), peak = 0;
			double[][] rgx = new double[Channels][];
			for (int ch = 0; ch < Channels; ch++)
			{
				if (!FChan(p0, ch))
					continue;
				rgx[ch] = new double[p2];
				for (int i = 0; i < p2; i++)
					peak = Math.Max(peak, Math.Abs(rgx[ch][i] = Sample((p1 + i) * BytesPerFrame + ch * CbSample)));
			}
			for (int ch = 0; ch < Channels; ch++)
			{
				double[] x = rgx[ch];
				if (x == null)
					continue;
				double mean = 0;
				foreach (double v in x)
					mean += v / p2;
				for (int i = 0; i < p2; i++)
				{
					double band = 0;
					for (int k = Math.Max(-n, i - p2 + 1); k <= Math.Min(n, i) && p6 > 0; k++)
						band += h[k + n] * x[i - k];
					double y = p6 == 0 ? x[i] - mean : p6 < 0 ? (peak > 0 ? x[i] / peak : 0) : fStop ? x[i] - cut * band : x[i] - cut * (x[i] - band);
					SetSample((p1 + i) * BytesPerFrame + ch * CbSample, y);
				}
			}
			return 0;
		}

		// no mixer lines here
		public int MixerDevid(short p0, short p1, out short p2) { p2 = -1; return E_FAIL; }
		public new AsNative.MixLine MixerSet(short p0) { return null; }

		// p3 points of p2 frames from p1, each a signed byte pair (min, max) of the channels in p0
		public System.IntPtr ReadSummary1(int p0, int p1, int p2, int p3, ref double p4, out int p5, out int p6)
		{
			Range(ref p1, ref p2);
			p6 = 0;
			p5 = Math.Max(0, Math.Min(p3, p2));
			byte[] rgb = new byte[p5 * 2];
			for (int pt = 0; pt < p5; pt++)
			{
				double min = 0, max = 0;
				int iEnd = p1 + (int)((long)(pt + 1) * p2 / p5);
				for (int i = p1 + (int)((long)pt * p2 / p5); i < iEnd; i++)
					for (int ch = 0; ch < Channels; ch++)
						if (FChan(p0, ch))
						{
							double v = Sample(i * BytesPerFrame + ch * CbSample);
							min = Math.Min(min, v);
							max = Math.Max(max, v);
						}
				rgb[pt * 2] = (byte)(sbyte)Math.Round(min * 127);
				rgb[pt * 2 + 1] = (byte)(sbyte)Math.Round(max * 127);
			}
			return AsBase.InteropUtil.HandleOfRgb(rgb);
		}

		// reverses the order of p1 frames from p0
		public void Reverse(int p0, int p1)
		{
			Range(ref p0, ref p1);
			int cb = BytesPerFrame;
			byte[] rgbT = new byte[cb];
			for (int i = p0, j = p0 + p1 - 1; i < j; i++, j--)
			{
				Array.Copy(m_rgb, i * cb, rgbT, 0, cb);
				Array.Copy(m_rgb, j * cb, m_rgb, i * cb, cb);
				Array.Copy(rgbT, 0, m_rgb, j * cb, cb);
			}
		}

		public int SetAsioProvider(AsNative.PlayAsio p0) { return 0; }

		public int SetCbData(int p0)
		{
			if (p0 < 0)
				return E_FAIL;
			CbData = p0;
			return 0;
		}

		// p0: the frame ClipPaste and Write write at
		public int SetPosition(int p0)
		{
			if (p0 < 0)
				return E_FAIL;
			m_iSamplePos = p0;
			return 0;
		}

		// channels, samples per second, bits per sample
		public int SetFormat(short p0, int p1, short p2, int p3)
		{
			Channels = p0;
			SamplesPerSecond = p1;
			BitsPerSample = p2;
			return 0;
		}
	}
}
