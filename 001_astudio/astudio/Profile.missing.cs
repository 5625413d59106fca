using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Profile
	{
		public static dynamic ePf { get; set; }
		public static int FE_SETVIEWEXTENT { get; set; }
		public static dynamic Func { get; set; }
		public static int func_PosMgr_SetPosTicks_INDEX { get; set; }
		public static int func_SetActiveTime_INDEX { get; set; }
		public static int FUNCID_CORE_LoadSettings { get; set; }
		public static int FUNCID_CORE_SaveSettings { get; set; }
		public static int FUNCID_SETMIXRHEIGHT { get; set; }
		public static int iDoMenu { get; set; }
		public static int iDoneAddingForms { get; set; }
		public static int iLayoutForms { get; set; }
		public static int iStartAddingForms { get; set; }
		public static int R_BookWeb_Nav { get; set; }
		public static int R_BookWeb_Nav2 { get; set; }
		public static class IFUNC
		{
			public static int DlgEditPatchLib_InitDialog { get; set; }
		}
	}
}
