using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public static class AsK
	{
		public static int CCH_PROG { get; set; }
		public static int E_NOT_VALID_FOR_THIS_DEVICE { get; set; }
		public static string G_STR_ADDINS { get; set; }
		public static string G_STR_APP_EXE { get; set; }
		public static string G_STR_APP_KEY_CU { get; set; }
		public static string G_STR_APP_KEY_LM { get; set; }
		public static string G_STR_APP_TITLE { get; set; }
		public static string G_STR_EMAIL { get; set; }
		public static string G_STR_GENMIDI { get; set; }
		public static string G_STR_IndexU { get; set; }
		public static string G_STR_Upgrade3 { get; set; }
		public static string G_STR_WWW { get; set; }
		public static string G_STR_WWW_EXE_DOWNLOAD_FOLDER { get; set; }
		public static string G_STR_WWW_LONG { get; set; }
		public static int HRESULT_S_OK { get; set; }
		public static object KYBD_DEFAULT_HIGH_NOTE { get; set; }
		public static int MAX_BANK { get; set; }
		public static int MAX_PROG { get; set; }
		public static byte MET_FLAGS_SaveInReg { get; set; }
		public static int MOD_12 { get; set; }
		public static int MSEC_SPIKE_DURATION { get; set; }
		public static int MSEC_WAVE_SPIKE_DURATION { get; set; }
		public static int MUSICTIME_IMMEDIATE_momentary { get; set; }
		public static int NA { get; set; }
		public static int nSYS_CHAN { get; set; }
		public static object PAGENAME_Copy_Me { get; set; }
		public static object PLIB_InitMode_New { get; set; }
		public static object RWP_CLIENT_AVAIL { get; set; }
		public static object RWP_CLIENT_NAME { get; set; }
		public static int S_OK { get; set; }
		public static int SCALE_LAST_NOTE { get; set; }
		public static object SFA_IntFlags { get; set; }
		public static object SFA_MaxBankIndex { get; set; }
		public static object SFA_ProductStr { get; set; }
		public static object SFA_SfInfoBankName { get; set; }
		public static object SFA_SoundMemFree { get; set; }
		public static object SFA_SoundMemTotal { get; set; }
		public static int SFLAG_IsMemDyna { get; set; }
		public static int SFLAG_IsSynthSw { get; set; }
		public static int SHOWFIELD_MenuMask { get; set; }
		public static int STATE_CONNECTED { get; set; }
		public static string STR_GENMIDI2_FRIENDLY_CLASSNAME { get; set; }
		public static string STR_GENMIDI_FRIENDLY_CLASSNAME { get; set; }
		public static string STR_PLIB_FRIENDLY_CLASSNAME { get; set; }
		public static string STR_PROGID_GENMIDI { get; set; }
		public static string STR_PROGID_GENMIDI2 { get; set; }
		public static string STR_PROGID_PLIB { get; set; }
		public static string STR_PROGID_ReWireMidiChannel { get; set; }
		public static string STR_PROGID_ReWireMidiSynth { get; set; }
		public static string STR_PROGID_SFONT { get; set; }
		public static string STR_PROGID_VSTi { get; set; }
		public static string STR_VSTi_FRIENDLY_CLASSNAME { get; set; }
		public static string SZ_AddinCopyright { get; set; }
		public static string SZ_AddinFlags { get; set; }
		public static string SZ_AddinPath { get; set; }
		public static string SZ_AddinVersion { get; set; }
		public static string SZ_Arial { get; set; }
		public static string SZ_EMPTY { get; set; }
		public static object SZ_GenMidi { get; set; }
		public static object SZ_News { get; set; }
		public static string SZ_NONE { get; set; }
		public static string SZ_SheetFont { get; set; }
		public static string SZ_SheetTextFont { get; set; }
		public static string SZ_UPGRADE_TXT { get; set; }
		public static string SZ_VERSIONS3_HTM { get; set; }
		public static short TRP_Same { get; set; }
		public static int VK_DELETE { get; set; }
		public static int VK_DOWN { get; set; }
		public static int VK_INSERT { get; set; }
		public static int VK_LEFT { get; set; }
	}
}
