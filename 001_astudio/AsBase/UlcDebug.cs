/*
 * Enumeration with two members, valued 0 and 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum UlcDebug
	{
		SynthMgr0 = 0,
		SynthMgr4 = 1,
	}
}
