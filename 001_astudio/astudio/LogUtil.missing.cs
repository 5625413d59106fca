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
		// Log codes (LogUtil1.LogEntryCoded) of the main window's size, memory and closing entries.
		public const int C_MDI_UPDATESIZE = 225;
		public const int CLOSING_EVENT = 226;
		public const int FLUSH_WORKING_SET_EVENT = 227;
		public const int C_MEMORY_EVENT = 228;
		public const int TMEMORY_EVENT = 229;
		public const int C_APP_ERR = 230;
		public const int C_MEMORY_CheckEvent = 1;

		// Parameters of CLOSING_EVENT: why the window closes, then which step of the close.
		public const int CLOSEREASON_otherReason = 0;
		public const int CLOSEREASON_MdiFormClosing = 1;
		public const int CLOSEREASON_FormOwnerClosing = 2;
		public const int CLOSEREASON_TaskManagerClosing = 3;
		public const int CLOSEREASON_UserClosing = 4;
		public const int CLOSEREASON_WindowsShutDown = 5;
		public const int WM_CLOSE_Inform = 1;
		public const int WM_CLOSE_EndProg = 2;

		// LogDllVersion flags: in the program's own folder (LOGDLL_Private) or in the system folder.
		public const int LOGFLAGS_AppDir = 0x00002000;
		public const int LOGFLAGS_SysDir = 0;
	}
}
