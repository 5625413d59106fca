using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class RegDefaultsAs1
	{
		public static int AsFontMain { get; set; }
	}
}
