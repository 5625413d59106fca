using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	/// <summary>
	/// Each member is a single bit, so flags combine with |.
	/// </summary>
	public enum DEVINFLG
	{
		DEVINFLG_DevDoRecord = 2,
		DEVINFLG_DevEnable = 4,
		DEVINFLG_DoAdjustForLatency = 8,
	}
}
