using System;

namespace AsBase
{
	// Font classes (RegUtilAs1.GetRegFontAttrs); 0 is the main font
	public static class RegDefaultsAs1
	{
		public const int AsFontMain = 0;
	}
}
