using System;
using System.Drawing;
using System.Text;

namespace AsBase
{
	public static class UnicodeUtl
	{
		public static object GetActiveCodePage() { return Encoding.Default.CodePage; }

		// Code page of a Windows font character set (the *_CHARSET values); 0 if it has none.
		static int CodePageOfCharSet(byte charset)
		{
			switch (charset) {
			case 0: return 1252;	// ANSI
			case 77: return 10000;	// MAC
			case 128: return 932;	// SHIFTJIS
			case 129: return 949;	// HANGUL
			case 130: return 1361;	// JOHAB
			case 134: return 936;	// GB2312
			case 136: return 950;	// CHINESEBIG5
			case 161: return 1253;	// GREEK
			case 162: return 1254;	// TURKISH
			case 163: return 1258;	// VIETNAMESE
			case 177: return 1255;	// HEBREW
			case 178: return 1256;	// ARABIC
			case 186: return 1257;	// BALTIC
			case 204: return 1251;	// RUSSIAN
			case 222: return 874;	// THAI
			case 238: return 1250;	// EASTEUROPE
			case 255: return 437;	// OEM
			default: return 0;		// DEFAULT, SYMBOL
			}
		}
		// null when the character set has no code page or this system lacks it.
		public static CodepageEncoding GetCodepageEncoding(byte charset)
		{
			int cp = CodePageOfCharSet(charset);
			if (cp == 0)
				return null;
			try {
				return new CodepageEncoding(Encoding.GetEncoding(cp));
			}
			catch (Exception) {
				return null;
			}
		}
		// The font as a link (FontAttrs.GetLink) in bytes; fUnicode tells that its character set
		// needs more than one byte per character.
		public static byte[] EncodeFont(string name, float size, FontStyle style, byte charset, ref bool fUnicode)
		{
			CodepageEncoding ecs = GetCodepageEncoding(charset);
			fUnicode = ecs != null && !ecs.m_encoding.IsSingleByte;
			FontAttrs fa = new FontAttrs();
			fa.Name = name;
			fa.Size = size;
			fa.Style = style;
			fa.CharSet = charset;
			return Encoding.UTF8.GetBytes(fa.GetLink());
		}
	}
}
