/*
 * The nested midiStatus holds a single zero status, None, typed as astudio.midiStatus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class SynthNative
	{
		public static class midiStatus
		{
			public const astudio.midiStatus None = 0;
		}
	}
}
