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
		public int CreateEff(int iNative, out AsNative.IEff peff) { peff = null; return E_NOTSUPPORTED; }
		public int GetDevIdOut() { return -1; }
		public int GetVolumeOut(out short iLeft, out short iRight) { iLeft = iRight = 0; return E_NOTSUPPORTED; }
		public int Send(int iSample1st, int cSamples) { return E_NOTSUPPORTED; }
		public int SetBitsPerSample(short cBitsPerSample) { return E_NOTSUPPORTED; }
		public int SetDevIdOut(short iDev) { return Midi.E_BADDEVICEID; }
		public int SetPause(int fPause) { return E_NOTSUPPORTED; }
		public int SetSrcWave(AsNative.ISrcWave pSrcWave) { return E_NOTSUPPORTED; }
		public int SetVolumeOut(short iLeft, short iRight) { return E_NOTSUPPORTED; }
		public int VUMeterPlay(int iPos) { return 0; }
		public void CloseDrv(int iDriverAsio) { }
		public int ControlPanel(int iDriverAsio) { return E_NOTSUPPORTED; }
		public void GetBufferSize(int iDriverAsio, ref int iMinSize, ref int iMaxSize, ref int iPrefSize, ref int iGran) { }
		public int GetBufSize() { return 0; }
		public int GetChannelDesc(int iDriverAsio, int isOut, int ich, ref string strChanDesc, ref int iDriver, ref int iIndex) { return E_NOTSUPPORTED; }
		public void GetChannels(int iDriverAsio, ref int iIn, ref int iOut) { iIn = iOut = 0; }
		public int GetDriverDescription(int iDriverAsio, ref string strDesc) { return E_NOTSUPPORTED; }
		public void GetLatencies(int iDriverAsio, ref int iPrefLatencyOut, ref int iPrefLatencyIn) { }
		public int InitAsio(int hWnd) { return E_NOTSUPPORTED; }
		public int OpenDrv(int iDriverAsio) { return Midi.E_BADDEVICEID; }
		public int PropInt(int iProp, out int hr) { hr = E_NOTSUPPORTED; return 0; }
		public void SetPropInt(int iProp, int iVal) { }
		public int TermAsio() { return 0; }
		public int GetClockSourceCur() { return -1; }
		public int GetClockSourceName(int iClock, ref string szClock) { return E_NOTSUPPORTED; }
		public void MonitorInput(int iDev, int lVol) { }
	}
}
