using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IPlayDirShow : IPlayWave
	{
		int Connect(AsNative.DXFilter p0, short p1, AsNative.DXFilter p2, short p3);
		int Disconnect(AsNative.DXFilter p0, short p1);
		AsNative.DXFilter DXFilter(short p0, int p1, out int p2);
		AsNative.DXFilter DXFilterOfSrcWave(AsNative.ISrcWave p0, out int p1);
		int DXInitPrimary(int p0);
		int DXState { get; set; }
	}
}
