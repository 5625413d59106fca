using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum RMS
	{
		F_CLOSE = 0,
		F_OWNEW = 1,
		F_SHOW = 2,
	}
}
