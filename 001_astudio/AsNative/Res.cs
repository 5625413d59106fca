/*
 * Fixed numeric codes, 9101 through 9114 and one apart, for the port code's debug assertions, log
 * entries and messages; MsgErr_HResultNamed is the only one held as a boxed object rather than as
 * a constant.
 */
using System;

namespace AsNative
{
	// log, assertion and message codes of the port code
	public static class Res
	{
		public const int Err_DebugAssertFalse_dn_error = 9101;
		public const int Err_DebugAssertFalse_null_prt = 9102;
		public const int Err_DebugAssertFalse_PortReuse = 9103;
		public const int FuncEnter_PortAdd = 9104;
		public const int FuncEnter_SetDefaultMidiDevIdIn = 9105;
		public const int LogAPI_hr2_iPort = 9106;
		public const int LogPort_BindDevice = 9107;
		public const int LogPort_CreateRewirePort = 9108;
		public const int LogPort_CreateVstInstrPort = 9109;
		public const int LogPort_HrMidiOutStart = 9110;
		public const int LogPort_MidiOutStop = 9111;
		public const int LogPort_UnbindTracksFromPort = 9112;
		public static readonly object MsgErr_HResultNamed = 9113;
		public const int MsgWarn_hr_PortDisabled = 9114;
	}
}
