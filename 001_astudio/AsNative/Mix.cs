using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class Mix
	{
		public int AddEvent(int p0, int p1) { throw new NotImplementedException(); }
		public int AddWave2(AsNative.ISrcWave p0, int p1, int p2, out int p3, out int p4, int p5) { throw new NotImplementedException(); }
		public void Close() { throw new NotImplementedException(); }
	}
}
