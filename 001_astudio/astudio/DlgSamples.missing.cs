/*
 * Handlers of the samples dialog: choosing an entry in the combo activates that sample, adding a
 * sample makes it current, and stopping a recording closes the wave input and refreshes the
 * caption and buttons.
 */
using System;
using AsBase;
using AsNative;

namespace astudio
{
	partial class DlgSamples
	{
		public void CbCurrent_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents && CbCurrent.SelectedIndex != -1)
				ActivateSample(CbCurrent.SelectedIndex);
		}

		public void CmdClose_Click(object sender, System.EventArgs e)
		{
			CloseDialog();
		}

		public void DoAddSample(string name)
		{
			int iSample = SampleMgr.AddSample(name);
			// A negative index means no sample was added, so the current sample stays as it was.
			if (iSample < 0)
				return;
			m_iSampleCur = iSample;
			SampleMgr.SamplesModified();
		}

		public void StopRecording()
		{
			m_fRecording = false;
			Wvm.WaveCloseIn(WaveCur());
			UiCtrl.SetCtrlCaption(CmdRecordSample, "Record");
			if (m_sampleCur != null)
				m_sampleCur.Changed();
			EnableButtons();
		}

		// Gives the current sample a new empty wave file in the song folder.
		public void WaveNewFile()
		{
			AsNative.Wave wave = WaveCur();
			// A format field of 0 falls back to the output setting; a wave with rate 0 takes
			// Wvm.SamplesPerSec(), and 0 channels becomes 1.
			int cRate = (wave.SamplesPerSecond > 0) ? wave.SamplesPerSecond : Wvm.SamplesPerSec();
			int cBits = (wave.BitsPerSample > 0) ? wave.BitsPerSample : Wvm.WaveOutBitsPerSample();
			if (Wvm.NewWaveFile(wave, new double[0], Math.Max(1, (int)wave.Channels), cBits, cRate))
				m_sampleCur.SetPath(wave.Path);
		}
	}
}
