/*
 * Contract for ASIO wave output, adding the clock source, driver descriptions and input monitoring
 * volume to wave playing.
 */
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
		int GetClockSourceName(int iClock, ref string szClock);
		int GetDriverDescription(int iDriverAsio, ref string strDesc);
		void MonitorInput(int iDev, int lVol);
	}
}
