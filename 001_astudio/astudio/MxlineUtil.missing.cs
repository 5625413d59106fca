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
		public static int ChAudio { get; set; }
		public static int ChSynth { get; set; }
		public static int WaveInDevIdInOfMixer() { throw new NotImplementedException(); }
	}
}
