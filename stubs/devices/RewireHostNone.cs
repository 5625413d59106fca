// Stand-in for the ReWire host library (the ReWire devices' shared engine): there is no ReWire host here, so every
// request fails and no device is reported.
using System;

namespace AsNative
{
	internal class RewireHostNone : IAsRewire
	{
		const int E_NO_REWIRE = unchecked((int)0x8004100E);

		public ISrcWave GetSrcWave(int p0, out int p1) { p1 = E_NO_REWIRE; return null; }
		public int PropInt(int p0, object p1, out int p2) { p2 = E_NO_REWIRE; return 0; }
		public string PropStr(int p0, object p1, out int p2) { p2 = E_NO_REWIRE; return ""; }
		public void PulseDrivers() { }
		public int SetPropInt(int p0, int p1, int p2) { return E_NO_REWIRE; }
		public int SetState(short p0) { return E_NO_REWIRE; }
		public int SetStateAtLeast(short p0) { return E_NO_REWIRE; }
		public int SetStateAtMost(short p0) { return E_NO_REWIRE; }
	}
}
