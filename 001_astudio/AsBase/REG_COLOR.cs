using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum REG_COLOR
	{
		TRACK_FG_ACTIVE = 0,
		TRACK_FG_INACTIVE = 1,
	}
}
