using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgSndModProps
	{
		public void OK_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
	}
}
