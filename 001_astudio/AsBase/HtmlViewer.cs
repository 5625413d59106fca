using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;
using astudio;

namespace AsBase
{
	/// <summary>
	/// Help in a window of its own. There is no browser engine here: a help page goes to the
	/// system's browser (PageMgr.ShowUrlInNewWindow); inline HTML (a url starting with "&lt;", or the
	/// page-not-found text) is shown as its text.
	/// </summary>
	public class HtmlViewer : System.Windows.Forms.Form
	{
		public void ShowUrl(string url)
		{
			if (StrUtl.Left(url, 1) != "<")
				url = PageMgr.FullyQualifiedUrl(url, true);	// inline HTML when the page is not found
			if (StrUtl.Left(url, 1) != "<")
			{
				PageMgr.ShowUrlInNewWindow(url);
				Dispose();
				return;
			}
			TextBox text = new TextBox();
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Vertical;
			text.Dock = DockStyle.Fill;
			text.Text = Regex.Replace(url, "<[^>]*>", "");
			Controls.Add(text);
			ClientSize = MDI.ScaleSize(400, 200);
			Show();
		}
	}
}
