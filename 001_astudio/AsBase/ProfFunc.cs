using System;

namespace AsBase
{
	// Profiler function ids (Profile.FuncEnter)
	public static class ProfFunc
	{
		public const int MenuExportActiveTrack = 1114;
	}
}
