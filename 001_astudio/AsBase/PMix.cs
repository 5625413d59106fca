using System;

namespace AsBase
{
	public class PMix
	{
		// Track kinds (TrkUtil.TrackKind: 2 is audio)
		public enum TRACKTYPE
		{
			AUDIO = 2,
		}
	}
}
