using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class FormT
	{
		public static int Autom { get; set; }
		public static int DlgSampleProps { get; set; }
		public static int TrkWave { get; set; }
	}
}
