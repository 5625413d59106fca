using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewRoll
	{
		public void ContextMenuHandler(int p0) { throw new NotImplementedException(); }
		// rows come from the note background; a line at each square, darker at each measure
		public void DrawGrid()
		{
			DrawBlacknoteBackground();
			int ticksSquare = TicksPerSquare();
			int ticks = m_ticksLeft - m_ticksLeft % ticksSquare;
			int iMeasure = 0;
			int ticksMeasure = TrkUtil.TrackMeasureStart1(m_trk, 0);
			for (; ticks <= m_ticksRight; ticks += ticksSquare) {
				while (ticksMeasure < ticks) {
					ticksMeasure = TrkUtil.TrackMeasureStart1(m_trk, ++iMeasure);
				}
				int x = XOfTicks(ticks);
				if (x >= m_xLeftGrid && x <= m_xRightGrid) {
					m_canvas.DrawLine(ticks == ticksMeasure ? Pens.DimGray : Pens.Gainsboro, x, m_yTopGrid, x, m_yBottomGrid);
				}
			}
		} // DrawGrid
		// the measure numbers along the selection bar
		public void DrawSelTimes()
		{
			for (int iMeasure = 0; ; iMeasure++) {
				int ticks = TrkUtil.TrackMeasureStart1(m_trk, iMeasure);
				if (ticks > m_ticksRight) {
					break;
				}
				int x = XOfTicks(ticks);
				if (ticks >= m_ticksLeft && x < m_xRightGrid) {
					m_canvas.DrawLine(Pens.DimGray, x, m_yTopSel, x, m_yTopGrid - 1);
					m_canvas.DrawString((iMeasure + 1).ToString(), m_pformRoll.Font, Brushes.Black, x + 1, m_yTopSel);
				}
			}
		} // DrawSelTimes
		public void InsertDeleteNote(int p0, int p1, bool p2, bool p3) { throw new NotImplementedException(); }
		public void InsertInstAtCurPos(int p0, int p1, bool p2) { throw new NotImplementedException(); }
		public void MouseMove(System.Windows.Forms.MouseEventArgs p0) { throw new NotImplementedException(); }
		public void MouseUp(System.Windows.Forms.MouseEventArgs p0) { throw new NotImplementedException(); }
		// the row's name, kept in m_rgInst once made
		public unsafe string NameOfIrgInst(int irgInst)
		{
			if (String.IsNullOrEmpty(m_rgInst[irgInst].strName)) {
				int iItem = 0;
				int iClass = LoopMgr.ClassOfIInst(m_rgInst[irgInst].iInst, ref iItem);
				string strName;
				if (iClass == 1) {
					strName = SampleMgr.SampleName(iItem);
				} else if (iClass == 2) {
					strName = LoopMgr.LoopName(iItem);
				} else if (iClass == 3) {
					strName = RiffMgr.NameOfHriff(iItem);
				} else if (m_iKindTrack == 1) {
					strName = TrkUtil.DrumName(m_iTrackSave, (byte)iItem);
				} else {
					strName = ChordUtil.NameOfNote(iItem, 0, null) + (iItem / 12 - 1).ToString();
				}
				m_rgInst[irgInst].strName = strName;
			}
			return m_rgInst[irgInst].strName;
		} // NameOfIrgInst
		public void NoteAttrMenu(int p0) { throw new NotImplementedException(); }
		public bool NoteAttrMenuBuild(int p0, int p1) { throw new NotImplementedException(); }
		// the position scroll bar moved: a loop view scrolls itself, a track view moves the song position
		public void PosScrollChanging(int iValNew, bool fDelayUpdateReferences)
		{
			if (!m_fPosScrollViewIsLocal) {
				PosMgr.PosScrollChanging(iValNew, fDelayUpdateReferences);
				return;
			}
			int ticks = (int)(iValNew / m_dScrollFactor + 0.5);
			if (ticks > m_ticksScrollMax) {
				ticks = m_ticksScrollMax;
			}
			m_ticksLeft = Math.Max(0, ticks - ticks % TicksPerSquare());
			SetScroll();
			InvalidateFrame();
		} // PosScrollChanging
		public void Reposition(int p0, int p1) { throw new NotImplementedException(); }
		public void SelectionExtend(System.Windows.Forms.MouseButtons p0, int p1) { throw new NotImplementedException(); }
		// the ticks at the right edge follow from the left edge and the grid
		public void SetScroll()
		{
			m_ticksRight = TicksOfX(m_xRightGrid);
			if (m_fActiveView && m_fPosScrollViewIsLocal) {
				m_pformRoll.UpdatePosScrollView(PosMgr.PosScrollOfTicks(m_ticksLeft, m_dScrollFactor));
			}
		} // SetScroll
		public int TicksOfX(int x)
		{
			m_pformRoll.GetDurationGrid(ref m_durationGrid, ref m_iNoteDiv);
			return m_ticksLeft + (int)((double)(x - m_xLeftGrid) * m_durationGrid * 2d / ((double)Math.Max(1, m_iNoteDiv) * m_widthSquare));
		} // TicksOfX

		// ticks of one grid square
		int TicksPerSquare()
		{
			m_pformRoll.GetDurationGrid(ref m_durationGrid, ref m_iNoteDiv);
			return Math.Max(1, m_durationGrid * 2 / Math.Max(1, m_iNoteDiv));
		} // TicksPerSquare
		// a position off the view (or fForceTop) scrolls the view to start at it
		public void UpdatePos(int ticksPos, bool fForceTop)
		{
			if (m_fIgnoreUpdatePos) {
				return;
			}
			m_ticksPos = ticksPos;
			if (fForceTop || ticksPos < m_ticksLeft || ticksPos >= m_ticksRight) {
				m_ticksLeft = Math.Max(0, ticksPos - ticksPos % TicksPerSquare());
				SetScroll();
				InvalidateFrame();
			} else {
				InvalidateSel();
			}
		} // UpdatePos
		public int XOfTicks(int ticks)
		{
			m_pformRoll.GetDurationGrid(ref m_durationGrid, ref m_iNoteDiv);
			return m_xLeftGrid + (int)((double)(ticks - m_ticksLeft) * m_iNoteDiv * m_widthSquare / (m_durationGrid * 2d));
		} // XOfTicks
	}
}
