using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class AMR
	{
		public static short IdTool_Ctrl { get; set; }
		public static short IdTool_EchoSyn { get; set; }
		public static short IdTool_fx { get; set; }
		public static short IdTool_Help { get; set; }
		public static short IdTool_Met { get; set; }
		public static short IdTool_PortSettings { get; set; }
		public static short IdTool_Swipe { get; set; }
		public static short IdTool_Sync { get; set; }
		public static short IdTool_SynthProps { get; set; }
		public static short IdTool_Tempo { get; set; }
		public static short IdTool_TrkNotes { get; set; }
		public static string S_col_chan { get; set; }
		public static string S_col_device { get; set; }
		public static string S_col_fx { get; set; }
		public static string S_col_kind { get; set; }
		public static string S_col_notes { get; set; }
		public static string S_col_Offset { get; set; }
		public static string S_col_pan { get; set; }
		public static string S_col_program { get; set; }
		public static string S_col_trk { get; set; }
		public static string S_col_vol { get; set; }
		public static int S_unknownViewState { get; set; }
	}
}
