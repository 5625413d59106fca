using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class MdiPerfContextMenu
	{
		public const int Add = 1;
		public const int AddPlay = 2;
		public const int ChangeNotes = 3;
		public const int Copy = 4;
		public const int Delete = 5;
		public const int Paste = 6;
		public const int Properties = 7;
	}
}
