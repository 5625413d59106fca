using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class TrkRoll
	{
		public bool KeyEvent(int p0, int p1) { throw new NotImplementedException(); }
		public int Quantize1(int p0) { throw new NotImplementedException(); }
		public void SetEditFocus() { throw new NotImplementedException(); }
		public void ShowAddSoundsDialog() { throw new NotImplementedException(); }
	}
}
