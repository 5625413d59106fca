using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class LogUtil
	{
		public static object C_APP_ERR { get; set; }
		public static object C_MDI_UPDATESIZE { get; set; }
		public static object C_MEMORY_CheckEvent { get; set; }
		public static object C_MEMORY_EVENT { get; set; }
		public static int CLOSEREASON_FormOwnerClosing { get; set; }
		public static int CLOSEREASON_MdiFormClosing { get; set; }
		public static int CLOSEREASON_otherReason { get; set; }
		public static int CLOSEREASON_TaskManagerClosing { get; set; }
		public static int CLOSEREASON_UserClosing { get; set; }
		public static int CLOSEREASON_WindowsShutDown { get; set; }
		public static object CLOSING_EVENT { get; set; }
		public static object FLUSH_WORKING_SET_EVENT { get; set; }
		public static void LogControlClick(System.Windows.Forms.Control p0) { throw new NotImplementedException(); }
		public static void LogEntryCoded(object p0) { throw new NotImplementedException(); }
		public static void LogEntryCoded(object p0, object p1) { throw new NotImplementedException(); }
		public static void LogEntryCoded(object p0, object p1, object p2) { throw new NotImplementedException(); }
		public static void LogEntryCoded(object p0, string p1, int p2, int p3) { throw new NotImplementedException(); }
		public static int LOGFLAGS_AppDir { get; set; }
		public static int LOGFLAGS_SysDir { get; set; }
		public static object TMEMORY_EVENT { get; set; }
		public static object WM_CLOSE_EndProg { get; set; }
		public static object WM_CLOSE_Inform { get; set; }
	}
}
