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
		// Loads the VST-Instrument selected in RegList as a new port and synth, named as the name box
		// says or else by itself. There is no VST host here, so the load reports why it failed.
		public void CmdLoadVsti_Click(object sender, System.EventArgs e)
		{
			int hr = 0;
			LabelLoadingVsti.Visible = true;
			LabelLoadingVsti.Update();
			AsNative.IVstEffect pvst = DXUtil.PvstOfSelectedListBoxEntry(RegList, ref hr);
			LabelLoadingVsti.Visible = false;
			if (null == pvst)
				return;
			if (!DXUtil.IsVsti(pvst))
			{
				ErrMgr.MsgWarning0(pvst.Name + " is a VST, not a VST-Instrument.");
				PageMgr.ReleaseComObject(pvst);
				return;
			}
			string szName = TextSynthNameVstI.Text.Trim();
			m_iSynthNew = SynthMgr.ISynthFirstOfPort(DXUtil.CreatePortAndSynthForVSTi(pvst, szName.Length > 0 ? szName : pvst.Name));
			if (-1 != m_iSynthNew)
				Close();
		}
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
