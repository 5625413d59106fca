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
		public int AutoStream(int p0, int p1) { return E_NOTSUPPORTED; }
		public int CanDo(string p0) { return 0; }
		public int FilterInfoInt(int p0, int p1, out int p2) { p2 = E_NOTSUPPORTED; return 0; }
		public float FilterInfoR4(int p0, int p1, out int p2) { p2 = E_NOTSUPPORTED; return 0; }
		public string FilterInfoStr(int p0, int p1, out int p2) { p2 = E_NOTSUPPORTED; return ""; }
		public void InitVsti() { }
		public int LoadProps(int p0) { return E_NOTSUPPORTED; }
		public int LoadSaveBankProg(string p0, int p1) { return E_NOTSUPPORTED; }
		public System.IntPtr SaveProps(out int p0, out int p1) { p0 = 0; p1 = E_NOTSUPPORTED; return IntPtr.Zero; }
		public void SetDuration(int p0) { }
		public void SetFilterInfoInt(int p0, int p1, int p2) { }
		public void SetFilterInfoR4(int p0, int p1, float p2) { }
		public void SetMidiOutPort(AsNative.MidiOutPort p0) { }
		public void ShowPropPage1(int p0, int p1, int p2, string p3) { }
	}
}
