/*
 * One audio constant: a count of two channels, meaning stereo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class AudioProps
	{
		public const byte Stereo = 2;	// channels in a WAVEFORMATEX
	}
}
