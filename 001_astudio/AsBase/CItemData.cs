using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class CItemData
	{
		public CItemData(string p0, int p1) { throw new NotImplementedException(); }
	}
}
