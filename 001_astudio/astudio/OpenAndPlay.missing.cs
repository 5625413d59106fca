using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class OpenAndPlay
	{
		public void Dispose() { throw new NotImplementedException(); }
	}
}
