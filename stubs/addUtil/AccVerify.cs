// Stand-in for the accessory licence verifier (addUtil.AccVerify), which is not rebuilt.
// It always refuses: no key is ever decoded or accepted, so AddinMgr takes its "no licence"
// path and every accessory stays locked.
using System;

namespace addUtil
{
	public static class AccVerify
	{
		public static void RsaInit()
		{
		}

		// The text a licence key is issued for: user name, issuer and setup prefix.
		public static object StrLicenseSrc(string strUsername, string strIssuer, string strSetupPrefix)
		{
			return strUsername + "\n" + strIssuer + "\n" + strSetupPrefix;
		}

		// Decodes nothing: returns no key.
		public static string StrUnscramble(string strStored)
		{
			return "";
		}

		public static bool VerifyLicenseKey(object licenseSrc, string strKey, System.IO.StreamWriter swLog)
		{
			return false;
		}
	}
}
