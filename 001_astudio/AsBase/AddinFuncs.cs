using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class AddinFuncs
	{
		public static int MultiAudio1 { get; set; }
	}
}
