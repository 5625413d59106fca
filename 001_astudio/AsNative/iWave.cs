using System;
using System.IO;

namespace AsNative
{
	// Wave data: PCM samples in memory with their format, read from and written to a .wav file
	// at Path. Device members answer as for a machine without audio mixer lines.
	public class iWave
	{
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int hrBadWave = -2147217388;	// CS_E_INVALID_FORMAT: not a PCM .wav file

		internal byte[] m_rgb = new byte[0];
		internal int m_iSamplePos;	// Wave.SetPosition
		int m_cb, m_devIdIn = -1;

		public iWave()
		{
			Channels = 2;
			BitsPerSample = 16;
			SamplesPerSecond = 44100;
		}

		public short BitsPerSample { get; set; }
		public short Channels { get; set; }
		public string Path { get; set; }
		public int SamplesPerSecond { get; set; }

		// the sample bytes; CbData of them are in use
		public byte[] Data { get { return m_rgb; } }

		public int CbData
		{
			get { return m_cb; }
			set
			{
				value = Math.Max(0, value);
				if (value > m_rgb.Length)
					Array.Resize(ref m_rgb, value);
				else if (value < Math.Min(m_cb, m_rgb.Length))
					Array.Clear(m_rgb, value, Math.Min(m_cb, m_rgb.Length) - value);
				m_cb = value;
			}
		}

		public int BytesPerFrame { get { return Math.Max(1, Channels * BitsPerSample / 8); } }

		/*---- .wav file ----*/
		public int Load()
		{
			byte[] rgb;
			try
			{
				rgb = File.ReadAllBytes(Path);
			}
			catch (IOException ex)
			{
				return ex.HResult;
			}
			if (rgb.Length < 12 || BitConverter.ToInt32(rgb, 0) != 0x46464952 || BitConverter.ToInt32(rgb, 8) != 0x45564157)
				return hrBadWave;
			bool fFmt = false;
			for (int off = 12; off + 8 <= rgb.Length; )
			{
				int id = BitConverter.ToInt32(rgb, off), cb = BitConverter.ToInt32(rgb, off + 4);
				if (cb < 0 || off + 8 + cb > rgb.Length)
					cb = rgb.Length - off - 8;	// a data chunk cut short keeps what is there
				if (id == 0x20746D66 && cb >= 16)	// "fmt "
				{
					int tag = BitConverter.ToInt16(rgb, off + 8);
					if (tag != (int)WaveFormatValues.WFORMAT_TAG_PCM && tag != (int)WaveFormatValues.WFORMAT_TAG_PCMFLOAT && tag != unchecked((short)0xFFFE))
						return hrBadWave;
					Channels = BitConverter.ToInt16(rgb, off + 10);
					SamplesPerSecond = BitConverter.ToInt32(rgb, off + 12);
					BitsPerSample = BitConverter.ToInt16(rgb, off + 22);
					fFmt = true;
				}
				else if (id == 0x61746164 && fFmt)	// "data"
				{
					m_rgb = new byte[cb];
					Array.Copy(rgb, off + 8, m_rgb, 0, cb);
					m_cb = cb;
					return 0;
				}
				off += 8 + cb + (cb & 1);
			}
			return hrBadWave;
		}

		public int Save()
		{
			try
			{
				using (BinaryWriter w = new BinaryWriter(File.Create(Path)))
				{
					w.Write(0x46464952); w.Write(36 + m_cb); w.Write(0x45564157);
					w.Write(0x20746D66); w.Write(16);
					w.Write((short)(BitsPerSample == 32 ? WaveFormatValues.WFORMAT_TAG_PCMFLOAT : WaveFormatValues.WFORMAT_TAG_PCM));
					w.Write(Channels); w.Write(SamplesPerSecond); w.Write(SamplesPerSecond * BytesPerFrame);
					w.Write((short)BytesPerFrame); w.Write(BitsPerSample);
					w.Write(0x61746164); w.Write(m_cb);
					w.Write(m_rgb, 0, m_cb);
					if ((m_cb & 1) != 0)
						w.Write((byte)0);
				}
			}
			catch (IOException ex)
			{
				return ex.HResult;
			}
			return 0;
		}

		/*---- samples as -1..1 ----*/
		public double Sample(int ob)
		{
			switch (BitsPerSample)
			{
				case 8: return (m_rgb[ob] - 128) / 128.0;
				case 16: return BitConverter.ToInt16(m_rgb, ob) / 32768.0;
				case 24: return ((m_rgb[ob] << 8 | m_rgb[ob + 1] << 16 | m_rgb[ob + 2] << 24) >> 8) / 8388608.0;
				default: return BitConverter.ToSingle(m_rgb, ob);
			}
		}

