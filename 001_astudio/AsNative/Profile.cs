using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class Profile
	{
		// The engine logs when the program does
		public static bool IsLoggingActive() { return astudio.Profile.IsLoggingActive(); }
	}
}
