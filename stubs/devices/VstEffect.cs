using System;

namespace AsNative
{
	// Stand-in for a loaded VST plug-in: no VST plug-in is found or loaded here, so every member answers
	// "not supported" and changes nothing.
	public class VstEffect : AsNative.IVstEffect
	{
		const int E_NOTSUPPORTED = Midi.E_NOTSUPPORTED;

		public string Name { get; set; }
		public int Tag { get; set; }
		public int MsecLatency { get; set; }
		public int AutoStream(int iParam, int pAutomationStream) { return E_NOTSUPPORTED; }
		public int CanDo(string strCanDo) { return 0; }
		public int FilterInfoInt(int iParm, int iParm1, out int hr) { hr = E_NOTSUPPORTED; return 0; }
		public float FilterInfoR4(int iParm, int iParm1, out int hr) { hr = E_NOTSUPPORTED; return 0; }
		public string FilterInfoStr(int iParm, int iParm1, out int hr) { hr = E_NOTSUPPORTED; return ""; }
		public void InitVsti() { }
		public int LoadProps(int hProps) { return E_NOTSUPPORTED; }
		public int LoadSaveBankProg(string strPath, int flags) { return E_NOTSUPPORTED; }
		public System.IntPtr SaveProps(out int cb, out int hr) { cb = 0; hr = E_NOTSUPPORTED; return IntPtr.Zero; }
		public void SetDuration(int cSamples) { }
		public void SetFilterInfoInt(int iParm, int iParm1, int lValue) { }
		public void SetFilterInfoR4(int iParm, int iParm1, float flValue) { }
		public void SetMidiOutPort(AsNative.MidiOutPort port) { }
		public void ShowPropPage1(int hwndOwner, int xLeft, int yTop, string strCaption) { }
	}
}
