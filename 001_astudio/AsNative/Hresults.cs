using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class Hresults
	{
		public static int S_OK { get; set; }
	}
}
