using System;

namespace AsBase
{
	// LED status bits of the engine; VST filter info ids (DXUtil.VstFilterInfo*)
	public static class Api
	{
		public const int LEDS_APP_LAGS = 1;
		public const int LEDS_OUTPUT_TOO_SLOW = 2;
		public const int LEDS_CAN_ECHO = 4;
		public const int LEDS_SYN_THEY_CAN_ECHO = 8;
		public const int FINF_Params = 2;
		public const int FINF_ParamName = 3;
	}
}
