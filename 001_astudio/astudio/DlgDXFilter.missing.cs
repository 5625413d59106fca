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
		// The built-in effects (item data 0 reverb, 1 EQ: CmdAdd_Click makes them), then those known in
		// the registry whose kind the check boxes don't hide (no DirectX filters are installed here),
		// with strNameDefault selected.
		public void FillRegList(string strNameDefault)
		{
			int iSelect = -1;
			ListRegList.Items.Clear();
			UiCtrl.CtrlAddItem(ListRegList, "Reverb", 0);
			UiCtrl.CtrlAddItem(ListRegList, "EQ", 1);
			if ((m_maskHideFromRegList & MASK_RegList_VstEffects) == 0)
				DXUtil.AddVstsToList(ListRegList, false, strNameDefault, ref iSelect);
			if ((m_maskHideFromRegList & MASK_RegList_VstInstruments) == 0)
				DXUtil.AddVstsToList(ListRegList, true, strNameDefault, ref iSelect);
			if (iSelect >= 0)
				ListRegList.SelectedIndex = iSelect;
		}
		public void ListRegList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableButtons();
		}
	}
}
