using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public enum UlcAssert
	{
		AStudio_ToolSndMod_c = 0,
	}
}