		public void SetSample(int ob, double v)
		{
			v = Math.Max(-1.0, Math.Min(v, 1.0));
			switch (BitsPerSample)
			{
				case 8: m_rgb[ob] = (byte)Math.Min(255, Math.Round(v * 128 + 128)); break;
				case 16: Array.Copy(BitConverter.GetBytes((short)Math.Min(32767, Math.Round(v * 32768))), 0, m_rgb, ob, 2); break;
				case 24:
					int i = (int)Math.Min(8388607, Math.Round(v * 8388608));
					m_rgb[ob] = (byte)i; m_rgb[ob + 1] = (byte)(i >> 8); m_rgb[ob + 2] = (byte)(i >> 16);
					break;
				default: Array.Copy(BitConverter.GetBytes((float)v), 0, m_rgb, ob, 4); break;
			}
		}

		// converts the samples to cBitsPerSample bits
		public void SetBitsPerSample(short cBitsPerSample)
		{
			if (cBitsPerSample == BitsPerSample)
				return;
			int cbSampleOld = BitsPerSample / 8, cSamples = m_cb / Math.Max(1, cbSampleOld);
			double[] rg = new double[cSamples];
			for (int i = 0; i < cSamples; i++)
				rg[i] = Sample(i * cbSampleOld);
			BitsPerSample = cBitsPerSample;
			m_rgb = new byte[cSamples * (cBitsPerSample / 8)];
			m_cb = m_rgb.Length;
			for (int i = 0; i < cSamples; i++)
				SetSample(i * (cBitsPerSample / 8), rg[i]);
		}

		/*---- clipboard shared by all waves ----*/
		internal static byte[] s_rgbClip;
		internal static short s_bitsClip, s_chanClip;
		internal static int s_rateClip;

		public int ClipAttrs(ref short cBitsPerSample, ref short cChannels, ref int nSamplesPerSec, ref int cb)
		{
			if (s_rgbClip == null)
				return 1;
			cBitsPerSample = s_bitsClip; cChannels = s_chanClip; nSamplesPerSec = s_rateClip; cb = s_rgbClip.Length;
			return 0;
		}

		/*---- devices: none here ----*/
		public int GetDevIdIn() { return m_devIdIn; }
		public int SetDevIdIn(short iDevIn) { m_devIdIn = iDevIn; return 0; }
		public void SetClockMaster(int fMaster) { }
		public AsNative.IMixLine MixerSet(short iDevMixer) { return null; }

		// the system's audio format chooser is not here: answers as if it were cancelled (hr = 1)
		public System.IntPtr DialogSelectWfxFormat(int hWnd, int hWfx, out int cbWfx, out int hr)
		{
			cbWfx = 0;
			hr = 1;
			return IntPtr.Zero;
		}

		// S_OK for PCM to PCM conversions only; hWfxSrc, hWfxDst: handles of the two WAVEFORMATEX
		public int IsConversionPossible(int hWfxSrc, int hWfxDst)
		{
			short tag0 = BitConverter.ToInt16(AsBase.InteropUtil.RgbOfHandle(new IntPtr(hWfxSrc), 2), 0);
			short tag1 = BitConverter.ToInt16(AsBase.InteropUtil.RgbOfHandle(new IntPtr(hWfxDst), 2), 0);
			return tag0 == (short)WaveFormatValues.WFORMAT_TAG_PCM && tag1 == (short)WaveFormatValues.WFORMAT_TAG_PCM ? 0 : E_FAIL;
		}

		// copies the block of handle hMem into the samples ob bytes past the position, growing them as
		// needed, and moves the position past it; cbWrote: bytes written
		public int Write(int hMem, int ob, out int cbWrote)
		{
			byte[] rgb = AsBase.InteropUtil.RgbOfHandle(new IntPtr(hMem), -1);
			cbWrote = 0;
			ob += m_iSamplePos * BytesPerFrame;
			if (ob < 0)
				return E_FAIL;
			if (ob + rgb.Length > m_cb)
				CbData = ob + rgb.Length;
			Buffer.BlockCopy(rgb, 0, m_rgb, ob, rgb.Length);
			cbWrote = rgb.Length;
			m_iSamplePos = (ob + rgb.Length) / BytesPerFrame;
			return 0;
		}
	}
}
