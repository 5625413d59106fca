using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class SSMASK
	{
		public static int HasAudio { get; set; }
		public static int HasMidiNotes { get; set; }
		public static int IsStereo { get; set; }
	}
}
