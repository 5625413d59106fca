using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class NoteProps
	{
		public void SetOptionStemVisible(int p0, bool p1) { throw new NotImplementedException(); }
		public enum FRAMEPROPF
		{
			HIDE = 0,
			SHOW = 1,
		}
	}
}
