/*
 * Port flag bits, powers of two, so several combine in one value.
 */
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
		PRTFLG_PortMute = 1,
		PRTFLG_PortPlaybackDisable = 2,
		PRTFLG_PortPreferNotOpen = 4,
		PRTFLG_PortRecordingDisable = 8,
	}
}
