/*
 * Static helpers for substrings, comma-separated fields, packed strings, byte arrays and hex text.
 * The substring methods clamp indices and lengths and return "" for null, while the byte-array and
 * packing methods index directly and expect valid input. Every char-to-byte conversion keeps only
 * the low 8 bits, so text made only of chars below 256 round-trips unchanged through RgbOfStr and
 * StrOfRgb.
 */
using System;
using System.Globalization;
using System.Text;

namespace AsBase
{
	// String helpers. Packed strings hold one byte per char: Str/IffIn a byte, Str3fff/I3fffIn 14
	// bits in two chars (high, low), StrOfLong/LongIn 32 bits in four chars (low byte first).
	public static class StrUtl
	{
		/*---- substrings (indices 0-based, lengths clamped) ----*/
		public static string Left(string str, int cch)
		{
			if (str == null) return "";
			// A length at or past the end returns the whole string, and a negative length returns
			// "", e.g. Left("abc", 5) is "abc" and Left("abc", -1) is "".
			return cch >= str.Length ? str : str.Substring(0, Math.Max(0, cch));
		}
		public static string Right(string str, int cch)
		{
			if (str == null) return "";
			// Takes the last cch chars, e.g. Right("abcd", 2) is Substring(2), "cd"; a negative
			// cch gives Substring(Length), which is "".
			return cch >= str.Length ? str : str.Substring(str.Length - Math.Max(0, cch));
		}
		public static string StrRight(string str, int cch) { return Right(str, cch); }
		public static string Mid(string str, int ich, int cch)
		{
			// A start at or past the end gives "", a negative start is moved to 0, and the length
			// is cut to what remains, e.g. Mid("abcdef", 4, 10) takes Min(10, 2) and returns "ef".
			if (str == null || ich >= str.Length) return "";
			ich = Math.Max(0, ich);
			return str.Substring(ich, Math.Max(0, Math.Min(cch, str.Length - ich)));
		}
		public static string Skip(string str, int ich) { return Mid(str, ich, int.MaxValue); }
		/// <summary>
		/// A string holding only whitespace counts as empty, as null does.
		/// </summary>
		public static bool IsEmpty(string str) { return str == null || str.Trim().Length == 0; }
		public static bool HasPrefix(string str, string strPrefix)
		{
			// Compares ordinally and ignores case; a null on either side gives false.
			return str != null && strPrefix != null && str.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase);
		}
		public static bool StrEqualInvCulture(string str, object o)
		{
			// Converts o to text first, so a number compares by its string form; the match ignores
			// case under the invariant culture.
			return string.Compare(str, Convert.ToString(o), true, CultureInfo.InvariantCulture) == 0;
		}
		/// <summary>
		/// Reads the separator from the current culture on each call, so it follows the user's
		/// regional settings.
		/// </summary>
		public static object DecSep() { return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator; }

		/*---- edits ----*/
		public static void FilterOut(ref string str, string strOut) { str = str.Replace(strOut, ""); }
		/// <summary>
		/// A null string is left null rather than replaced.
		/// </summary>
		public static void StrReplace(ref string str, string strOld, string strNew) { if (str != null) str = str.Replace(strOld, strNew); }
		public static void ReplaceCharInString(ref string str, int ich, char ch)
		{
			// ich must lie inside the string, since the StringBuilder indexer throws for any other
			// position.
			StringBuilder sb = new StringBuilder(str);
			sb[ich] = ch;
			str = sb.ToString();
		}
		public static string Quote(string str) { return "\"" + str + "\""; }
		public static string Unquote(string str)
		{
			// Strips a matching pair of quotes; a lone leading quote is stripped by itself, while
			// a lone trailing quote stays, e.g. "\"ab" becomes "ab".
			if (str.Length >= 2 && str[0] == '"' && str[str.Length - 1] == '"')
				return str.Substring(1, str.Length - 2);
			if (str.Length >= 1 && str[0] == '"')
				return str.Substring(1);
			return str;
		}
		// Next line of a multi-line text; iLine starts at -1 and counts the lines returned.
		public static bool GetNextLine(string str, ref int iLine, ref string strLine)
		{
			if (string.IsNullOrEmpty(str)) return false;
			// The whole text is split again on every call; CRLF is folded to LF first so both line
			// endings give the same lines.
			string[] rg = str.Replace("\r\n", "\n").Split('\n');
			int c = rg.Length;
			// A final newline would leave an empty last element, which is not counted as a line:
			// "a\nb\n" splits into a, b and "", so c is 2 and the calls return a, then b, then
			// false.
			if (c > 0 && rg[c - 1].Length == 0) c--;
			if (iLine + 1 >= c) return false;
			iLine++;
			strLine = rg[iLine];
			return true;
		}

