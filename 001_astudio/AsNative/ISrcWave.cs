using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface ISrcWave
	{
		int SetFormat(short p0, short p1, short p2, int p3);
	}
}
