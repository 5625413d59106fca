/*
 * Numeric ids, all distinct and between 301 and 323; some sit in the nested ePf, Func and IFUNC
 * classes, the rest are direct constants of Profile.
 */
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
		// Function ids of FuncEnter/FuncExit log lines.
		public static class ePf
		{
			public const int TrkRoll_AddView = 301;
			public const int TrkRoll_Layout = 302;
		}
		/// <summary>
		/// The direct constants take 311 to 322 in order, and no id here uses 304 to 310.
		/// </summary>
		public const int FE_SETVIEWEXTENT = 311;
		public static class Func
		{
			public const int DO_UPDATE_TOOLBAR = 303;
		}
		public const int func_PosMgr_SetPosTicks_INDEX = 312;
		public const int func_SetActiveTime_INDEX = 313;
		public const int FUNCID_CORE_LoadSettings = 314;
		public const int FUNCID_CORE_SaveSettings = 315;
		public const int FUNCID_SETMIXRHEIGHT = 316;
		public const int iDoMenu = 317;
		public const int iDoneAddingForms = 318;
		public const int iLayoutForms = 319;
		public const int iStartAddingForms = 320;
		public const int R_BookWeb_Nav = 321;
		public const int R_BookWeb_Nav2 = 322;
		/// <summary>
		/// IFUNC holds 323, the highest id in Profile.
		/// </summary>
		public static class IFUNC
		{
			public const int DlgEditPatchLib_InitDialog = 323;
		}
	}
}