		/*---- comma-separated fields: the last field takes the rest of the line ----*/
		static bool SplitN(string str, string[] rg)
		{
			if (str == null) return false;
			// The count limit leaves any extra commas inside the last field, e.g. "a, b, c" split
			// in two gives "a" and "b, c" after trimming.
			string[] rgT = str.Split(new char[] { ',' }, rg.Length);
			for (int i = 0; i < rg.Length; i++)
				rg[i] = i < rgT.Length ? rgT[i].Trim() : "";
			// True only when exactly rg.Length fields were found; fewer fields are padded with ""
			// and give false.
			return rgT.Length == rg.Length;
		}
		// a string without a comma leaves s1 and s2 as they were (the Performer's GetParm then takes the whole line)
		public static bool SplitString2(string str, ref string s1, ref string s2)
		{
			string[] rg = new string[2];
			bool f = SplitN(str, rg);
			// On failure s1 and s2 keep their old values, unlike SplitString3 and SplitString4,
			// which always overwrite their outputs.
			if (f)
			{
				s1 = rg[0]; s2 = rg[1];
			}
			return f;
		}
		public static bool SplitString3(string str, ref string s1, ref string s2, ref string s3)
		{
			string[] rg = new string[3];
			bool f = SplitN(str, rg);
			// Written even when fewer fields were found, e.g. "x,y" gives "x", "y", "" and returns
			// false.
			s1 = rg[0]; s2 = rg[1]; s3 = rg[2];
			return f;
		}
		public static bool SplitString4(string str, ref string s1, ref string s2, ref string s3, ref string s4)
		{
			string[] rg = new string[4];
			bool f = SplitN(str, rg);
			s1 = rg[0]; s2 = rg[1]; s3 = rg[2]; s4 = rg[3];
			return f;
		}
		public static string Join7(string s1, string s2, string s3, string s4, string s5, string s6, string s7)
		{
			// string.Join writes a null argument as an empty field, so the result always has six
			// commas.
			return string.Join(",", new string[] { s1, s2, s3, s4, s5, s6, s7 });
		}

