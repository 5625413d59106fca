using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgMsg
	{
		public System.Windows.Forms.DialogResult ShowFormAt(int x, int y) { return ShowFormAt(new Point(x, y), ClientSize); }
		public const int ICON_I = 0;			// a plain OK message

		// User buttons stand one under another below the message, as wide as the form, which grows
		// to hold them.
		void LayoutUserButtons()
		{
			int y = TextMsg.Bottom + 5;
			for (int i = 0; i < m_cCmdUser; i++)
			{
				Button cmd = m_rgCmdUser[i];
				cmd.SetBounds(5, y, ClientSize.Width - 10, cmd.Font.Height + 10);
				cmd.Visible = true;
				y += cmd.Height + 3;
			}
			ClientSize = new Size(ClientSize.Width, y + 2);
		}

		// Asks for one line of text (flags: Cancel button, editable text). Cancel returns "".
		public static string InputBox(string strPrompt, string strDefault)
		{
			DlgMsg dlg = new DlgMsg(9);
			dlg.SetPrompt(strPrompt);
			dlg.AddText(strDefault);
			string str = (dlg.ShowFormCentered() != DialogResult.Cancel) ? dlg.GetText() : "";
			PageMgr.Dispose(dlg);
			return str;
		}
	}
}
