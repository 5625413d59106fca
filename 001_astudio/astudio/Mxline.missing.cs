using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Mxline
	{
		public dynamic mpasasAudioSubsystemState { get; set; }
		public dynamic mpckKindCTLK { get; set; }
		public dynamic mpCtlClassCLASS { get; set; }
		public dynamic mpCtrlKindCTLKIND { get; set; }
		public dynamic mpfidMx1 { get; set; }
		public dynamic mpfnmFunctionNames { get; set; }
		public dynamic mpiTrackKindsTKIND { get; set; }
		public dynamic mpmpliiLogInfoIds { get; set; }
		public dynamic mpmpzzididFrame { get; set; }
		public dynamic mpmshMsg { get; set; }
	}
}
