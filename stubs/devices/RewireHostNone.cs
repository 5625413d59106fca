// Stand-in for the ReWire host library (the ReWire devices' shared engine): there is no ReWire host here, so every
// request fails and no device is reported.
using System;

namespace AsNative
{
	internal class RewireHostNone : IAsRewire
	{
		const int E_NO_REWIRE = unchecked((int)0x8004100E);

		public ISrcWave GetSrcWave(int iDevBusAudio, out int hr) { hr = E_NO_REWIRE; return null; }
		public int PropInt(int iDev, object iProp, out int hr) { hr = E_NO_REWIRE; return 0; }
		public string PropStr(int iDev, object iProp, out int hr) { hr = E_NO_REWIRE; return ""; }
		public void PulseDrivers() { }
		public int SetPropInt(int iDev, int iProp, int iVal) { return E_NO_REWIRE; }
		public int SetState(short iState) { return E_NO_REWIRE; }
		public int SetStateAtLeast(short iState) { return E_NO_REWIRE; }
		public int SetStateAtMost(short iState) { return E_NO_REWIRE; }
	}
}
