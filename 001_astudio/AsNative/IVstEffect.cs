using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IVstEffect
	{
		int AutoStream(int p0, int p1);
		int CanDo(string p0);
		int FilterInfoInt(int p0, int p1, out int p2);
		float FilterInfoR4(int p0, int p1, out int p2);
		string FilterInfoStr(int p0, int p1, out int p2);
		void InitVsti();
		int LoadProps(int p0);
		int LoadSaveBankProg(string p0, int p1);
		int MsecLatency { get; set; }
		string Name { get; set; }
		System.IntPtr SaveProps(out int p0, out int p1);
		void SetDuration(int p0);
		void SetFilterInfoInt(int p0, int p1, int p2);
		void SetFilterInfoR4(int p0, int p1, float p2);
		void SetMidiOutPort(AsNative.MidiOutPort p0);
		void ShowPropPage1(int p0, int p1, int p2, string p3);
		int Tag { get; set; }
	}
}
