using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class FontAttrs : IAddins.IFontAttrs
	{
		public static IAddins.IFontAttrs FromLink(string p0) { throw new NotImplementedException(); }
		public byte CharSet { get; set; }
		public IAddins.IFontAttrs Clone() { throw new NotImplementedException(); }
		public System.Drawing.Font Font { get; set; }
		public string GetLink() { throw new NotImplementedException(); }
		public string Name { get; set; }
		public bool ShowFontDialog() { throw new NotImplementedException(); }
		public float Size { get; set; }
		public System.Drawing.FontStyle Style { get; set; }
	}
}
