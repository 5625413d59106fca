using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum SI
	{
		SHF_BECOMING_VISIBLE = 0,
		SHF_CLOSE = 1,
		SHF_LOSING_VISIBILITY = 2,
	}
}
