/*
 * Holds one int constant, HSND_PROP_SET_AS_DEFAULT_MPLAYER, valued 20.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class HSND_PROP
	{
		public const int HSND_PROP_SET_AS_DEFAULT_MPLAYER = 20;
	}
}
