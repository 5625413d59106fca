using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class MDI
	{
		public void MyHandler(object sender, System.UnhandledExceptionEventArgs e) { throw new NotImplementedException(); }
		public void SyncDispose() { throw new NotImplementedException(); }
		public void AddinMenu_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public System.Windows.Forms.ToolStripMenuItem ViewMenu_DalleRixUpgrade;
	}
}
