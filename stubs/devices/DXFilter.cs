using System;

namespace AsNative
{
	// Stand-in for a DirectX (DirectShow) filter: there is no DirectX here (HostSound.CreatePlayDirShow makes no
	// player, so no filter is ever handed out); every member answers "not supported".
	public class DXFilter
	{
		const int E_NOTSUPPORTED = Midi.E_NOTSUPPORTED;

		public string Name { get; set; }
		public int FilterInfoInt(int iInfo, out int hr) { hr = E_NOTSUPPORTED; return 0; }
		public string FilterInfoStr(int iInfo, out int hr) { hr = E_NOTSUPPORTED; return ""; }
		public string GetClassID(out int hr) { hr = E_NOTSUPPORTED; return ""; }
		public int Init() { return E_NOTSUPPORTED; }
		public int PinInfoInt(short iPin, int iInfo, out int hr) { hr = E_NOTSUPPORTED; return 0; }
		public string PinInfoStr(int iPin, int iInfo, out int hr) { hr = E_NOTSUPPORTED; return ""; }
		public System.IntPtr SaveProps(out int cb, out int hr) { cb = 0; hr = E_NOTSUPPORTED; return IntPtr.Zero; }
		public int ShowPropPage1(int hWnd, int x, int y) { return E_NOTSUPPORTED; }
		public int Term() { return 0; }
	}
}
