using System;

namespace AsBase
{
	// The program's shared state (astudio.g) as reached from the base layer.
	public static class AsGlobs
	{
		public static class g
		{
			public static AsNative.HostSound HSnd { get { return astudio.g.HSnd; } }
			public static astudio.Core Core { get { return astudio.g.Core; } }
			public static AsNative.Tracks Tracks { get { return astudio.g.Tracks; } }
			public static int State() { return astudio.g.State(); }
		}
	}
}
