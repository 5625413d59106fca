using System;

namespace astudio
{
	partial class AudSubsys
	{
		// Audio subsystem states (m_iState): 0 closed, 1 wave out, 2 modal wave, 3 DirectX, 4 ASIO, 5 Core Audio.
		public const int kiStateSeqStop = 0;
		public const int kiStateSeqIdle = 1;
		public const int kiStateSeqStart = 4;
		public static class AudioState
		{
			public const int Open = 1;
		}
		public static class ResidentStates
		{
			public const int WAVE_MODAL = 2;
		}
	}
}
