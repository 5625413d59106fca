using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgDXFilter
	{
		// Who opens the dialog: ShowDlg's track 1 is the master mix, the audio driver's effects.
		public enum dfTAG_DialogInvoker { asAsBaseAudDriver = 1 }
		public void FillRegList(string p0) { throw new NotImplementedException(); }
		public void ListRegList_SelectedIndexChanged(object sender, System.EventArgs e) { throw new NotImplementedException(); }
	}
}
