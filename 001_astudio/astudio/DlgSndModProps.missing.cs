using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgSndModProps
	{
		// Takes the chosen routing into the fields ShowDlg hands back: on the MIDI tab the synth
		// option (all ports: synth and bank/program -1, as LoadProg has them; default synth: bank/program -1)
		// and the channels; on the samples tab the note-to-sample table sized to the range.
		public void OK_Click(object sender, System.EventArgs e)
		{
			if (m_fPlaying)
				StopPlaying();
			if (ts.SelectedIndex == TAB_MIDI)
			{
				if (Options_AllSynths.Checked)
				{
					m_iSynth = -1;
					m_iBankProg = -1;
				}
				else if (Options_DefaultSynth.Checked)
				{
					m_iSynth = SynthMgr.GetDefaultSynth();
					m_iBankProg = -1;
				}
				if (ChanFirstCombo.SelectedIndex >= 0)
					m_iChan = ChanFirstCombo.SelectedIndex;
				if (NumChansCombo.SelectedIndex >= 0)
					m_cChannels = NumChansCombo.SelectedIndex + 1;
			}
			SetSampRefSize();
			m_fCancel = false;
			Close();
		}
	}
}
