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
		int AutoStream(int p0, int p1);
		int LoadProps(int p0);
		System.IntPtr SaveProps(out int p0, out int p1);
		void SetParam(int p0, float p1);
		int SetSrcWave(AsNative.ISrcWave p0);
		int Tag { get; set; }
	}
}
