using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class PageMgr
	{
		// Starts the drag once the mouse has left the drag box that DragDropSrc_MouseDown set.
		public static void DragDropSrc_MouseMove(object src, System.Windows.Forms.MouseEventArgs e, string strDataDrag)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left
				&& m_rcDragBoxFromMouseDown != Rectangle.Empty
				&& !m_rcDragBoxFromMouseDown.Contains(e.X, e.Y))
			{
				m_ptDragScreenOffset = SystemInformation.WorkingArea.Location;
				((Control)src).DoDragDrop(strDataDrag, DragDropEffects.Copy | DragDropEffects.Move);
				DragDropSrc_MouseUp();
			}
		}

		// Window ids (FormOf / GcnewFormOfWin). Slot 2 holds no window: forms this program lacks.
		public static int FORMID_TrkTempo = 2;
		public static int FORMID_TrkMidiInEntry = 2;
		public static int FORMID_TrkEntryV = 11;		// piano roll
		public static int FORMID_TrkEventList = 13;
		public static int iPerform = 7;
		public static int iAnalyze = 8;					// mixer line, under the core window
		public static int iEventList2 = 13;
		public static int WinId_Staff = 12;
		public static int WinId_Loop = 10;				// composer (loops are edited there)
		public static class PageKind
		{
			public const int MidiTest = 17;
		}
		public static class PageId
		{
			public const int Music = 12;				// staff
		}
		// Pages (PAGE_*).
		public static int iExport = 8;					// Open and Play
		public static int iSongbook = 7;				// Practice Notes
		public static int iTabEditor = 6;				// Options (Edit > Preferences...)
		public static int PAGEINDEX_Record = 0;			// Mixer
		public static int PAGEINDEX_Options = 6;
		// Key handlers (SetKeyHandler).
		public enum KeyHandler { PianoRoll = 3 }

		// Shows the slider's value beside it while it is dragged; a null slider hides it.
		public static void VolTrack(asUiCtrls.Slider ctrl, int iValNew, System.Windows.Forms.TextBox TextTmp, int flags)
		{
			if (ctrl == null)
			{
				TextTmp.Visible = false;
				return;
			}
			TextTmp.Left = ctrl.Right;
			TextTmp.Top = ctrl.Top - 1;
			TextTmp.BackColor = SystemColors.Info;
			TextTmp.ForeColor = SystemColors.InfoText;
			TextTmp.Text = Convert.ToString(iValNew);
			TextTmp.Visible = true;
			TextTmp.BringToFront();
		}
	}
}
