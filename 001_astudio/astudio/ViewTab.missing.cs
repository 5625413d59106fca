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
		// the strings across the view; notes start a little in from the left
		public void StaffDraw(System.Drawing.Graphics canvas)
		{
			SetStaffStyle();
			if (!m_fToHidden)
			{
				StaffLines(canvas, 0, m_yv1Staff, m_xvWidth, m_yv2Staff);
			}
			m_Treb.xNoteNext = 30;
		}
	}
}
