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
		DEVINFLG_DevDoRecord = 0,
		DEVINFLG_DevEnable = 1,
		DEVINFLG_DoAdjustForLatency = 2,
	}
}
