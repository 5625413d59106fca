using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum MixCols
	{
		Label = 0,
		Notes = 1,
		Pan = 2,
		Vol = 3,
	}
}
