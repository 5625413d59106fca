using System;

namespace AsBase
{
	public static class FileSucker
	{
		// Which tracks TrkUtil.FillTrackCombo lists.
		public enum trackDestinationKind
		{
			NotASource = 1,
		}
	}
}
