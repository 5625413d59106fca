using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum HKLM
	{
		AppBackgroundColor = 0,
		MouseDownOnWindowActivates = 1,
		MultipleTrackView = 2,
		NoAutoVCRange = 3,
		NoZoomDefaultForLargeChunk = 4,
	}
}
