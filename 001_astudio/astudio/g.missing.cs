using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class g
	{
		public static int CHAN_ViewBank { get; set; }
		public static int CHAN_ViewPerc { get; set; }
		public static int CHAN_ViewSounddev { get; set; }
		public static int MENU_DECOR { get; set; }
		public static int MENU_DYNAMIC { get; set; }
		public static int MENU_EDIT { get; set; }
		public static int MENU_FILE { get; set; }
		public static int MENU_FILE_Import { get; set; }
		public static int MENU_HELP { get; set; }
		public static int MENU_INSERTREST { get; set; }
		public static int MENU_MIDI_NoteAttr { get; set; }
		public static int MENU_Quantize { get; set; }
		public static int MENU_Redo { get; set; }
		public static int MENU_REPETITION { get; set; }
		public static int MENU_RHYTHM_CONTEXT { get; set; }
		public static int MENU_TOOLBAR_CONTEXT { get; set; }
		public static int MENU_TOOLS { get; set; }
		public static int MENU_TRACK { get; set; }
		public static int MENU_TRACK_Add { get; set; }
		public static int MENU_TRACK_Contxt { get; set; }
		public static int MENU_Transpose { get; set; }
		public static int MENU_TRUNCATE { get; set; }
		public static int MENU_Undo { get; set; }
		public static int MENU_VIEW { get; set; }
		public static int MENU_VIEW_PlaybackVols { get; set; }
		public static int MENU_WAVE_CONTEXT { get; set; }
		public static int MENU_WAVE_SearchAudio { get; set; }
		public static int PAGE_AnvilCentral { get; set; }
		public static int PAGE_AsThreadOptions { get; set; }
		public static int PAGE_ChannelVoices { get; set; }
		public static int PAGE_EventLog { get; set; }
		public static int PAGE_ReWire { get; set; }
		public static int PAGE_SOUND_BOARD { get; set; }
		public static int PAGE_StudioViewsGallery { get; set; }
		public static int PAGE_WAVE_TO_GO { get; set; }
		public static int STATE_EditIdle { get; set; }
		public static int STATE_ShuttingDown { get; set; }
		public static int STATE_Uninit { get; set; }
		public static short TRK_StaffPart { get; set; }
		public const int VIEW_AnvilStudio = 1;
		public const int VIEW_AsThreadOptions = 2;
		public const int VIEW_AutomationWin = 3;
		public const int VIEW_Catalog = 4;
		public const int VIEW_ChannelInstrumentList = 5;
		public const int VIEW_ChannelVoices = 6;
		public const int VIEW_Evs = 7;
		public const int VIEW_HistoryWindow = 8;
		public const int VIEW_InstrumentList = 9;
		public const int VIEW_KybdColors = 10;
		public const int VIEW_MidiEventList = 11;
		public const int VIEW_OptInputActivity = 12;
		public const int VIEW_Resized = 13;
		public const int VIEW_ReWire = 14;
		public const int VIEW_Sheetmusic = 15;
		public const int VIEW_SongLyricsEditor = 16;
		public const int VIEW_SOUND_BOARD = 17;
		public const int VIEW_SounddevList = 18;
		public const int VIEW_SourceProp = 19;
		public const int VIEW_SP_LOG_REPORT = 20;
		public const int VIEW_SpLog = 21;
		public const int VIEW_SpMod = 22;
		public const int VIEW_StudioViewsGallery = 23;
		public const int VIEW_TrackAttributes = 24;
		public const int VIEW_UpgradeEdition = 25;
		public const int VIEW_ViewAccessories = 26;
		public const int VIEW_VolumeMixer = 27;
		public const int VIEW_WaveToGo = 28;
	}
}
