using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UndoTrack
	{
		public UndoTrack(string strUndoTip) { m_strUndoTip = strUndoTip; }
	}
}
