using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgAddSynth
	{
		public void CmdLoadVsti_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void FillRegList(string p0) { throw new NotImplementedException(); }
	}
}
