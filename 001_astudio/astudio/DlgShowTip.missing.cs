using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgShowTip
	{
		// ShowTip's iRegbit: the registry bit that "Never show again" sets (placement is fixed).
		public const int POS_RIGHT = 0;
		public const int NOTIP_ONCE = 232;
		public enum logcode { result = 235 }
		public enum result { ALBEDEX = 0 }
		public enum regbit { DONTSHOWTIPS = 233 }
	}
}
