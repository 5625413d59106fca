using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class StrUtl
	{
		public static object DecSep() { throw new NotImplementedException(); }
		public static void FilterOut(ref string p0, string p1) { throw new NotImplementedException(); }
		public static bool GetNextLine(string p0, ref int p1, ref string p2) { throw new NotImplementedException(); }
		public static bool HasPrefix(string p0, string p1) { throw new NotImplementedException(); }
		public static string HexByte(int p0) { throw new NotImplementedException(); }
		public static string HexStr(int p0) { throw new NotImplementedException(); }
		public static string HexStrOfRgb(byte[] p0) { throw new NotImplementedException(); }
		public static int I3fffIn(string p0, int p1) { throw new NotImplementedException(); }
		public static int IffIn(string p0, int p1) { throw new NotImplementedException(); }
		public static bool IsEmpty(string p0) { throw new NotImplementedException(); }
		public static string Join7(string p0, string p1, string p2, string p3, string p4, string p5, string p6) { throw new NotImplementedException(); }
		public static string Left(string p0, int p1) { throw new NotImplementedException(); }
		public static int LongIn(string p0, int p1) { throw new NotImplementedException(); }
		public static int LongInRgb(byte[] p0, int p1) { throw new NotImplementedException(); }
		public static bool MemCmp(byte[] p0, byte[] p1, int p2) { throw new NotImplementedException(); }
		public static string Mid(string p0, int p1, int p2) { throw new NotImplementedException(); }
		public static string Quote(string p0) { throw new NotImplementedException(); }
		public static void ReplaceCharInString(ref string p0, int p1, char p2) { throw new NotImplementedException(); }
		public static byte[] RgbJoin(byte[] p0, byte[] p1) { throw new NotImplementedException(); }
		public static byte[] RgbMid(byte[] p0, int p1, int p2) { throw new NotImplementedException(); }
		public static byte[] RgbOfHexStr(string p0) { throw new NotImplementedException(); }
		public static void RgbOfLong(int p0, int p1, byte[] p2) { throw new NotImplementedException(); }
		public static byte[] RgbOfStr(string p0) { throw new NotImplementedException(); }
		public static string Right(string p0, int p1) { throw new NotImplementedException(); }
		public static string Skip(string p0, int p1) { throw new NotImplementedException(); }
		public static bool SplitString2(string p0, ref string p1, ref string p2) { throw new NotImplementedException(); }
		public static bool SplitString3(string p0, ref string p1, ref string p2, ref string p3) { throw new NotImplementedException(); }
		public static bool SplitString4(string p0, ref string p1, ref string p2, ref string p3, ref string p4) { throw new NotImplementedException(); }
		public static string Str(int p0) { throw new NotImplementedException(); }
		public static string Str(int p0, int p1) { throw new NotImplementedException(); }
		public static string Str(short p0, short p1, byte p2) { throw new NotImplementedException(); }
		public static string Str(int p0, int p1, short p2, short p3, short p4) { throw new NotImplementedException(); }
		public static string Str(int p0, int p1, int p2, int p3, int p4, int p5) { throw new NotImplementedException(); }
		public static string Str3fff(int p0) { throw new NotImplementedException(); }
		public static bool StrEqualInvCulture(string p0, object p1) { throw new NotImplementedException(); }
		public static string StrOfLong(int p0) { throw new NotImplementedException(); }
		public static string StrOfLong1(int p0) { throw new NotImplementedException(); }
		public static string StrOfRgb(byte[] p0) { throw new NotImplementedException(); }
		public static string StrOfRgb(byte[] p0, int p1) { throw new NotImplementedException(); }
		public static string StrOfRgb(byte[] p0, int p1, int p2) { throw new NotImplementedException(); }
		public static void StrReplace(ref string p0, string p1, string p2) { throw new NotImplementedException(); }
		public static string StrRight(string p0, int p1) { throw new NotImplementedException(); }
		public static string Unquote(string p0) { throw new NotImplementedException(); }
	}
}
