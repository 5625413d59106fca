using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum ASPAGE
	{
		TRACK_INFO = 0,
	}
}
