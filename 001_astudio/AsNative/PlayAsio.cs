using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class PlayAsio : AsNative.IPlayAsio
	{
		public void Close() { throw new NotImplementedException(); }
		public int CreateEff(int p0, out AsNative.IEff p1) { throw new NotImplementedException(); }
		public int GetDevIdOut() { throw new NotImplementedException(); }
		public int GetVolumeOut(out short p0, out short p1) { throw new NotImplementedException(); }
		public int IsOpen { get; set; }
		public sbyte Pause { get; set; }
		public int Position { get; set; }
		public int Send(int p0, int p1) { throw new NotImplementedException(); }
		public int SetBitsPerSample(short p0) { throw new NotImplementedException(); }
		public int SetDevIdOut(short p0) { throw new NotImplementedException(); }
		public int SetPause(int p0) { throw new NotImplementedException(); }
		public int SetSrcWave(AsNative.ISrcWave p0) { throw new NotImplementedException(); }
		public int SetVolumeOut(short p0, short p1) { throw new NotImplementedException(); }
		public int VUMeterPlay(int p0) { throw new NotImplementedException(); }
		public void CloseDrv(int p0) { throw new NotImplementedException(); }
		public int ControlPanel(int p0) { throw new NotImplementedException(); }
		public void GetBufferSize(int p0, ref int p1, ref int p2, ref int p3, ref int p4) { throw new NotImplementedException(); }
		public int GetBufSize() { throw new NotImplementedException(); }
		public int GetChannelDesc(int p0, int p1, int p2, ref string p3, ref int p4, ref int p5) { throw new NotImplementedException(); }
		public void GetChannels(int p0, ref int p1, ref int p2) { throw new NotImplementedException(); }
		public int GetDriverDescription(int p0, ref string p1) { throw new NotImplementedException(); }
		public void GetLatencies(int p0, ref int p1, ref int p2) { throw new NotImplementedException(); }
		public int InitAsio(int p0) { throw new NotImplementedException(); }
		public int OpenDrv(int p0) { throw new NotImplementedException(); }
		public int PropInt(int p0, out int p1) { throw new NotImplementedException(); }
		public void SetPropInt(int p0, int p1) { throw new NotImplementedException(); }
		public int TermAsio() { throw new NotImplementedException(); }
		public int GetClockSourceCur() { throw new NotImplementedException(); }
		public int GetClockSourceName(int p0, ref string p1) { throw new NotImplementedException(); }
		public void MonitorInput(int p0, int p1) { throw new NotImplementedException(); }
	}
}
