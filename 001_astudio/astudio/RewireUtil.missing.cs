using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class RewireUtil
	{
		public static void CreateRewireTrack() { throw new NotImplementedException(); }
		public static void PromptAudioChanDevBus(int p0) { throw new NotImplementedException(); }
	}
}
