using System;
using AsNative;

namespace astudio
{
	partial class ViewWav
	{
		// Loads the wave of the track (none for -1 or a track without wave data) into the view.
		public void ForceTrack(int iTrack)
		{
			m_iTrack = (short)iTrack;
			SetWave((iTrack >= 1) ? Wvm.GetWaveOfTrack(iTrack) : null);
			ForceReadSummary();
			InvalidateMyView();
		}
	}
}
