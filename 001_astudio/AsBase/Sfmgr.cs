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

		public int AttrInt(short iAttr, out int hr)
		{
			hr = 0;	// no devices
			return 0;
		}

		public int GetDevice(short iDev, out AsBase.Sfdev pdevResult)
		{
			pdevResult = null;
			return E_NO_SF_DRIVERS;
		}
	}
}
