using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class VstEffect : AsNative.IVstEffect
	{
		public string Name { get; set; }
		public int Tag { get; set; }
		public int AutoStream(int p0, int p1) { throw new NotImplementedException(); }
		public int CanDo(string p0) { throw new NotImplementedException(); }
		public int FilterInfoInt(int p0, int p1, out int p2) { throw new NotImplementedException(); }
		public float FilterInfoR4(int p0, int p1, out int p2) { throw new NotImplementedException(); }
		public string FilterInfoStr(int p0, int p1, out int p2) { throw new NotImplementedException(); }
		public void InitVsti() { throw new NotImplementedException(); }
		public int LoadProps(int p0) { throw new NotImplementedException(); }
		public int LoadSaveBankProg(string p0, int p1) { throw new NotImplementedException(); }
		public int MsecLatency { get; set; }
		public System.IntPtr SaveProps(out int p0, out int p1) { throw new NotImplementedException(); }
		public void SetDuration(int p0) { throw new NotImplementedException(); }
		public void SetFilterInfoInt(int p0, int p1, int p2) { throw new NotImplementedException(); }
		public void SetFilterInfoR4(int p0, int p1, float p2) { throw new NotImplementedException(); }
		public void SetMidiOutPort(AsNative.MidiOutPort p0) { throw new NotImplementedException(); }
		public void ShowPropPage1(int p0, int p1, int p2, string p3) { throw new NotImplementedException(); }
	}
}
