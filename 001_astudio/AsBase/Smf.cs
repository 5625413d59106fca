using System;

namespace AsBase
{
	// Time fields (measure, beat, tick ...) of DlgTime
	public enum Smf
	{
		kcField = 4,
	}
}
