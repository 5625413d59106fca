/*
 * Tracks the currently selected decoration event and works out what a mouse press on its rectangle
 * should do. DecorSelected drops the cached event once its State no longer has bit 16 set.
 * DecorSizing calls it before hit-testing the press, in view coordinates, against
 * m_rcvDecorSelected. The result is a bit code for the edge or corner to resize, or a plain
 * "inside" code.
 */
using System;
using System.Windows.Forms;
using AsNative;
using asUiCtrls;

namespace astudio
{
	public partial class ViewStaff : IAddins.IViewStaffPrint
    {
		/// <summary>
		/// Returns true only while m_evDecorSelected is set and its State still has bit 16.
		/// Otherwise it clears the field, so DecorSizing and SetEditFocus both see no selection.
		/// </summary>
		private bool DecorSelected()
		{
			MidiEvent evDecorSelected;
			evDecorSelected = this.m_evDecorSelected;
			if (evDecorSelected != null)
			{
				if ((((IMidiEvent)evDecorSelected).State & 16) == 0)
				{
					this.m_evDecorSelected = null;
				}
			}
			return ((int)(((byte)((this.m_evDecorSelected == null) ? 0 : 1))) != 0);
		}
		private int DecorSizing(MouseEventArgs e)
		{
			int iSizing = 0;
			float xv;
			float yv;
			int w;
			int h;
			float g;
			bool fSizeHeight;
			// Converts client pixels to unzoomed view units. With m_rcView.Left 10 and m_zoomX 2,
			// e.X 50 gives xv 20.
			xv = (float)(((double)e.X - this.m_rcView.Left) / this.m_zoomX);
			yv = (float)(((double)e.Y - this.m_rcView.Top) / this.m_zoomY);
			if (DecorSelected())
			{
				// Testing the point shifted by +1 as well lets a press exactly on the right or
				// bottom edge count as inside.
				if (this.m_rcvDecorSelected.Contains(xv, yv) || this.m_rcvDecorSelected.Contains(xv + (float)1.0, yv + (float)1.0))
				{
					if (ChordUtil.IsDecorVariableWidthHeight(this.m_iDecorEvSel))
					{
						// The grab margin is a third of the width, but at least 4. A width of 9
						// gives 3, which is raised to 4.
						w = (int)((int)((double)(this.m_rcvDecorSelected.Width)) / 3);
						if (w < 4)
						{
							w = 4;
						}
						h = (int)((int)((double)(this.m_rcvDecorSelected.Height)) / 3);
						g = (float)(w);
						if (Math.Abs(xv - this.m_rcvDecorSelected.Left) < g)
						{
							iSizing = 1;
						}
						else
						if (Math.Abs(xv - this.m_rcvDecorSelected.Right) < g)
						{
							iSizing = 2;
						}
						// Codes are 1 for the left edge and 2 for the right, ORed with 4 for the
						// top or 8 for the bottom. With a side hit, only decor ids 2, 29 and 30
						// get height handles; with no side hit, only ids 3 and 4 do.
						if (iSizing != 0)
						{
							fSizeHeight = (this.m_iDecorEvSel == 2 || this.m_iDecorEvSel == 29 || this.m_iDecorEvSel == 30);
						}
						else
						{
							fSizeHeight = (this.m_iDecorEvSel == 3 || this.m_iDecorEvSel == 4);
						}
						if (fSizeHeight)
						{
							g = (float)(h);
							if (Math.Abs(yv - this.m_rcvDecorSelected.Top) < g)
							{
								iSizing |= 4;
							}
							else
							if (Math.Abs(yv - this.m_rcvDecorSelected.Bottom) < g)
							{
								iSizing |= 8;
							}
						}
					}
					// A press inside the rectangle but on no handle returns 16. 0 means there is
					// no selection or the press is outside.
					if (iSizing == 0)
					{
						iSizing = 16;
					}
				}
			}
			return (iSizing);
		}
	}
}
