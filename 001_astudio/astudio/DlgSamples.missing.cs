using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgSamples
	{
		public void CbCurrent_SelectedIndexChanged(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void CmdClose_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void DoAddSample(string p0) { throw new NotImplementedException(); }
		public void StopRecording() { throw new NotImplementedException(); }
		public void WaveNewFile() { throw new NotImplementedException(); }
	}
}
