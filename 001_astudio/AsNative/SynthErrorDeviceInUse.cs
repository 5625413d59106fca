/*
 * Device-in-use synth error kinds; only InDev, with value 2, is defined.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum SynthErrorDeviceInUse
	{
		InDev = 2,
	}
}
