using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class Api
	{
		public static int FINF_ParamName { get; set; }
		public static int FINF_Params { get; set; }
		public static int LEDS_APP_LAGS { get; set; }
		public static int LEDS_CAN_ECHO { get; set; }
		public static int LEDS_OUTPUT_TOO_SLOW { get; set; }
		public static int LEDS_SYN_THEY_CAN_ECHO { get; set; }
	}
}
