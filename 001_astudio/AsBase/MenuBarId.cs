using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum MenuBarId
	{
		IAudio = 0,
		IAudioAlgFx = 1,
		IAudioPerformer = 2,
		IAudioWaveIn = 3,
		IClipboard = 4,
		ICreateTrack = 5,
		IEdit = 6,
		IEditModifyTempo = 7,
		IEditNote = 8,
		IEditQuantize = 9,
		IEditRiffProps = 10,
		IEditSelectAll = 11,
		IEditTime = 12,
		IEditUndo = 13,
		IFile = 14,
		IHelp = 15,
		IMetronome = 16,
		IMusicDecorat = 17,
		IMusicDictate = 18,
		IMusicDrums = 19,
		IMusicHarmany = 20,
		IPrac = 21,
		ITabEditor = 22,
		IToolLoopTrk = 23,
		IToolPerform = 24,
		IToolTools = 25,
		IToolTranspose = 26,
		ITrack = 27,
		ITrackAccent = 28,
		ITrackChords = 29,
		ITrackClone = 30,
		ITrackConvDwnSep = 31,
		ITrackConvSep = 32,
		ITrackDelete = 33,
		ITrackErase = 34,
		ITrackEraseStream = 35,
		ITrackEraseStreamOne = 36,
		ITrackKybd = 37,
		ITrackMakeLoop = 38,
		ITrackMerge = 39,
		ITrackProps = 40,
		ITrackReserved = 41,
		ITrackSeparator = 42,
		ITrackSplit = 43,
		ITrackSynthSetup = 44,
		ITrackUpInList = 45,
		ITrkCompos = 46,
		ITrkCompos2 = 47,
		ITrkEvLst = 48,
		ITrkRoll = 49,
		ITrkStaff = 50,
		ITrkW = 51,
		IView = 52,
	}
}
