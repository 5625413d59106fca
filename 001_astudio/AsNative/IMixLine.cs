using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMixLine
	{
		int Channels { get; set; }
		int ComponentType { get; set; }
		int Connections { get; set; }
		int Controls { get; set; }
		AsNative.IMixCtrl GetCtrl(short p0, out int p1);
		string Name { get; set; }
		AsNative.IMixLine Source(short p0, out int p1);
	}
}
