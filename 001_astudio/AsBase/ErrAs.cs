using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class ErrAs
	{
		public static int ERR_CORE_CALLED_IN_RECURSIVELY { get; set; }
	}
}
