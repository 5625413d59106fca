using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewTab
	{
		// the strings across the view with a TAB mark at the left; notes start after it
		public void StaffDraw(System.Drawing.Graphics canvas)
		{
			SetStaffStyle();
			if (!m_fToHidden)
			{
				StaffLines(canvas, 0, m_yv1Staff, m_xvWidth, m_yv2Staff);
				MyDrawText("TAB", 3, m_yv1Staff + (m_yv2Staff - m_yv1Staff) / 2 - 8, m_faLyric, 0);
			}
			m_Treb.xNoteNext = 30;
		}
	}
}
