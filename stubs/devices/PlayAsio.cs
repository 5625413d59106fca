using System;

namespace AsNative
{
	// Stand-in for the ASIO audio player: there is no ASIO driver here (HostSound.CreatePlayAsio makes none),
	// so every member answers "not supported" and changes nothing.
	public class PlayAsio : AsNative.IPlayAsio
	{
		const int E_NOTSUPPORTED = Midi.E_NOTSUPPORTED;

		public int IsOpen { get; set; }
		public sbyte Pause { get; set; }
		public int Position { get; set; }
		public void Close() { }
		public int CreateEff(int p0, out AsNative.IEff p1) { p1 = null; return E_NOTSUPPORTED; }
		public int GetDevIdOut() { return -1; }
		public int GetVolumeOut(out short p0, out short p1) { p0 = p1 = 0; return E_NOTSUPPORTED; }
		public int Send(int p0, int p1) { return E_NOTSUPPORTED; }
		public int SetBitsPerSample(short p0) { return E_NOTSUPPORTED; }
		public int SetDevIdOut(short p0) { return Midi.E_BADDEVICEID; }
		public int SetPause(int p0) { return E_NOTSUPPORTED; }
		public int SetSrcWave(AsNative.ISrcWave p0) { return E_NOTSUPPORTED; }
		public int SetVolumeOut(short p0, short p1) { return E_NOTSUPPORTED; }
		public int VUMeterPlay(int p0) { return 0; }
		public void CloseDrv(int p0) { }
		public int ControlPanel(int p0) { return E_NOTSUPPORTED; }
		public void GetBufferSize(int p0, ref int p1, ref int p2, ref int p3, ref int p4) { }
		public int GetBufSize() { return 0; }
		public int GetChannelDesc(int p0, int p1, int p2, ref string p3, ref int p4, ref int p5) { return E_NOTSUPPORTED; }
		public void GetChannels(int p0, ref int p1, ref int p2) { p1 = p2 = 0; }
		public int GetDriverDescription(int p0, ref string p1) { return E_NOTSUPPORTED; }
		public void GetLatencies(int p0, ref int p1, ref int p2) { }
		public int InitAsio(int p0) { return E_NOTSUPPORTED; }
		public int OpenDrv(int p0) { return Midi.E_BADDEVICEID; }
		public int PropInt(int p0, out int p1) { p1 = E_NOTSUPPORTED; return 0; }
		public void SetPropInt(int p0, int p1) { }
		public int TermAsio() { return 0; }
		public int GetClockSourceCur() { return -1; }
		public int GetClockSourceName(int p0, ref string p1) { return E_NOTSUPPORTED; }
		public void MonitorInput(int p0, int p1) { }
	}
}
