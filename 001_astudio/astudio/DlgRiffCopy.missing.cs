using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgRiffCopy
	{
		public int ItemDataOfSelectedIndex(System.Windows.Forms.ComboBox p0) { throw new NotImplementedException(); }
		public void LocalizeForm(astudio.DlgRiffCopy p0) { throw new NotImplementedException(); }
		public void SetCtrlListIndex(System.Windows.Forms.ComboBox p0, int p1) { throw new NotImplementedException(); }
	}
}
