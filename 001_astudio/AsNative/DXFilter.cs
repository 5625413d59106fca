using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class DXFilter
	{
		public int FilterInfoInt(int p0, out int p1) { throw new NotImplementedException(); }
		public string FilterInfoStr(int p0, out int p1) { throw new NotImplementedException(); }
		public string GetClassID(out int p0) { throw new NotImplementedException(); }
		public int Init() { throw new NotImplementedException(); }
		public string Name { get; set; }
		public int PinInfoInt(short p0, int p1, out int p2) { throw new NotImplementedException(); }
		public string PinInfoStr(int p0, int p1, out int p2) { throw new NotImplementedException(); }
		public System.IntPtr SaveProps(out int p0, out int p1) { throw new NotImplementedException(); }
		public int ShowPropPage1(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public int Term() { throw new NotImplementedException(); }
	}
}
