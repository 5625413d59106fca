using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class MsgIdx
	{
		public static object mdiHideShow { get; set; }
		public static object msgMdiDlOpn { get; set; }
		public static object msgMdiShow { get; set; }
	}
}
