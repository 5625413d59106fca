using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum UpdateMask
	{
		Cues = 0,
		TapeButtons = 1,
	}
}
