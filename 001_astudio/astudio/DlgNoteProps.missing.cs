using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class DlgNoteProps
	{
		public dynamic e_ActiveTab { get; set; }
	}
}
