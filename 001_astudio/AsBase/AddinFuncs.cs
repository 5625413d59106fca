using System;

namespace AsBase
{
	// Functions an accessory unlocks (AddinMgr.RequiresAccessory)
	public static class AddinFuncs
	{
		public const int MultiAudio1 = 1;
	}
}
