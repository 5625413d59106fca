using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum PRTFLG
	{
		PRTFLG_PortMute = 0,
		PRTFLG_PortPlaybackDisable = 1,
		PRTFLG_PortPreferNotOpen = 2,
		PRTFLG_PortRecordingDisable = 3,
	}
}
