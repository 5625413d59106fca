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
		// Viewer of the Compose page, as PageMgr.InstrumentViewerClick numbers it.
		public const int CHAN_ViewBank = 0;			// staff
		public const int CHAN_ViewPerc = 1;			// piano roll
		public const int CHAN_ViewSounddev = 2;		// tablature

		// Menu bars as MDI.DoMenu dispatches them.
		public static readonly int MENU_FILE = (int)MenuBarId.IFile;
		public static readonly int MENU_FILE_Import = (int)MenuBarId.IAudioWaveIn;
		public static readonly int MENU_EDIT = (int)MenuBarId.IEdit;
		public static readonly int MENU_TRACK = (int)MenuBarId.ITrack;
		public static readonly int MENU_TRACK_Add = (int)MenuBarId.ICreateTrack;
		public static readonly int MENU_TRACK_Contxt = (int)MenuBarId.ITrkEvLst;
		public static readonly int MENU_VIEW = (int)MenuBarId.IView;
		public static readonly int MENU_TOOLS = (int)MenuBarId.IPrac;
		public static readonly int MENU_HELP = (int)MenuBarId.IHelp;
		public static readonly int MENU_DECOR = (int)MenuBarId.ITrkCompos;
		public static readonly int MENU_REPETITION = (int)MenuBarId.ITrkCompos2;
		public static readonly int MENU_DYNAMIC = (int)MenuBarId.IMusicHarmany;
		public static readonly int MENU_INSERTREST = (int)MenuBarId.IMusicDrums;
		public static readonly int MENU_MIDI_NoteAttr = (int)MenuBarId.IEditNote;
		public static readonly int MENU_TRUNCATE = (int)MenuBarId.IEditTime;
		public static readonly int MENU_Quantize = (int)MenuBarId.IEditQuantize;
		public static readonly int MENU_Transpose = (int)MenuBarId.IToolTranspose;
		public static readonly int MENU_TOOLBAR_CONTEXT = (int)MenuBarId.IToolPerform;
		public static readonly int MENU_RHYTHM_CONTEXT = (int)MenuBarId.ITrkRoll;
		public static readonly int MENU_WAVE_CONTEXT = (int)MenuBarId.ITrkW;
		public static readonly int MENU_WAVE_SearchAudio = (int)MenuBarId.IAudio;
		// Edit menu positions (DoEditMenu).
		public const int MENU_Undo = 0;
		public const int MENU_Redo = 1;

		// Pages (PageMgr.PAGE_*) that the View menu shows.
		public static int PAGE_ChannelVoices = 1;		// Compose
		public static int PAGE_SOUND_BOARD = 3;			// Performer
		public static int PAGE_AsThreadOptions = 4;		// Metronome
		public static int PAGE_AnvilCentral = 5;		// Latency
		public static int PAGE_WAVE_TO_GO = 6;			// Options
		public static int PAGE_ReWire = 11;				// AudioLab
		public static int PAGE_StudioViewsGallery = 12;	// Comments
		public static int PAGE_EventLog = 13;			// EventList

		// Lifecycle (g.GSTATE_*): a close may still be vetoed while ShuttingDown.
		public const int STATE_Uninit = 0;
		public const int STATE_EditIdle = 1;
		public const int STATE_ShuttingDown = 2;

		public const short TRK_StaffPart = 0;			// TrkUtil.TrackKind: 0 MIDI, 1 samples, 2 wave

		// View menu items: the designer Tag of each item (src/MDI.Designer.cs).
		public const int VIEW_VolumeMixer = 0;
		public const int VIEW_Sheetmusic = 1;			// Mixer Automation (AddinMenu_Click)
		public const int VIEW_MidiEventList = 2;		// separator
		public const int VIEW_ChannelInstrumentList = 3;	// Composer
		public const int VIEW_InstrumentList = 4;		// Piano Roll
		public const int VIEW_SounddevList = 5;			// Tablature
		public const int VIEW_ChannelVoices = 6;		// Audio Editor
		public const int VIEW_TrackAttributes = 7;		// Note Properties
		public const int VIEW_AutomationWin = 8;
		public const int VIEW_HistoryWindow = 9;		// Event List
		public const int VIEW_SongLyricsEditor = 10;
		public const int VIEW_StudioViewsGallery = 11;	// Track Comments
		public const int VIEW_SourceProp = 12;			// separator
		public const int VIEW_Resized = 13;				// Synthesizers (AddinMenu_Click)
		public const int VIEW_AnvilStudio = 14;			// Latency
		public const int VIEW_AsThreadOptions = 15;		// Metronome
		public const int VIEW_KybdColors = 16;
		public const int VIEW_Evs = 17;					// Audio Volume submenu
		public const int VIEW_SpLog = 18;				// Ring tone (SP-MIDI)
		public const int VIEW_SP_LOG_REPORT = 19;
		public const int VIEW_SpMod = 20;				// separator
		public const int VIEW_SOUND_BOARD = 21;			// Performer
		public const int VIEW_ReWire = 22;				// Audio Lab
		public const int VIEW_OptInputActivity = 23;	// separator
		public const int VIEW_ViewAccessories = 24;
		public const int VIEW_UpgradeEdition = 25;
		public const int VIEW_Catalog = 26;
		public const int VIEW_WaveToGo = 27;			// Options
	}
}
