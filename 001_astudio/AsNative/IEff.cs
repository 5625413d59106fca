/*
 * Contract for an audio effect that is itself a wave source, fed by another source, with
 * parameters, automation streams and saved properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IEff : AsNative.ISrcWave
	{
		int AutoStream(int iParam, int hStream);
		int LoadProps(int hProps);
		System.IntPtr SaveProps(out int cb, out int hr);
		void SetParam(int iParam, float value);
		int SetSrcWave(AsNative.ISrcWave pSrcWave);
		int Tag { get; set; }
	}
}
