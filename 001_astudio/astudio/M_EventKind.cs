using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public static class M_EventKind
	{
		public static int kindNil { get; set; } = Trk.KIND_END;	// the kind at the end of a track
	}
}
