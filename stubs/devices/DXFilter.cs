using System;

namespace AsNative
{
	// Stand-in for a DirectX (DirectShow) filter: there is no DirectX here (HostSound.CreatePlayDirShow makes no
	// player, so no filter is ever handed out); every member answers "not supported".
	public class DXFilter
	{
		const int E_NOTSUPPORTED = Midi.E_NOTSUPPORTED;

		public string Name { get; set; }
		public int FilterInfoInt(int p0, out int p1) { p1 = E_NOTSUPPORTED; return 0; }
		public string FilterInfoStr(int p0, out int p1) { p1 = E_NOTSUPPORTED; return ""; }
		public string GetClassID(out int p0) { p0 = E_NOTSUPPORTED; return ""; }
		public int Init() { return E_NOTSUPPORTED; }
		public int PinInfoInt(short p0, int p1, out int p2) { p2 = E_NOTSUPPORTED; return 0; }
		public string PinInfoStr(int p0, int p1, out int p2) { p2 = E_NOTSUPPORTED; return ""; }
		public System.IntPtr SaveProps(out int p0, out int p1) { p0 = 0; p1 = E_NOTSUPPORTED; return IntPtr.Zero; }
		public int ShowPropPage1(int p0, int p1, int p2) { return E_NOTSUPPORTED; }
		public int Term() { return 0; }
	}
}
