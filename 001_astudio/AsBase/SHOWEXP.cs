using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class SHOWEXP
	{
		public static int Format { get; set; }
		public static int MixLineIn { get; set; }
		public static int MixSrc { get; set; }
		public static int MixSynth { get; set; }
		public static int MixSynthAndWave { get; set; }
		public static int Ok { get; set; }
		public static int Wav { get; set; }
	}
}
