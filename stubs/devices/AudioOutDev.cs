// Stand-in for the sound card's audio output device (wave out / Core Audio): one device. With AUDIOOUT_WAV set it
// writes what it plays to that .wav file (PCM, the format it was opened with); unset the sound goes nowhere.
using System;
using System.IO;

namespace AsNative
{
	internal class AudioOutDev : IDisposable
	{
		public const int Count = 1;
		public const string Name = "StandInAudioOut";
		FileStream m_fs;
		int m_cbData;

		public AudioOutDev(int cChannels, int iSamplesPerSec, int cBitsPerSample)
		{
			string strPath = Environment.GetEnvironmentVariable("AUDIOOUT_WAV");
			if (string.IsNullOrEmpty(strPath))
				return;
			m_fs = new FileStream(strPath, FileMode.Create, FileAccess.Write);
			int cbFrame = cChannels * cBitsPerSample / 8;
			BinaryWriter bw = new BinaryWriter(m_fs);
			bw.Write(0x46464952); bw.Write(36); bw.Write(0x45564157);	// RIFF, size, WAVE
			bw.Write(0x20746D66); bw.Write(16); bw.Write((short)1); bw.Write((short)cChannels);	// fmt
			bw.Write(iSamplesPerSec); bw.Write(iSamplesPerSec * cbFrame); bw.Write((short)cbFrame); bw.Write((short)cBitsPerSample);
			bw.Write(0x61746164); bw.Write(0);	// data
			bw.Flush();
		}

		public void Write(byte[] rgb, int ib, int cb)
		{
			if (m_fs == null)
				return;
			m_fs.Seek(0, SeekOrigin.End);
			m_fs.Write(rgb, ib, cb);
			m_cbData += cb;
			m_fs.Seek(4, SeekOrigin.Begin);
			m_fs.Write(BitConverter.GetBytes(36 + m_cbData), 0, 4);
			m_fs.Seek(40, SeekOrigin.Begin);
			m_fs.Write(BitConverter.GetBytes(m_cbData), 0, 4);
			m_fs.Flush();
		}

		public void Dispose()
		{
			if (m_fs != null)
				m_fs.Dispose();
			m_fs = null;
		}
	}
}
