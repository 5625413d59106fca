using System;

namespace AsBase
{
	// Stand-in for a SoundFont card: there is none here (Sfmgr.GetDevice hands out no device), so every member
	// answers "no SoundFont driver".
	public class Sfdev
	{
		const int E_NO_SF_DRIVERS = Sfmgr.E_NO_SF_DRIVERS;

		public int AttrInt(object iAttr, out int hr) { hr = E_NO_SF_DRIVERS; return 0; }
		public string AttrStr(object iAttr, out int hr) { hr = E_NO_SF_DRIVERS; return ""; }
		public string GetBankAttrStr(int iBank, int iAttr, out int hr) { hr = E_NO_SF_DRIVERS; return ""; }
		public int LoadBank(short iBank, string strPath) { return E_NO_SF_DRIVERS; }
		public int LoadPreset(int iRcp16, int iRel16, short iTc16, short iProg16, string strPath) { return E_NO_SF_DRIVERS; }
		public string ProgName(short iBank, short iProg, out int hr) { hr = E_NO_SF_DRIVERS; return ""; }
	}
}
