using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class TrackKind
	{
		public static short Audio { get; set; }
		public static short kTrackVstBus { get; set; }
	}
}
