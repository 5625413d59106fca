using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class PtoolRandom
	{
		public void TimerHook() { throw new NotImplementedException(); }
	}
}
