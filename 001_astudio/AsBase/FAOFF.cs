using System;

namespace AsBase
{
	// Font classes (RegUtilAs.GetRegFontAttrs)
	public enum FAOFF
	{
		ScaleNumbers = 6,
	}
}
