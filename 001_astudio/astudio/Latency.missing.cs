using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Latency
	{
		public void AnalyzeFinish() { throw new NotImplementedException(); }
		public bool AnalyzeStart() { throw new NotImplementedException(); }
	}
}
