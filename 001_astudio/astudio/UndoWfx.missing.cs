/*
 * Constructor that only stores the given undo tip string.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UndoWfx
	{
		public UndoWfx(string strUndoTip) { m_strUndoTip = strUndoTip; }
	}
}
