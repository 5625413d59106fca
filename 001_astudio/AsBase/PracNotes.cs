using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class PracNotes
	{
		public static void DrillNotes() { throw new NotImplementedException(); }
		public static void HandleMidiEvent(int p0, int p1) { throw new NotImplementedException(); }
		public static bool KeyEvent(int p0, int p1) { throw new NotImplementedException(); }
		public static void LessonsInit() { throw new NotImplementedException(); }
		public static void NotesEnd() { throw new NotImplementedException(); }
	}
}
