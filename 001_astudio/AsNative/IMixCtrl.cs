using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMixCtrl
	{
		int ControlType { get; set; }
		int GetIntValue(int p0, out int p1);
		int GetStrValue(short p0, out string p1);
		int Max { get; set; }
		int Min { get; set; }
		string Name { get; set; }
		string NameShort { get; set; }
		int SetIntValue(int p0, int p1);
	}
}
