using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public enum EToolState
	{
		TOS_paused = 0,
		TOS_playing = 1,
	}
}
