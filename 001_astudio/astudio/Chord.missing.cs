using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial struct Chord
	{
		public int KindOfChord() { throw new NotImplementedException(); }
		public void LimitVoices(int[] p0, int[] p1) { throw new NotImplementedException(); }
		public void OpenPosition(int p0, int p1) { throw new NotImplementedException(); }
	}
}
