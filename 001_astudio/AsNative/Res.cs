using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class Res
	{
		public static int Err_DebugAssertFalse_dn_error { get; set; }
		public static int Err_DebugAssertFalse_null_prt { get; set; }
		public static int Err_DebugAssertFalse_PortReuse { get; set; }
		public static int FuncEnter_PortAdd { get; set; }
		public static int FuncEnter_SetDefaultMidiDevIdIn { get; set; }
		public static int LogAPI_hr2_iPort { get; set; }
		public static int LogPort_BindDevice { get; set; }
		public static int LogPort_CreateRewirePort { get; set; }
		public static int LogPort_CreateVstInstrPort { get; set; }
		public static int LogPort_HrMidiOutStart { get; set; }
		public static int LogPort_MidiOutStop { get; set; }
		public static int LogPort_UnbindTracksFromPort { get; set; }
		public static object MsgErr_HResultNamed { get; set; }
		public static int MsgWarn_hr_PortDisabled { get; set; }
	}
}
