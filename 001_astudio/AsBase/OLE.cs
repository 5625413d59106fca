using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class OLE
	{
		public static int S_OK { get; set; }
	}
}
