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
		public static bool IsLoggingActive() { throw new NotImplementedException(); }
	}
}
