using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class CItemDataStr
	{
		public CItemDataStr(string p0, string p1) { throw new NotImplementedException(); }
		public string GetTag() { throw new NotImplementedException(); }
	}
}
