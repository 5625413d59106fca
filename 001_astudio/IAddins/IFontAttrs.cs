/*
 * Font settings as an object: a System.Drawing.Font with its name, size, style and character set,
 * plus a copy, a link string and a font dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IFontAttrs
	{
		byte CharSet { get; set; }
		IAddins.IFontAttrs Clone();
		System.Drawing.Font Font { get; set; }
		string GetLink();
		string Name { get; set; }
		bool ShowFontDialog();
		float Size { get; set; }
		System.Drawing.FontStyle Style { get; set; }
	}
}
