using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class HostSound : AsNative.IHostSound
	{
		public int ClockGetParam(object p0) { throw new NotImplementedException(); }
		public void ClockSetParam(object p0, int p1) { throw new NotImplementedException(); }
		public void CreateMidi(out AsNative.Midi p0) { throw new NotImplementedException(); }
		public int CreatePlayAsio(out AsNative.PlayAsio p0) { throw new NotImplementedException(); }
		public int CreatePlayCoreAudio(out AsNative.IPlayWave p0) { throw new NotImplementedException(); }
		public int CreatePlayDirShow(out AsNative.IPlayDirShow p0) { throw new NotImplementedException(); }
		public int CreatePlayWaveOut(out AsNative.IPlayWave p0) { throw new NotImplementedException(); }
		public int CreateSequence(out AsNative.MidiSequence p0) { throw new NotImplementedException(); }
		public int get_BufsAlloc(int p0) { throw new NotImplementedException(); }
		public int get_BufsMax(int p0) { throw new NotImplementedException(); }
		public int GetPropInt(object p0) { throw new NotImplementedException(); }
		public void SetEventHandler(astudio.Core p0) { throw new NotImplementedException(); }
		public int SetPropInt(object p0, object p1) { throw new NotImplementedException(); }
		public string StrOfHresult(int p0) { throw new NotImplementedException(); }
		public static object WE_CLK_MSEC { get; set; }
		public static object WE_CLK_REC_START { get; set; }
		public static object WE_CLK_SAMPLE { get; set; }
		public static object WE_CLK_SET_SAMPLE { get; set; }
		public static object WE_CLK_TICKS { get; set; }
		public int BackgroundErr(out int p0, out int p1) { throw new NotImplementedException(); }
		public int CopyFileRange(string p0, string p1, int p2, int p3, int p4, int p5, int p6, int p7) { throw new NotImplementedException(); }
		public void CreateMix(out AsNative.Mix p0) { throw new NotImplementedException(); }
		public int EventFlags() { throw new NotImplementedException(); }
		public System.IntPtr LogBuf(out int p0) { throw new NotImplementedException(); }
		public void set_BufsMax(int p0, int p1) { throw new NotImplementedException(); }
		public void SetRewire(AsNative.IAsRewire p0) { throw new NotImplementedException(); }
	}
}
