using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public enum RmidEvent
	{
		rmidiControlChange = 0,
		rmidiNoteOff = 1,
		rmidiNoteOn = 2,
	}
}
