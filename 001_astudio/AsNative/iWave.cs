using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class iWave
	{
		public short BitsPerSample { get; set; }
		public int CbData { get; set; }
		public short Channels { get; set; }
		public int ClipAttrs(ref short p0, ref short p1, ref int p2, ref int p3) { throw new NotImplementedException(); }
		public System.IntPtr DialogSelectWfxFormat(int p0, int p1, out int p2, out int p3) { throw new NotImplementedException(); }
		public int GetDevIdIn() { throw new NotImplementedException(); }
		public int IsConversionPossible(int p0, int p1) { throw new NotImplementedException(); }
		public AsNative.IMixLine MixerSet(short p0) { throw new NotImplementedException(); }
		public string Path { get; set; }
		public int SamplesPerSecond { get; set; }
		public void SetBitsPerSample(short p0) { throw new NotImplementedException(); }
		public void SetClockMaster(int p0) { throw new NotImplementedException(); }
		public int SetDevIdIn(short p0) { throw new NotImplementedException(); }
		public int Write(int p0, int p1, out int p2) { throw new NotImplementedException(); }
	}
}
