using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class DlgKybdSplit
	{
		public void HandleMidiEvent(int p0, int p1) { throw new NotImplementedException(); }
		public int ShowDlg() { throw new NotImplementedException(); }
	}
}
