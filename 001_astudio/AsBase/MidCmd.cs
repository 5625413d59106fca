using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum MidCmd
	{
		EOT = 0xFFFF,		// the kind at the end of a track (AsBase.Trk.KIND_END)
		Text = 0xFF06,		// a cue: the marker event Core.InsertCue writes
	}
}
