using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgMrgTrk
	{
		public static dynamic gp { get; set; }
	}
}
