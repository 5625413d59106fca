using System;
using System.IO;
using AsBase;
using AsNative;

namespace astudio
{
	partial class SampleMgr
	{
		// Writes the samples as a set that LoadSampleSet reads back.
		public static unsafe void SaveSampleSet(string fullpath)
		{
			try {
				using (StreamWriter writer = new StreamWriter(fullpath)) {
					writer.WriteLine(STR_MAGIC_ASL_2);
					int flags = 0;
					for (int i = 0; i < m_cSamples; i++)
						writer.WriteLine(Sample(i).SaveSampleLink(&flags, AsSample.LINK_FORMAT_FLAG_CommaSeparatedList));
				}
			} catch (Exception e) {
				ErrMgr.MsgWarningEx(e, fullpath);
			}
		}

		// Wvm.EnableDynMixing: every loaded sample goes into the mix, held until DynMixSample starts it;
		// pMix null ends sample mixing. At iVol 127 a sample plays at its own level.
		internal static unsafe bool SetDynMixing(AsNative.Mix pMix, int iVol)
		{
			m_rghMixWavDyn = null;
			if (pMix == null)
				return true;
			int[] rgh = new int[m_cSamples];
			int cBitsMix = 0;
			for (int i = 0; i < m_cSamples && i < Wvm.g_cWaveSample; i++) {
				rgh[i] = -1;
				if (m_rgSamples[i] == null || m_rgSamples[i].Wave() == null || m_rgSamples[i].Wave().CbData == 0)
					continue;
				if (AddSampleToMix(i, pMix, iVol * 20, 127 * 63 / 50, ref rgh[i], &cBitsMix) != 0 || pMix.AddEvent(rgh[i], int.MaxValue) != 0)
					return false;
			}
			m_rghMixWavDyn = rgh;
			return true;
		}
	}
}
