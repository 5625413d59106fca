using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class ComboListBoxState
	{
		public static dynamic States { get; set; }
	}
}
