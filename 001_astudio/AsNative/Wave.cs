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

		// multiplies by iMult/iDiv; when the result would clip and fForce is 0, nothing changes and 1
		// is returned so that the caller can ask; fForce = 1 applies it, clipping
		public int ChangeAmplitude(int mask, int iSample1st, int cSamples, short iMult, short iDiv, int fForce, out int hr)
		{
			hr = 0;
			if (iDiv == 0)
			{
				hr = E_FAIL;
				return 0;
			}
			Range(ref iSample1st, ref cSamples);
			double f = (double)iMult / iDiv;
			for (int pass = fForce != 0 ? 1 : 0; pass < 2; pass++)
				for (int i = iSample1st; i < iSample1st + cSamples; i++)
					for (int ch = 0; ch < Channels; ch++)
					{
						if (!FChan(mask, ch))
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

		// lowers the pitch by iNumerator/iDenominator (DlgFilter: 13/24 is 11 half steps up): the range is resampled to cSamples * iNumerator / iDenominator frames
		public int ChangePitch(int mask, int iSample1st, int cSamples, short iNumerator, short iDenominator, int flags)
		{
			if (iNumerator <= 0 || iDenominator <= 0)
				return E_FAIL;
			Range(ref iSample1st, ref cSamples);
			int cNew = (int)((long)cSamples * iNumerator / iDenominator), cbFrame = BytesPerFrame;
			byte[] rgbNew = new byte[cNew * cbFrame];
			byte[] rgbOld = m_rgb;
			for (int i = 0; i < cNew; i++)
			{
				double x = (double)i * iDenominator / iNumerator;
				int i0 = Math.Min(cSamples - 1, (int)x);
				int i1 = Math.Min(cSamples - 1, i0 + 1);
				for (int ch = 0; ch < Channels; ch++)
				{
					int ob0 = (iSample1st + i0) * cbFrame + ch * CbSample, ob1 = (iSample1st + i1) * cbFrame + ch * CbSample;
					double v = FChan(mask, ch) ? Sample(ob0) + (Sample(ob1) - Sample(ob0)) * (x - i0) : Sample(Math.Min(ob0, (iSample1st + i) * cbFrame + ch * CbSample));
					m_rgb = rgbNew;
					SetSample(i * cbFrame + ch * CbSample, v);
					m_rgb = rgbOld;
				}
			}
			int cbOld = CbData, obFirst = iSample1st * cbFrame, cbRange = cSamples * cbFrame;
			byte[] rgb = new byte[cbOld - cbRange + rgbNew.Length];
			Array.Copy(m_rgb, 0, rgb, 0, obFirst);
			Array.Copy(rgbNew, 0, rgb, obFirst, rgbNew.Length);
			Array.Copy(m_rgb, obFirst + cbRange, rgb, obFirst + rgbNew.Length, cbOld - obFirst - cbRange);
			m_rgb = rgb;
			CbData = rgb.Length;
			return 0;
		}

		// copies cb bytes from offset ob to the wave clipboard (0 bytes empties it)
		public int ClipCopy(int ob, int cb)
		{
			if (cb <= 0)
			{
				s_rgbClip = null;
				return 0;
			}
			if (ob < 0 || ob + cb > CbData)
				return E_FAIL;
			s_rgbClip = new byte[cb];
			Array.Copy(m_rgb, ob, s_rgbClip, 0, cb);
			s_bitsClip = BitsPerSample;
			s_chanClip = Channels;
			s_rateClip = SamplesPerSecond;
			return 0;
		}

		// the clipboard at the position; flags & 1 inserts it there, flags & 6 mixes it into the
		// samples there, else it replaces them; nothing is written past the end of the data; a
		// wave with a file saves it
		public int ClipPaste(int flags)
		{
			if (s_rgbClip == null)
				return 1;
			int ob = m_iSamplePos * BytesPerFrame;
			if ((flags & 1) != 0 && ob <= CbData)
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
				SetSample(ob + i, (flags & 6) != 0 ? Sample(ob + i) + v : v);
			}
			return string.IsNullOrEmpty(Path) ? 0 : Save();
		}

		public void Close() { IsOpen = false; }

		// decodeWfx DecodeWfx.GetReceiveString: the format's name; DecodeWfx.GetSamplingRateBits: its rate,
		// bits and channels; hWfx: handle of a WAVEFORMATEX
		public string DecodeWfxFormat(object decodeWfx, int hWfx, out int iYesNoError)
		{
			byte[] wfx = AsBase.InteropUtil.RgbOfHandle(new IntPtr(hWfx), 16);
			short tag = BitConverter.ToInt16(wfx, 0), cChan = BitConverter.ToInt16(wfx, 2), cBits = BitConverter.ToInt16(wfx, 14);
			int rate = BitConverter.ToInt32(wfx, 4);
			bool fPcm = tag == (short)WaveFormatValues.WFORMAT_TAG_PCM;
			iYesNoError = fPcm ? DecodeWfx.Yes : DecodeWfx.Yes + 1;
			if (!Equals(decodeWfx, DecodeWfx.GetSamplingRateBits))
				return fPcm ? "PCM" : tag == (short)WaveFormatValues.WFORMAT_TAG_PCMFLOAT ? "IEEE Float" : "Format " + tag;
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000} kHz, {1} Bit, {2}",
				rate / 1000.0, cBits, cChan == 1 ? "Mono" : cChan == 2 ? "Stereo" : cChan + " Channels");
		}

		public int DevPropOutStr(int iDev, int iProp, out string strName) { strName = ""; return 0; }

		// filters cSamples frames from iSample1st with a Hamming-windowed sinc: the band from hzCutoffLow to hzCutoffHigh (fractions of the rate;
		// hzCutoffHigh 0: open end) stays and the rest is cut by dB decibels; hzCutoffLow above hzCutoffHigh cuts the band from hzCutoffHigh to hzCutoffLow instead.
		// cSampleQualityMax is the caller's length figure (0.58 / cutoff at the best quality, less at a lower one): 16 * cSampleQualityMax + 1
		// taps, whose transition (3.3 / taps) lies on the cut side of each cutoff, within an octave of it at the
		// best quality; the taps have unit gain in the band. cSampleQualityMax 0 takes the average out, -1 normalizes to full scale.
		public int Filter1(int mask, int iSample1st, int cSamples, double hzCutoffLow, double hzCutoffHigh, double dB, short cSampleQualityMax)
		{
			Range(ref iSample1st, ref cSamples);
			int n = 8 * Math.Max(6, (int)cSampleQualityMax);
			bool fStop = hzCutoffHigh > 0 && hzCutoffLow > hzCutoffHigh;
			double fLo = fStop ? hzCutoffHigh : hzCutoffLow, fHi = fStop ? hzCutoffLow : hzCutoffHigh > 0 ? hzCutoffHigh : 0.5;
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
			double cut = 1 - Math.Pow(10, -dB / 20), peak = 0;
			double[][] rgx = new double[Channels][];
			for (int ch = 0; ch < Channels; ch++)
			{
				if (!FChan(mask, ch))
					continue;
				rgx[ch] = new double[cSamples];
				for (int i = 0; i < cSamples; i++)
					peak = Math.Max(peak, Math.Abs(rgx[ch][i] = Sample((iSample1st + i) * BytesPerFrame + ch * CbSample)));
			}
			for (int ch = 0; ch < Channels; ch++)
			{
				double[] x = rgx[ch];
				if (x == null)
					continue;
				double mean = 0;
				foreach (double v in x)
					mean += v / cSamples;
				for (int i = 0; i < cSamples; i++)
				{
					double band = 0;
					for (int k = Math.Max(-n, i - cSamples + 1); k <= Math.Min(n, i) && cSampleQualityMax > 0; k++)
						band += h[k + n] * x[i - k];
					double y = cSampleQualityMax == 0 ? x[i] - mean : cSampleQualityMax < 0 ? (peak > 0 ? x[i] / peak : 0) : fStop ? x[i] - cut * band : x[i] - cut * (x[i] - band);
					SetSample((iSample1st + i) * BytesPerFrame + ch * CbSample, y);
				}
			}
			return 0;
		}

		// no mixer lines here
		public int MixerDevid(short fOut, short iDevMidi, out short iMixerDevid) { iMixerDevid = -1; return E_FAIL; }
		public new AsNative.MixLine MixerSet(short iDevMixer) { return null; }

		// cPoints points of cSamples frames from iSample1st, each a signed byte pair (min, max) of the channels in mask
		public System.IntPtr ReadSummary1(int mask, int iSample1st, int cSamples, int cPoints, ref double yScale, out int cPointsValidData, out int hr)
		{
			Range(ref iSample1st, ref cSamples);
			hr = 0;
			cPointsValidData = Math.Max(0, Math.Min(cPoints, cSamples));
			byte[] rgb = new byte[cPointsValidData * 2];
			for (int pt = 0; pt < cPointsValidData; pt++)
			{
				double min = 0, max = 0;
				int iEnd = iSample1st + (int)((long)(pt + 1) * cSamples / cPointsValidData);
				for (int i = iSample1st + (int)((long)pt * cSamples / cPointsValidData); i < iEnd; i++)
					for (int ch = 0; ch < Channels; ch++)
						if (FChan(mask, ch))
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

		// reverses the order of cSamples frames from iSample1st
		public void Reverse(int iSample1st, int cSamples)
		{
			Range(ref iSample1st, ref cSamples);
			int cb = BytesPerFrame;
			byte[] rgbT = new byte[cb];
			for (int i = iSample1st, j = iSample1st + cSamples - 1; i < j; i++, j--)
			{
				Array.Copy(m_rgb, i * cb, rgbT, 0, cb);
				Array.Copy(m_rgb, j * cb, m_rgb, i * cb, cb);
				Array.Copy(rgbT, 0, m_rgb, j * cb, cb);
			}
		}

		public int SetAsioProvider(AsNative.PlayAsio pPlayAsio) { return 0; }

		public int SetCbData(int cb)
		{
			if (cb < 0)
				return E_FAIL;
			CbData = cb;
			return 0;
		}

		// iSamplePos: the frame ClipPaste and Write write at
		public int SetPosition(int iSamplePos)
		{
			if (iSamplePos < 0)
				return E_FAIL;
			m_iSamplePos = iSamplePos;
			return 0;
		}

		// channels, samples per second, bits per sample
		public int SetFormat(short cChannels, int nSamplesPerSec, short cBitsPerSample, int flags)
		{
			Channels = cChannels;
			SamplesPerSecond = nSamplesPerSec;
			BitsPerSample = cBitsPerSample;
			return 0;
		}
	}
}
