using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class Sfdev
	{
		public int AttrInt(object p0, out int p1) { throw new NotImplementedException(); }
		public string AttrStr(object p0, out int p1) { throw new NotImplementedException(); }
		public string GetBankAttrStr(int p0, int p1, out int p2) { throw new NotImplementedException(); }
		public int LoadBank(short p0, string p1) { throw new NotImplementedException(); }
		public int LoadPreset(int p0, int p1, short p2, short p3, string p4) { throw new NotImplementedException(); }
		public string ProgName(short p0, short p1, out int p2) { throw new NotImplementedException(); }
	}
}
