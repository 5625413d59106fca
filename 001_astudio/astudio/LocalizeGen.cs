using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public static class LocalizeGen
	{
		public static void LocalizeForm(object p0) { throw new NotImplementedException(); }
	}
}
