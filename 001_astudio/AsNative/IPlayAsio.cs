using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IPlayAsio : IPlayWave
	{
		int GetClockSourceCur();
		int GetClockSourceName(int p0, ref string p1);
		int GetDriverDescription(int p0, ref string p1);
		void MonitorInput(int p0, int p1);
	}
}
