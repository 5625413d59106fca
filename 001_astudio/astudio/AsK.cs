using System;

namespace astudio
{
	// The program's constants: names, registry keys, web addresses, MIDI and device values.
	public static class AsK
	{
		/*---- names (the title is the upgrader's: both use the folder of that name under application data) ----*/
		public const string G_STR_APP_TITLE = asupgr.AsUpgr.G_STR_APP_TITLE;
		public const string G_STR_APP_EXE = "astudio.exe";
		public const string G_STR_APP_KEY_CU = G_STR_APP_TITLE;		// HKCU\software\...
		public const string G_STR_APP_KEY_LM = G_STR_APP_TITLE;		// HKLM\software\...
		public const string G_STR_ADDINS = "Addins";
		public const string G_STR_EMAIL = "support@helpdesk.example";

		/*---- web addresses: all under one base, the ASTUDIO_WWW setting (default on this machine) ----*/
		public static readonly string G_STR_WWW = WwwBase();
		public static readonly string G_STR_WWW_LONG = G_STR_WWW;
		public static readonly string G_STR_WWW_EXE_DOWNLOAD_FOLDER = G_STR_WWW + "download/";
		public static readonly string G_STR_Upgrade3 = G_STR_WWW + "upgrade3.htm";
		public static readonly string G_STR_IndexU = G_STR_WWW + "indexu.htm";
		static string WwwBase()
		{
			string str = Environment.GetEnvironmentVariable("ASTUDIO_WWW");
			if (string.IsNullOrEmpty(str))
				str = "http://127.0.0.1:8000/";
			return str.EndsWith("/") ? str : str + "/";
		}

		/*---- files and registry value names ----*/
		public const string SZ_UPGRADE_TXT = "upgrade.txt";		// as the upgrader reads it
		public const string SZ_VERSIONS3_HTM = "versions3.htm";
		public const string SZ_News = "News";
		public const string SZ_SheetFont = "SheetFont";
		public const string SZ_SheetTextFont = "SheetTextFont";
		public const string SZ_AddinPath = "Path";
		public const string SZ_AddinCopyright = "Copyright";
		public const string SZ_AddinFlags = "Flags";
		public const string SZ_AddinVersion = "Version";
		public const string SZ_Arial = "Arial";
		public const string SZ_EMPTY = "";
		public const string SZ_NONE = "(none)";
		public const string PAGENAME_Copy_Me = "CopyMe";

		/*---- synth classes ----*/
		public const string STR_GENMIDI_FRIENDLY_CLASSNAME = "General MIDI";	// 12 chars: SeqMgr compares Left(name, 12)
		public const string STR_GENMIDI2_FRIENDLY_CLASSNAME = "General MIDI 2";
		public const string STR_PLIB_FRIENDLY_CLASSNAME = "Patch Library";
		public const string STR_VSTi_FRIENDLY_CLASSNAME = "VST Instrument";
		public const string STR_PROGID_GENMIDI = "AStudio.GenMidi";
		public const string STR_PROGID_GENMIDI2 = "AStudio.GenMidi2";
		public const string STR_PROGID_PLIB = "WillowPatchlib.Plib";	// the accessory id SynthPlib saves its libraries with
		public const string STR_PROGID_SFONT = "AStudio.SoundFont";
		public const string STR_PROGID_VSTi = "AStudio.VSTi";
		public const string STR_PROGID_ReWireMidiSynth = "AStudio.ReWireMidiSynth";
		public const string STR_PROGID_ReWireMidiChannel = "AStudio.ReWireMidiChannel";
		public const string G_STR_GENMIDI = "GenMidi";
		public const string SZ_GenMidi = "GenMidi ";		// 8 chars: bank names are compared by Left(name, 8)

		/*---- results and states ----*/
		public const int S_OK = 0;
		public const int HRESULT_S_OK = 0;
		public const int E_NOT_VALID_FOR_THIS_DEVICE = unchecked((int)0x80040301);
		public const int STATE_CONNECTED = 1;		// g.State() while running (GSTATE_Running)
		public const int NA = -1;
		public const int MUSICTIME_IMMEDIATE_momentary = -2;

		/*---- MIDI ----*/
		public const int MOD_12 = 12;		// notes in an octave
		public const int nSYS_CHAN = 16;
		public const int CCH_PROG = 16;
		public const int MAX_BANK = 128;
		public const int MAX_PROG = 128;
		public const int SCALE_LAST_NOTE = 96;
		public const int KYBD_DEFAULT_HIGH_NOTE = 108;	// 88 keys from 21
		public const int TRP_Same = -1;
		public const int PLIB_InitMode_New = 1;
		public const byte MET_FLAGS_SaveInReg = 0x0f;	// Met flag bits 0..3 are user options
		public const int SHOWFIELD_MenuMask = 0x1b000;	// the bits MDI.EnableMenuItems reads

		/*---- devices ----*/
		public const int SFA_ProductStr = 1;
		public const int SFA_SfInfoBankName = 2;
		public const int SFA_MaxBankIndex = 3;
		public const int SFA_SoundMemTotal = 4;
		public const int SFA_SoundMemFree = 5;
		public const int SFA_IntFlags = 6;
		public const int SFLAG_IsSynthSw = 0x1;
		public const int SFLAG_IsMemDyna = 0x2;
		public const int RWP_CLIENT_AVAIL = 1;
		public const int RWP_CLIENT_NAME = 2;

		/*---- times (ms) a VU peak mark stays ----*/
		public const int MSEC_SPIKE_DURATION = 1500;
		public const int MSEC_WAVE_SPIKE_DURATION = 1500;

		/*---- Windows virtual keys ----*/
		public const int VK_LEFT = 0x25;
		public const int VK_DOWN = 0x28;
		public const int VK_INSERT = 0x2D;
		public const int VK_DELETE = 0x2E;
	}
}
