using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class SeqMgr
	{
		// GetDuration flags of the whole song, disabled tracks included.
		public static int DURF_Forced { get { return SEQDUR_IncludeDisabledTracks | SEQDUR_IncludeAudioTracks |
			SEQDUR_IncludeMidiTracks | SEQDUR_ReturnTicks; } }
		// InsertTrack kinds (TrkUtil.TrackKind): a MIDI track at the end, or the rhythm track of
		// Track > Create > Rhythm Track (Grid/Loop editor), the kind the piano roll's grid reads (1).
		public static int InsertAtEndOfList = 0;
		public static int InsertRewireTrack = 1;
		public static int MIDI_FEEDBACK_PROBLEM = 0x40;	// SeqSummary bit
		// DlgTime unit indexes, the TIMEUNITS_ values they show.
		public const int Time_MIDI = 0;
		public const int Time_Ticks = 0;
		public const int Time_Samples = 1;
		public const int Time_HMS = 2;
		public const int Time_Msec = 2;

		// Replaces the song by a new untitled one (or by a copy of the template when the options
		// ask for it). Returns false if the user cancels saving the old song.
		public static bool FileNew()
			{
			if ( !QuerySave0( true ) )
				return false;
			string strTemplate = RegUtilAs.TestRegBit( 186 ) ? RegUtilAs.GetRegSetting( SZ_TemplatePath ) : "";
			m_pathTemplate = "";
			if ( !String.IsNullOrEmpty( strTemplate ) && BaseFileUtil.FileExists( strTemplate ) && LoadSong1( strTemplate ) )
				m_pathTemplate = strTemplate;
			else
				{
				g.Seq.TimeDivision = RegUtilAs.GetRegSettingLong( SZ_TicksQNote, 960 );	// Options, MIDI: ticks per quarter note for new songs
				NewSong();
				}
			SetSongFilePath( CreateUntitledFile( PageMgr.SZ_mid ) );
			g.Seq.Path = m_songFullpath;
			m_songDirLoaded = "";
			m_songFilenameLoaded = "";
			m_songExtLoaded = "";
			g.Seq.Modified = 0;
			g.Core.FileChanged();
			return true;
			} // FileNew

		// Reads g.Seq.Path into g.Seq and restores what the save wrote into the song. Returns the
		// engine's result, 0 on success.
		public static int LoadSong()
			{
			// a .wav file (a command line or playlist song) opens as LoadSong1 opens it
			string strDir = "", strFilename = "", strExt = "";
			BaseFileUtil.SplitPath( g.Seq.Path, ref strDir, ref strFilename, ref strExt );
			if ( String.Compare( strExt, PageMgr.SZ_wav, true ) == 0 )
				return LoadSong1( g.Seq.Path ) ? 0 : -1;
			m_fLoadSongOnStack = true;
			m_fLoadSongCancel = false;
			m_strVerSongLoaded = "";
			int hr = g.Seq.Load();
			if ( hr != 0 || m_fLoadSongCancel )
				{
				ErrMgr.MsgIfHresult1( hr, g.Seq.Path );
				m_fLoadSongOnStack = false;
				return hr != 0 ? hr : -1;
				}
			SetSequenceCur( g.Seq );
			UpdateSongFlags( true );
			// a MIDI format 0 song becomes format 1 with one track per channel
			if ( g.Seq.Format == 0 && g.Tracks.Count() > 0 )
				ConvertMidi0ToMidi1( 1 );
			LoadSongProps();
			LoadTempo();
			LoadTimeSig();
			SyncTrackTimeSigsAfterLoad();
			AlignMeasuresInAllTracks();
			LoadTrackSynths();
			LoadTrackDisabled();
			LoadLyricsFont();
			SampleMgr.LoadSongSamples();
			DXUtil.EffLoadSong();
			// the first visible track is active, as RestoreOriginalSequence leaves a song (the position updates reach the views only then)
			g.Core.SetTrackActive( g_fHideTrack1 + 1 );
			PosMgr.FileContentChanged();
			g.Seq.Modified = 0;
			m_fLoadSongOnStack = false;
			return 0;
			} // LoadSong

		// Save: an untitled song is saved through Save As.
		public static unsafe bool FileSaveMenu(bool fCopyEvenIfUntitled)
			{
			if ( IsUntitledPath( g.Seq.Path ) )
				return FileSaveAsMenu();
			int flagsSave = fCopyEvenIfUntitled ? FLAGS_SAVE_CopyEvenIfUntitled : 0;
			return FileSave( &flagsSave );
			} // FileSaveMenu

		public static unsafe bool FileSaveAsMenu()
			{
			string fullpath = m_songFullpath;
			if ( Script.IsActive() )
				fullpath = Script.GetNextStrArg();
			else if ( !PageMgr.PromptPathSong( ref fullpath, PageMgr.PROMPT_PATH_Save | PageMgr.PROMPT_SONG_Mid ) )
				return false;
			int flagsSave = 0;
			if ( !FileSaveSong( fullpath, &flagsSave ) )
				return false;
			MDI.RecentFileListAdd( fullpath );
			return true;
			} // FileSaveAsMenu

		public static void FileMergeMenu()
			{
			string fullpath = null;
			if ( Script.IsActive() )
				fullpath = Script.GetNextStrArg();
			else if ( !PageMgr.PromptPathSong( ref fullpath, PageMgr.PROMPT_PATH_Open | PageMgr.PROMPT_SONG_Merge ) )
				return;
			FileMergeSong( fullpath );
			} // FileMergeMenu

		// Adds every track of another song file after the tracks of the current song.
		public static void FileMergeSong( string fullpath )
			{
			MidiSequence seqMerge;
			if ( ErrMgr.MsgIfHresult( g.HSnd.CreateSequence( out seqMerge ) ) )
				return;
			seqMerge.Path = fullpath;
			if ( ErrMgr.MsgIfHresult1( seqMerge.Load(), fullpath ) )
				return;

			RecPlay.StopPlaying( false );
			PageMgr.HourGlass( true );
			// a format 1 song keeps its tempo map on a first track that is not merged
			int iTrackFirst = ( seqMerge.Format == 1 && seqMerge.Tracks.Count() > 1 ) ? 2 : 1;
			for ( int iTrack = iTrackFirst; iTrack <= seqMerge.Tracks.Count(); ++iTrack )
				{
				// a blank track that keeps the merged track's name, channels and programs
				int iTrackNew = TrkUtil.TrackCreate( 5, -1 );
				if ( iTrackNew == -1 )
					break;
				TrkUtil.MergeTrack( seqMerge, iTrack, g.Seq, iTrackNew, 0, Int32.MaxValue, 0,
					0, 127, TrkUtil.MERGETRACK_CopyAll );
				TrkUtil.SetTrackAttr( iTrackNew, TrkUtil.ATTR_TRACKNAME,
					TrkUtil.GetTrackAttr1( seqMerge.Tracks[iTrack], TrkUtil.ATTR_TRACKNAME ) );
				TrkUtil.EnsureTrackHasName( iTrackNew );
				TrkUtil.EnsureTrackHasSynth( iTrackNew );
				TrkUtil.EnsureTrackHasChan( iTrackNew, -1 );
				TrkUtil.EnsureTrackHasBankProg( iTrackNew );
				g.Core.FileTrackListChanged( iTrackNew );
				}
			seqMerge.Unload();
			Undo.UndoClear();
			SetSeqModified();
			SynthMgr.SyncPortChanProgs();
			PageMgr.HourGlass( false );
			g.Core.FileContentChanged();
			} // FileMergeSong

		// Puts the song aside and makes an empty current sequence (RestoreOriginalSequence
		// brings the song back).
		public static void MakeTempSequence()
			{
			if ( m_seqSave != null )
				return;
			MidiSequence seqTemp;
			if ( ErrMgr.MsgIfHresult( g.HSnd.CreateSequence( out seqTemp ) ) )
				return;
			// no hidden first track: the Performer's tools and the Audio Lab count their tracks from 1
			seqTemp.Format = 0;
			SynthMgr.SetMidiStatusAtMost( 0 );
			m_seqSave = g.Seq;
			SetSequenceCur( seqTemp );
			NewSong();
			} // MakeTempSequence

		// Audio needs a song folder: an untitled song is first saved under a name the user
		// gives. Returns true if the song has a name.
		public static bool SongFileNeedsAName()
			{
			if ( m_seqSave != null || !IsUntitledSong() )
				return true;
			return FileSaveAsMenu();
			} // SongFileNeedsAName
	}
}
