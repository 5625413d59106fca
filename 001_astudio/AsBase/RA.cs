using System;

namespace AsBase
{
	// Registry bits: 53 is the 0..127 volume scale
	public static class RA
	{
		public const int HeliumVol = 53;
	}
}
