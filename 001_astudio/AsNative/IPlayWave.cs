using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IPlayWave
	{
		void Close();
		int CreateEff(int p0, out AsNative.IEff p1);
		int GetDevIdOut();
		int GetVolumeOut(out short p0, out short p1);
		int IsOpen { get; set; }
		sbyte Pause { get; set; }
		int Position { get; set; }
		int PropInt(int p0, out int p1);
		int Send(int p0, int p1);
		int SetBitsPerSample(short p0);
		int SetDevIdOut(short p0);
		int SetPause(int p0);
		void SetPropInt(int p0, int p1);
		int SetSrcWave(AsNative.ISrcWave p0);
		int SetVolumeOut(short p0, short p1);
		int VUMeterPlay(int p0);
	}
}
