using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface ISfdev
	{
		int AttrInt(short p0, out int p1);
		string AttrStr(short p0, out int p1);
		string GetBankAttrStr(short p0, short p1, out int p2);
		string ProgName(short p0, short p1, out int p2);
	}
}
