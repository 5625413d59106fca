using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewStaff
	{
		public void ArcWide1(float p0, float p1, float p2, float p3, int p4, int p5) { throw new NotImplementedException(); }
		public void BeamDraw(int p0) { throw new NotImplementedException(); }
		public void BeamFilter(int p0) { throw new NotImplementedException(); }
		public void BufFlush(int p0, bool p1) { throw new NotImplementedException(); }
		public void BufMeasureAllViews(int p0) { throw new NotImplementedException(); }
		public void BufNote(int p0, int p1, int p2, int p3, int p4, int p5, bool p6, bool p7) { throw new NotImplementedException(); }
		public void BufNotesThatTieIntoMeasure(int p0) { throw new NotImplementedException(); }
		public void BufScannedSigAllViews(int p0) { throw new NotImplementedException(); }
		public void ComputeMinXPixelsJustify(ref float p0) { throw new NotImplementedException(); }
		public void DblClick() { throw new NotImplementedException(); }
		public int DecorDraw(AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public void DeleteNoteOrRestAtCursor(bool p0) { throw new NotImplementedException(); }
		public void DispatchEdit(System.Windows.Forms.ToolStripItem p0) { throw new NotImplementedException(); }
		public void DoNoteAttrMenu(int p0, int p1) { throw new NotImplementedException(); }
		public int DrawPostamble() { throw new NotImplementedException(); }
		public void FillRgTicks1(ref int[] p0, ref int p1, ref int p2) { throw new NotImplementedException(); }
		public void IterateOverRange(int p0, int p1, int p2, int p3, int p4, bool p5) { throw new NotImplementedException(); }
		public void MouseDown(System.Windows.Forms.MouseEventArgs p0) { throw new NotImplementedException(); }
		public void MouseMove(System.Windows.Forms.MouseEventArgs p0) { throw new NotImplementedException(); }
		public void MyAccidentalDrawState(int p0, bool p1) { throw new NotImplementedException(); }
		public void MyTextSize(string p0, IAddins.IFontAttrs p1, float* p2, float* p3) { throw new NotImplementedException(); }
		public void PitchDragHiliteOnNote(float p0, int p1) { throw new NotImplementedException(); }
		public bool PitchDragMouseUp(float p0) { throw new NotImplementedException(); }
		public void RestDrawFlush(int p0, bool p1) { throw new NotImplementedException(); }
		public void SelectionExtendKeys(object p0, int p1) { throw new NotImplementedException(); }
		public void ShowNoteProperties(int p0) { throw new NotImplementedException(); }
		public void StaffDraw() { throw new NotImplementedException(); }
		public void UpdateChangedNoteProps(astudio.NoteProps p0, int p1) { throw new NotImplementedException(); }
		public void DrawTimeSig() { throw new NotImplementedException(); }
		public void SetStaffXvNoteNext(dynamic p0) { throw new NotImplementedException(); }
	}
}
