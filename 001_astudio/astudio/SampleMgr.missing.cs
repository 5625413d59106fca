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
	}
}
