using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Met
	{
		// The waves of audio ticks in the metronome slots (0 lead-in, 1 accent, 2 beat), once (flag
		// 2048): the clicks the device has no wave data for here, so short decaying tones in the
		// output format, the accent an octave above.
		public static bool LoadAudio()
		{
			if (LoadedAudio())
				return true;
			if (Wvm.g_rgWave == null)
				return false;
			int cFrames = Wvm.SamplesPerSec() / 40;
			int cChan = Wvm.WaveOutChannels();
			for (int iwave = 0; iwave <= 2; iwave++) {
				AsNative.Wave wave = Wvm.g_rgWave[Wvm.g_iwaveMet0 + iwave];
				wave.SetFormat((short) cChan, Wvm.SamplesPerSec(), 16, 0);
				wave.CbData = cFrames * wave.BytesPerFrame;
				double hz = iwave == 1 ? 1760 : iwave == 0 ? 660 : 880;
				for (int i = 0; i < cFrames; i++) {
					double v = 0.8 * Math.Sin(2 * Math.PI * hz * i / Wvm.SamplesPerSec()) * (cFrames - i) / cFrames;
					for (int iChan = 0; iChan < cChan; iChan++)
						wave.SetSample((i * cChan + iChan) * 2, v);
				}
			}
			m_flags = m_flags | 2048;
			return true;
		}
	}
}
