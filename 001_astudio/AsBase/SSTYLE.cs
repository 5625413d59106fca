using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum SSTYLE
	{
		SSTYLE_DrumMideum = 0,
		SSTYLE_DrumTab = 1,
	}
}
