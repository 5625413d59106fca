using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class GLOBALS
	{
		public static int TRACKALL { get; set; }
	}
}
