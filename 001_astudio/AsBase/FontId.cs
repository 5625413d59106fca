using System;

namespace AsBase
{
	// Font classes (RegUtilAs1.GetRegFontAttrs); 0 is the main font
	public static class FontId
	{
		public const int RECORD = 0;
	}
}
