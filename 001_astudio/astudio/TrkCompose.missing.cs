using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class TrkCompose
	{
		public void CmdKeySig_Click(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void ComboTimeSig_SelectedIndexChanged(object sender, System.EventArgs e) { throw new NotImplementedException(); }
		public void HandleNoteOffWithPitchBend(int p0, ref int p1) { throw new NotImplementedException(); }
		public static void InsertDecoration(AsBase.MenuBarId p0, int p1) { throw new NotImplementedException(); }
		public void InsertNoteOrChord(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public void TextVol_LostFocus(object sender, System.EventArgs e) { throw new NotImplementedException(); }
	}
}
