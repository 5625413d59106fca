using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IHostSound
	{
		int BackgroundErr(out int p0, out int p1);
		public static object CKB_MEM_AVAIL { get; set; }
		public static object CKB_MEM_FREE { get; set; }
		int ClockGetParam(object p0);
		void ClockSetParam(object p0, int p1);
		int CopyFileRange(string p0, string p1, int p2, int p3, int p4, int p5, int p6, int p7);
		void CreateMix(out AsNative.Mix p0);
		int CreateSequence(out AsNative.MidiSequence p0);
		int EventFlags();
		public static object FUNCTION_SYNTH_STATUS { get; set; }
		System.IntPtr LogBuf(out int p0);
		void set_BufsMax(int p0, int p1);
		int SetPropInt(object p0, object p1);
		void SetRewire(AsNative.IAsRewire p0);
		public static object SYNTH_STATUS_Disabled { get; set; }
	}
}
