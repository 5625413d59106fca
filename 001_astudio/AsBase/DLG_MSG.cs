using System;

namespace AsBase
{
	// DlgMsg flags: 2 shows the "don't show again" box
	public enum DLG_MSG
	{
		DLG_SHOWOK = 2,
	}
}
