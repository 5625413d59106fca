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
		public int TicksOfX(int p0) { throw new NotImplementedException(); }
		public void UpdatePos(int p0, bool p1) { throw new NotImplementedException(); }
		public int XOfTicks(int p0) { throw new NotImplementedException(); }
	}
}
