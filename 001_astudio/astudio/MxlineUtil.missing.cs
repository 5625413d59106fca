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
		public static int WaveInDevIdInOfMixer() { throw new NotImplementedException(); }
	}
}
