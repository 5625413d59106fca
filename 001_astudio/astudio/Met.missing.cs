using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Met
	{
		public static bool LoadAudio() { throw new NotImplementedException(); }
	}
}
