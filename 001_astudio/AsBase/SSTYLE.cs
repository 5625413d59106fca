using System;

namespace AsBase
{
	// Staff styles (DlgSelInstr: 25 is a drum style)
	public enum SSTYLE
	{
		SSTYLE_DrumMideum = 24,
		SSTYLE_DrumTab = 25,
	}
}
