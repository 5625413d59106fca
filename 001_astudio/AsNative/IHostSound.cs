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
		public const int CKB_MEM_AVAIL = 16, CKB_MEM_FREE = 17, FUNCTION_SYNTH_STATUS = 18, SYNTH_STATUS_Disabled = 0;
		int BackgroundErr(out int p0, out int p1);
		int ClockGetParam(int p0);
		void ClockSetParam(int p0, int p1);
		int CopyFileRange(string p0, string p1, int p2, int p3, int p4, int p5, int p6, int p7);
		void CreateMix(out AsNative.Mix p0);
		int CreateSequence(out AsNative.MidiSequence p0);
		int EventFlags();
		System.IntPtr LogBuf(out int p0);
		void set_BufsMax(int p0, int p1);
		int SetPropInt(int p0, int p1);
		void SetRewire(AsNative.IAsRewire p0);
	}
}
