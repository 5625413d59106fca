using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum STAMP_BUTTON
	{
		KEYBOARD = 0,
		NOTE_CONVERTER = 1,
		RANDOM_NOTE = 2,
	}
}
