/*
 * Exposes the program's Core object by reading astudio.g.Core on each access.
 */
using System;

namespace AsBase
{
	public static class AsMain
	{
		public static class g
		{
			public static astudio.Core Core { get { return astudio.g.Core; } }
		}
	}
}
