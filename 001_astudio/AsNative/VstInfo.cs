/*
 * Keys 0 to 2: parameter count, parameter label and window position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum VstInfo
	{
		VSTNumParamsInt = 0,
		VSTParamLabel = 1,
		VSTWndPos = 2,
	}
}
