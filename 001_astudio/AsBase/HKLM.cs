using System;

namespace AsBase
{
	// Registry bits (RegUtilAs.TestRegBit); AppBackgroundColor is colour 9 (RegUtilAs1.GetRegColor)
	public enum HKLM
	{
		AppBackgroundColor = 9,
		MouseDownOnWindowActivates = 77,
		MultipleTrackView = 79,
		NoAutoVCRange = 57,
		NoZoomDefaultForLargeChunk = 80,
	}
}
