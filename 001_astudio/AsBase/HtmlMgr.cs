using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class HtmlMgr
	{
		public static string HTMLPAGE_Catalog { get; set; }
	}
}
