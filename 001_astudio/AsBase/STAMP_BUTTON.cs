/*
 * Three button ids: KEYBOARD 31, NOTE_CONVERTER 33 and RANDOM_NOTE 34.
 */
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
		KEYBOARD = 31,
		NOTE_CONVERTER = 33,
		RANDOM_NOTE = 34,
	}
}
