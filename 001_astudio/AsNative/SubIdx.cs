using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class SubIdx
	{
		public static object deceiMixerShowGM { get; set; }
		public static object fCreateTrackWarningNewPos { get; set; }
		public static object fCreateTrackWarningValid { get; set; }
		public static object fShowingSplash { get; set; }
		public static object fZoomCtrlTrack { get; set; }
	}
}
