/*
 * Contract shared by wave output devices: open state, output device and volume, pause and
 * position, integer properties, effect creation, the wave source and sample width, sending ranges
 * of samples, and reading the VU meter.
 */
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
		int CreateEff(int iNative, out AsNative.IEff peff);
		int GetDevIdOut();
		int GetVolumeOut(out short iLeft, out short iRight);
		int IsOpen { get; set; }
		sbyte Pause { get; set; }
		int Position { get; set; }
		int PropInt(int iProp, out int hr);
		int Send(int iSample1st, int cSamples);
		int SetBitsPerSample(short cBitsPerSample);
		int SetDevIdOut(short iDev);
		int SetPause(int fPause);
		void SetPropInt(int iProp, int iVal);
		int SetSrcWave(AsNative.ISrcWave pSrcWave);
		int SetVolumeOut(short iLeft, short iRight);
		int VUMeterPlay(int iPos);
	}
}
