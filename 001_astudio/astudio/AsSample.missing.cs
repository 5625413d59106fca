using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class AsSample
	{
		public void CopyToRelativeFile(string p0) { throw new NotImplementedException(); }
		public bool ImportWavPath(string p0) { throw new NotImplementedException(); }
		public void LoadSampleFromLink1(string p0) { throw new NotImplementedException(); }
		public bool LoadSampleFromLinkCst(string p0) { throw new NotImplementedException(); }
		public string PathLink(int* p0) { throw new NotImplementedException(); }
	}
}
