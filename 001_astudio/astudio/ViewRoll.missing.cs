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
		public void DrawGrid() { throw new NotImplementedException(); }
		public void DrawSelTimes() { throw new NotImplementedException(); }
		public void InsertDeleteNote(int p0, int p1, bool p2, bool p3) { throw new NotImplementedException(); }
		public void InsertInstAtCurPos(int p0, int p1, bool p2) { throw new NotImplementedException(); }
		public void MouseMove(System.Windows.Forms.MouseEventArgs p0) { throw new NotImplementedException(); }
		public void MouseUp(System.Windows.Forms.MouseEventArgs p0) { throw new NotImplementedException(); }
		public string NameOfIrgInst(int p0) { throw new NotImplementedException(); }
		public void NoteAttrMenu(int p0) { throw new NotImplementedException(); }
		public bool NoteAttrMenuBuild(int p0, int p1) { throw new NotImplementedException(); }
		public void PosScrollChanging(int p0, bool p1) { throw new NotImplementedException(); }
		public void Reposition(int p0, int p1) { throw new NotImplementedException(); }
		public void SelectionExtend(System.Windows.Forms.MouseButtons p0, int p1) { throw new NotImplementedException(); }
		public void SetScroll() { throw new NotImplementedException(); }
		// Grid x of ticks and back, at NoteRect's scale: m_durationGrid * 2 / m_iNoteDiv ticks per
		// square of m_widthSquare pixels, m_ticksLeft at the grid's left edge.
		public int TicksOfX(int x)
		{
			return m_ticksLeft + (int)((x - m_xLeftGrid) * (m_durationGrid * 2d) / ((double)m_iNoteDiv * m_widthSquare));
		}
		public void UpdatePos(int p0, bool p1) { throw new NotImplementedException(); }
		public int XOfTicks(int ticks)
		{
			return m_xLeftGrid + (int)((double)m_iNoteDiv * m_widthSquare * (ticks - m_ticksLeft) / (m_durationGrid * 2d));
		}
	}
}
