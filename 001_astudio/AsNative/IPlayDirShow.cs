/*
 * Contract for wave output built from DXFilter objects: filters found by index or by wave source,
 * their pins connected or disconnected by index, plus DXInitPrimary and a DXState property.
 */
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
		int Connect(AsNative.DXFilter dxfiltOrig, short iPinOrig, AsNative.DXFilter dxfiltNew, short iPinNew);
		int Disconnect(AsNative.DXFilter dxfilt, short iPin);
		AsNative.DXFilter DXFilter(short iFilter, int flags, out int hr);
		AsNative.DXFilter DXFilterOfSrcWave(AsNative.ISrcWave pSrcWave, out int hr);
		int DXInitPrimary(int fInit);
		int DXState { get; set; }
	}
}
