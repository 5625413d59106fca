using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Autom
	{
		public void CtrlBtn_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public static int iCtrlIdxCrossProduct { get; set; }
	}
}
