/*
 * Holds one named state, the value 1, for pages being initialized.
 */
using System;

namespace AsBase
{
	// AddinMgr.SetState states
	public static class AddinMgrState
	{
		public const int PagesInitialized = 1;
	}
}