		/*---- packed strings ----*/
		public static string Str(int i) { return ((char)(i & 0xff)).ToString(); }
		/// <summary>
		/// Each argument contributes one char holding its low byte, so this gives two chars.
		/// </summary>
		public static string Str(int i1, int i2) { return Str(i1) + Str(i2); }
		/// <summary>
		/// Widened to int and packed as three chars, one per argument.
		/// </summary>
		public static string Str(short i1, short i2, byte b3) { return Str(i1) + Str(i2) + Str(b3); }
		public static string Str(int i1, int i2, short i3, short i4, short i5) { return Str(i1, i2) + Str(i3) + Str(i4) + Str(i5); }
		public static string Str(int i1, int i2, int i3, int i4, int i5, int i6) { return Str(i1, i2) + Str(i3, i4) + Str(i5, i6); }
		/// <summary>
		/// Reads back a char written by Str, keeping only its low byte.
		/// </summary>
		public static int IffIn(string str, int ich) { return str[ich] & 0xff; }
		/// <summary>
		/// Keeps the low 14 bits as a high char of 6 bits and a low char of 8 bits, e.g. 0x1234
		/// gives chars 0x12 and 0x34; bit 14 and above are dropped.
		/// </summary>
		public static string Str3fff(int i) { return Str((i >> 8) & 0x3f) + Str(i); }
		/// <summary>
		/// Reverses Str3fff: masks the high char to 6 bits and joins the low char, e.g. chars 0x12
		/// and 0x34 give 0x1234.
		/// </summary>
		public static int I3fffIn(string str, int ich) { return (IffIn(str, ich) & 0x3f) << 8 | IffIn(str, ich + 1); }
		/// <summary>
		/// Low byte first, e.g. 0x01020304 gives chars 0x04, 0x03, 0x02, 0x01.
		/// </summary>
		public static string StrOfLong(int l) { return Str(l) + Str(l >> 8) + Str(l >> 16) + Str(l >> 24); }
		public static int LongIn(string str, int ich)
		{
			// The fourth byte shifted by 24 may set the sign bit, so a negative int written by
			// StrOfLong reads back as the same negative value.
			return IffIn(str, ich) | IffIn(str, ich + 1) << 8 | IffIn(str, ich + 2) << 16 | IffIn(str, ich + 3) << 24;
		}
		// Five chars of 7 bits each, low first: printable-safe form of a 32-bit id.
		public static string StrOfLong1(int l)
		{
			// Covers 35 bits; because the shift is arithmetic, a negative value's fifth char
			// carries copies of the sign bit in its top three bits. For example, 200 gives chars
			// 72, 1, 0, 0 and 0.
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < 5; i++)
				sb.Append((char)((l >> (7 * i)) & 0x7f));
			return sb.ToString();
		}

		/*---- byte arrays ----*/
		public static string StrOfRgb(byte[] rgb) { return StrOfRgb(rgb, 0, rgb.Length); }
		public static string StrOfRgb(byte[] rgb, int cb) { return StrOfRgb(rgb, 0, cb); }
		/// <summary>
		/// The loop also stops at the array's end, so a cb that runs past it gives a shorter
		/// string.
		/// </summary>
		public static string StrOfRgb(byte[] rgb, int ib, int cb)
		{
			StringBuilder sb = new StringBuilder(cb);
			for (int i = ib; i < ib + cb && i < rgb.Length; i++)
				sb.Append((char)rgb[i]);
			return sb.ToString();
		}
		public static byte[] RgbOfStr(string str)
		{
			// Each char is cut to its low byte, so this reverses StrOfRgb only for chars below
			// 256.
			byte[] rgb = new byte[str.Length];
			for (int i = 0; i < str.Length; i++)
				rgb[i] = (byte)str[i];
			return rgb;
		}
		public static byte[] RgbMid(byte[] rgb, int ib, int cb)
		{
			// The length is cut to the bytes left after ib, and a negative cb gives an empty
			// array.
			byte[] rgbT = new byte[Math.Max(0, Math.Min(cb, rgb.Length - ib))];
			Array.Copy(rgb, ib, rgbT, 0, rgbT.Length);
			return rgbT;
		}
		public static byte[] RgbJoin(byte[] rgb1, byte[] rgb2)
		{
			byte[] rgb = new byte[rgb1.Length + rgb2.Length];
			rgb1.CopyTo(rgb, 0);
			rgb2.CopyTo(rgb, rgb1.Length);
			return rgb;
		}
		// cb -1 compares the whole arrays, which must then be as long as each other.
		public static bool MemCmp(byte[] rgb1, byte[] rgb2, int cb)
		{
			// Two nulls count as equal, while a null and an array do not.
			if (rgb1 == null || rgb2 == null) return rgb1 == rgb2;
			if (cb < 0) {
				if (rgb1.Length != rgb2.Length) return false;
				cb = rgb1.Length;
			}
			// An array shorter than cb gives false rather than an index error; a cb of 0 gives
			// true.
			if (rgb1.Length < cb || rgb2.Length < cb) return false;
			for (int i = 0; i < cb; i++)
				if (rgb1[i] != rgb2[i]) return false;
			return true;
		}
		/// <summary>
		/// BitConverter reads the four bytes at ib in the machine's byte order, so ib + 4 must not
		/// pass the array's end.
		/// </summary>
		public static int LongInRgb(byte[] rgb, int ib) { return BitConverter.ToInt32(rgb, ib); }
		/// <summary>
		/// Writes four bytes at ib, so rgb needs room up to ib + 4.
		/// </summary>
		public static void RgbOfLong(int l, int ib, byte[] rgb) { BitConverter.GetBytes(l).CopyTo(rgb, ib); }

		/*---- hex ----*/
		public static string HexStr(int i) { return i.ToString("X"); }
		/// <summary>
		/// Always two upper-case digits for the low byte, e.g. 0x1A5 gives "A5".
		/// </summary>
		public static string HexByte(int i) { return (i & 0xff).ToString("X2"); }
		public static string HexStrOfRgb(byte[] rgb)
		{
			StringBuilder sb = new StringBuilder(rgb.Length * 2);
			foreach (byte b in rgb)
				sb.Append(b.ToString("X2"));
			return sb.ToString();
		}
		public static byte[] RgbOfHexStr(string str)
		{
			// Reads two hex digits per byte, so an odd final char is ignored, e.g. "0AFF" gives
			// 0x0A and 0xFF.
			byte[] rgb = new byte[str.Length / 2];
			for (int i = 0; i < rgb.Length; i++)
				rgb[i] = byte.Parse(str.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return rgb;
		}
	}
}
