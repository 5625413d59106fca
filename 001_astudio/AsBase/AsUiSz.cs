using System;

namespace AsBase
{
	// String resource ids of the OK button captions
	public enum AsUiSz
	{
		AsUiSz_OK = 1115,
		AsUiSz_Retry = 1116,
	}
}
