using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class VK
	{
		public static object LBUTTON { get; set; }
	}
}
