using System;
using AsNative;

namespace astudio
{
	public partial class ViewStaff : IAddins.IViewStaffPrint
	{
		// a decoration from the menus dropped at ticks, above the staff, as DecorDrop places one
		public void DecorDropAtTicks(int iDecor, int ticks)
		{
			float xv = m_stShared.XvOfTicks(ticks) + (m_nlenGrid == 0 ? 6f : 23f);
			DecorDrop(iDecor, (float)(m_rcView.Left + xv * m_zoomX), (float)(m_rcView.Top + (m_yv1StaffAdj - 16f) * m_zoomY));
		}
	}
}
