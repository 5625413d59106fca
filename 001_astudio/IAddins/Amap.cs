using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public static class Amap
	{
		public static object global_lock { get; set; }
	}
}
