using System;

namespace AsBase
{
	// Stand-in for a SoundFont card: there is none here (Sfmgr.GetDevice hands out no device), so every member
	// answers "no SoundFont driver".
	public class Sfdev
	{
		const int E_NO_SF_DRIVERS = Sfmgr.E_NO_SF_DRIVERS;

		public int AttrInt(object p0, out int p1) { p1 = E_NO_SF_DRIVERS; return 0; }
		public string AttrStr(object p0, out int p1) { p1 = E_NO_SF_DRIVERS; return ""; }
		public string GetBankAttrStr(int p0, int p1, out int p2) { p2 = E_NO_SF_DRIVERS; return ""; }
		public int LoadBank(short p0, string p1) { return E_NO_SF_DRIVERS; }
		public int LoadPreset(int p0, int p1, short p2, short p3, string p4) { return E_NO_SF_DRIVERS; }
		public string ProgName(short p0, short p1, out int p2) { p2 = E_NO_SF_DRIVERS; return ""; }
	}
}
