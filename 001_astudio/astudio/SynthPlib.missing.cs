/*
 * Holds six static integers as plain read-write properties; each starts at 0 and keeps whatever
 * value a caller last sets.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class SynthPlib
	{
		public static int LPSP_iMidiBank { get; set; }
		public static int LPSPA_Family { get; set; }
		public static int LPSPA_fDrumKit { get; set; }
		public static int PLIBSET_GenMidiDrumChan { get; set; }
		public static int PLIBSET_LatencyInMsec { get; set; }
		public static int PLIBSET_TransposeHalfSteps { get; set; }
	}
}
