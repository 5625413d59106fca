using System;

namespace AsBase
{
	public class REG
	{
		// Registry bits (RegUtilAs.TestRegBit)
		public enum BI
		{
			SHOW_ALL_CC = 81,
		}
	}
}
