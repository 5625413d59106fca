using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace addUtil
{
	public static class AccVerify
	{
		public static void RsaInit() { throw new NotImplementedException(); }
		public static object StrLicenseSrc(string p0, string p1, string p2) { throw new NotImplementedException(); }
		public static string StrUnscramble(string p0) { throw new NotImplementedException(); }
		public static bool VerifyLicenseKey(object p0, string p1, System.IO.StreamWriter p2) { throw new NotImplementedException(); }
	}
}
