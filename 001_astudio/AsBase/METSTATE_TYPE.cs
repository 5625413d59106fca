/*
 * Four states numbered 0 to 3 in the order listed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum METSTATE_TYPE
	{
		LEADIN = 0,
		START_WAVE = 1,
		STOP = 2,
		WAVE = 3,
	}
}
