using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class PosPlay
	{
		public static int State_Loaded { get; set; }
	}
}
