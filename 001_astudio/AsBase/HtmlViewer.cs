using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class HtmlViewer : System.Windows.Forms.Form
	{
		public void ShowUrl(string p0) { throw new NotImplementedException(); }
	}
}
