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
		// Help page of the accessory catalog (as BookWeb opens it for "-ZZCat" links).
		public const string HTMLPAGE_Catalog = "Catalog";
	}
}
