using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class TrkEventList
	{
		// line height and lines per screen from the font and the client area; the scroll range
		// covers all the track's events, m_dScrollFactor events per scroll unit
		public void SetScroll()
		{
			m_cPixelsPerLine = this.Font.GetHeight();
			m_cLinesPerScreen = Math.Max(1, (int)((UiCtrl.ClientHeight(this) - PIXEL_TOP_LINE) / m_cPixelsPerLine));
			if (m_iTrack <= 0 || g.Tracks == null || m_iTrack > g.Tracks.Count())
			{
				return;
			}
			m_cEvents = g.Tracks[m_iTrack].EventCount + 2;
			m_dScrollFactor = (double)m_cEvents / PosScroll.Maximum;
			PosScroll.SmallChange = (int)Math.Min(int.MaxValue / 2, 1 / m_dScrollFactor);
			PosScroll.LargeChange = (int)Math.Min(int.MaxValue / 2, m_cLinesPerScreen / m_dScrollFactor);
		}
	}
}
