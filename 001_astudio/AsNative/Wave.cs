using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class Wave : AsNative.iWave
	{
		public int BitsPerSample { get; set; }
		public int CbData { get; set; }
		public int ChangeAmplitude(int p0, int p1, int p2, short p3, short p4, int p5, out int p6) { throw new NotImplementedException(); }
		public int ChangePitch(int p0, int p1, int p2, short p3, short p4, int p5) { throw new NotImplementedException(); }
		public short Channels { get; set; }
		public int ClipAttrs(ref short p0, ref short p1, ref int p2, ref int p3) { throw new NotImplementedException(); }
		public int ClipCb { get; set; }
		public int ClipCopy(int p0, int p1) { throw new NotImplementedException(); }
		public int ClipPaste(int p0) { throw new NotImplementedException(); }
		public void Close() { throw new NotImplementedException(); }
		public string DecodeWfxFormat(object p0, int p1, out int p2) { throw new NotImplementedException(); }
		public int DevPropOutStr(int p0, int p1, out string p2) { throw new NotImplementedException(); }
		public int Filter1(int p0, int p1, int p2, double p3, double p4, double p5, short p6) { throw new NotImplementedException(); }
		public int GetDevIdIn() { throw new NotImplementedException(); }
		public bool IsOpen { get; set; }
		public int MixerDevid(short p0, short p1, out short p2) { throw new NotImplementedException(); }
		public AsNative.MixLine MixerSet(short p0) { throw new NotImplementedException(); }
		public string Path { get; set; }
		public System.IntPtr ReadSummary1(int p0, int p1, int p2, int p3, ref double p4, out int p5, out int p6) { throw new NotImplementedException(); }
		public void Reverse(int p0, int p1) { throw new NotImplementedException(); }
		public int SamplesPerSecond { get; set; }
		public int SetAsioProvider(AsNative.PlayAsio p0) { throw new NotImplementedException(); }
		public void SetBitsPerSample(short p0) { throw new NotImplementedException(); }
		public int SetCbData(int p0) { throw new NotImplementedException(); }
		public void SetDevIdIn(short p0) { throw new NotImplementedException(); }
		public int SetPosition(int p0) { throw new NotImplementedException(); }
	}
}
