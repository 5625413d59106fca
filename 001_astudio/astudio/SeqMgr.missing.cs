using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class SeqMgr
	{
		public static int DURF_Forced { get; set; }
		public static void FileMergeMenu() { throw new NotImplementedException(); }
		public static bool FileNew() { throw new NotImplementedException(); }
		public static bool FileSaveAsMenu() { throw new NotImplementedException(); }
		public static bool FileSaveMenu(bool p0) { throw new NotImplementedException(); }
		public static int InsertAtEndOfList { get; set; }
		public static int InsertRewireTrack { get; set; }
		public static int LoadSong() { throw new NotImplementedException(); }
		public static void MakeTempSequence() { throw new NotImplementedException(); }
		public static int MIDI_FEEDBACK_PROBLEM { get; set; }
		public void ParseTime() { throw new NotImplementedException(); }
		public static bool SongFileNeedsAName() { throw new NotImplementedException(); }
		public static int Time_HMS { get; set; }
		public static int Time_MIDI { get; set; }
		public const int Time_Msec = 1;
		public const int Time_Samples = 2;
		public const int Time_Ticks = 3;
	}
}
