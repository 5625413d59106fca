using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class AddinMgr
	{
		public static dynamic AddinOptions { get; set; }
		public static bool RequiresBelrelio24BitTracks() { throw new NotImplementedException(); }
		public static bool SetState(object p0) { throw new NotImplementedException(); }
	}
}
