using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Kybd
	{
		// Kind of a dragged note (first field of the drag text), as TrkCompose's note palette sends 1.
		public enum enum_szDD { StaffNote = 1 }
		public static void ShowKeyName(System.Drawing.Graphics p0, int p1) { throw new NotImplementedException(); }
	}
}
