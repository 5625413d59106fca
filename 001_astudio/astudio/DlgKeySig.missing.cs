using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgKeySig
	{
		// The roots of the new mode, keeping the root picked before.
		public void ComboMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int iRoot = Math.Max(0, ComboRootNote.SelectedIndex);
			ChordUtil.FillRootNamesOfMode(ComboRootNote, Math.Max(0, UiCtrl.ItemDataOfSelectedIndex(ComboMode)));
			UiCtrl.SetCtrlListIndex(ComboRootNote, iRoot);
		}

		// Asks for a key at ptScreen; *iKey holds it in and out (-8, ChordUtil's "none", when
		// Match Any Key is checked). flags: ChordUtil.DLGKEY_ShowAllTracks, DLGKEY_MatchAnyKey.
		public unsafe void ShowDlg(int* iKey, System.Drawing.Point ptScreen, int flags)
		{
			bool fAnyKey = *iKey == -8;
			m_iKey = fAnyKey ? 0 : *iKey;
			int mode, iRoot;
			ChordUtil.ModeRootOfKey(m_iKey, &mode, &iRoot);
			ChordUtil.FillModeNames(ComboMode);
			UiCtrl.SetListIndexOfItemData(ComboMode, mode);
			UiCtrl.SetListIndexOfItemData(ComboRootNote, iRoot);
			CheckAllTracks.Visible = (flags & ChordUtil.DLGKEY_ShowAllTracks) != 0;
			CheckMatchAnyKey.Visible = (flags & ChordUtil.DLGKEY_MatchAnyKey) != 0;
			UiCtrl.SetCheckBox(CheckMatchAnyKey, fAnyKey && CheckMatchAnyKey.Visible);
			Location = ptScreen;
			ShowDialog();
			*iKey = UiCtrl.TestCheckBox(CheckMatchAnyKey) ? -8 : m_iKey;
			Dispose();
		}
	}
}
