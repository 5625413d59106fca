using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum TRKKIND
	{
		TRKKIND_ControlTrack = 0,
		TRKKIND_DrumKit = 1,
		TRKKIND_Melody = 2,
		TRKKIND_NoteTrack = 3,
		TRKKIND_Percussion = 4,
	}
}
