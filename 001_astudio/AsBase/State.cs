using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class State
	{
		public static int SONG_LOADED { get; set; }
	}
}
