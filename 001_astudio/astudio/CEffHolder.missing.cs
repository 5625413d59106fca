using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class CEffHolder
	{
		public AsNative.IVstEffect VstLoadFromClsid(string p0, byte[] p1, out string p2) { throw new NotImplementedException(); }
	}
}
