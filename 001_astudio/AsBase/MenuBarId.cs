using System;

namespace AsBase
{
	// Menu bars (MDI.DoMenu; the top menus' Tags in the MDI designer: File 0 .. Help 5, and 6..8
	// on Back/Undo/Redo) and, for the Edit and Track menus, the item Tags (MDI.DoEditMenu,
	// DoTrackMenu).
	public enum MenuBarId
	{
		IFile = 0,
		IEdit = 1,
		ITrack = 2,
		IView = 3,
		IPrac = 4,
		IHelp = 5,
		ICreateTrack = 9,
		IEditNote = 10,
		IEditTime = 11,
		ITrkCompos = 12,
		ITrkCompos2 = 13,
		IMusicHarmany = 14,
		IMusicDrums = 15,
		IToolTranspose = 16,
		IToolPerform = 17,
		IAudioWaveIn = 18,
		ITrkRoll = 19,
		IAudioAlgFx = 20,
		ITrkEvLst = 21,
		IAudio = 22,
		IEditQuantize = 23,
		ITrkW = 24,
		IMusicDictate = 25,
		IAudioPerformer = 26,
		IClipboard = 27,
		IToolTools = 28,
		ITrkStaff = 29,
		IToolLoopTrk = 30,
		IMetronome = 31,
		IMusicDecorat = 32,

		// Edit menu items (EditMenu_* Tags)
		IEditUndo = 0,
		IEditSelectAll = 13,
		IEditModifyTempo = 22,
		IEditRiffProps = 31,
		ITabEditor = 33,		// Preferences...

		// Track menu items (TrackMenu_* Tags)
		ITrackErase = 1,
		ITrackEraseStream = 2,
		ITrackEraseStreamOne = 3,
		ITrackDelete = 4,
		ITrackClone = 5,
		ITrackUpInList = 6,
		ITrackMerge = 7,
		ITrackMakeLoop = 8,
		ITrackSeparator = 9,
		ITrackReserved = 10,
		ITrackSynthSetup = 11,
		ITrackProps = 12,
		ITrackAccent = 13,
		ITrackChords = 14,
		ITrackSplit = 15,
		ITrackKybd = 16,
		ITrackConvDwnSep = 17,
		ITrackConvSep = 18,
	}
}
