using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	// The SoundFont manager: it finds the SoundFont cards' drivers; there are none here.
	public class Sfmgr : IAddins.ISfmgr
	{
		public const int E_NO_SF_DRIVERS = unchecked((int)0x8004101B);	// no supported drivers

		public int Init() { return E_NO_SF_DRIVERS; }

		public int AttrInt(short p0, out int p1)
		{
			p1 = 0;	// no devices
			return 0;
		}

		public int GetDevice(short p0, out AsBase.Sfdev p1)
		{
			p1 = null;
			return E_NO_SF_DRIVERS;
		}
	}
}
