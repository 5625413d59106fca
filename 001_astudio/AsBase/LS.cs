using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class LS
	{
		public static dynamic lsAdvanced_YesLayout { get; set; }
		public static dynamic lsLess_YesLayout { get; set; }
	}
}
