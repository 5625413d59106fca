using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IAsRewire
	{
		AsNative.ISrcWave GetSrcWave(int p0, out int p1);
		int PropInt(int p0, object p1, out int p2);
		string PropStr(int p0, object p1, out int p2);
		void PulseDrivers();
		int SetPropInt(int p0, int p1, int p2);
		int SetState(short p0);
		int SetStateAtLeast(short p0);
		int SetStateAtMost(short p0);
	}
}
