/*
 * A single state, Ready, with the value 0, the enum's default.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum BrightWaveState
	{
		Ready = 0,
	}
}
