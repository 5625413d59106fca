namespace AsNative
{
	// Columns of the mixer grid (Core.ITRKCOL_Name, ITRKCOL_Vol, ITRKCOL_Pan, ITRKCOL_Notes)
	public enum MixCols
	{
		Label = 1,
		Vol = 7,
		Pan = 8,
		Notes = 11,
	}
}
