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
		public void HourGlass() { throw new NotImplementedException(); }
		public void IsFormLoaded() { throw new NotImplementedException(); }
		public static void DragDropSrc_MouseMove(object p0, System.Windows.Forms.MouseEventArgs p1, string p2) { throw new NotImplementedException(); }
		public static int FORMID_TrkEntryV { get; set; }
		public static int FORMID_TrkEventList { get; set; }
		public static int FORMID_TrkMidiInEntry { get; set; }
		public static int FORMID_TrkTempo { get; set; }
		public static int iAnalyze { get; set; }
		public static int iEventList2 { get; set; }
		public static int iExport { get; set; }
		public static int iPerform { get; set; }
		public static int iSongbook { get; set; }
		public static int iTabEditor { get; set; }
		public static dynamic KeyHandler { get; set; }
		public static int PAGEINDEX_Options { get; set; }
		public static int PAGEINDEX_Record { get; set; }
		public static dynamic PageKind { get; set; }
		public static void VolTrack(asUiCtrls.Slider p0, int p1, System.Windows.Forms.TextBox p2, int p3) { throw new NotImplementedException(); }
		public static int WinId_Loop { get; set; }
		public static int WinId_Staff { get; set; }
		public static class PageId
		{
			public static int Music { get; set; }
		}
	}
}
