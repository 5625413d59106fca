using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class MxlineUtil
	{
		// FindSynthAndAudioSrc's bits: 1 a synthesizer source, 2 wave out.
		public const int ChSynth = 1;
		public const int ChAudio = 2;
		// The wave-in device chosen as the mixer's input source (SetNameOfMixerInputSource), found by
		// the name saved under SZ_MxMixIn when not chosen yet this session; INVAL_DEVICE_ID if none.
		public static int WaveInDevIdInOfMixer()
		{
			if (m_iDevIdInMixerSrc == AsMixer.INVAL_DEVICE_ID)
			{
				string strSrc = RegUtilAs.GetRegSetting(SZ_MxMixIn);
				if (!string.IsNullOrEmpty(strSrc))
					m_iDevIdInMixerSrc = SynthMgr.DevIdOfName(strSrc, true, false);
			}
			return m_iDevIdInMixerSrc;
		}
	}
}
