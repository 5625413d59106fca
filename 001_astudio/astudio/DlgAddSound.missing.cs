using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgAddSound
	{
		public bool ApplyChanges(int p0, ref bool p1) { throw new NotImplementedException(); }
	}
}
