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
		public UndoTrack(string strUndoTip)
		{
			m_strUndoTip = strUndoTip;
			// room for each of the staff form's 8 views
			m_rglSelState = new int[8 * TrkStaff.C_UNDO_SEL_ENTRIES];
		}
	}
}
