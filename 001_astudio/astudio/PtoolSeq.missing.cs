using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class PtoolSeq
	{
		// Event classes, as LoopMgr.ClassOfIInst numbers them.
		public enum eKind { eMidi = 0, eLoop = 1 }
	}
}
