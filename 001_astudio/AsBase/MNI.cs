using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class MNI
	{
		public const int FilePerformExit = 1;
		public const int FilePerformFile10 = 2;
		public const int FilePerformFile11 = 3;
		public const int FilePerformFile12 = 4;
		public const int FilePerformFile3 = 5;
		public const int FilePerformFile4 = 6;
		public const int FilePerformFile5 = 7;
		public const int FilePerformFile6 = 8;
		public const int FilePerformFile7 = 9;
		public const int FilePerformFile8 = 10;
		public const int FilePerformFile9 = 11;
		public const int FilePerformNewSource = 12;
		public const int FilePerformOpenSource = 13;
		public const int FilePerformSave = 14;
		public const int FilePerformSaveAs = 15;
	}
}
