using System;
using System.Globalization;

namespace AsBase
{
	// Conversions of text (user entry, registry values, file fields) to numbers; the ref forms
	// return whether the text parsed and leave the value alone when it did not.
	public static class Conv
	{
		public static string ToStr(object o) { return o == null ? "" : Convert.ToString(o, CultureInfo.InvariantCulture); }
		public static bool ToInt32(object o, ref int i)
		{
			int iT;
			if (!int.TryParse(ToStr(o).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iT))
				return false;
			i = iT;
			return true;
		}
		public static bool ToInt16(object o, ref short i)
		{
			short iT;
			if (!short.TryParse(ToStr(o).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iT))
				return false;
			i = iT;
			return true;
		}
		// Parses an entry that must be a whole number from iMin to iMax; else strErr says so.
		public static bool ToInt32(string str, ref int i, int iMin, int iMax, ref string strErr)
		{
			int iT = 0;
			if (!ToInt32(str, ref iT) || iT < iMin || iT > iMax) {
				strErr = "Please enter a whole number from " + iMin + " to " + iMax + ".";
				return false;
			}
			i = iT;
			return true;
		}
		// Numbers are written with the user's culture; invariant text is read too.
		public static bool ToDouble(string str, ref double d)
		{
			double dT;
			if (str == null)
				return false;
			if (!double.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out dT)
					&& !double.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dT))
				return false;
			d = dT;
			return true;
		}
		// True for "true" or any non-zero number.
		public static bool ToBool(object o)
		{
			if (o is bool) return (bool)o;
			string str = ToStr(o).Trim();
			bool f;
			if (bool.TryParse(str, out f)) return f;
			double d = 0;
			return ToDouble(str, ref d) && d != 0;
		}
		// The number at the start of the text (as Basic's Val); 0 if none.
		public static int Val(string str)
		{
			if (str == null) return 0;
			str = str.TrimStart();
			int ich = 0;
			if (ich < str.Length && (str[ich] == '-' || str[ich] == '+')) ich++;
			while (ich < str.Length && char.IsDigit(str[ich])) ich++;
			int i = 0;
			ToInt32(str.Substring(0, ich), ref i);
			return i;
		}
	}
}
