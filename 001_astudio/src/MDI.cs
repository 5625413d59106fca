/*
 * Declares the main window's state: the menu bar, its drop-down and context-menu items, and
 * class-wide static values. Every field from the edit-focus codes onward is static, so one copy
 * serves the whole process however many MDI instances exist. Edit-menu commands each get a single
 * bit in a 64-bit mask, so any set of them can be combined with | into one long and tested with &.
 * Ten-slot arrays track recently used files alongside ten matching File-menu items. The form also
 * imports one Win32 call that sets the process working-set limits.
 */
using addUtil;
using AsBase;
using IAddins;
using Microsoft.VisualC;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace astudio
{
    public sealed partial class MDI : Form
    {
        /// <summary>
        /// Public, like each top-level menu-bar item below, so any code holding the form can reach
        /// the strip and its top-level entries directly.
        /// </summary>
        public MenuStrip MainMenu;
        public ToolStripMenuItem FileMenuBar;
        /// <summary>
        /// File-menu items are private, apart from FileMenuBar above, so only MDI's own members can
        /// touch them.
        /// </summary>
        private ToolStripMenuItem FileMenu_NewSong;
        private ToolStripMenuItem FileMenu_Open;
        private ToolStripMenuItem FileMenu_OpenAndPlay;
        private ToolStripMenuItem FileMenu_OpenPlayList;
        private ToolStripMenuItem FileMenu_Save;
        private ToolStripMenuItem FileMenu_SaveSongAs;
        private ToolStripSeparator FileMenu_sep1;
        private ToolStripMenuItem FileMenu_ExportMidi0;
        private ToolStripMenuItem FileMenu_ExportKaraoke;
        private ToolStripMenuItem FileMenu_Merge;
        private ToolStripSeparator FileMenu_sep2;
        private ToolStripMenuItem FileMenu_ExportMixedAudio;
        private ToolStripMenuItem FileMenu_ExportActiveTrack;
        private ToolStripMenuItem FileMenu_ImportAudio;
        /// <summary>
        /// These two items sit between FileMenu_ImportAudio and FileMenu_ConvertAudioFile and
        /// follow a different naming pattern from the surrounding FileMenu_ items.
        /// </summary>
        private ToolStripMenuItem FileImportEntireMenu;
        private ToolStripMenuItem FileImportPartMenu;
        private ToolStripMenuItem FileMenu_ConvertAudioFile;
        private ToolStripSeparator FileMenu_sep3;
        private ToolStripMenuItem FileMenu_Print;
        private ToolStripSeparator FileMenu_PrintSeparator;
        private ToolStripMenuItem FileMenu_Repair;
        private ToolStripMenuItem FileMenu_Truncate;
        /// <summary>
        /// Truncate offers two numbered choices, _0 and _1, rather than named fields.
        /// </summary>
        private ToolStripMenuItem FileTruncateMenu_0;
        private ToolStripMenuItem FileTruncateMenu_1;
        private ToolStripSeparator FileMenu_sep5;
        /// <summary>
        /// Ten recent-file items, numbered 1 to 10, one per slot of m_rgRecentFiles and
        /// m_rgRecentPerfProg and matching C_RECENT_FILE.
        /// </summary>
        private ToolStripMenuItem FileMenu_Recent1;
        private ToolStripMenuItem FileMenu_Recent2;
        private ToolStripMenuItem FileMenu_Recent3;
        private ToolStripMenuItem FileMenu_Recent4;
        private ToolStripMenuItem FileMenu_Recent5;
        private ToolStripMenuItem FileMenu_Recent6;
        private ToolStripMenuItem FileMenu_Recent7;
        private ToolStripMenuItem FileMenu_Recent8;
        private ToolStripMenuItem FileMenu_Recent9;
        private ToolStripMenuItem FileMenu_Recent10;
        private ToolStripSeparator FileMenu_sep6;
        private ToolStripMenuItem FileMenu_Exit;
        /// <summary>
        /// Most Edit items share a suffix with an EDMASK_ constant below, for example EditMenu_Cut
        /// and EDMASK_Cut. EditMenu_Prefs pairs by name with EDMASK_EditPreferences.
        /// </summary>
        public ToolStripMenuItem EditMenuBar;
        /// <summary>
        /// Undo, Redo, Delete and StartEndTimes are public, unlike their neighbours, so code
        /// outside the class can change them directly.
        /// </summary>
        public ToolStripMenuItem EditMenu_Undo;
        public ToolStripMenuItem EditMenu_Redo;
        private ToolStripMenuItem EditMenu_Cut;
        private ToolStripMenuItem EditMenu_Copy;
        private ToolStripMenuItem EditMenu_PasteOver;
        private ToolStripMenuItem EditMenu_PasteMix;
        private ToolStripMenuItem EditMenu_PasteInsert;
        private ToolStripMenuItem EditMenu_PasteSpecial;
        private ToolStripMenuItem EditMenu_MoveToTrack;
        public ToolStripMenuItem EditMenu_Delete;
        private ToolStripMenuItem EditMenu_Silent;
        private ToolStripMenuItem EditMenu_Reverse;
        private ToolStripMenuItem EditMenu_Invert;
        private ToolStripMenuItem EditMenu_SelectAll;
        private ToolStripSeparator EditMenu_sep1;
        private ToolStripMenuItem EditMenu_AllTracksCopy;
        private ToolStripMenuItem EditMenu_AllTracksPaste;
        private ToolStripMenuItem EditMenu_AllTracksDelSel;
        private ToolStripMenuItem EditMenu_AllTracksInsRests;
        private ToolStripSeparator EditMenu_sep2;
        private ToolStripMenuItem EditMenu_InsertNotation;
        private ToolStripMenuItem EditMenu_InsertMidiEvent;
        private ToolStripMenuItem EditMenu_TempoMap;
        private ToolStripMenuItem EditMenu_ChangeNotes;
        public ToolStripMenuItem EditMenu_StartEndTimes;
        private ToolStripMenuItem EditMenu_StretchCompressTime;
        private ToolStripMenuItem EditMenu_SearchAudio;
        private ToolStripSeparator EditMenu_sep4;
        private ToolStripMenuItem EditMenu_ReplaceWithLoop;
        private ToolStripMenuItem EditMenu_InsertRiff;
        private ToolStripMenuItem EditMenu_CopyToRiff;
        private ToolStripMenuItem EditMenu_RiffProps;
        private ToolStripSeparator EditMenu_sep5;
        private ToolStripMenuItem EditMenu_Prefs;
        public ToolStripMenuItem TrackMenuBar;
        /// <summary>
        /// The DecorMenu_ items carry no menu-bar prefix of their own. Rep and Dyn here are parents
        /// of the RepMenu_ and DynMenu_ groups below.
        /// </summary>
        private ToolStripMenuItem DecorMenu_SlurAboveNotes;
        private ToolStripMenuItem DecorMenu_SlurBelowNotes;
        private ToolStripMenuItem DecorMenu_Fermata;
        private ToolStripMenuItem DecorMenu_Trill;
        private ToolStripMenuItem DecorMenu_Grace;
        private ToolStripMenuItem DecorMenu_Caesura;
        private ToolStripMenuItem DecorMenu_Text;
        private ToolStripMenuItem DecorMenu_NewLine;
        private ToolStripMenuItem DecorMenu_UpBeat;
        private ToolStripMenuItem DecorMenu_Rep;
        private ToolStripMenuItem DecorMenu_Dyn;
        private ToolStripMenuItem DecorMenu_Rest;
        /// <summary>
        /// Ten repeat and navigation marks, numbered nowhere and told apart only by name.
        /// </summary>
        private ToolStripMenuItem RepMenu_Begin;
        private ToolStripMenuItem RepMenu_End;
        private ToolStripMenuItem RepMenu_DoubleBar;
        private ToolStripMenuItem RepMenu_EndBar;
        private ToolStripMenuItem RepMenu_DC;
        private ToolStripMenuItem RepMenu_DS;
        private ToolStripMenuItem RepMenu_Segno;
        private ToolStripMenuItem RepMenu_Coda;
        private ToolStripMenuItem RepMenu_PrimaVolta;
        private ToolStripMenuItem RepMenu_SecondaVolta;
        /// <summary>
        /// Ten dynamics items, including two for the pedal.
        /// </summary>
        private ToolStripMenuItem DynMenu_Crescendo;
        private ToolStripMenuItem DynMenu_Decrescendo;
        private ToolStripMenuItem DynMenu_Pp;
        private ToolStripMenuItem DynMenu_P;
        private ToolStripMenuItem DynMenu_Mp;
        private ToolStripMenuItem DynMenu_Mf;
        private ToolStripMenuItem DynMenu_F;
        private ToolStripMenuItem DynMenu_Ff;
        private ToolStripMenuItem DynMenu_Pedal;
        private ToolStripMenuItem DynMenu_RelPedal;
        /// <summary>
        /// Seven rest choices indexed 0 to 6. Any code that maps an index to one of these must stay
        /// within that range.
        /// </summary>
        private ToolStripMenuItem InsRestMenu_0;
        private ToolStripMenuItem InsRestMenu_1;
        private ToolStripMenuItem InsRestMenu_2;
        private ToolStripMenuItem InsRestMenu_3;
        private ToolStripMenuItem InsRestMenu_4;
        private ToolStripMenuItem InsRestMenu_5;
        private ToolStripMenuItem InsRestMenu_6;
        /// <summary>
        /// Four search choices indexed 0 to 3.
        /// </summary>
        private ToolStripMenuItem SearchAudioMenu_0;
        private ToolStripMenuItem SearchAudioMenu_1;
        private ToolStripMenuItem SearchAudioMenu_2;
        private ToolStripMenuItem SearchAudioMenu_3;
        private ToolStripMenuItem TrackMenu_Create;
        /// <summary>
        /// Nine creation choices hang under TrackMenu_Create. Four of them build an audio track
        /// from different sources.
        /// </summary>
        private ToolStripMenuItem CreateTrackStaffMenu;
        private ToolStripMenuItem CreateTrackRhythmStaffMenu;
        private ToolStripMenuItem CreateTrackRhythmRollMenu;
        private ToolStripMenuItem CreateTrackMetronomeClickMenu;
        private ToolStripMenuItem CreateTrackAudioMenu;
        private ToolStripMenuItem CreateTrackAudioFromImportedWavMenu;
        private ToolStripMenuItem CreateTrackAudioFromAudioMixMenu;
        private ToolStripMenuItem CreateTrackAudioFromMidiMixMenu;
        private ToolStripMenuItem CreateTrackAudioFromMidiMixAndAudioMenu;
        private ToolStripMenuItem CreateTrackRewireMenu;
        private ToolStripMenuItem TrackMenu_EraseNotes;
        private ToolStripMenuItem TrackMenu_EraseProperties;
        private ToolStripMenuItem TrackMenu_ResetAutomation;
        private ToolStripMenuItem TrackMenu_Delete;
        private ToolStripMenuItem TrackMenu_Clone;
        private ToolStripMenuItem TrackMenu_MoveUp;
        private ToolStripMenuItem TrackMenu_Merge;
        private ToolStripMenuItem TrackMenu_MakeLoop;
        private ToolStripSeparator TrackMenu_sep5;
        private ToolStripMenuItem TrackMenu_Quantize;
        /// <summary>
        /// Quantize and Transpose each offer the same two scopes: the current track or the entire
        /// song.
        /// </summary>
        private ToolStripMenuItem QuantizeMenu_Track;
        private ToolStripMenuItem QuantizeMenu_EntireSong;
        private ToolStripMenuItem TrackMenu_Transpose;
        private ToolStripMenuItem TransposeMenu_Track;
        private ToolStripMenuItem TransposeMenu_EntireSong;
        private ToolStripMenuItem TrackMenu_Props;
        private ToolStripMenuItem TrackMenu_Accents;
        private ToolStripMenuItem TrackMenu_AddChordLabels;
        private ToolStripMenuItem TrackMenu_Split;
        private ToolStripMenuItem TrackMenu_SplitKybd;
        private ToolStripMenuItem TrackMenu_SplitIntoMonoTracks;
        private ToolStripMenuItem TrackMenu_SplitIntoWavFiles;
        /// <summary>
        /// Each View item is public, apart from the separators and the few private items from
        /// ViewMenu_LyricsEditor down, so outside code can check or enable these entries.
        /// </summary>
        public ToolStripMenuItem ViewMenuBar;
        public ToolStripMenuItem ViewMenu_Mixer;
        public ToolStripMenuItem ViewMenu_MixerAutomation;
        public ToolStripMenuItem ViewMenu_TrackAutomation;
        public ToolStripMenuItem ViewMenu_Composer;
        public ToolStripMenuItem ViewMenu_PianoRoll;
        public ToolStripMenuItem ViewMenu_Tablature;
        public ToolStripMenuItem ViewMenu_NoteProperties;
        public ToolStripMenuItem ViewMenu_EventList;
        public ToolStripMenuItem ViewMenu_Comments;
        public ToolStripMenuItem ViewMenu_Synthesizers;
        public ToolStripMenuItem ViewMenu_AudioLab;
        public ToolStripMenuItem ViewMenu_Latency;
        public ToolStripMenuItem ViewMenu_Performer;
        public ToolStripMenuItem ViewMenu_Catalog;
        public ToolStripMenuItem ViewMenu_Options;
        public ToolStripMenuItem ViewMenu_AudioEditor;
        public ToolStripMenuItem ViewMenu_Metronome;
        public ToolStripMenuItem ViewMenu_Accessories;
        private ToolStripSeparator ViewMenu_sep1;
        private ToolStripMenuItem ViewMenu_LyricsEditor;
        private ToolStripSeparator ViewMenu_sep2;
        private ToolStripMenuItem ViewMenu_KybdGuitar;
        private ToolStripMenuItem ViewMenu_AudioVol;
        /// <summary>
        /// The two audio-volume choices, recording and playback, live under ViewMenu_AudioVol.
        /// </summary>
        private ToolStripMenuItem MenuViewAudioVol_Rec;
        private ToolStripMenuItem MenuViewAudioVol_Play;
        private ToolStripMenuItem ViewMenu_Ringtone;
        private ToolStripMenuItem ViewMenu_PolyphonicDemand;
        private ToolStripSeparator ViewMenu_sep3;
        private ToolStripSeparator ViewMenu_sep4;
        private ToolStripMenuItem ViewMenu_DalleRixUpgrade;
        public ToolStripMenuItem PracticeMenuBar;
        /// <summary>
        /// Practice items nest up to three levels: PracticeMenu_Scales holds hand-count groups, and
        /// each group holds a numbered run of items.
        /// </summary>
        private ToolStripMenuItem PracticeMenu_Notes;
        private ToolStripMenuItem PracticeMenu_Chords;
        private ToolStripMenuItem PracChordMenu_0;
        private ToolStripMenuItem PracChordMenu_1;
        private ToolStripMenuItem PracticeMenu_Scales;
        private ToolStripMenuItem PracScalesMenu_0;
        private ToolStripMenuItem PracScalesMaj1HandMenu;
        /// <summary>
        /// The indices run on across the four groups rather than restarting: 0 to 11 here, 12 to
        /// 23, 24 to 35 and 36 to 47, twelve per group and 48 in all. For example, index 25 is the
        /// second item of the third group (25 − 24 = 1).
        /// </summary>
        private ToolStripMenuItem PracScales1Menu_0;
        private ToolStripMenuItem PracScales1Menu_1;
        private ToolStripMenuItem PracScales1Menu_2;
        private ToolStripMenuItem PracScales1Menu_3;
        private ToolStripMenuItem PracScales1Menu_4;
        private ToolStripMenuItem PracScales1Menu_5;
        private ToolStripMenuItem PracScales1Menu_6;
        private ToolStripMenuItem PracScales1Menu_7;
        private ToolStripMenuItem PracScales1Menu_8;
        private ToolStripMenuItem PracScales1Menu_9;
        private ToolStripMenuItem PracScales1Menu_10;
        private ToolStripMenuItem PracScales1Menu_11;
        private ToolStripMenuItem PracScalesMaj2HandMenu;
        /// <summary>
        /// Continues the shared numbering at 12 to 23.
        /// </summary>
        private ToolStripMenuItem PracScales2Menu_12;
        private ToolStripMenuItem PracScales2Menu_13;
        private ToolStripMenuItem PracScales2Menu_14;
        private ToolStripMenuItem PracScales2Menu_15;
        private ToolStripMenuItem PracScales2Menu_16;
        private ToolStripMenuItem PracScales2Menu_17;
        private ToolStripMenuItem PracScales2Menu_18;
        private ToolStripMenuItem PracScales2Menu_19;
        private ToolStripMenuItem PracScales2Menu_20;
        private ToolStripMenuItem PracScales2Menu_21;
        private ToolStripMenuItem PracScales2Menu_22;
        private ToolStripMenuItem PracScales2Menu_23;
        private ToolStripMenuItem PracScalesMenu_3;
        private ToolStripMenuItem PracScalesMinor1HandMenu;
        /// <summary>
        /// Continues at 24 to 35.
        /// </summary>
        private ToolStripMenuItem PracScales3Menu_24;
        private ToolStripMenuItem PracScales3Menu_25;
        private ToolStripMenuItem PracScales3Menu_26;
        private ToolStripMenuItem PracScales3Menu_27;
        private ToolStripMenuItem PracScales3Menu_28;
        private ToolStripMenuItem PracScales3Menu_29;
        private ToolStripMenuItem PracScales3Menu_30;
        private ToolStripMenuItem PracScales3Menu_31;
        private ToolStripMenuItem PracScales3Menu_32;
        private ToolStripMenuItem PracScales3Menu_33;
        private ToolStripMenuItem PracScales3Menu_34;
        private ToolStripMenuItem PracScales3Menu_35;
        private ToolStripMenuItem PracScalesMinor2HandMenu;
        /// <summary>
        /// Last run, 36 to 47.
        /// </summary>
        private ToolStripMenuItem PracScales4Menu_36;
        private ToolStripMenuItem PracScales4Menu_37;
        private ToolStripMenuItem PracScales4Menu_38;
        private ToolStripMenuItem PracScales4Menu_39;
        private ToolStripMenuItem PracScales4Menu_40;
        private ToolStripMenuItem PracScales4Menu_41;
        private ToolStripMenuItem PracScales4Menu_42;
        private ToolStripMenuItem PracScales4Menu_43;
        private ToolStripMenuItem PracScales4Menu_44;
        private ToolStripMenuItem PracScales4Menu_45;
        private ToolStripMenuItem PracScales4Menu_46;
        private ToolStripMenuItem PracScales4Menu_47;
        private ToolStripMenuItem PracTimingMenu;
        /// <summary>
        /// The timing and ear groups use small zero-based indices: 0 to 1 and 0 to 3.
        /// </summary>
        private ToolStripMenuItem PracTimingMenu_0;
        private ToolStripMenuItem PracTimingMenu_1;
        private ToolStripMenuItem PracEarMenu;
        private ToolStripMenuItem PracEarMenu_0;
        private ToolStripMenuItem PracEarMenu_1;
        private ToolStripMenuItem PracEarMenu_2;
        private ToolStripMenuItem PracEarMenu_3;
        private ToolStripMenuItem PracticeMenu_CopyMe;
        private ToolStripMenuItem PracticeMenu_Catalog;
        public ToolStripMenuItem HelpMenuBar;
        /// <summary>
        /// Help items are private. The two separators split the list into three blocks.
        /// </summary>
        private ToolStripMenuItem HelpMenu_Search;
        private ToolStripMenuItem HelpMenu_GettingStarted;
        private ToolStripMenuItem HelpMenu_UsersGuide;
        private ToolStripMenuItem HelpMenu_HowDoI;
        private ToolStripMenuItem HelpMenu_CommonProblems;
        private ToolStripMenuItem HelpMenu_Terminology;
        private ToolStripMenuItem HelpMenu_Connections;
        private ToolStripSeparator HelpMenu_sep1;
        private ToolStripMenuItem HelpMenu_Forum;
        private ToolStripMenuItem HelpMenu_Links;
        private ToolStripMenuItem HelpMenu_Upgrade;
        private ToolStripMenuItem HelpMenu_Catalog;
        private ToolStripSeparator HelpMenu_sep2;
        private ToolStripMenuItem HelpMenu_About;
        /// <summary>
        /// Three more public top-level entries on the main strip, separate from the File to Help
        /// drop-downs.
        /// </summary>
        public ToolStripMenuItem BackMenuBar;
        public ToolStripMenuItem UndoMenuBar;
        public ToolStripMenuItem RedoMenuBar;
        /// <summary>
        /// Context menu for notes. It and all its items are public, so views outside MDI can show
        /// it and read or toggle entries.
        /// </summary>
        public ContextMenuStrip mnuNoteAttrBar;
        public ToolStripMenuItem mnuNoteAttr_Properties;
        public ToolStripMenuItem mnuNoteAttr_Lengthen;
        public ToolStripMenuItem mnuNoteAttr_Shorten;
        public ToolStripSeparator mnuNoteAttr_sep1;
        public ToolStripMenuItem mnuNoteAttr_TieToNext;
        public ToolStripMenuItem mnuNoteAttr_BeamToNext;
        public ToolStripMenuItem mnuNoteAttr_Staccato;
        public ToolStripMenuItem mnuNoteAttr_Lyrics;
        public ToolStripMenuItem mnuNoteAttr_ShiftLyricsLeft;
        public ToolStripMenuItem mnuNoteAttr_ShiftLyricsRight;
        public ToolStripMenuItem mnuNoteAttr_ChordLabel;
        public ToolStripMenuItem mnuNoteAttr_ArpeggiatedChord;
        public ToolStripMenuItem mnuNoteAttr_MidiEffects;
        public ToolStripMenuItem mnuNoteAttr_ShowNotesDuration;
        public ToolStripMenuItem mnuNoteAttr_Transpose;
        public ToolStripMenuItem mnuNoteAttr_Reverse;
        public ToolStripMenuItem mnuNoteAttr_Invert;
        public ToolStripMenuItem mnuNoteAttr_ChangeOrDelAllOfThisNote;
        public ToolStripMenuItem mnuNoteAttr_MoveNoteToOtherClef;
        public ToolStripMenuItem mnuNoteAttr_MoveNoteAndHigherToNewTrack;
        public ToolStripMenuItem mnuNoteAttr_MoveToTrack;
        public ToolStripMenuItem mnuNoteAttr_PlaySelectionInALoop;
        public ToolStripSeparator mnuNoteAttr_sep2;
        public ToolStripMenuItem mnuNoteAttr_SplitInto2Notes;
        public ToolStripMenuItem mnuNoteAttr_JoinWithPrevNote;
        public ToolStripMenuItem mnuNoteAttr_JoinWithNextNote;
        public ToolStripMenuItem mnuNoteAttr_StretchToStartOfMeasure;
        public ToolStripMenuItem mnuNoteAttr_CompressToStartOfMeasure;
        public ToolStripSeparator mnuNoteAttr_sep3;
        public ToolStripMenuItem mnuNoteAttr_SelectAllTreble;
        public ToolStripMenuItem mnuNoteAttr_SelectAllBass;
        public ToolStripMenuItem mnuNoteAttr_SelectAll;
        /// <summary>
        /// The note context menu repeats Undo, Redo, Delete, Cut, Copy and Paste, so these actions
        /// exist both here and as Edit menu items.
        /// </summary>
        public ToolStripMenuItem mnuNoteAttr_Undo;
        public ToolStripMenuItem mnuNoteAttr_Redo;
        public ToolStripMenuItem mnuNoteAttr_Delete;
        public ToolStripMenuItem mnuNoteAttr_Cut;
        public ToolStripMenuItem mnuNoteAttr_Copy;
        public ToolStripMenuItem mnuNoteAttr_Paste;
        /// <summary>
        /// Context menu for the track list, with nine public items.
        /// </summary>
        public ContextMenuStrip mnuTrkListContextBar;
        public ToolStripMenuItem mnuTrkListContext_Mute;
        public ToolStripMenuItem mnuTrkListContext_Solo;
        public ToolStripMenuItem mnuTrkListContext_MoveUp;
        public ToolStripMenuItem mnuTrkListContext_Rename;
        public ToolStripMenuItem mnuTrkListContext_Clone;
        public ToolStripMenuItem mnuTrkListContext_EraseNotes;
        public ToolStripMenuItem mnuTrkListContext_ResetAutomation;
        public ToolStripMenuItem mnuTrkListContext_PanVolAllTracks;
        public ToolStripMenuItem mnuTrkListContext_Delete;
        /// <summary>
        /// Context menu for the rhythm view, with fifteen public items.
        /// </summary>
        public ContextMenuStrip mnuRhythmContextBar;
        public ToolStripMenuItem mnuRhythmContext_EditWithLoopEditor;
        public ToolStripMenuItem mnuRhythmContext_EditWithStaffEditor;
        public ToolStripMenuItem mnuRhythmContext_RenameLoop;
        public ToolStripMenuItem mnuRhythmContext_HideLoop;
        public ToolStripMenuItem mnuRhythmContext_DeleteLoop;
        public ToolStripMenuItem mnuRhythmContext_HideInst;
        public ToolStripMenuItem mnuRhythmContext_ChangeOrDelAllOfThisNote;
        public ToolStripMenuItem mnuRhythmContext_DelAllOfThisNote;
        public ToolStripMenuItem mnuRhythmContext_AddSounds;
        public ToolStripMenuItem mnuRhythmContext_AddAllUsedInsts;
        public ToolStripMenuItem mnuRhythmContext_MoveNotesToNewLoop;
        public ToolStripMenuItem mnuRhythmContext_EditThisSample;
        public ToolStripMenuItem mnuRhythmContext_AssignSoundToKey;
        public ToolStripMenuItem mnuRhythmContext_PlayLoopOnce;
        public ToolStripMenuItem mnuRhythmContext_PlayLoopRepeatedly;
        /// <summary>
        /// Tool context menu. Only RemoveLink is public, so outside code can reach that one item
        /// but not the rest.
        /// </summary>
        public ContextMenuStrip mnuContextPtoolBar;
        private ToolStripMenuItem mnuToolContext_Properties;
        public ToolStripMenuItem mnuToolContext_RemoveLink;
        private ToolStripMenuItem mnuToolContext_RemoveTool;
        private ToolStripSeparator mnuContext_sep1;
        private ToolStripMenuItem mnuToolContext_Cancel;
        /// <summary>
        /// Percussion-map context menu. Properties and Delete are public and the rest private.
        /// </summary>
        public ContextMenuStrip mnuPercMapContextBar;
        public ToolStripMenuItem mnuPercMapContext_Properties;
        private ToolStripSeparator mnuPercMapContext_sep1;
        private ToolStripMenuItem mnuPercMapContext_Add;
        private ToolStripMenuItem mnuPercMapContext_Copy;
        private ToolStripMenuItem mnuPercMapContext_Paste;
        private ToolStripMenuItem mnuPercMapContext_ChangeNotes;
        public ToolStripMenuItem mnuPercMapContext_Delete;
        /// <summary>
        /// Context menu for wave views, with cut, copy, delete, three paste modes and punch-in
        /// limits.
        /// </summary>
        public ContextMenuStrip mnuWavContextBar;
        public ToolStripMenuItem mnuWavContext_Delete;
        public ToolStripMenuItem mnuWavContext_Cut;
        public ToolStripMenuItem mnuWavContext_Copy;
        public ToolStripMenuItem mnuWavContext_PasteOver;
        public ToolStripMenuItem mnuWavContext_PasteMix;
        public ToolStripMenuItem mnuWavContext_PasteInsert;
        public ToolStripMenuItem mnuWavContext_SetPunchInLimits;
        /// <summary>
        /// Container for the form's non-control components. It is null unless assigned.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Edit-focus codes. Uninitialized is −1 and the rest run 1 to 7, so no code uses 0. A
        /// focus variable left at the int default of 0 therefore matches none of them.
        /// </summary>
        public static int EDIT_FOCUS_Uninitialized = -1;

        public static int EDIT_FOCUS_None = 1;

        public static int EDIT_FOCUS_Wave = 2;

        public static int EDIT_FOCUS_Staff = 3;

        public static int EDIT_FOCUS_Rhythm = 4;

        public static int EDIT_FOCUS_TrkNotes = 5;

        public static int EDIT_FOCUS_EventList = 6;

        public static int EDIT_FOCUS_Autom = 7;

        /// <summary>
        /// Each EDMASK_ is one bit of a long, so any set of commands fits in one value. For
        /// example, Cut | Copy = 4 | 8 = 12, and (12 &amp; EDMASK_Copy) != 0 tests for Copy.
        /// </summary>
        public static long EDMASK_Undo = 1L << 0;

        public static long EDMASK_Redo = 1L << 1;

        public static long EDMASK_Cut = 1L << 2;

        public static long EDMASK_Copy = 1L << 3;

        public static long EDMASK_PasteOver = 1L << 4;

        public static long EDMASK_PasteMix = 1L << 5;

        public static long EDMASK_PasteInsert = 1L << 6;

        public static long EDMASK_PasteSpecial = 1L << 7;

        public static long EDMASK_Delete = 1L << 8;

        public static long EDMASK_MoveToTrack = 1L << 9;

        public static long EDMASK_Silent = 1L << 10;

        public static long EDMASK_Reverse = 1L << 11;

        public static long EDMASK_Invert = 1L << 12;

        public static long EDMASK_SelectAll = 1L << 13;

        /// <summary>
        /// Bit 14 is skipped between SelectAll and AllTracksCopy. Bit 19 is skipped after
        /// AllTracksInsRests.
        /// </summary>
        public static long EDMASK_AllTracksCopy = 1L << 15;

        public static long EDMASK_AllTracksPaste = 1L << 16;

        public static long EDMASK_AllTracksDelSel = 1L << 17;

        public static long EDMASK_AllTracksInsRests = 1L << 18;

        public static long EDMASK_InsertNotation = 1L << 20;

        public static long EDMASK_InsertMidiEvent = 1L << 21;

        public static long EDMASK_TempoMap = 1L << 22;

        public static long EDMASK_ChangeNotes = 1L << 23;

        public static long EDMASK_StartEndTimes = 1L << 24;

        public static long EDMASK_StretchCompressTime = 1L << 25;

        public static long EDMASK_SearchAudio = 1L << 26;

        /// <summary>
        /// Bit 27 is unused. Bit 28 is ReplaceWithLoop, declared last.
        /// </summary>
        public static long EDMASK_InsertRiff = 1L << 29;

        public static long EDMASK_CopyToRiff = 1L << 30;

        /// <summary>
        /// 1L &lt;&lt; 31 = 2147483648, which is still positive as a long. The same shift on an int
        /// would yield int.MinValue.
        /// </summary>
        public static long EDMASK_RiffProps = 1L << 31;

        /// <summary>
        /// Bit 33 needs the long type: 1L &lt;&lt; 33 = 8589934592. As an int shift the count would
        /// be masked to 33 &amp; 31 = 1, giving 2, the same bit as EDMASK_Redo. Bit 32 is unused.
        /// </summary>
        public static long EDMASK_EditPreferences = 1L << 33;

        /// <summary>
        /// Declared after bit 33 but holds bit 28, so the masks are not in bit order. Check the
        /// shift, not the position, when adding a flag.
        /// </summary>
        public static long EDMASK_ReplaceWithLoop = 1L << 28;

        /// <summary>
        /// Recent-list length. It equals the literal 10 used to size both recent arrays and the
        /// count of FileMenu_Recent items, so all four must change together.
        /// </summary>
        public static int C_RECENT_FILE = 10;

        /// <summary>
        /// Two fixed name strings, one for files and one for programs, mirroring the two recent
        /// arrays.
        /// </summary>
        public static string SZ_recentFile = "recentFile";

        public static string SZ_recentProg = "recentProg";

        /// <summary>
        /// Both arrays start with ten null slots, so code reading them must allow for null entries
        /// until they are filled.
        /// </summary>
        public static string[] m_rgRecentFiles = new string[10];

        public static string[] m_rgRecentPerfProg = new string[10];

        /// <summary>
        /// Null until assigned, unlike the string arrays, which are created here.
        /// </summary>
        public static ToolStripItem[] m_rgRecentFileMenuItems;

        /// <summary>
        /// Public static ints, starting at 0 until set.
        /// </summary>
        public static int g_memCkbPhys;

        public static int g_memCkbAvail;

        /// <summary>
        /// Starts as an empty Rectangle, with all coordinates and sizes 0.
        /// </summary>
        public static Rectangle m_rcScreens;

        /// <summary>
        /// Static bool, false until set.
        /// </summary>
        private static bool acop;

        /// <summary>
        /// These static ints carry no initializer, so each reads 0 until some code assigns it.
        /// </summary>
        private static int MDI_LEFT_MARGIN;

        private static int SAM_ShowAll;

        private static int SAM_OwnerDraw;

        private static int MSEC_SPLASH;

        private static int C_MDI_FORMS;

        /// <summary>
        /// Both form arrays are null until created. A count such as m_cForms or m_cFormsPrev
        /// starting at 0 keeps them consistent while empty.
        /// </summary>
        private static IAsEditForm[] m_rgForms;

        private static IAsEditForm[] m_rgFormsPrev;

        /// <summary>
        /// Null until a splash form is assigned.
        /// </summary>
        private static Intro m_frmSplashScreen;

        /// <summary>
        /// Null until assigned.
        /// </summary>
        private static ToolStripMenuItem m_miViewMenuCheck;

        /// <summary>
        /// An unassigned enum field holds 0, which for FormWindowState is Normal.
        /// </summary>
        private static FormWindowState m_iWinStatePrev;

        /// <summary>
        /// A 32-bit int mask, unlike the 64-bit edit-menu masks, so only bits 0 to 31 fit.
        /// </summary>
        private static int m_maskAlreadyShown;

        /// <summary>
        /// Frozen-form and form counts both start at 0.
        /// </summary>
        private static int m_cFormsFrozen;

        private static int m_cForms;

        private static int m_msecSplashStarted;

        private static int m_cFormsPrev;

        private static int m_yBottomForm;

        /// <summary>
        /// Static int, 0 until set.
        /// </summary>
        private static int m_iFocusCutCopy;

        /// <summary>
        /// A twip is 1/1440 inch, so at 96 DPI one pixel spans 1440 / 96 = 15 twips. Both fields
        /// read 0 until assigned.
        /// </summary>
        private static float m_xTwipsPerPixel;

        private static float m_yTwipsPerPixel;

        /// <summary>
        /// Previous position and size values, all 0 until first stored.
        /// </summary>
        private static int m_yTopPrev;

        private static int m_xLeftPrev;

        /// <summary>
        /// False until set.
        /// </summary>
        private static bool m_fFinishingAddingMdiChildForms;

        private static int m_mdiWidthPrev;

        private static int m_mdiHeightPrev;

        private static int m_widthPrev;

        private static int m_heightPrev;

        /// <summary>
        /// An int, unlike the long masks below, so it cannot hold edit bits above 31 such as
        /// EDMASK_EditPreferences.
        /// </summary>
        private static int m_menuMaskPrev;

        /// <summary>
        /// Both edit-menu masks are long so they can carry every EDMASK_ bit, including bit 33.
        /// They start at 0, meaning no bit is set.
        /// </summary>
        private static long m_maskEditMenuEnable;

        private static long m_maskEditMenuVisible;

        /// <summary>
        /// Scale factors read 0, not 1, until assigned.
        /// </summary>
        private static float m_fltScaleX;

        private static float m_fltScaleY;

        /// <summary>
        /// Version strings are null until assigned.
        /// </summary>
        private static string m_strVer;

        private static string m_strVer1;

        /// <summary>
        /// Three CPU-related ints, each 0 at start.
        /// </summary>
        private static int m_msecCpuUsagePrev;

        private static int m_msecCpuTimeTotalPrev;

        private static int m_iPercentCpuDisplay;

        /// <summary>
        /// Both flags start false.
        /// </summary>
        private static bool m_fLargeDPI;

        private static bool m_fMenuHasFocus;

        /// <summary>
        /// Imports the Win32 call that sets a process's minimum and maximum working-set sizes.
        /// UIntPtr matches the pointer-width SIZE_T parameters. ExactSpelling binds the exact
        /// export name, and CharSet has no effect here because no parameter is a string.
        /// SetLastError lets a caller read Marshal.GetLastWin32Error after a false return.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool SetProcessWorkingSetSize(IntPtr hProcess, UIntPtr dwMinimumWorkingSetSize, UIntPtr dwMaximumWorkingSetSize);
    }
}
