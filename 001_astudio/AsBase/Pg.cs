using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum Pg
	{
		Loop = 0,
		Notes = 1,
		Roll = 2,
		TrackNotes = 3,
		Wave = 4,
	}
}
