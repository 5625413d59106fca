using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewSynthsAddin
	{
		public dynamic portflag { get; set; }
		public dynamic synthflag { get; set; }
		public dynamic wopenflags { get; set; }
	}
}
