using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ChordBuilder
	{
		public void AfterConstructed() { throw new NotImplementedException(); }
		public void CmdInsert_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void CmdKey_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void CmdNextChord_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void ShowHideInContainer(int p0, System.Windows.Forms.TabPage p1) { throw new NotImplementedException(); }
	}
}
