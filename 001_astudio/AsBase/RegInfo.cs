using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class RegInfo
	{
		public static object bQuant_fAdvanced { get; set; }
	}
}
