using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum AsUiSz
	{
		AsUiSz_OK = 0,
		AsUiSz_Retry = 1,
	}
}
