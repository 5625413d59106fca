// Stand-in for the sound card's audio input device (wave in): one device. With AUDIOIN_WAV set, what it hears from
// the start of a recording is that .wav file's samples, then silence; unset it hears silence.
using System;
using System.IO;

namespace AsNative
{
	internal class AudioInDev
	{
		public const int Count = 1;
		public const string Name = "StandInAudioIn";
		readonly iWave m_waveSrc;
		long m_cRead;

		public AudioInDev()
		{
			string strPath = Environment.GetEnvironmentVariable("AUDIOIN_WAV");
			if (string.IsNullOrEmpty(strPath) || !File.Exists(strPath))
				return;
			m_waveSrc = new iWave { Path = strPath };
			if (m_waveSrc.Load() != 0)
				m_waveSrc = null;
		}

		// Appends the next cFrames frames it hears to wave, in the wave's format
		public void Read(iWave wave, int cFrames)
		{
			int cbFrame = wave.BytesPerFrame, cbSample = cbFrame / wave.Channels, ob = wave.CbData;
			wave.CbData = ob + cFrames * cbFrame;
			for (int i = 0; i < cFrames; i++, m_cRead++)
				for (int ch = 0; ch < wave.Channels; ch++)
					wave.SetSample(ob + i * cbFrame + ch * cbSample, m_waveSrc == null ? 0 :
						Mix.SampleAt(m_waveSrc, (double)m_cRead * m_waveSrc.SamplesPerSecond / wave.SamplesPerSecond, ch, wave.Channels));
		}
	}
}
