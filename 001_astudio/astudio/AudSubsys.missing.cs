using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class AudSubsys
	{
		public static dynamic AudioState { get; set; }
		public static int kiStateSeqIdle { get; set; }
		public static int kiStateSeqStart { get; set; }
		public static int kiStateSeqStop { get; set; }
		public static dynamic ResidentStates { get; set; }
	}
}
