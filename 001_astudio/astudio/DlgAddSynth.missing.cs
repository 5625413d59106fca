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
		// The VST-Instruments known in the registry, with strNameDefault selected.
		public void FillRegList(string strNameDefault)
		{
			int iSelect = -1;
			RegList.Items.Clear();
			DXUtil.AddVstsToList(RegList, true, strNameDefault, ref iSelect);
			if (iSelect >= 0)
				RegList.SelectedIndex = iSelect;
		}
	}
}
