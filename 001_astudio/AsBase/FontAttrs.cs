/*
 * Keeps a font's name, size, style and character set and builds the GDI+ Font only when asked,
 * caching it until any attribute setter clears the cache. Setting Font copies its attributes and
 * keeps that object as the cache. GetLink and FromLink turn the attributes into a comma-separated
 * string and back, and ShowFontDialog goes through the Font property both ways.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace AsBase
{
	// A font by name, size, style and character set; Font is made from them when asked for.
	public class FontAttrs : IAddins.IFontAttrs
	{
		string m_name = "Arial";
		float m_size = 10F;
		FontStyle m_style = FontStyle.Regular;
		byte m_charset = 1;		// DEFAULT_CHARSET
		Font m_font;

		public string Name { get { return m_name; } set { m_name = value; m_font = null; } }
		public float Size { get { return m_size; } set { m_size = value; m_font = null; } }
		public FontStyle Style { get { return m_style; } set { m_style = value; m_font = null; } }
		public byte CharSet { get { return m_charset; } set { m_charset = value; m_font = null; } }
		public Font Font
		{
			get
			{
				// A null name falls back to the generic sans-serif family and a size of zero or
				// less to 10 points, so attributes read from a bad link still produce a font.
				if (m_font == null)
					m_font = new Font(m_name ?? FontFamily.GenericSansSerif.Name, m_size > 0 ? m_size : 10F, m_style, GraphicsUnit.Point, m_charset);
				return m_font;
			}
			set
			{
				m_name = value.Name;
				m_size = value.SizeInPoints;
				m_style = value.Style;
				m_charset = value.GdiCharSet;
				m_font = value;
			}
		}
		/// <summary>
		/// The clone gets no cached Font and builds its own on first use, so the two never share
		/// one Font object.
		/// </summary>
		public IAddins.IFontAttrs Clone()
		{
			FontAttrs fa = new FontAttrs();
			fa.m_name = m_name;
			fa.m_size = m_size;
			fa.m_style = m_style;
			fa.m_charset = m_charset;
			return fa;
		}
		// Link: "name,size,style,charset" (size with "." as decimal point).
		public string GetLink()
		{
			return m_name + "," + m_size.ToString(CultureInfo.InvariantCulture) + "," + (int)m_style + "," + m_charset;
		}
		/// <summary>
		/// Each field that is missing or fails to parse keeps its default; for example "Tahoma,x"
		/// gives Tahoma at 10 points, regular style, character set 1.
		/// </summary>
		public static IAddins.IFontAttrs FromLink(string strLink)
		{
			FontAttrs fa = new FontAttrs();
			string[] rg = (strLink ?? "").Split(',');
			float size;
			int i;
			byte b;
			if (rg.Length > 0 && rg[0].Length > 0) fa.m_name = rg[0];
			if (rg.Length > 1 && float.TryParse(rg[1], NumberStyles.Float, CultureInfo.InvariantCulture, out size)) fa.m_size = size;
			if (rg.Length > 2 && int.TryParse(rg[2], out i)) fa.m_style = (FontStyle)i;
			if (rg.Length > 3 && byte.TryParse(rg[3], out b)) fa.m_charset = b;
			return fa;
		}
		// Lets the user pick the font; true if one was chosen.
		public bool ShowFontDialog()
		{
			using (FontDialog dlg = new FontDialog()) {
				dlg.Font = Font;
				dlg.ShowEffects = false;
				if (dlg.ShowDialog() != DialogResult.OK)
					return false;
				Font = dlg.Font;
				return true;
			}
		}
	}
}
