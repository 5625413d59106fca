using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface ISfmgr
	{
		int AttrInt(short p0, out int p1);
		int GetDevice(short p0, out AsBase.Sfdev p1);
		int Init();
	}
}
