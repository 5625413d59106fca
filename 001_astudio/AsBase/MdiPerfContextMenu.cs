using System;

namespace AsBase
{
	// Perc map context menu item Tags (mnuPercMapContext_* in the MDI designer)
	public static class MdiPerfContextMenu
	{
		public const int Properties = 0;
		public const int Delete = 1;
		public const int Add = 3;
		public const int Copy = 4;
		public const int Paste = 5;
		public const int ChangeNotes = 6;
		public const int AddPlay = 7;
	}
}
