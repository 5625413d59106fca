using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class SampleMgr
	{
		public static void SaveSampleSet(string p0) { throw new NotImplementedException(); }
	}
}
