using System;

namespace AsBase
{
	// File menu item Tags (FileMenu_* in the MDI designer; recent files 21..30) as the performer page takes them
	public static class MNI
	{
		public const int FilePerformNewSource = 0;
		public const int FilePerformOpenSource = 1;
		public const int FilePerformSave = 4;
		public const int FilePerformSaveAs = 5;
		public const int FilePerformFile3 = 21;
		public const int FilePerformFile4 = 22;
		public const int FilePerformFile5 = 23;
		public const int FilePerformFile6 = 24;
		public const int FilePerformFile7 = 25;
		public const int FilePerformFile8 = 26;
		public const int FilePerformFile9 = 27;
		public const int FilePerformFile10 = 28;
		public const int FilePerformFile11 = 29;
		public const int FilePerformFile12 = 30;
		public const int FilePerformExit = 32;
	}
}
