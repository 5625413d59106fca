using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class UnicodeUtl
	{
		public static byte[] EncodeFont(string p0, float p1, System.Drawing.FontStyle p2, byte p3, ref bool p4) { throw new NotImplementedException(); }
		public static object GetActiveCodePage() { throw new NotImplementedException(); }
		public static AsBase.CodepageEncoding GetCodepageEncoding(byte p0) { throw new NotImplementedException(); }
	}
}
