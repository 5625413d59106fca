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
		public static dynamic dfTAG_DialogInvoker { get; set; }
		public void FillRegList(string p0) { throw new NotImplementedException(); }
		public void ListRegList_SelectedIndexChanged(object sender, System.EventArgs e) { throw new NotImplementedException(); }
	}
}
