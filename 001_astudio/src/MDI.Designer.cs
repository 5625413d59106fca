using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace astudio
{
	public sealed partial class MDI : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each item's Tag is the index its shared Click handler switches on.
		/// </summary>
		public void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
			this.MainMenu = new System.Windows.Forms.MenuStrip();
				this.FileMenuBar = new System.Windows.Forms.ToolStripMenuItem();
				this.EditMenuBar = new System.Windows.Forms.ToolStripMenuItem();
				this.TrackMenuBar = new System.Windows.Forms.ToolStripMenuItem();
				this.ViewMenuBar = new System.Windows.Forms.ToolStripMenuItem();
			    this.PracticeMenuBar = new System.Windows.Forms.ToolStripMenuItem();
				this.HelpMenuBar = new System.Windows.Forms.ToolStripMenuItem();
				this.BackMenuBar = new System.Windows.Forms.ToolStripMenuItem();
				this.UndoMenuBar = new System.Windows.Forms.ToolStripMenuItem();
				this.RedoMenuBar = new System.Windows.Forms.ToolStripMenuItem();
				// File menu
					this.FileMenu_NewSong = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Open = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_OpenAndPlay = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_OpenPlayList = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Save = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_SaveSongAs = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_sep1 = new System.Windows.Forms.ToolStripSeparator();
					this.FileMenu_ExportMidi0 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_ExportKaraoke = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Merge = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_sep2 = new System.Windows.Forms.ToolStripSeparator();
					this.FileMenu_ExportMixedAudio = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_ExportActiveTrack = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_ImportAudio = new System.Windows.Forms.ToolStripMenuItem();
						this.FileImportEntireMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.FileImportPartMenu = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_ConvertAudioFile = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_sep3 = new System.Windows.Forms.ToolStripSeparator();
					this.FileMenu_Print = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_PrintSeparator = new System.Windows.Forms.ToolStripSeparator();
					this.FileMenu_Repair = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Truncate = new System.Windows.Forms.ToolStripMenuItem();
						this.FileTruncateMenu_0 = new System.Windows.Forms.ToolStripMenuItem();
						this.FileTruncateMenu_1 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_sep5 = new System.Windows.Forms.ToolStripSeparator();
					this.FileMenu_Recent1 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent2 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent3 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent4 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent5 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent6 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent7 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent8 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent9 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_Recent10 = new System.Windows.Forms.ToolStripMenuItem();
					this.FileMenu_sep6 = new System.Windows.Forms.ToolStripSeparator();
					this.FileMenu_Exit = new System.Windows.Forms.ToolStripMenuItem();
				// Edit menu
					this.EditMenu_Undo = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_Redo = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_Cut = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_Copy = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_PasteOver = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_PasteMix = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_PasteInsert = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_PasteSpecial = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_Delete = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_MoveToTrack = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_Silent = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_Reverse = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_Invert = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_sep1 = new System.Windows.Forms.ToolStripSeparator();
					this.EditMenu_AllTracksCopy = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_AllTracksPaste = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_AllTracksDelSel = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_AllTracksInsRests = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_sep2 = new System.Windows.Forms.ToolStripSeparator();
					this.EditMenu_InsertNotation = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_InsertMidiEvent = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_TempoMap = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_ChangeNotes = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_StartEndTimes = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_StretchCompressTime = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_SearchAudio = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_sep4 = new System.Windows.Forms.ToolStripSeparator();
					this.EditMenu_ReplaceWithLoop = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_InsertRiff = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_CopyToRiff = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_RiffProps = new System.Windows.Forms.ToolStripMenuItem();
					this.EditMenu_sep5 = new System.Windows.Forms.ToolStripSeparator();
					this.EditMenu_Prefs = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_SlurAboveNotes = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_SlurBelowNotes = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_Fermata = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_Trill = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_Grace = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_Caesura = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_Text = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_NewLine = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_UpBeat = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_Rep = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_Begin = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_End = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_DoubleBar = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_EndBar = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_DC = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_DS = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_Segno = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_Coda = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_PrimaVolta = new System.Windows.Forms.ToolStripMenuItem();
						this.RepMenu_SecondaVolta = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_Dyn = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_Crescendo = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_Decrescendo = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_Pp = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_P = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_Mp = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_Mf = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_F = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_Ff = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_Pedal = new System.Windows.Forms.ToolStripMenuItem();
						this.DynMenu_RelPedal = new System.Windows.Forms.ToolStripMenuItem();
					this.DecorMenu_Rest = new System.Windows.Forms.ToolStripMenuItem();
						this.InsRestMenu_0 = new System.Windows.Forms.ToolStripMenuItem();
						this.InsRestMenu_1 = new System.Windows.Forms.ToolStripMenuItem();
						this.InsRestMenu_2 = new System.Windows.Forms.ToolStripMenuItem();
						this.InsRestMenu_3 = new System.Windows.Forms.ToolStripMenuItem();
						this.InsRestMenu_4 = new System.Windows.Forms.ToolStripMenuItem();
						this.InsRestMenu_5 = new System.Windows.Forms.ToolStripMenuItem();
						this.InsRestMenu_6 = new System.Windows.Forms.ToolStripMenuItem();
						this.SearchAudioMenu_0 = new System.Windows.Forms.ToolStripMenuItem();
						this.SearchAudioMenu_1 = new System.Windows.Forms.ToolStripMenuItem();
						this.SearchAudioMenu_2 = new System.Windows.Forms.ToolStripMenuItem();
						this.SearchAudioMenu_3 = new System.Windows.Forms.ToolStripMenuItem();
				// Track menu
					this.TrackMenu_Create = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackStaffMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackRhythmStaffMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackRhythmRollMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackMetronomeClickMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackAudioMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackAudioFromImportedWavMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackAudioFromAudioMixMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackAudioFromMidiMixMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackAudioFromMidiMixAndAudioMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.CreateTrackRewireMenu = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_EraseNotes = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_EraseProperties = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_ResetAutomation = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_Delete = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_Clone = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_MoveUp = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_Merge = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_MakeLoop = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_sep5 = new System.Windows.Forms.ToolStripSeparator();
					this.TrackMenu_Quantize = new System.Windows.Forms.ToolStripMenuItem();
						this.QuantizeMenu_Track = new System.Windows.Forms.ToolStripMenuItem();
						this.QuantizeMenu_EntireSong = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_Transpose = new System.Windows.Forms.ToolStripMenuItem();
						this.TransposeMenu_Track = new System.Windows.Forms.ToolStripMenuItem();
						this.TransposeMenu_EntireSong = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_Props = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_Accents = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_AddChordLabels = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_Split = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_SplitKybd = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_SplitIntoMonoTracks = new System.Windows.Forms.ToolStripMenuItem();
					this.TrackMenu_SplitIntoWavFiles = new System.Windows.Forms.ToolStripMenuItem();
				// View menu
					this.ViewMenu_Mixer = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_MixerAutomation = new System.Windows.Forms.ToolStripMenuItem();
	
					this.ViewMenu_sep1 = new System.Windows.Forms.ToolStripSeparator();
					this.ViewMenu_Composer = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_PianoRoll = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_Tablature = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_AudioEditor = new System.Windows.Forms.ToolStripMenuItem();	
					this.ViewMenu_TrackAutomation = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_EventList = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_NoteProperties = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_LyricsEditor = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_Comments = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_sep2 = new System.Windows.Forms.ToolStripSeparator();
					this.ViewMenu_Synthesizers = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_Latency = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_Metronome = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_KybdGuitar = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_AudioVol = new System.Windows.Forms.ToolStripMenuItem();
						this.MenuViewAudioVol_Rec = new System.Windows.Forms.ToolStripMenuItem();
						this.MenuViewAudioVol_Play = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_Ringtone = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_PolyphonicDemand = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_sep3 = new System.Windows.Forms.ToolStripSeparator();
					this.ViewMenu_Performer = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_AudioLab = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_sep4 = new System.Windows.Forms.ToolStripSeparator();
					this.ViewMenu_Accessories = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_DalleRixUpgrade = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_Catalog = new System.Windows.Forms.ToolStripMenuItem();
					this.ViewMenu_Options = new System.Windows.Forms.ToolStripMenuItem();	
				// Practice menu
					this.PracticeMenu_Notes = new System.Windows.Forms.ToolStripMenuItem();
					this.PracticeMenu_Chords = new System.Windows.Forms.ToolStripMenuItem();
						this.PracChordMenu_0 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracChordMenu_1 = new System.Windows.Forms.ToolStripMenuItem();
					this.PracticeMenu_Scales = new System.Windows.Forms.ToolStripMenuItem();
						this.PracScalesMenu_0 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracScalesMaj1HandMenu = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_0 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_1 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_2 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_3 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_4 = new System.Windows.Forms.ToolStripMenuItem();							
							this.PracScales1Menu_5 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_6 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_7 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_8 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_9 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_10 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales1Menu_11 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracScalesMaj2HandMenu = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_12 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_13 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_14 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_15 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_16 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_17 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_18 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_19 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_20 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_21 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_22 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales2Menu_23 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracScalesMenu_3 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracScalesMinor1HandMenu = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_24 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_25 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_26 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_27 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_28 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_29 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_30 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_31 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_32 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_33 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_34 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales3Menu_35 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracScalesMinor2HandMenu = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_36 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_37 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_38 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_39 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_40 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_41 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_42 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_43 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_44 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_45 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_46 = new System.Windows.Forms.ToolStripMenuItem();
							this.PracScales4Menu_47 = new System.Windows.Forms.ToolStripMenuItem();	
					this.PracTimingMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.PracTimingMenu_0 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracTimingMenu_1 = new System.Windows.Forms.ToolStripMenuItem();
					this.PracEarMenu = new System.Windows.Forms.ToolStripMenuItem();
						this.PracEarMenu_0 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracEarMenu_1 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracEarMenu_2 = new System.Windows.Forms.ToolStripMenuItem();
						this.PracEarMenu_3 = new System.Windows.Forms.ToolStripMenuItem();
					this.PracticeMenu_CopyMe = new System.Windows.Forms.ToolStripMenuItem();
					this.PracticeMenu_Catalog = new System.Windows.Forms.ToolStripMenuItem();
				// Help menu
					this.HelpMenu_Search = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_GettingStarted = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_UsersGuide = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_HowDoI = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_CommonProblems = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_Terminology = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_Connections = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_sep1 = new System.Windows.Forms.ToolStripSeparator();
					this.HelpMenu_Links = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_Upgrade = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_Catalog = new System.Windows.Forms.ToolStripMenuItem();
					this.HelpMenu_sep2 = new System.Windows.Forms.ToolStripSeparator();
					this.HelpMenu_About = new System.Windows.Forms.ToolStripMenuItem();
			// Note attributes context menu
			this.mnuNoteAttrBar = new System.Windows.Forms.ContextMenuStrip();
					this.mnuNoteAttr_Properties = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Lengthen = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Shorten = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_sep1 = new System.Windows.Forms.ToolStripSeparator();
					this.mnuNoteAttr_TieToNext = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_BeamToNext = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Staccato = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Lyrics = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_ShiftLyricsLeft = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_ShiftLyricsRight = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_ChordLabel = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_ArpeggiatedChord = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_MidiEffects = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_ShowNotesDuration = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Transpose = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Reverse = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Invert = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_ChangeOrDelAllOfThisNote = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_MoveNoteToOtherClef = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_MoveNoteAndHigherToNewTrack = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_MoveToTrack = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_PlaySelectionInALoop = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_sep2 = new System.Windows.Forms.ToolStripSeparator();
					this.mnuNoteAttr_SplitInto2Notes = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_JoinWithPrevNote = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_JoinWithNextNote = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_StretchToStartOfMeasure = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_CompressToStartOfMeasure = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_sep3 = new System.Windows.Forms.ToolStripSeparator();
					this.mnuNoteAttr_SelectAllTreble = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_SelectAllBass = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Undo = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Redo = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Delete = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Cut = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Copy = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuNoteAttr_Paste = new System.Windows.Forms.ToolStripMenuItem();
			// Tool context menu
			this.mnuContextPtoolBar = new System.Windows.Forms.ContextMenuStrip();
					this.mnuToolContext_Properties = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuToolContext_RemoveTool = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuToolContext_RemoveLink = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuContext_sep1 = new System.Windows.Forms.ToolStripSeparator();
					this.mnuToolContext_Cancel = new System.Windows.Forms.ToolStripMenuItem();
			// Track list context menu
			this.mnuTrkListContextBar = new System.Windows.Forms.ContextMenuStrip();
					this.mnuTrkListContext_Mute = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuTrkListContext_Solo = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuTrkListContext_MoveUp = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuTrkListContext_Rename = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuTrkListContext_Clone = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuTrkListContext_EraseNotes = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuTrkListContext_ResetAutomation = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuTrkListContext_PanVolAllTracks = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuTrkListContext_Delete = new System.Windows.Forms.ToolStripMenuItem();
			// Rhythm context menu
			this.mnuRhythmContextBar = new System.Windows.Forms.ContextMenuStrip();
					this.mnuRhythmContext_EditWithLoopEditor = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_EditWithStaffEditor = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_RenameLoop = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_HideLoop = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_DeleteLoop = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_HideInst = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_ChangeOrDelAllOfThisNote = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_DelAllOfThisNote = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_AddSounds = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_AddAllUsedInsts = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_MoveNotesToNewLoop = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_EditThisSample = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_AssignSoundToKey = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_PlayLoopOnce = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuRhythmContext_PlayLoopRepeatedly = new System.Windows.Forms.ToolStripMenuItem();
			// Percussion map context menu
			this.mnuPercMapContextBar = new System.Windows.Forms.ContextMenuStrip();
					this.mnuPercMapContext_Properties = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuPercMapContext_Delete = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuPercMapContext_sep1 = new System.Windows.Forms.ToolStripSeparator();
					this.mnuPercMapContext_Add = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuPercMapContext_Copy = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuPercMapContext_Paste = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuPercMapContext_ChangeNotes = new System.Windows.Forms.ToolStripMenuItem();
			// Wave context menu
			this.mnuWavContextBar = new System.Windows.Forms.ContextMenuStrip();
					this.mnuWavContext_Delete = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuWavContext_Cut = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuWavContext_Copy = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuWavContext_PasteOver = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuWavContext_PasteMix = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuWavContext_PasteInsert = new System.Windows.Forms.ToolStripMenuItem();
					this.mnuWavContext_SetPunchInLimits = new System.Windows.Forms.ToolStripMenuItem();
			this.SuspendLayout();
		// Main menu bar
			this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
					this.FileMenuBar,this.EditMenuBar,this.TrackMenuBar,this.ViewMenuBar,this.PracticeMenuBar,
					this.HelpMenuBar,this.BackMenuBar,this.UndoMenuBar,this.RedoMenuBar});
			this.MainMenu.Dock = System.Windows.Forms.DockStyle.Top;
		// Top bar buttons
			this.BackMenuBar.Tag = 6;
			this.BackMenuBar.Text = "&Back";
			this.BackMenuBar.ToolTipText="Return to previous screen";
			this.BackMenuBar.Click += new System.EventHandler(this.BackMenuBar_Click);
			this.BackMenuBar.AutoSize = false;
			this.BackMenuBar.Size = new System.Drawing.Size(25,15);
			this.BackMenuBar.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.BackMenuBar.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.UndoMenuBar.Tag = 7;
			this.UndoMenuBar.Text = "&Undo";
			this.UndoMenuBar.ToolTipText="Undo last action";
			this.UndoMenuBar.Click += new System.EventHandler(this.UndoMenuBar_Click);
			this.UndoMenuBar.AutoSize = false;
			this.UndoMenuBar.Size = new System.Drawing.Size(15,15);
			this.UndoMenuBar.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.UndoMenuBar.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.RedoMenuBar.Tag = 8;
			this.RedoMenuBar.Text = "&Redo";
			this.RedoMenuBar.ToolTipText="Redo last action";
			this.RedoMenuBar.Click += new System.EventHandler(this.RedoMenuBar_Click);
			this.RedoMenuBar.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.RedoMenuBar.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.RedoMenuBar.AutoSize = false;
			this.RedoMenuBar.Size = new System.Drawing.Size(15,15);
		// File menu >>
			this.FileMenuBar.Tag = 0;
			this.FileMenuBar.Text = "&File";
			this.FileMenuBar.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
					this.FileMenu_NewSong,this.FileMenu_Open,this.FileMenu_OpenAndPlay,this.FileMenu_OpenPlayList,
					this.FileMenu_Save,this.FileMenu_SaveSongAs,this.FileMenu_sep1,this.FileMenu_ExportMidi0,
					this.FileMenu_ExportKaraoke,this.FileMenu_Merge,this.FileMenu_sep2,
					this.FileMenu_ExportMixedAudio, this.FileMenu_ExportActiveTrack,this.FileMenu_ImportAudio, this.FileMenu_ConvertAudioFile,
					this.FileMenu_sep3,this.FileMenu_Print, this.FileMenu_PrintSeparator,this.FileMenu_Repair,
					this.FileMenu_Truncate,this.FileMenu_sep5,
					this.FileMenu_Recent1,this.FileMenu_Recent2,this.FileMenu_Recent3,this.FileMenu_Recent4,this.FileMenu_Recent5,
					this.FileMenu_Recent6,this.FileMenu_Recent7,this.FileMenu_Recent8,this.FileMenu_Recent9,this.FileMenu_Recent10,
					this.FileMenu_sep6,this.FileMenu_Exit});
			
			this.FileMenu_NewSong.Tag = 0;
			this.FileMenu_NewSong.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_Open.Tag = 1;
			this.FileMenu_Open.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_OpenAndPlay.Tag = 2;
			this.FileMenu_OpenAndPlay.Text = "Open and Play...";
			this.FileMenu_OpenAndPlay.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_OpenPlayList.Tag = 3;
			this.FileMenu_OpenPlayList.Text = "Open Play List...";
			this.FileMenu_OpenPlayList.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_Save.Tag = 4;
			this.FileMenu_Save.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_SaveSongAs.Tag = 5;
			this.FileMenu_SaveSongAs.Click += new System.EventHandler(this.FileMenu_Click);
		
			this.FileMenu_sep1.Tag = 6;
			this.FileMenu_ExportMidi0.Tag = 7;
			this.FileMenu_ExportMidi0.Text = "Export MIDI-Format 0 file...";
			this.FileMenu_ExportMidi0.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_ExportKaraoke.Tag = 8;
			this.FileMenu_ExportKaraoke.Text = "Export &Karaoke file...";
			this.FileMenu_ExportKaraoke.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_Merge.Tag = 9;
			this.FileMenu_Merge.Text = "&Merge Song...";
			this.FileMenu_Merge.Click += new System.EventHandler(this.FileMenu_Click);

			this.FileMenu_sep2.Tag = 10;
			
			this.FileMenu_ExportMixedAudio.Tag = 11;
			this.FileMenu_ExportMixedAudio.Text = "&Export Mixed Audio...";
			this.FileMenu_ExportMixedAudio.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_ExportActiveTrack.Tag = 12;
			this.FileMenu_ExportActiveTrack.Text = "Export Active Track as audio file...";
			this.FileMenu_ExportActiveTrack.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_ImportAudio.Tag = 13;
			this.FileMenu_ImportAudio.Text = "&Import Audio to Active Track from...";
			this.FileMenu_ImportAudio.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.FileImportEntireMenu,this.FileImportPartMenu});
			this.FileImportEntireMenu.Tag = 0;
			this.FileImportEntireMenu.Text = "Import entire &file...";
			this.FileImportEntireMenu.Click += new System.EventHandler(this.FileImportMenu_Click);
			
			this.FileImportPartMenu.Tag = 1;
			this.FileImportPartMenu.Text = "Import &part of file...";
			this.FileImportPartMenu.Click += new System.EventHandler(this.FileImportMenu_Click);
			
			this.FileMenu_ConvertAudioFile.Tag = 14;
			this.FileMenu_ConvertAudioFile.Text = "Convert Format of an Audio File...";
			this.FileMenu_ConvertAudioFile.Click += new System.EventHandler(this.FileMenu_Click);
			
			this.FileMenu_sep3.Tag = 15;
			this.FileMenu_Print.Tag = 16;
			this.FileMenu_Print.Text = "&Print...";
			this.FileMenu_Print.Click += new System.EventHandler(this.AddinMenu_Click);
			this.FileMenu_PrintSeparator.Tag = 17;

			this.FileMenu_Repair.Tag = 18;
			this.FileMenu_Repair.Text = "Repair Song...";
			this.FileMenu_Repair.Click += new System.EventHandler(this.FileMenu_Click);	
			
			this.FileMenu_Truncate.Tag = 19;
			this.FileMenu_Truncate.Text = "&Truncate Song";
			this.FileMenu_Truncate.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.FileTruncateMenu_0,this.FileTruncateMenu_1});
			this.FileTruncateMenu_0.Tag = 0;
			this.FileTruncateMenu_0.Text = "Delete from &Start to current position";
			this.FileTruncateMenu_0.Click += new System.EventHandler(this.FileTruncateMenu_Click);
			this.FileTruncateMenu_1.Tag = 1;
			this.FileTruncateMenu_1.Text = "Delete from current position to &End";
			this.FileTruncateMenu_1.Click += new System.EventHandler(this.FileTruncateMenu_Click);
		
			this.FileMenu_sep5.Tag = 20;
			this.FileMenu_sep6.Tag = 31;
			
			this.FileMenu_Exit.Tag = 32;
			this.FileMenu_Exit.Text = "E&xit";
			this.FileMenu_Exit.Click += new System.EventHandler(this.FileMenu_Click);	
		// << File menu
		// Edit menu >>
			this.EditMenuBar.Tag = 1;
			this.EditMenuBar.Text = "&Edit";
			
			this.EditMenuBar.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
				this.EditMenu_Undo,this.EditMenu_Redo,this.EditMenu_Cut,this.EditMenu_Copy,this.EditMenu_PasteOver,
				this.EditMenu_PasteMix,this.EditMenu_PasteInsert,this.EditMenu_PasteSpecial,this.EditMenu_Delete,
				this.EditMenu_MoveToTrack,this.EditMenu_Silent,this.EditMenu_Reverse,this.EditMenu_Invert,
				this.EditMenu_SelectAll,this.EditMenu_sep1,this.EditMenu_AllTracksCopy,this.EditMenu_AllTracksPaste,
				this.EditMenu_AllTracksDelSel,this.EditMenu_AllTracksInsRests,this.EditMenu_sep2,
				this.EditMenu_InsertNotation,this.EditMenu_InsertMidiEvent,this.EditMenu_TempoMap,this.EditMenu_ChangeNotes,
				this.EditMenu_StartEndTimes, this.EditMenu_StretchCompressTime, this.EditMenu_SearchAudio, this.EditMenu_sep4,
				this.EditMenu_ReplaceWithLoop, this.EditMenu_InsertRiff, this.EditMenu_CopyToRiff, this.EditMenu_RiffProps,
				this.EditMenu_sep5,
				this.EditMenu_Prefs});						

			this.EditMenu_Undo.Tag = 0;
			this.EditMenu_Undo.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z;
			this.EditMenu_Undo.Text = "&Undo";
			this.EditMenu_Undo.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_Redo.Tag = 1;
			this.EditMenu_Redo.Text = "&Redo";
			this.EditMenu_Redo.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_Cut.Tag = 2;
			this.EditMenu_Cut.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X;
			this.EditMenu_Cut.Text = "Cu&t";
			this.EditMenu_Cut.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_Copy.Tag = 3;
			this.EditMenu_Copy.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
			this.EditMenu_Copy.Text = "&Copy";
			this.EditMenu_Copy.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_PasteOver.Tag = 4;
			this.EditMenu_PasteOver.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V;
			this.EditMenu_PasteOver.Text = "&Paste Over";
			this.EditMenu_PasteOver.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_PasteMix.Tag = 5;
			this.EditMenu_PasteMix.Text = "Paste &Mix";
			this.EditMenu_PasteMix.Click += new System.EventHandler(this.EditMenu_Click);
		
			this.EditMenu_PasteInsert.Tag = 6;
			this.EditMenu_PasteInsert.ShortcutKeys = System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Insert;
			this.EditMenu_PasteInsert.Text = "Paste &Insert";
			this.EditMenu_PasteInsert.Click += new System.EventHandler(this.EditMenu_Click);
		
			this.EditMenu_PasteSpecial.Tag = 7;
			this.EditMenu_PasteSpecial.Text = "Paste Special...";
			this.EditMenu_PasteSpecial.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_Delete.Tag = 8;
			this.EditMenu_Delete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			this.EditMenu_Delete.Text = "&Delete Selection";
			this.EditMenu_Delete.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_MoveToTrack.Tag = 9;
			this.EditMenu_MoveToTrack.Text = "Move Selection to another track...";
			this.EditMenu_MoveToTrack.Click += new System.EventHandler(this.EditMenu_Click);	
			
			this.EditMenu_Silent.Tag = 10;
			this.EditMenu_Silent.Text = "Make Selection &Silent";
			this.EditMenu_Silent.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_Reverse.Tag = 11;
			this.EditMenu_Reverse.Text = "Reverse Selection";
			this.EditMenu_Reverse.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_Invert.Tag = 12;
			this.EditMenu_Invert.Text = "Invert Selection...";
			this.EditMenu_Invert.Click += new System.EventHandler(this.EditMenu_Click);
		
			this.EditMenu_SelectAll.Tag = 13;
			this.EditMenu_SelectAll.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A;
			this.EditMenu_SelectAll.Text = "Select A&ll";
			this.EditMenu_SelectAll.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_sep1.Tag = 14;
			this.EditMenu_AllTracksCopy.Tag = 15;
			this.EditMenu_AllTracksCopy.Text = "Copy Selection from All Tracks";
			this.EditMenu_AllTracksCopy.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_AllTracksPaste.Tag = 16;
			this.EditMenu_AllTracksPaste.Text = "Paste to All Tracks...";
			this.EditMenu_AllTracksPaste.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_AllTracksDelSel.Tag = 17;
			this.EditMenu_AllTracksDelSel.Text = "Delete Selection from All Tracks...";
			this.EditMenu_AllTracksDelSel.Click += new System.EventHandler(this.EditMenu_Click);
		
			this.EditMenu_AllTracksInsRests.Tag = 18;
			this.EditMenu_AllTracksInsRests.Text = "Insert Rests into All Tracks...";
			this.EditMenu_AllTracksInsRests.Click += new System.EventHandler(this.EditMenu_Click);
		
			this.EditMenu_sep2.Tag = 19;
			
			this.EditMenu_InsertNotation.Tag = 20;
			this.EditMenu_InsertNotation.Text = "Insert &Notation";
			this.EditMenu_InsertNotation.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.DecorMenu_SlurAboveNotes,this.DecorMenu_SlurBelowNotes,this.DecorMenu_Fermata,this.DecorMenu_Trill,
					this.DecorMenu_Grace,this.DecorMenu_Caesura,this.DecorMenu_Text,this.DecorMenu_NewLine,
					this.DecorMenu_UpBeat,this.DecorMenu_Rep,this.DecorMenu_Dyn,this.DecorMenu_Rest});
			
			this.EditMenu_InsertMidiEvent.Tag = 21;
			this.EditMenu_InsertMidiEvent.Text = "Insert MIDI Event...";
			this.EditMenu_InsertMidiEvent.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_TempoMap.Tag = 22;
			this.EditMenu_TempoMap.Text = "Tempo Map, e.g. to sync MIDI to an audio source...";
			this.EditMenu_TempoMap.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_ChangeNotes.Tag = 23;
			this.EditMenu_ChangeNotes.Text = "Change Notes...";
			this.EditMenu_ChangeNotes.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_StartEndTimes.Tag = 24;
			this.EditMenu_StartEndTimes.Text = "Set Record+Play Start+End Times...";
			this.EditMenu_StartEndTimes.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_StretchCompressTime.Tag = 25;
			this.EditMenu_StretchCompressTime.Text = "Stretch / Compress time...";
			this.EditMenu_StretchCompressTime.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_SearchAudio.Tag = 26;
			this.EditMenu_SearchAudio.Text = "Search Aud&io For";
			this.EditMenu_SearchAudio.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.SearchAudioMenu_0,this.SearchAudioMenu_1,this.SearchAudioMenu_2,this.SearchAudioMenu_3});		
			this.SearchAudioMenu_0.Tag = 0;
			this.SearchAudioMenu_0.Text = "&Previous Distortion";
			this.SearchAudioMenu_0.Click += new System.EventHandler(this.SearchAudioMenu_Click);
			this.SearchAudioMenu_1.Tag = 1;
			this.SearchAudioMenu_1.Text = "Next &Distortion";
			this.SearchAudioMenu_1.Click += new System.EventHandler(this.SearchAudioMenu_Click);
			this.SearchAudioMenu_2.Tag = 2;
			this.SearchAudioMenu_2.Text = "Pre&vious Silence";
			this.SearchAudioMenu_2.Click += new System.EventHandler(this.SearchAudioMenu_Click);
			this.SearchAudioMenu_3.Tag = 3;
			this.SearchAudioMenu_3.Text = "Next &Silence";
			this.SearchAudioMenu_3.Click += new System.EventHandler(this.SearchAudioMenu_Click);
		
			this.EditMenu_sep4.Tag = 27;
			
			this.EditMenu_ReplaceWithLoop.Tag = 28;
			this.EditMenu_ReplaceWithLoop.Text = "Repeat selected notes in a Loop...";
			this.EditMenu_ReplaceWithLoop.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_InsertRiff.Tag = 29;
			this.EditMenu_InsertRiff.Text = "Insert &Riff...";
			this.EditMenu_InsertRiff.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_CopyToRiff.Tag = 30;
			this.EditMenu_CopyToRiff.Text = "Copy selected notes to Riff...";
			this.EditMenu_CopyToRiff.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_RiffProps.Tag = 31;
			this.EditMenu_RiffProps.Text = "Riff Properties...";
			this.EditMenu_RiffProps.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.EditMenu_sep5.Tag = 32;
			
			this.EditMenu_Prefs.Tag = 33;
			this.EditMenu_Prefs.Text = "Preferences...";
			this.EditMenu_Prefs.Click += new System.EventHandler(this.EditMenu_Click);
			
			this.DecorMenu_SlurAboveNotes.Tag = 0;
			this.DecorMenu_SlurAboveNotes.Text = "&Slur (above notes)";
			this.DecorMenu_SlurAboveNotes.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_SlurBelowNotes.Tag = 1;
			this.DecorMenu_SlurBelowNotes.Text = "Slur (belo&w notes)";
			this.DecorMenu_SlurBelowNotes.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_Fermata.Tag = 2;
			this.DecorMenu_Fermata.Text = "&Fermata";
			this.DecorMenu_Fermata.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_Trill.Tag = 3;
			this.DecorMenu_Trill.Text = "&Trill";
			this.DecorMenu_Trill.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_Grace.Tag = 4;
			this.DecorMenu_Grace.Text = "Grace note";
			this.DecorMenu_Grace.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_Caesura.Tag = 5;
			this.DecorMenu_Caesura.Text = "Caesura";
			this.DecorMenu_Caesura.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_Text.Tag = 6;
			this.DecorMenu_Text.Text = "Te&xt...";
			this.DecorMenu_Text.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_NewLine.Tag = 7;
			this.DecorMenu_NewLine.Text = "New Line";
			this.DecorMenu_NewLine.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_UpBeat.Tag = 8;
			this.DecorMenu_UpBeat.Text = "&Up Beat";
			this.DecorMenu_UpBeat.Click += new System.EventHandler(this.DecorMenu_Click);
			
			this.DecorMenu_Rep.Tag = 9;
			this.DecorMenu_Rep.Text = "Re&peat";
			this.DecorMenu_Rep.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.RepMenu_Begin,this.RepMenu_End,this.RepMenu_DoubleBar,this.RepMenu_EndBar,this.RepMenu_DC,
					this.RepMenu_DS,this.RepMenu_Segno,this.RepMenu_Coda,this.RepMenu_PrimaVolta,this.RepMenu_SecondaVolta});
			this.RepMenu_Begin.Tag = 0;
			this.RepMenu_Begin.Text = "Begin repeat";
			this.RepMenu_Begin.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_End.Tag = 1;
			this.RepMenu_End.Text = "End repeat";
			this.RepMenu_End.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_DoubleBar.Tag = 2;
			this.RepMenu_DoubleBar.Text = "Double &Bar";
			this.RepMenu_DoubleBar.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_EndBar.Tag = 3;
			this.RepMenu_EndBar.Text = "Double &End Bar";
			this.RepMenu_EndBar.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_DC.Tag = 4;
			this.RepMenu_DC.Text = "D.C.";
			this.RepMenu_DC.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_DS.Tag = 5;
			this.RepMenu_DS.Text = "D.S.";
			this.RepMenu_DS.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_Segno.Tag = 6;
			this.RepMenu_Segno.Text = "Segno";
			this.RepMenu_Segno.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_Coda.Tag = 7;
			this.RepMenu_Coda.Text = "Coda";
			this.RepMenu_Coda.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_PrimaVolta.Tag = 8;
			this.RepMenu_PrimaVolta.Text = "Prima Volta";
			this.RepMenu_PrimaVolta.Click += new System.EventHandler(this.RepMenu_Click);
			this.RepMenu_SecondaVolta.Tag = 9;
			this.RepMenu_SecondaVolta.Text = "Seconda Volta";
			this.RepMenu_SecondaVolta.Click += new System.EventHandler(this.RepMenu_Click);
			
			this.DecorMenu_Dyn.Tag = 10;
			this.DecorMenu_Dyn.Text = "&Dynamics";
			this.DecorMenu_Dyn.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.DynMenu_Crescendo,this.DynMenu_Decrescendo,this.DynMenu_Pp,this.DynMenu_P,this.DynMenu_Mp,
					this.DynMenu_Mf,this.DynMenu_F,this.DynMenu_Ff,this.DynMenu_Pedal,this.DynMenu_RelPedal});
			this.DynMenu_Crescendo.Tag = 0;
			this.DynMenu_Crescendo.Text = "&Crescendo";
			this.DynMenu_Crescendo.Click += new System.EventHandler(this.DynMenu_Click);
			this.DynMenu_Decrescendo.Tag = 1;
			this.DynMenu_Decrescendo.Text = "Decrescend&o";
			this.DynMenu_Decrescendo.Click += new System.EventHandler(this.DynMenu_Click);
			this.DynMenu_Pp.Tag = 2;
			this.DynMenu_Pp.Text = "pp";
			this.DynMenu_Pp.Click += new System.EventHandler(this.DynMenu_Click);
			this.DynMenu_P.Tag = 3;
			this.DynMenu_P.Text = "p";
			this.DynMenu_P.Click += new System.EventHandler(this.DynMenu_Click);
			this.DynMenu_Mp.Tag = 4;
			this.DynMenu_Mp.Text = "mp";
			this.DynMenu_Mp.Click += new System.EventHandler(this.DynMenu_Click);		
			this.DynMenu_Mf.Tag = 5;
			this.DynMenu_Mf.Text = "mf";
			this.DynMenu_Mf.Click += new System.EventHandler(this.DynMenu_Click);					
			this.DynMenu_F.Tag = 6;
			this.DynMenu_F.Text = "f";
			this.DynMenu_F.Click += new System.EventHandler(this.DynMenu_Click);		
			this.DynMenu_Ff.Tag = 7;
			this.DynMenu_Ff.Text = "ff";
			this.DynMenu_Ff.Click += new System.EventHandler(this.DynMenu_Click);		
			this.DynMenu_Pedal.Tag = 8;
			this.DynMenu_Pedal.Text = "Pedal";
			this.DynMenu_Pedal.Click += new System.EventHandler(this.DynMenu_Click);		
			this.DynMenu_RelPedal.Tag = 9;
			this.DynMenu_RelPedal.Text = "Release Pedal";
			this.DynMenu_RelPedal.Click += new System.EventHandler(this.DynMenu_Click);
			
			this.DecorMenu_Rest.Tag = 11;
			this.DecorMenu_Rest.Text = "&Rest";
			this.DecorMenu_Rest.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.InsRestMenu_0,this.InsRestMenu_1,this.InsRestMenu_2,this.InsRestMenu_3,this.InsRestMenu_4,
					this.InsRestMenu_5,this.InsRestMenu_6});
			this.InsRestMenu_0.Tag = 0;
			this.InsRestMenu_0.Text = "Whole";
			this.InsRestMenu_0.Click += new System.EventHandler(this.InsRestMenu_Click);
			this.InsRestMenu_1.Tag = 1;
			this.InsRestMenu_1.Text = "Half";
			this.InsRestMenu_1.Click += new System.EventHandler(this.InsRestMenu_Click);
			this.InsRestMenu_2.Tag = 2;
			this.InsRestMenu_2.Text = "Quarter";
			this.InsRestMenu_2.Click += new System.EventHandler(this.InsRestMenu_Click);
			this.InsRestMenu_3.Tag = 3;
			this.InsRestMenu_3.Text = "8th";
			this.InsRestMenu_3.Click += new System.EventHandler(this.InsRestMenu_Click);
			this.InsRestMenu_4.Tag = 4;
			this.InsRestMenu_4.Text = "16th";
			this.InsRestMenu_4.Click += new System.EventHandler(this.InsRestMenu_Click);
			this.InsRestMenu_5.Tag = 5;
			this.InsRestMenu_5.Text = "32nd";
			this.InsRestMenu_5.Click += new System.EventHandler(this.InsRestMenu_Click);
			this.InsRestMenu_6.Tag = 6;
			this.InsRestMenu_6.Text = "dot";
			this.InsRestMenu_6.Click += new System.EventHandler(this.InsRestMenu_Click);

		// << Edit menu
		// Track menu >>
			this.TrackMenuBar.Tag = 2;
			this.TrackMenuBar.Text = "&Track";
			this.TrackMenuBar.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
				this.TrackMenu_Create,this.TrackMenu_EraseNotes,this.TrackMenu_EraseProperties,
				this.TrackMenu_ResetAutomation,this.TrackMenu_Delete,this.TrackMenu_Clone,this.TrackMenu_MoveUp, 
				this.TrackMenu_Merge,this.TrackMenu_MakeLoop,this.TrackMenu_sep5,
				this.TrackMenu_Quantize, this.TrackMenu_Transpose, this.TrackMenu_Props,
				this.TrackMenu_Accents,this.TrackMenu_AddChordLabels, this.TrackMenu_Split,this.TrackMenu_SplitKybd,
				this.TrackMenu_SplitIntoMonoTracks, this.TrackMenu_SplitIntoWavFiles});
			
			this.TrackMenu_Create.Tag = 0;
			this.TrackMenu_Create.Text = "&Create";
			this.TrackMenu_Create.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.CreateTrackStaffMenu,this.CreateTrackRhythmStaffMenu,this.CreateTrackRhythmRollMenu,this.CreateTrackMetronomeClickMenu,
					this.CreateTrackAudioMenu, this.CreateTrackAudioFromImportedWavMenu,this.CreateTrackAudioFromAudioMixMenu,
					this.CreateTrackAudioFromMidiMixMenu, this.CreateTrackAudioFromMidiMixAndAudioMenu,
					this.CreateTrackRewireMenu});
			this.CreateTrackStaffMenu.Tag = 0;
			this.CreateTrackStaffMenu.Text = "&Instrument Track";
			this.CreateTrackStaffMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
			
			this.CreateTrackRhythmStaffMenu.Tag = 1;
			this.CreateTrackRhythmStaffMenu.Text = "&Rhythm Track (Staff editor)";
			this.CreateTrackRhythmStaffMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
			
			this.CreateTrackRhythmRollMenu.Tag = 2;
			this.CreateTrackRhythmRollMenu.Text = "&Rhythm Track (Grid/Loop editor)";
			this.CreateTrackRhythmRollMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
			
			this.CreateTrackMetronomeClickMenu.Tag = 3;
			this.CreateTrackMetronomeClickMenu.Text = "Metronome &Click Track...";
			this.CreateTrackMetronomeClickMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
			
			this.CreateTrackAudioMenu.Tag = 4;
			this.CreateTrackAudioMenu.Text = "&Audio Track";
			this.CreateTrackAudioMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);

			this.CreateTrackAudioFromImportedWavMenu.Tag = 5;
			this.CreateTrackAudioFromImportedWavMenu.Text = "Audio track by Importing a .&WAV file";
			this.CreateTrackAudioFromImportedWavMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
			
			this.CreateTrackAudioFromAudioMixMenu.Tag = 6;
			this.CreateTrackAudioFromAudioMixMenu.Text = "Audio track by &Mixing enabled Audio tracks";
			this.CreateTrackAudioFromAudioMixMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
			
			this.CreateTrackAudioFromMidiMixMenu.Tag = 7;
			this.CreateTrackAudioFromMidiMixMenu.Text = "Audio track by Mixing enabled MI&DI tracks";
			this.CreateTrackAudioFromMidiMixMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
			
			this.CreateTrackAudioFromMidiMixAndAudioMenu.Tag = 8;
			this.CreateTrackAudioFromMidiMixAndAudioMenu.Text = "Audio track by Mixing enabled MIDI and Audio tracks";
			this.CreateTrackAudioFromMidiMixAndAudioMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
			
			this.CreateTrackRewireMenu.Tag = 9;
			this.CreateTrackRewireMenu.Text = "Re&Wire Track";
			this.CreateTrackRewireMenu.Click += new System.EventHandler(this.CreateTrackMenu_Click);
					
			this.TrackMenu_EraseNotes.Tag = 1;
			this.TrackMenu_EraseNotes.Text = "&Erase";
			this.TrackMenu_EraseNotes.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_EraseProperties.Tag = 2;
			this.TrackMenu_EraseProperties.Text = "E&rase Notes and Properties";
			this.TrackMenu_EraseProperties.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_ResetAutomation.Tag = 3;
			this.TrackMenu_ResetAutomation.Text = "Reset Track's Automation";
			this.TrackMenu_ResetAutomation.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_Delete.Tag = 4;
			this.TrackMenu_Delete.Text = "&Delete";
			this.TrackMenu_Delete.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_Clone.Tag = 5;
			this.TrackMenu_Clone.Text = "C&lone";
			this.TrackMenu_Clone.Click += new System.EventHandler(this.TrackMenu_Click);

			this.TrackMenu_MoveUp.Tag = 6;
			this.TrackMenu_MoveUp.Text = "Move track up in list";
			this.TrackMenu_MoveUp.Click += new System.EventHandler(this.TrackMenu_Click);

			this.TrackMenu_Merge.Tag = 7;
			this.TrackMenu_Merge.Text = "&Merge...";
			this.TrackMenu_Merge.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_MakeLoop.Tag = 8;
			this.TrackMenu_MakeLoop.Text = "&Loop this track...";
			this.TrackMenu_MakeLoop.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_sep5.Tag = 9;

			this.TrackMenu_Quantize.Tag = 10;
			this.TrackMenu_Quantize.Text = "&Align notes with measures (quantize)";
			this.TrackMenu_Quantize.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.QuantizeMenu_Track,this.QuantizeMenu_EntireSong});
			this.QuantizeMenu_Track.Tag = 0;
			this.QuantizeMenu_Track.Text = "&Track...";
			this.QuantizeMenu_Track.Click += new System.EventHandler(this.QuantizeMenu_Click);
			this.QuantizeMenu_EntireSong.Tag = 1;
			this.QuantizeMenu_EntireSong.Text = "All Tracks in &Song...";
			this.QuantizeMenu_EntireSong.Click += new System.EventHandler(this.QuantizeMenu_Click);
			
			this.TrackMenu_Transpose.Tag = 11;
			this.TrackMenu_Transpose.Text = "Trans&pose";
			this.TrackMenu_Transpose.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.TransposeMenu_Track,this.TransposeMenu_EntireSong});
			this.TransposeMenu_Track.Tag = 0;
			this.TransposeMenu_Track.Text = "&Track...";
			this.TransposeMenu_Track.Click += new System.EventHandler(this.TransposeMenu_Click);
			this.TransposeMenu_EntireSong.Tag = 1;
			this.TransposeMenu_EntireSong.Text = "All Tracks in &Song...";
			this.TransposeMenu_EntireSong.Click += new System.EventHandler(this.TransposeMenu_Click);

			this.TrackMenu_Props.Tag = 12;
			this.TrackMenu_Props.Text = "Track Properties...";
			this.TrackMenu_Props.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_Accents.Tag = 13;
			this.TrackMenu_Accents.Text = "Add accent notes to each measure...";
			this.TrackMenu_Accents.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_AddChordLabels.Tag = 14;
			this.TrackMenu_AddChordLabels.Text = "Add Chord Labels...";
			this.TrackMenu_AddChordLabels.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_Split.Tag = 15;
			this.TrackMenu_Split.Text = "Split Track into Single-Channel Tracks";
			this.TrackMenu_Split.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_SplitKybd.Tag = 16;
			this.TrackMenu_SplitKybd.Text = "Split Track Using Keyboard Split Point...";
			this.TrackMenu_SplitKybd.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_SplitIntoMonoTracks.Tag = 17;
			this.TrackMenu_SplitIntoMonoTracks.Text = "Split Track into two Mono Audio Tracks";
			this.TrackMenu_SplitIntoMonoTracks.Click += new System.EventHandler(this.TrackMenu_Click);
			
			this.TrackMenu_SplitIntoWavFiles.Tag = 18;
			this.TrackMenu_SplitIntoWavFiles.Text = "Split Track into multiple .WAV files...";
			this.TrackMenu_SplitIntoWavFiles.Click += new System.EventHandler(this.TrackMenu_Click);
			
		// << Track menu
		// View menu >>
			this.ViewMenuBar.Tag = 3;
			this.ViewMenuBar.Text = "&View";
			this.ViewMenuBar.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
				this.ViewMenu_Mixer,this.ViewMenu_MixerAutomation,
				this.ViewMenu_sep1,this.ViewMenu_Composer,this.ViewMenu_PianoRoll,this.ViewMenu_Tablature,
				this.ViewMenu_AudioEditor,this.ViewMenu_NoteProperties, this.ViewMenu_TrackAutomation, 
				this.ViewMenu_EventList,this.ViewMenu_LyricsEditor, 
				this.ViewMenu_Comments,
				this.ViewMenu_sep2,
				this.ViewMenu_Synthesizers,this.ViewMenu_Latency,this.ViewMenu_Metronome,
				this.ViewMenu_KybdGuitar,this.ViewMenu_AudioVol,this.ViewMenu_Ringtone,
				this.ViewMenu_PolyphonicDemand,
				this.ViewMenu_sep3,
				this.ViewMenu_Performer, this.ViewMenu_AudioLab,
				this.ViewMenu_sep4,
				this.ViewMenu_Accessories,this.ViewMenu_DalleRixUpgrade, this.ViewMenu_Catalog,
				this.ViewMenu_Options});

			this.ViewMenu_Mixer.Tag = 0;
			this.ViewMenu_Mixer.Text = "&Mixer";
			this.ViewMenu_Mixer.Click += new System.EventHandler(this.ViewMenu_Click);
			
			this.ViewMenu_MixerAutomation.Tag = 1;
			this.ViewMenu_MixerAutomation.Text = "Mixer &Automation";
			this.ViewMenu_MixerAutomation.Visible = true;
			this.ViewMenu_MixerAutomation.Click += new System.EventHandler(this.AddinMenu_Click);
			
			this.ViewMenu_sep1.Tag = 2;
			this.ViewMenu_Composer.Tag = 3;
			this.ViewMenu_Composer.Text = "&Composer";
			this.ViewMenu_Composer.Click += new System.EventHandler(this.ViewMenu_Click);
			this.ViewMenu_PianoRoll.Tag = 4;
			this.ViewMenu_PianoRoll.Text = "Piano Roll &Editor";
			this.ViewMenu_PianoRoll.Click += new System.EventHandler(this.ViewMenu_Click);
			this.ViewMenu_Tablature.Tag = 5;
			this.ViewMenu_Tablature.Text = "&Tablature";
			this.ViewMenu_Tablature.Click += new System.EventHandler(this.ViewMenu_Click);
			this.ViewMenu_AudioEditor.Tag = 6;
			this.ViewMenu_AudioEditor.Text = "Audio &Editor";
			this.ViewMenu_AudioEditor.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_NoteProperties.Tag = 7;
			this.ViewMenu_NoteProperties.Text = "Note Properties";
			this.ViewMenu_NoteProperties.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_TrackAutomation.Tag = 8;
			this.ViewMenu_TrackAutomation.Text = "Track A&utomation";
			this.ViewMenu_TrackAutomation.Visible = true;
			this.ViewMenu_TrackAutomation.Click += new System.EventHandler(this.ViewMenu_Click);
			
			this.ViewMenu_EventList.Tag = 9;
			this.ViewMenu_EventList.Text = "Event List";
			this.ViewMenu_EventList.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_LyricsEditor.Tag = 10;
			this.ViewMenu_LyricsEditor.Text = "L&yrics in a window without notes";
			this.ViewMenu_LyricsEditor.Click += new System.EventHandler(this.ViewMenu_Click);
			
			this.ViewMenu_Comments.Tag = 11;
			this.ViewMenu_Comments.Text = "Track Comments";
			this.ViewMenu_Comments.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_sep2.Tag = 12;
			this.ViewMenu_Synthesizers.Tag = 13;
			this.ViewMenu_Synthesizers.Text = "&Synthesizers, MIDI + Audio Devices";
			this.ViewMenu_Synthesizers.Click += new System.EventHandler(this.AddinMenu_Click);
			
			this.ViewMenu_Latency.Tag = 14;
			this.ViewMenu_Latency.Text = "&Latency of MIDI + Audio Devices";
			this.ViewMenu_Latency.Click += new System.EventHandler(this.ViewMenu_Click);
	
			this.ViewMenu_Metronome.Tag = 15;
			this.ViewMenu_Metronome.Text = "Me&tronome + Tempo Settings";
			this.ViewMenu_Metronome.Click += new System.EventHandler(this.ViewMenu_Click);
			
			this.ViewMenu_KybdGuitar.Tag = 16;
			this.ViewMenu_KybdGuitar.Text = "&Keyboard + Guitar properties...";
			this.ViewMenu_KybdGuitar.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_AudioVol.Tag = 17;
			this.ViewMenu_AudioVol.Text = "Audio &Volume Controls";
			this.ViewMenu_AudioVol.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.MenuViewAudioVol_Rec, this.MenuViewAudioVol_Play});
			this.MenuViewAudioVol_Rec.Tag = 0;
			this.MenuViewAudioVol_Rec.Text = "&Recording controls";
			this.MenuViewAudioVol_Rec.Click += new System.EventHandler(this.MenuViewAudioVol_Click);
			this.MenuViewAudioVol_Play.Tag = 1;
			this.MenuViewAudioVol_Play.Text = "&Playback controls";
			this.MenuViewAudioVol_Play.Click += new System.EventHandler(this.MenuViewAudioVol_Click);
			
			this.ViewMenu_Ringtone.Tag = 18;
			this.ViewMenu_Ringtone.Text = "Ring tone (SP-MIDI) properties...";
			this.ViewMenu_Ringtone.Visible = true;
			this.ViewMenu_Ringtone.Click += new System.EventHandler(this.ViewMenu_Click);
			
			this.ViewMenu_PolyphonicDemand.Tag = 19;
			this.ViewMenu_PolyphonicDemand.Text = "Position of track's highest polyphonic demands";
			this.ViewMenu_PolyphonicDemand.Visible = true;
			this.ViewMenu_PolyphonicDemand.Click += new System.EventHandler(this.ViewMenu_Click);
			
			this.ViewMenu_sep3.Tag = 20;
			this.ViewMenu_Performer.Tag = 21;
			this.ViewMenu_Performer.Text = "&Performer";
			this.ViewMenu_Performer.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_AudioLab.Tag = 22;
			this.ViewMenu_AudioLab.Text = "Audio Lab";
			this.ViewMenu_AudioLab.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_sep4.Tag = 23;
			this.ViewMenu_Accessories.Tag = 24;
			this.ViewMenu_Accessories.Text = "Installed Accessories";
			this.ViewMenu_Accessories.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_DalleRixUpgrade.Tag = 25;
			this.ViewMenu_DalleRixUpgrade.Text = "Upgrade DalleRix (free)";
			this.ViewMenu_DalleRixUpgrade.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_Catalog.Tag = 26;
			this.ViewMenu_Catalog.Text = "Catalog of optional Accessories";
			this.ViewMenu_Catalog.Click += new System.EventHandler(this.ViewMenu_Click);

			this.ViewMenu_Options.Tag = 27;
			this.ViewMenu_Options.Text = "&Options...";
			this.ViewMenu_Options.Click += new System.EventHandler(this.ViewMenu_Click);
			
		// << View menu
		// Practice menu >>
			this.PracticeMenuBar.Tag = 4;
			this.PracticeMenuBar.Text = "&Practice";
			this.PracticeMenuBar.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
				this.PracticeMenu_Notes, this.PracticeMenu_Chords, this.PracticeMenu_Scales, 
				this.PracTimingMenu, this.PracEarMenu,	this.PracticeMenu_CopyMe, this.PracticeMenu_Catalog});
			this.PracticeMenu_Notes.Tag = 0;
			this.PracticeMenu_Notes.Text = "&Notes";
			this.PracticeMenu_Notes.Click += new System.EventHandler(this.PracticeMenu_Notes_Click);

			this.PracticeMenu_Chords.Tag = 1;
			this.PracticeMenu_Chords.Text = "&Chords";
			this.PracticeMenu_Chords.Visible = false;
			this.PracticeMenu_Chords.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.PracChordMenu_0, this.PracChordMenu_1});
			this.PracChordMenu_0.Tag = 0;
			this.PracChordMenu_0.Text = "Major keys";
			this.PracChordMenu_0.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracChordMenu_1.Tag = 1;
			this.PracChordMenu_1.Text = "Minor keys";
			this.PracChordMenu_1.Click += new System.EventHandler(this.AddinMenu_Click);

			this.PracticeMenu_Scales.Tag = 2;
			this.PracticeMenu_Scales.Text = "&Scales";
			this.PracticeMenu_Scales.Visible = false;
			this.PracticeMenu_Scales.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.PracScalesMenu_0,this.PracScalesMaj1HandMenu,this.PracScalesMaj2HandMenu,
					this.PracScalesMenu_3,this.PracScalesMinor1HandMenu,this.PracScalesMinor2HandMenu});
			
			this.PracScalesMenu_0.Tag = 0;
			this.PracScalesMenu_0.Text = "Major Key Signatures";
			this.PracScalesMenu_0.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScalesMaj1HandMenu.Tag = 1;
			this.PracScalesMaj1HandMenu.Text = "Major Key 1-hand";
			
			//Major scales, 1-handed
			this.PracScalesMaj1HandMenu.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.PracScales1Menu_0,this.PracScales1Menu_1,this.PracScales1Menu_2,this.PracScales1Menu_3,this.PracScales1Menu_4,
					this.PracScales1Menu_5,this.PracScales1Menu_6,this.PracScales1Menu_7,this.PracScales1Menu_8,this.PracScales1Menu_9,
					this.PracScales1Menu_10,this.PracScales1Menu_11});
			this.PracScales1Menu_0.Tag = 0;
			this.PracScales1Menu_0.Text = "C";
			this.PracScales1Menu_0.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_1.Tag = 1;
			this.PracScales1Menu_1.Text = "G";
			this.PracScales1Menu_1.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_2.Tag = 2;
			this.PracScales1Menu_2.Text = "D";
			this.PracScales1Menu_2.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_3.Tag = 3;
			this.PracScales1Menu_3.Text = "A";
			this.PracScales1Menu_3.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_4.Tag = 4;
			this.PracScales1Menu_4.Text = "E";
			this.PracScales1Menu_4.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_5.Tag = 5;
			this.PracScales1Menu_5.Text = "B";
			this.PracScales1Menu_5.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_6.Tag = 6;
			this.PracScales1Menu_6.Text = "F#";
			this.PracScales1Menu_6.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_7.Tag = 7;
			this.PracScales1Menu_7.Text = "C#";
			this.PracScales1Menu_7.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_8.Tag = 8;
			this.PracScales1Menu_8.Text = "Ab";
			this.PracScales1Menu_8.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_9.Tag = 9;
			this.PracScales1Menu_9.Text = "Eb";
			this.PracScales1Menu_9.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_10.Tag = 10;
			this.PracScales1Menu_10.Text = "Bb";
			this.PracScales1Menu_10.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales1Menu_11.Tag = 11;
			this.PracScales1Menu_11.Text = "F";
			this.PracScales1Menu_11.Click += new System.EventHandler(this.AddinMenu_Click);
			
			//Major scales, 2-handed
			this.PracScalesMaj2HandMenu.Tag = 2;
			this.PracScalesMaj2HandMenu.Text = "Major Key 2-hand";
			this.PracScalesMaj2HandMenu.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.PracScales2Menu_12,this.PracScales2Menu_13,this.PracScales2Menu_14,this.PracScales2Menu_15,
					this.PracScales2Menu_16,this.PracScales2Menu_17,this.PracScales2Menu_18,this.PracScales2Menu_19,
					this.PracScales2Menu_20,this.PracScales2Menu_21,this.PracScales2Menu_22,this.PracScales2Menu_23});
			this.PracScales2Menu_12.Tag = 0;
			this.PracScales2Menu_12.Text = "C";
			this.PracScales2Menu_12.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_13.Tag = 1;
			this.PracScales2Menu_13.Text = "G";
			this.PracScales2Menu_13.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_14.Tag = 2;
			this.PracScales2Menu_14.Text = "D";
			this.PracScales2Menu_14.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_15.Tag = 3;
			this.PracScales2Menu_15.Text = "A";
			this.PracScales2Menu_15.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_16.Tag = 4;
			this.PracScales2Menu_16.Text = "E";
			this.PracScales2Menu_16.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_17.Tag = 5;
			this.PracScales2Menu_17.Text = "B";
			this.PracScales2Menu_17.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_18.Tag = 6;
			this.PracScales2Menu_18.Text = "F#";
			this.PracScales2Menu_18.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_19.Tag = 7;
			this.PracScales2Menu_19.Text = "C#";
			this.PracScales2Menu_19.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_20.Tag = 8;
			this.PracScales2Menu_20.Text = "Ab";
			this.PracScales2Menu_20.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_21.Tag = 9;
			this.PracScales2Menu_21.Text = "Eb";
			this.PracScales2Menu_21.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_22.Tag = 10;
			this.PracScales2Menu_22.Text = "Bb";
			this.PracScales2Menu_22.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales2Menu_23.Tag = 11;
			this.PracScales2Menu_23.Text = "F";
			this.PracScales2Menu_23.Click += new System.EventHandler(this.AddinMenu_Click);

			this.PracScalesMenu_3.Tag = 3;
			this.PracScalesMenu_3.Text = "Minor Key Signatures";
			this.PracScalesMenu_3.Click += new System.EventHandler(this.AddinMenu_Click);
			
			this.PracScalesMinor1HandMenu.Tag = 4;
			this.PracScalesMinor1HandMenu.Text = "Minor Key 1-hand";
			
			//Minor scales, 1-handed
			this.PracScalesMinor1HandMenu.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.PracScales3Menu_24,this.PracScales3Menu_25,this.PracScales3Menu_26,this.PracScales3Menu_27,
					this.PracScales3Menu_28,this.PracScales3Menu_29,this.PracScales3Menu_30,this.PracScales3Menu_31,
					this.PracScales3Menu_32,this.PracScales3Menu_33,this.PracScales3Menu_34,this.PracScales3Menu_35});
			this.PracScales3Menu_24.Tag = 0;
			this.PracScales3Menu_24.Text = "C";
			this.PracScales3Menu_24.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_25.Tag = 1;
			this.PracScales3Menu_25.Text = "G";
			this.PracScales3Menu_25.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_26.Tag = 2;
			this.PracScales3Menu_26.Text = "D";
			this.PracScales3Menu_26.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_27.Tag = 3;
			this.PracScales3Menu_27.Text = "A";
			this.PracScales3Menu_27.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_28.Tag = 4;
			this.PracScales3Menu_28.Text = "E";
			this.PracScales3Menu_28.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_29.Tag = 5;
			this.PracScales3Menu_29.Text = "B";
			this.PracScales3Menu_29.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_30.Tag = 6;
			this.PracScales3Menu_30.Text = "F#";
			this.PracScales3Menu_30.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_31.Tag = 7;
			this.PracScales3Menu_31.Text = "C#";
			this.PracScales3Menu_31.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_32.Tag = 8;
			this.PracScales3Menu_32.Text = "Ab";
			this.PracScales3Menu_32.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_33.Tag = 9;
			this.PracScales3Menu_33.Text = "Eb";
			this.PracScales3Menu_33.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_34.Tag = 10;
			this.PracScales3Menu_34.Text = "Bb";
			this.PracScales3Menu_34.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales3Menu_35.Tag = 11;
			this.PracScales3Menu_35.Text = "F";
			this.PracScales3Menu_35.Click += new System.EventHandler(this.AddinMenu_Click);

			this.PracScalesMinor2HandMenu.Tag = 5;
			this.PracScalesMinor2HandMenu.Text = "Minor Key 2-hand";
			
			//Minor scales, 2-handed
			this.PracScalesMinor2HandMenu.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.PracScales4Menu_36,this.PracScales4Menu_37,this.PracScales4Menu_38,this.PracScales4Menu_39,
					this.PracScales4Menu_40,this.PracScales4Menu_41,this.PracScales4Menu_42,this.PracScales4Menu_43,
					this.PracScales4Menu_44,this.PracScales4Menu_45,this.PracScales4Menu_46,this.PracScales4Menu_47});
			this.PracScales4Menu_36.Tag = 0;
			this.PracScales4Menu_36.Text = "C";
			this.PracScales4Menu_36.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_37.Tag = 1;
			this.PracScales4Menu_37.Text = "G";
			this.PracScales4Menu_37.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_38.Tag = 2;
			this.PracScales4Menu_38.Text = "D";
			this.PracScales4Menu_38.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_39.Tag = 3;
			this.PracScales4Menu_39.Text = "A";
			this.PracScales4Menu_39.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_40.Tag = 4;
			this.PracScales4Menu_40.Text = "E";
			this.PracScales4Menu_40.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_41.Tag = 5;
			this.PracScales4Menu_41.Text = "B";
			this.PracScales4Menu_41.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_42.Tag = 6;
			this.PracScales4Menu_42.Text = "F#";
			this.PracScales4Menu_42.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_43.Tag = 7;
			this.PracScales4Menu_43.Text = "C#";
			this.PracScales4Menu_43.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_44.Tag = 8;
			this.PracScales4Menu_44.Text = "Ab";
			this.PracScales4Menu_44.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_45.Tag = 9;
			this.PracScales4Menu_45.Text = "Eb";
			this.PracScales4Menu_45.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_46.Tag = 10;
			this.PracScales4Menu_46.Text = "Bb";
			this.PracScales4Menu_46.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracScales4Menu_47.Tag = 11;
			this.PracScales4Menu_47.Text = "F";
			this.PracScales4Menu_47.Click += new System.EventHandler(this.AddinMenu_Click);
			
			this.PracTimingMenu.Tag = 3;
			this.PracTimingMenu.Text = "&Timing";
			this.PracTimingMenu.Visible = false;
			this.PracTimingMenu.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.PracTimingMenu_0,this.PracTimingMenu_1});
			this.PracTimingMenu_0.Tag = 0;
			this.PracTimingMenu_0.Text = "Drill";
			this.PracTimingMenu_0.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracTimingMenu_1.Tag = 1;
			this.PracTimingMenu_1.Text = "Dictation";
			this.PracTimingMenu_1.Click += new System.EventHandler(this.AddinMenu_Click);
		
			this.PracEarMenu.Tag = 4;
			this.PracEarMenu.Text = "&Ear training";
			this.PracEarMenu.Visible = false;
			this.PracEarMenu.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.PracEarMenu_0,this.PracEarMenu_1,this.PracEarMenu_2,this.PracEarMenu_3});
			this.PracEarMenu_0.Tag = 0;
			this.PracEarMenu_0.Text = "Intervals";
			this.PracEarMenu_0.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracEarMenu_1.Tag = 1;
			this.PracEarMenu_1.Text = "Chords";
			this.PracEarMenu_1.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracEarMenu_2.Tag = 2;
			this.PracEarMenu_2.Text = "Voice";
			this.PracEarMenu_2.Click += new System.EventHandler(this.AddinMenu_Click);
			this.PracEarMenu_3.Tag = 3;
			this.PracEarMenu_3.Text = "Dictation";
			this.PracEarMenu_3.Click += new System.EventHandler(this.AddinMenu_Click);
			
			this.PracticeMenu_CopyMe.Tag = 5;
			this.PracticeMenu_CopyMe.Text = "Copy &Me";
			this.PracticeMenu_CopyMe.Visible = false;
			this.PracticeMenu_CopyMe.Click += new System.EventHandler(this.AddinMenu_Click);
			
			this.PracticeMenu_Catalog.Tag = 6;
			this.PracticeMenu_Catalog.Text = "Catalog of optional exercises";
			this.PracticeMenu_Catalog.Click += new System.EventHandler(this.PracticeMenu_Catalog_Click);
			
		// << Practice menu
		// Help menu >>
			this.HelpMenuBar.Tag = 5;
			this.HelpMenuBar.Text = "&Help";
			this.HelpMenuBar.DropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
					this.HelpMenu_Search,
					this.HelpMenu_GettingStarted,this.HelpMenu_UsersGuide,this.HelpMenu_HowDoI,
					this.HelpMenu_CommonProblems,this.HelpMenu_Terminology,this.HelpMenu_Connections,
					this.HelpMenu_sep1,this.HelpMenu_Links,this.HelpMenu_Upgrade, this.HelpMenu_Catalog,
					this.HelpMenu_sep2,this.HelpMenu_About});
			
			this.HelpMenu_Search.Tag = 0;
			this.HelpMenu_Search.Text = "Search Help for...";
			this.HelpMenu_Search.Click += new System.EventHandler(this.HelpMenu_Click);
			
			this.HelpMenu_GettingStarted.Tag = 1;
			this.HelpMenu_GettingStarted.Text = "Getting &Started";
			this.HelpMenu_GettingStarted.Click += new System.EventHandler(this.HelpMenu_Click);
			this.HelpMenu_UsersGuide.Tag = 2;
			this.HelpMenu_UsersGuide.Text = "User's &Guide";
			this.HelpMenu_UsersGuide.Click += new System.EventHandler(this.HelpMenu_Click);
			
			this.HelpMenu_HowDoI.Tag = 3;
			this.HelpMenu_HowDoI.Text = "Tutorials (&How do I ...)";
			this.HelpMenu_HowDoI.Click += new System.EventHandler(this.HelpMenu_Click);
			
			this.HelpMenu_CommonProblems.Tag = 4;
			this.HelpMenu_CommonProblems.Text = "Common &Problems and Questions";
			this.HelpMenu_CommonProblems.Click += new System.EventHandler(this.HelpMenu_Click);
			this.HelpMenu_Terminology.Tag = 5;
			this.HelpMenu_Terminology.Text = "&Terminology";
			this.HelpMenu_Terminology.Click += new System.EventHandler(this.HelpMenu_Click);
			
			this.HelpMenu_Connections.Tag = 6;
			this.HelpMenu_Connections.Text = "&Connections";
			this.HelpMenu_Connections.Click += new System.EventHandler(this.HelpMenu_Click);
			
			this.HelpMenu_sep1.Tag = 7;
			
			this.HelpMenu_Links.Tag = 8;
			this.HelpMenu_Links.Text = "&Links to online song files, DirectX effects, etc.";
			this.HelpMenu_Links.Click += new System.EventHandler(this.HelpMenu_Click);
			
			this.HelpMenu_Upgrade.Tag = 9;
			this.HelpMenu_Upgrade.Text = "&Upgrade DalleRix (free)";
			this.HelpMenu_Upgrade.Click += new System.EventHandler(this.HelpMenu_Click);
			
			this.HelpMenu_Catalog.Tag = 10;
			this.HelpMenu_Catalog.Text = "Catalog of optional &Accessories";
			this.HelpMenu_Catalog.Click += new System.EventHandler(this.HelpMenu_Click);
			
			this.HelpMenu_sep2.Tag = 11;
			this.HelpMenu_About.Tag = 12;
			this.HelpMenu_About.Text = "About...";
			this.HelpMenu_About.Click += new System.EventHandler(this.HelpMenu_Click);
			
		// << Help menu

		// Note attributes
			this.mnuNoteAttr_Properties.Tag = 0;
			this.mnuNoteAttr_Properties.Text = "&Properties...";
			this.mnuNoteAttr_Properties.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Lengthen.Tag = 1;
			this.mnuNoteAttr_Lengthen.Text = "Lengthen note";
			this.mnuNoteAttr_Lengthen.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Shorten.Tag = 2;
			this.mnuNoteAttr_Shorten.Text = "Shorten note";
			this.mnuNoteAttr_Shorten.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_sep1.Tag = 3;
			this.mnuNoteAttr_TieToNext.Tag = 4;
			this.mnuNoteAttr_TieToNext.Text = "&Tie to next";
			this.mnuNoteAttr_TieToNext.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_BeamToNext.Tag = 5;
			this.mnuNoteAttr_BeamToNext.Text = "&Beam to next";
			this.mnuNoteAttr_BeamToNext.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Staccato.Checked = true;
			this.mnuNoteAttr_Staccato.Tag = 6;
			this.mnuNoteAttr_Staccato.Text = "&Staccato";
			this.mnuNoteAttr_Staccato.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Lyrics.Tag = 7;
			this.mnuNoteAttr_Lyrics.Text = "&Lyrics...";
			this.mnuNoteAttr_Lyrics.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_ShiftLyricsLeft.Tag = 8;
			this.mnuNoteAttr_ShiftLyricsLeft.Text = "Shift Lyrics Left";
			this.mnuNoteAttr_ShiftLyricsLeft.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_ShiftLyricsRight.Tag = 9;
			this.mnuNoteAttr_ShiftLyricsRight.Text = "Shift Lyrics Right";
			this.mnuNoteAttr_ShiftLyricsRight.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_ChordLabel.Enabled = false;
			this.mnuNoteAttr_ChordLabel.Tag = 10;
			this.mnuNoteAttr_ChordLabel.Text = "&Chord label...";
			this.mnuNoteAttr_ChordLabel.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_ArpeggiatedChord.Enabled = false;
			this.mnuNoteAttr_ArpeggiatedChord.Tag = 11;
			this.mnuNoteAttr_ArpeggiatedChord.Text = "Arpeggiated Chord";
			this.mnuNoteAttr_ArpeggiatedChord.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_MidiEffects.Tag = 12;
			this.mnuNoteAttr_MidiEffects.Text = "MIDI E&ffects...";
			this.mnuNoteAttr_MidiEffects.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_ShowNotesDuration.Tag = 13;
			this.mnuNoteAttr_ShowNotesDuration.Text = "Show note's duration";
			this.mnuNoteAttr_ShowNotesDuration.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Transpose.Tag = 14;
			this.mnuNoteAttr_Transpose.Text = "Transpose...";
			this.mnuNoteAttr_Transpose.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Reverse.Tag = 15;
			this.mnuNoteAttr_Reverse.Text = "Reverse";
			this.mnuNoteAttr_Reverse.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Invert.Tag = 16;
			this.mnuNoteAttr_Invert.Text = "Invert...";
			this.mnuNoteAttr_Invert.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_ChangeOrDelAllOfThisNote.Tag = 17;
			this.mnuNoteAttr_ChangeOrDelAllOfThisNote.Text = "Change or Delete all instances of this note";
			this.mnuNoteAttr_ChangeOrDelAllOfThisNote.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_MoveNoteToOtherClef.Tag = 18;
			this.mnuNoteAttr_MoveNoteToOtherClef.Text = "Move note to other clef";
			this.mnuNoteAttr_MoveNoteToOtherClef.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_MoveNoteAndHigherToNewTrack.Tag = 19;
			this.mnuNoteAttr_MoveNoteAndHigherToNewTrack.Text = "Move this and all higher notes to new track";
			this.mnuNoteAttr_MoveNoteAndHigherToNewTrack.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_MoveToTrack.Tag = 20;
			this.mnuNoteAttr_MoveToTrack.Text = "Move Selection to another track...";
			this.mnuNoteAttr_MoveToTrack.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_PlaySelectionInALoop.Tag = 21;
			this.mnuNoteAttr_PlaySelectionInALoop.Text = "Play notes in a loop";
			this.mnuNoteAttr_PlaySelectionInALoop.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			
			this.mnuNoteAttr_sep2.Tag = 22;
			this.mnuNoteAttr_SplitInto2Notes.Tag = 23;
			this.mnuNoteAttr_SplitInto2Notes.Text = "Split into two notes";
			this.mnuNoteAttr_SplitInto2Notes.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_JoinWithPrevNote.Tag = 24;
			this.mnuNoteAttr_JoinWithPrevNote.Text = "Join this with previous note";
			this.mnuNoteAttr_JoinWithPrevNote.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_JoinWithNextNote.Tag = 25;
			this.mnuNoteAttr_JoinWithNextNote.Text = "Join this with next note";
			this.mnuNoteAttr_JoinWithNextNote.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_StretchToStartOfMeasure.Tag = 26;
			this.mnuNoteAttr_StretchToStartOfMeasure.Text = "Stretch to start of measure";
			this.mnuNoteAttr_StretchToStartOfMeasure.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_CompressToStartOfMeasure.Tag = 27;
			this.mnuNoteAttr_CompressToStartOfMeasure.Text = "Compress to start of measure";
			this.mnuNoteAttr_CompressToStartOfMeasure.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			
			this.mnuNoteAttr_sep3.Tag = 28;
			this.mnuNoteAttr_SelectAllTreble.Tag = 29;
			this.mnuNoteAttr_SelectAllTreble.Text = "Select All - treble clef";
			this.mnuNoteAttr_SelectAllTreble.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_SelectAllBass.Tag = 30;
			this.mnuNoteAttr_SelectAllBass.Text = "Select All - bass clef";
			this.mnuNoteAttr_SelectAllBass.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_SelectAll.Tag = 31;
			this.mnuNoteAttr_SelectAll.Text = "Select All";
			this.mnuNoteAttr_SelectAll.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Undo.Tag = 32;
			this.mnuNoteAttr_Undo.Text = "Undo";
			this.mnuNoteAttr_Undo.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Redo.Tag = 33;
			this.mnuNoteAttr_Redo.Text = "Redo";
			this.mnuNoteAttr_Redo.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Delete.Tag = 34;
			this.mnuNoteAttr_Delete.Text = "Delete";
			this.mnuNoteAttr_Delete.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Cut.Tag = 35;
			this.mnuNoteAttr_Cut.Text = "Cut";
			this.mnuNoteAttr_Cut.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Copy.Tag = 36; 
			this.mnuNoteAttr_Copy.Text = "Copy";
			this.mnuNoteAttr_Copy.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			this.mnuNoteAttr_Paste.Tag = 37;
			this.mnuNoteAttr_Paste.Text = "Paste";
			this.mnuNoteAttr_Paste.Click +=new System.EventHandler(this.mnuNoteAttr_Click);
			
			this.mnuNoteAttrBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
					this.mnuNoteAttr_Properties,this.mnuNoteAttr_Lengthen,this.mnuNoteAttr_Shorten,
					this.mnuNoteAttr_sep1,this.mnuNoteAttr_TieToNext,this.mnuNoteAttr_BeamToNext,
					this.mnuNoteAttr_Staccato,this.mnuNoteAttr_Lyrics,this.mnuNoteAttr_ShiftLyricsLeft,
					this.mnuNoteAttr_ShiftLyricsRight,this.mnuNoteAttr_ChordLabel,
					this.mnuNoteAttr_ArpeggiatedChord, this.mnuNoteAttr_MidiEffects,this.mnuNoteAttr_ShowNotesDuration,
					this.mnuNoteAttr_Transpose, this.mnuNoteAttr_Reverse, this.mnuNoteAttr_Invert,
					this.mnuNoteAttr_ChangeOrDelAllOfThisNote,this.mnuNoteAttr_MoveNoteToOtherClef,
					this.mnuNoteAttr_MoveNoteAndHigherToNewTrack,this.mnuNoteAttr_MoveToTrack,
					this.mnuNoteAttr_PlaySelectionInALoop,
					this.mnuNoteAttr_sep2,
					this.mnuNoteAttr_SplitInto2Notes, this.mnuNoteAttr_JoinWithPrevNote,
					this.mnuNoteAttr_JoinWithNextNote, this.mnuNoteAttr_StretchToStartOfMeasure,this.mnuNoteAttr_CompressToStartOfMeasure,
					this.mnuNoteAttr_sep3,
					this.mnuNoteAttr_SelectAllTreble,this.mnuNoteAttr_SelectAllBass,this.mnuNoteAttr_SelectAll,
					this.mnuNoteAttr_Undo,this.mnuNoteAttr_Redo, this.mnuNoteAttr_Delete,this.mnuNoteAttr_Cut,
					this.mnuNoteAttr_Copy,this.mnuNoteAttr_Paste});
			
			this.mnuToolContext_Properties.Tag = 0;
			this.mnuToolContext_Properties.Text = "&Properties...";
			this.mnuToolContext_Properties.Click +=new System.EventHandler(this.mnuToolContext_Click);
			this.mnuToolContext_RemoveTool.Tag = 1;
			this.mnuToolContext_RemoveTool.Text = "Remove &Tool";
			this.mnuToolContext_RemoveTool.Click +=new System.EventHandler(this.mnuToolContext_Click);
			this.mnuToolContext_RemoveLink.Tag = 2;
			this.mnuToolContext_RemoveLink.Text = "Remove &Link";
			this.mnuToolContext_RemoveLink.Click +=new System.EventHandler(this.mnuToolContext_Click);
			this.mnuContext_sep1.Tag = 3;
			this.mnuToolContext_Cancel.Tag = 4;
			this.mnuToolContext_Cancel.Text = "&Cancel";
			this.mnuToolContext_Cancel.Click +=new System.EventHandler(this.mnuToolContext_Click);
			
			this.mnuContextPtoolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
					this.mnuToolContext_Properties,this.mnuToolContext_RemoveTool,this.mnuToolContext_RemoveLink,
					this.mnuContext_sep1,this.mnuToolContext_Cancel});
			this.mnuTrkListContext_Mute.Tag = 0;
			this.mnuTrkListContext_Mute.Text = "Mute track";
			this.mnuTrkListContext_Mute.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			this.mnuTrkListContext_Solo.Tag = 1;
			this.mnuTrkListContext_Solo.Text = "Solo track";
			this.mnuTrkListContext_Solo.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			this.mnuTrkListContext_MoveUp.Tag = 2;
			this.mnuTrkListContext_MoveUp.Text = "Move track up in list";
			this.mnuTrkListContext_MoveUp.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			this.mnuTrkListContext_Rename.Tag = 3;
			this.mnuTrkListContext_Rename.Text = "Rename track";
			this.mnuTrkListContext_Rename.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			this.mnuTrkListContext_Clone.Tag = 4;
			this.mnuTrkListContext_Clone.Text = "Clone track";
			this.mnuTrkListContext_Clone.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			this.mnuTrkListContext_EraseNotes.Tag = 5;
			this.mnuTrkListContext_EraseNotes.Text = "Erase track";
			this.mnuTrkListContext_EraseNotes.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			this.mnuTrkListContext_ResetAutomation.Tag = 6;
			this.mnuTrkListContext_ResetAutomation.Text = "Reset Automation";
			this.mnuTrkListContext_ResetAutomation.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			this.mnuTrkListContext_PanVolAllTracks.Tag = 7;
			this.mnuTrkListContext_PanVolAllTracks.Text = "Change Volume for multiple tracks";
			this.mnuTrkListContext_PanVolAllTracks.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			this.mnuTrkListContext_Delete.Tag = 8;
			this.mnuTrkListContext_Delete.Text = "Delete track";
			this.mnuTrkListContext_Delete.Click +=new System.EventHandler(this.mnuTrkListContext_Click);
			
			this.mnuTrkListContextBar.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.mnuTrkListContext_Mute,this.mnuTrkListContext_Solo,this.mnuTrkListContext_MoveUp,
					this.mnuTrkListContext_Rename,this.mnuTrkListContext_Clone,this.mnuTrkListContext_EraseNotes,this.mnuTrkListContext_ResetAutomation,
					this.mnuTrkListContext_PanVolAllTracks,this.mnuTrkListContext_Delete});
			this.mnuRhythmContext_EditWithLoopEditor.Tag = 0;
			this.mnuRhythmContext_EditWithLoopEditor.Text = "Edit this loop";
			this.mnuRhythmContext_EditWithLoopEditor.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_EditWithStaffEditor.Tag = 1;
			this.mnuRhythmContext_EditWithStaffEditor.Text = "Edit this loop with the Staff editor";
			this.mnuRhythmContext_EditWithStaffEditor.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_RenameLoop.Tag = 2;
			this.mnuRhythmContext_RenameLoop.Text = "&Rename Loop...";
			this.mnuRhythmContext_RenameLoop.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_HideLoop.Tag = 3;
			this.mnuRhythmContext_HideLoop.Text = "&Hide Loop";
			this.mnuRhythmContext_HideLoop.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_DeleteLoop.Tag = 4;
			this.mnuRhythmContext_DeleteLoop.Text = "&Delete Loop";
			this.mnuRhythmContext_DeleteLoop.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_HideInst.Tag = 5;
			this.mnuRhythmContext_HideInst.Text = "Hide Sound from &Grid";
			this.mnuRhythmContext_HideInst.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_ChangeOrDelAllOfThisNote.Tag = 6;
			this.mnuRhythmContext_ChangeOrDelAllOfThisNote.Text = "Change or Delete all instances of this note";
			this.mnuRhythmContext_ChangeOrDelAllOfThisNote.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_DelAllOfThisNote.Tag = 7;
			this.mnuRhythmContext_DelAllOfThisNote.Text = "Delete all instances of this note";
			this.mnuRhythmContext_DelAllOfThisNote.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_AddSounds.Tag = 8;
			this.mnuRhythmContext_AddSounds.Text = "Add &Sounds...";
			this.mnuRhythmContext_AddSounds.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_AddAllUsedInsts.Tag = 9;
			this.mnuRhythmContext_AddAllUsedInsts.Text = "Show All Sounds &Used";
			this.mnuRhythmContext_AddAllUsedInsts.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_MoveNotesToNewLoop.Tag = 10;
			this.mnuRhythmContext_MoveNotesToNewLoop.Text = "Move these notes to a &New loop";
			this.mnuRhythmContext_MoveNotesToNewLoop.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_EditThisSample.Tag = 11;
			this.mnuRhythmContext_EditThisSample.Text = "Edit this &Sample";
			this.mnuRhythmContext_EditThisSample.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_AssignSoundToKey.Tag = 12;
			this.mnuRhythmContext_AssignSoundToKey.Text = "Assign this sound to a key...";
			this.mnuRhythmContext_AssignSoundToKey.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_PlayLoopOnce.Tag = 13;
			this.mnuRhythmContext_PlayLoopOnce.Text = "Play this loop once";
			this.mnuRhythmContext_PlayLoopOnce.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			this.mnuRhythmContext_PlayLoopRepeatedly.Tag = 14;
			this.mnuRhythmContext_PlayLoopRepeatedly.Text = "Play this loop repeatedly";
			this.mnuRhythmContext_PlayLoopRepeatedly.Click +=new System.EventHandler(this.mnuRhythmContext_Click);
			
			this.mnuRhythmContextBar.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.mnuRhythmContext_EditWithLoopEditor,this.mnuRhythmContext_EditWithStaffEditor,
					this.mnuRhythmContext_RenameLoop,this.mnuRhythmContext_HideLoop,
					this.mnuRhythmContext_DeleteLoop,this.mnuRhythmContext_HideInst,this.mnuRhythmContext_ChangeOrDelAllOfThisNote,
					this.mnuRhythmContext_DelAllOfThisNote,this.mnuRhythmContext_AddSounds,this.mnuRhythmContext_AddAllUsedInsts,
					this.mnuRhythmContext_MoveNotesToNewLoop,this.mnuRhythmContext_EditThisSample,
					this.mnuRhythmContext_AssignSoundToKey,this.mnuRhythmContext_PlayLoopOnce,this.mnuRhythmContext_PlayLoopRepeatedly});
			this.mnuPercMapContext_Properties.Tag = 0;
			this.mnuPercMapContext_Properties.Text = "Instrument Properties";
			this.mnuPercMapContext_Properties.Click +=new System.EventHandler(this.mnuPercMapContext_Click);
			this.mnuPercMapContext_Delete.Tag = 1;
			this.mnuPercMapContext_Delete.Text = "Delete Instrument";
			this.mnuPercMapContext_Delete.Click +=new System.EventHandler(this.mnuPercMapContext_Click);
			this.mnuPercMapContext_sep1.Tag = 2;
			this.mnuPercMapContext_Add.Tag = 3;
			this.mnuPercMapContext_Add.Text = "Add new instrument to palette";
			this.mnuPercMapContext_Add.Click +=new System.EventHandler(this.mnuPercMapContext_Click);
			this.mnuPercMapContext_Copy.Tag = 4;
			this.mnuPercMapContext_Copy.Text = "Copy instrument palette";
			this.mnuPercMapContext_Copy.Click +=new System.EventHandler(this.mnuPercMapContext_Click);
			this.mnuPercMapContext_Paste.Tag = 5;
			this.mnuPercMapContext_Paste.Text = "Paste instrument palette";
			this.mnuPercMapContext_Paste.Click +=new System.EventHandler(this.mnuPercMapContext_Click);
			this.mnuPercMapContext_ChangeNotes.Tag = 6;
			this.mnuPercMapContext_ChangeNotes.Text = "Change notes of one kind to another...";
			this.mnuPercMapContext_ChangeNotes.Click +=new System.EventHandler(this.mnuPercMapContext_Click);
			
			this.mnuPercMapContextBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
					this.mnuPercMapContext_Properties,this.mnuPercMapContext_Delete,this.mnuPercMapContext_sep1,
					this.mnuPercMapContext_Add,
					this.mnuPercMapContext_Copy,this.mnuPercMapContext_Paste,
					this.mnuPercMapContext_ChangeNotes});
			this.mnuWavContext_Delete.Tag = 0;
			this.mnuWavContext_Delete.Text = "Delete";
			this.mnuWavContext_Delete.Click +=new System.EventHandler(this.mnuWavContext_Click);
			this.mnuWavContext_Cut.Tag = 1;
			this.mnuWavContext_Cut.Text = "Cut";
			this.mnuWavContext_Cut.Click +=new System.EventHandler(this.mnuWavContext_Click);
			this.mnuWavContext_Copy.Tag = 2;
			this.mnuWavContext_Copy.Text = "Copy";
			this.mnuWavContext_Copy.Click +=new System.EventHandler(this.mnuWavContext_Click);
			this.mnuWavContext_PasteOver.Tag = 3;
			this.mnuWavContext_PasteOver.Text = "Paste Over";
			this.mnuWavContext_PasteOver.Click +=new System.EventHandler(this.mnuWavContext_Click);
			this.mnuWavContext_PasteMix.Tag = 4;
			this.mnuWavContext_PasteMix.Text = "Paste Mix";
			this.mnuWavContext_PasteMix.Click +=new System.EventHandler(this.mnuWavContext_Click);
			this.mnuWavContext_PasteInsert.Tag = 5;
			this.mnuWavContext_PasteInsert.Text = "Paste Insert";
			this.mnuWavContext_PasteInsert.Click +=new System.EventHandler(this.mnuWavContext_Click);
			this.mnuWavContext_SetPunchInLimits.Tag = 6;
			this.mnuWavContext_SetPunchInLimits.Text = "Set Punch-in Limits";
			this.mnuWavContext_SetPunchInLimits.Click +=new System.EventHandler(this.mnuWavContext_Click);
			
			this.mnuWavContextBar.Items.AddRange(new System.Windows.Forms.ToolStripMenuItem[]{
					this.mnuWavContext_Delete,this.mnuWavContext_Cut,this.mnuWavContext_Copy,this.mnuWavContext_PasteOver,
					this.mnuWavContext_PasteMix,this.mnuWavContext_PasteInsert,this.mnuWavContext_SetPunchInLimits});
		
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.ClientSize = new System.Drawing.Size(639, 440);
			this.KeyPreview = true;
			this.MainMenuStrip = MainMenu;
			this.Controls.Add(MainMenu);
			this.IsMdiContainer = true;
			this.Name = "MDI";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "DalleRix";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
