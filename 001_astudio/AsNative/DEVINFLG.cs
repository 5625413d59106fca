/*
 * Device flags, each a single bit, so enable, record and latency adjustment combine by OR.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum DEVINFLG
	{
		DEVINFLG_DevDoRecord = 4,
		DEVINFLG_DevEnable = 2,
		DEVINFLG_DoAdjustForLatency = 8,
	}
}
