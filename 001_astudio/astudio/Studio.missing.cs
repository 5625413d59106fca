using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Studio
	{
		public dynamic MDI { get; set; }
		public int State() { throw new NotImplementedException(); }
	}
}
