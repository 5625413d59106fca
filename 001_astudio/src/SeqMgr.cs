using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using AsNative;
using AsBase;

namespace astudio
	{
	public partial class SeqMgr
		{
		// statics ====
		public static string SZ_FolderForNewSongs = "FolderForNewSongs";
		public static string SZ_TemplatePath      = "TemplatePath";
		public static string SZ_songDir           = "songDir";
		public static string SZ_TicksQNote        = "TicksQNote";
		public static string SZ_Untitled          = "Untitled";
		public static string SZ_Time              = "Time";
		public static string SZ_FPS               = "FPS";

		public static int FPS_Default = 30;

		// bit flags for GetDuration
		public static int SEQDUR_IncludeDisabledTracks = 1;
		public static int SEQDUR_IncludeAudioTracks    = 2;
		public static int SEQDUR_IncludeMidiTracks     = 4;
		public static int SEQDUR_ReturnTicks           = 8;
		public static int SEQDUR_ReturnMsec            = 0x10;

		// 1 when the first track of the sequence is the hidden track
		public static int g_fHideTrack1;

		// The minimum note length allowed.
		public static int MINNOTE_4th  = 0;  // note lengths less than one beat are not allowed
		public static int MINNOTE_8th  = 1;  // no note lengths less than one eighth of a beat
		public static int MINNOTE_16th = 2;
		public static int MINNOTE_32nd = 3;
		public static int MINNOTE_64th = 4;  // no note lengths less than 1/64 of a beat

		// time display units
		public static int TIMEUNITS_ticks          = 0;
		public static int TIMEUNITS_samples        = 1;
		public static int TIMEUNITS_msecHrMinSecFr = 2;
		public static int TIMEUNITS_msecHrMinSec   = 3;
		public static int TIMEUNITS_msecHrMinSecRev = 4;
		public static int TIMEUNITS_msecHrMin      = 5;
		public static int TIMEUNITS_ticksHuman     = 6;

		// indexes into the time array
		public static int RGI_TIME_Hour    = 0;
		public static int RGI_TIME_Minute  = 1;
		public static int RGI_TIME_Second  = 2;
		public static int RGI_TIME_Frame   = 3;
		public static int RGI_TIME_Measure = 0;
		public static int RGI_TIME_Beat    = 1;
		public static int RGI_TIME_Tick    = 2;
		public static int RGI_TIME_Sample  = 0;    // when TIMEUNITS_samples is used

		// flags for saving
		public static int FILE_SAVE_SavingUntitled          = 1;
		public static int FILE_SAVE_ToDifferentFileOrFolder = 2;
		public static int FILE_SAVE_PromptMoveOrCopy        = 4;
		public static int FILE_SAVE_MoveDontCopy            = 8;

		public static int FLAGS_SAVE_CopyEvenIfUntitled     = 0x10;

		public static int g_tsNumerator;
		public static int g_tsDenominator;

		public static int TSNUMERATOR_NoMeasures = 0;
		public static int TSNUMERATOR_Custom = -1;
		public static int TSNUMERATOR_CommonTime = -2;
		public static int TSNUMERATOR_CutTime = -3;

		public static int g_iTicksPerMeasure4_4;

		static int FLAG_SPLIT_DontDuplicateTimeSig = 1;

		static string m_songFullpath = "";
		static string m_songDir = "";
		static string m_songFilename = "";
		static string m_songExt = "";

		static string m_songDirLoaded = ""; // the source directory (only for use during a save)
		static string m_songFilenameLoaded = "";
		static string m_songExtLoaded = "";

		static string m_pathTemplate = "";   // Path to currently open template

		static string m_strVerSongLoaded;    // version of the file loaded

		static bool m_fSaveAsWavFile = false; // true while a .wav file is the song
		static bool m_fLoadSongOnStack = false; // on stack during load song
		static bool m_fLoadSongCancel = false; // return from LoadSong but cancel the load

		static int m_flagsSong;

		static int m_iEchoRepeatCount;
		static int m_iEchoTime;
		static int m_iVolMix;

		static int m_timeunits;
		static int m_iFpsDisplay;
		static int m_tempoUsecPerQnote;

		static MidiSequence m_seqSave;

		// playlist state
		static StreamReader m_stmPlayList;
		static int m_plistLevelCur;
		static string m_plistFullpath;
		static string m_plistDir;
		static int PLIST_LEVELS = 10;
		static string[] m_rgPlistFullpath;
		static int[] m_rgPlistSeek;
		static int m_plistLinesRead; // lines read so far from the current playlist

		static int m_iTicksPerQNote; // time division: midi ticks per quarter note

		static double[] m_mpFreqOfNote = new double[128];

		static byte m_fontCharSetLyrics = 0;
		static IAddins.IFontAttrs m_faLyrics = null;
		static string m_strLyricsFontLink = "";

		static int m_msecResumePlaylist;
		//===========================
		
		public static bool InTempSequence ()
			{
			return ( m_seqSave != null );
			}







		// Called whenever an editing operation does actual work i.e. if there is a
		// change.
		public static void SetSeqModified ()
			{
			g.Seq.Modified = ( SByte )1;
			} // SetSeqModified






		public static void SetSeqModifiedTo ( bool fModified )
			{
			g.Seq.Modified = ( SByte ) (fModified ? 1 : 0);
			} // SetSeqModifiedTo







		// return tempo in microseconds per quarter note
		public static int TempoUsecPerQnote ()
			{
			// A tempo of zero or less is replaced by 500000 usec per quarter note, which is 120
			// BPM. This keeps the divisions in the conversions below from using a bad value.
			if ( m_tempoUsecPerQnote <= 0 ) m_tempoUsecPerQnote = 500000;
			return m_tempoUsecPerQnote;
			} // TempoUsecPerQnote







		// return speed at which song will play in beats per minute
		public static double TempoBPQ ()
			{
			if ( m_tempoUsecPerQnote <= 0 ) m_tempoUsecPerQnote = 500000;
			int usecPerQNote = m_tempoUsecPerQnote;
			// 60,000,000 / 500000 = 120. The value is rounded to a whole number even though the
			// return type is double.
			return ( int )( 60.0 * 1000 * 1000 / usecPerQNote + 0.5 );
			} // TempoBPQ
		






		// return TIMEUNITS_ value for current track (it is determined by song).
		public static int TimeUnits ()
			{
			return m_timeunits;
			} // TimeUnits






		public static bool IsTempoConst ()
			{
			// Bit 1 of the song flags marks a constant tempo. NewSong sets both low bits (value
			// 3).
			return ( ( m_flagsSong >> 1 & 1 ) != 0 );
			} // IsTempoConst



		public static bool TestSongFlags ( int mask )
			{
			return ( ( m_flagsSong & mask ) != 0 );
			} // TestSongFlags



		public static int ConvertTempoBpqToUsecPerQNote ( int iBpq )
			{
			// 60,000,000 / 120 = 500000, rounded. The same formula converts in both directions. A
			// zero argument divides by zero in double arithmetic.
			return ( int )( 60.0 * 1000 * 1000 / iBpq + 0.5 );
			} // ConvertTempoBpqToUsecPerQNote



		public static int ConvertTempoUsecPerQNoteToBpq ( int usecPerQNote )
			{
			return ( int )( 60.0 * 1000 * 1000 / usecPerQNote + 0.5 );
			} // ConvertTempoUsecPerQNoteToBpq



		public static bool SongCreatedBeforeVersion ( string strVer )
			{
			// Versions are compared as plain strings, character by character. "10" therefore sorts
			// before "9".
			return ( string.Compare( m_strVerSongLoaded, strVer ) < 0 );
			} // SongCreatedBeforeVersion



		public static string SongFullpath ()        { return m_songFullpath; }
		public static string SongDir ()             { return m_songDir; }
		public static string SongFilename ()        { return m_songFilename; }
		public static string SongExt ()             { return m_songExt; }
		public static string SongDirLoaded ()       { return m_songDirLoaded; }
		public static string SongFilenameLoaded ()  { return m_songFilenameLoaded; }
		public static string SongExtLoaded ()       { return m_songExtLoaded; }

		public static void SetSongDir ( string strPath )       { m_songDir = strPath; }
		public static void SetSongFilename ( string filename ) { m_songFilename = filename; }
		public static void SetSongExt ( string strExt )        { m_songExt = strExt; }

		public static int EchoRepeatCount ()        { return m_iEchoRepeatCount; }
		public static int EchoTime ()               { return m_iEchoTime; }
		public static int VolMix ()                 { return m_iVolMix; }
		public static void SetVolMix ( int iVolMix ) { m_iVolMix = iVolMix; }

		public static void SetSaveAsWavFile ( bool fSaveAsWavFile ) { m_fSaveAsWavFile = fSaveAsWavFile; }
		public static bool IsLoadSongOnStack ()     { return m_fLoadSongOnStack; }
		public static void LoadSongCancel ()        { m_fLoadSongCancel = true; }
		public static bool IsLoadSongCancelled ()   { return m_fLoadSongCancel; }

		public static int FpsDisplay ()             { return m_iFpsDisplay; }






		public static void Init ()
			{
			m_iEchoTime = 3;
			m_iEchoRepeatCount = 3;
			m_plistFullpath = null;
			m_stmPlayList = null;
			m_plistLevelCur = 0;
			// One extra slot is allocated because playlist levels are indexed from 1 to
			// PLIST_LEVELS. Slot 0 is never used.
			m_rgPlistFullpath = new string[PLIST_LEVELS + 1];
			m_rgPlistSeek = new int[PLIST_LEVELS + 1];

			// equal tempered scale, note 57 is 440 Hz
			m_mpFreqOfNote[57] = 440.0;
			// A semitone ratio is 2^(1/12) ≈ 1.0595, so twelve steps double the frequency: note 69
			// is 880 Hz and note 45 is 220 Hz.
			double semitone = Math.Exp( Math.Log( 2.0 ) * ( 1.0 / 12 ) );
			// The table is filled outward from note 57 in both directions, so each entry depends
			// on its neighbour. Entry 57 must be set first.
			for ( int iNote = 58; iNote < 128; ++iNote )
				m_mpFreqOfNote[iNote] = m_mpFreqOfNote[iNote - 1] * semitone;
			double semitoneDown = 1.0 / semitone;
			for ( int iNote = 56; iNote >= 0; --iNote )
				m_mpFreqOfNote[iNote] = m_mpFreqOfNote[iNote + 1] * semitoneDown;
			} // Init






		public static void RestoreOriginalSequence ()
			{
			// MIDI output is switched off before the sequence is swapped, so no events play from
			// the sequence being replaced.
			SynthMgr.SetMidiStatusAtMost( 0 );
			if ( m_seqSave != null )
				{
				SetSequenceCur( m_seqSave );
				m_seqSave = null;
				int iTrackActive = -1;
				// With no tracks the active track becomes -1. Otherwise it is the first visible
				// track, which is 2 when track 1 is hidden.
				if ( g.Tracks.Count() > 0 )
					iTrackActive = g_fHideTrack1 + 1;
				LoopMgr.LoopsFlush();
				SampleMgr.LoadSongSamples();
				LoadSongProps();
				// The UI refresh only happens in low application states. At higher states only the
				// data is restored.
				if ( g.State() <= g.GSTATE_Running )
					{
					DXUtil.EffLoadSong();
					g.Core.SetTrackActive( iTrackActive );
					PosMgr.SetPosTicksFlags( 0, 1 );
					SynthMgr.UpdatePortFlags();
					TimeSigChanged();
					g.Core.FileChanged();
					}
				}
			} // RestoreOriginalSequence






		public static int SetConstantTempo(int usecPerQNote)
		{
		// The play position is kept in ticks across the tempo change. Restoring it afterwards
		// keeps the cursor on the same musical spot, while its msec value moves.
		int posTicksSave = PosMgr.GetPosTicks();
		m_tempoUsecPerQnote = usecPerQNote;
		int returnValue = g.Seq.SetConstantTempo(usecPerQNote);
		// Only bits 0 and 1 of m_flagsSong are owned by the sequence. They are cleared and reread
		// from it, and the higher bits set by this class are preserved.
		m_flagsSong = m_flagsSong & ~3;
		m_flagsSong = g.Seq.GetSongFlags() | m_flagsSong;
		PosMgr.SetPosTicks( posTicksSave );
		return returnValue;
		} // SetConstantTempo



		public static int SetTempoAt(int ticks, int usecPerQNoteNew)
		{
		int posTicksSave = PosMgr.GetPosTicks();
		int returnValue = g.Seq.SetTempoAt(ticks, usecPerQNoteNew);
		m_flagsSong = m_flagsSong & ~3;
		m_flagsSong = g.Seq.GetSongFlags() | m_flagsSong;
		PosMgr.SetPosTicks(posTicksSave);
		return returnValue;
		} // SetTempoAt





		// change the global tempo for the song by the given percentage factor
		// Refuse the change if it will cause the tempo to go outside 4 to 300 BPQ.
		public static bool ChangeTempo ( double percent )
			{
			int tempoCur = 0, ticksTempo = 0, iKind;
			MidiEvent evp = null;
			int[] mpTicks = null;
			int[] mpTempos = null;

			g.Seq.FindTempoAt( 0, ref tempoCur, ref ticksTempo );

			int iTempoMax = 0;
			int ticksCur = 0;
			// Every tempo event is scaled and checked before any of them is written. If even one
			// would leave the 4..300 BPQ range, the song stays untouched. For example, 500000 usec
			// at a percent of 1.5 gives 750000 usec, which is 80 BPQ.
			double usecT = tempoCur * percent;   // tempo usec per q note, temp
			bool fInRange = true;
			while ( true )
				{
				// 200000 usec is 300 BPQ, 15000000 usec is 4 BPQ
				if ( usecT < 200000.0 || usecT > 15000000.0 )
					{
					fInRange = false;
					break;
					}

				// mpTicks and mpTempos grow by one slot per tempo, and they always have the same
				// length. iTempoMax is the count of entries filled so far.
				int i = iTempoMax + 1;
				Array.Resize<int>( ref mpTicks, i );
				Array.Resize<int>( ref mpTempos, i );
				mpTicks[iTempoMax] = ticksCur;
				mpTempos[iTempoMax] = ( int )usecT;
				iTempoMax = i;

				// advance to next tempo
				if ( evp == null )
					evp = TrkUtil.TrackFirstEventOf( 1, 0xFF51, 0 );
				else
					TrkUtil.EvAdvanceToNext( ref evp, 0xFF51 );
				// The loop also stops when the advance lands on an event of another kind. Only
				// consecutive 0xFF51 tempo events on track 1 are collected.
				if ( evp == null || evp.GetKind( out iKind ) != 0xFF51 )
					break; // done

				tempoCur = TrkUtil.EvTempo( evp );
				ticksCur = evp.GetTicks( out iKind );
				usecT = tempoCur * percent;
				}

			if ( !fInRange )
				{
				// alert the user 
				ErrMgr.MsgWarning0(
					"Error: This change would cause the tempo of the song\r\n" +
					"to go outside the valid range of 4 to 300 BPQ." );
				return false;
				}

			Undo.CaptureUndoTrack( 1, "Tempo" );

			// retempo all tempo changes
			SetConstantTempo ( mpTempos[0] );
			// Entry 0 is the tempo at tick 0, already written by SetConstantTempo above. The rest
			// are rewritten at their own ticks in order.
			for ( int i = 1; i < iTempoMax; ++i )
				{
				SetTempoAt ( mpTicks[i], mpTempos[i] );
				}

			g.Core.FileContentChanged();
			return true;
			} // ChangeTempo
		






		public static MidiSequence GetSavedSequenceIfTempActive ()
			{
			if ( m_seqSave != null )
				return m_seqSave;
			return g.Seq;
			} // GetSavedSequenceIfTempActive


		public static void SetSequenceCur ( MidiSequence seq )
			{
			if ( seq == null )
				{
				PageMgr.ReleaseComObject( g.Tracks );
				PageMgr.ReleaseComObject( g.Seq );
				g.Tracks = null;
				g.Seq = null;
				}
			else
				{		
				g.Seq = seq;
				g.Tracks = seq.Tracks;
				g_fHideTrack1 = 0;
				// A MIDI format 1 file keeps tempo and time signatures on track 1, which the
				// editor hides. Every other format shows all tracks.
				if ( seq.Format == 1 ) // MIDI format 1 has a hidden first track
					g_fHideTrack1 = 1;
				}

			if ( g.Midi != null )
				g.Midi.Sequence = seq;
			} // SetSequenceCur







		public static int GetHideTrack1()
			{
			// While a temporary sequence is active, the answer comes from the saved sequence's
			// format, not from g_fHideTrack1.
			if ( m_seqSave != null )
				return ( m_seqSave.Format == 1 ) ? 1 : 0;
			return g_fHideTrack1;
			} // GetHideTrack1






		public static int SeqSummary()
			{
			LoopMgr.LoopsRenderToTracks(false);
			int ret = 0;
			for (int i = g_fHideTrack1 + 1; i <= g.Tracks.Count(); ++i)
				{
				TrkUtil.TrkSummary(i, ref ret);
				}
			return ret;
			} // SeqSummary






		public static bool IsSeqModified()
			{
			if (g.Seq != null)
				return (g.Seq.Modified != 0);
			return false;
			} // IsSeqModified






		/* returns an unused channel in the current sequence */
		public static int ChanFree()
			{
			// trChanNext records the latest track whose Chan reads -2. On the next channel pass
			// that track is counted as -2 without reading Chan again, so it never matches a
			// channel from 0 to 15.
			int trChanNext = 0;
			for ( int chan = 0; chan < 16; ++chan )
				{
				int i;
				for ( i = g_fHideTrack1 + 1; i <= g.Tracks.Count(); ++i )
					{
					int chanTst;
					if ( i == trChanNext )
						chanTst = -2;
					else
						{
						chanTst = g.Tracks[i].Chan;
						if ( chanTst == -2 )
							trChanNext = i;
						}
					if ( chanTst == chan )
						break;     // chan is used -- try the next one
					}
				// The inner loop ran past the last track without a match, so no visible track uses
				// this channel. The result is 0..15, or -1 when all 16 are taken.
				if ( i > g.Tracks.Count() )
					return chan;
				}
			return -1; // no free channels
			} // ChanFree






		public static int TicksPerQNote ()
			{
			// A time division of zero is treated as 960 ticks per quarter note. Several
			// conversions below repeat this guard because they read the field directly.
			if ( m_iTicksPerQNote == 0)
				m_iTicksPerQNote = 960;
			return m_iTicksPerQNote;
			} // TicksPerQNote






		public static double MsecOfSamples ( int lSample )
			{
			if ( Wvm.SamplesPerSec() <= 0)
				Wvm.ChangeSampleRate( 44100 );
			// Integer division is used, so the result is truncated: 44100 samples at 44100 Hz give
			// 1000 ms, and 44099 samples give 999 ms.
			return (int)(lSample * 1000L / Wvm.SamplesPerSec()); 
			} // MsecOfSamples


		
		// convert ticks to time offset using midi tempo

		public static double MsecOfTicks ( int ticks )
			{
			double t = 0;
			int ticks0 = 0;
			// On failure the error is reported and 0 is returned, so callers cannot tell a failure
			// from time zero.
			if ( ErrMgr.MsgIfHresult ( g.Seq.MillisecsOfTicks1( ticks, ref ticks0, out t ) ) )
				return 0;
			// The sequence returns the msec it could map, plus ticks0 ticks it did not cover.
			// Those leftover ticks are converted at the current tempo. For example, 960 leftover
			// ticks at 500000 usec and 960 ticks per quarter note add 500 ms.
			if ( ticks0 > 0 )
				{
				if ( m_iTicksPerQNote == 0)
					m_iTicksPerQNote = 960;
				int ticksPerQNote = m_iTicksPerQNote;
				t = ( double )m_tempoUsecPerQnote * ( double )ticks0 / ( ticksPerQNote * 1000.0 ) + t;
				}
			return t;
			} // MsecOfTicks


		// be careful, this function returns an integer
		public static int MsecOfTicksInt ( int ticks )
			{
			return ( int ) ( MsecOfTicks( ticks ) + 0.5 );
			} // MsecOfTicksInt


		// get time offset in milliseconds for pulses in 15360ths of a quarter note using tempo

		public static double MsecOfPpq15360 (int ppq15360)
			{
			// 15360 pulses make one quarter note, so at 500000 usec 15360 pulses give 500 ms.
			double msec = (double)m_tempoUsecPerQnote * (double)ppq15360 / ( 15360.0 * 1000 );
			return msec;
			} // MsecOfPpq15360






		// get pulses in 15360ths of a quarter note using tempo for given time offset

		public static int Ppq15360OfMsec ( double msec )
			{
			if ( msec < 0 )
				return -1;
			if ( m_tempoUsecPerQnote <= 0 )
				m_tempoUsecPerQnote = 500000;
			// This is the inverse of MsecOfPpq15360: 500 ms at 500000 usec gives 15360 pulses. A
			// negative msec returns -1.
			return (int)( msec * 15360.0 * 1000 / m_tempoUsecPerQnote );
			} // Ppq15360OfMsec






		// convert ppq15360 to ticks

		public static int TicksOfPpq15360 ( int ppq15360 )
			{
			// 15360 pulses at 960 ticks per quarter note give 960 ticks, truncated. Unlike the
			// functions around it, this one applies no 960 default for a zero division.
			return (int)( ( double)m_iTicksPerQNote * ( double )ppq15360 / 15360.0 );
			} // TicksOfPpq15360






		/* ******* samples functions ******* */

		public static int SamplesOfTicks (int ticks)
			{
			long lT;
			long lSample = Wvm.SamplesPerSec();

			// The product is taken in long so that tempo × ticks × rate cannot overflow. For
			// example, 500000 × 960 × 44100 / (960 × 1,000,000) = 22050 samples.
			lT = ( long )m_tempoUsecPerQnote * ( long )ticks * lSample;
			if ( m_iTicksPerQNote == 0)
				m_iTicksPerQNote = 960;
			lT = lT / (m_iTicksPerQNote * 1000000L);

			return (int)lT;
			} // SamplesOfTicks







		public static int SamplesOfMsec ( double msec )
			{
			return ( int ) ( Wvm.SamplesPerSec() * 0.001 * msec );
			} // SamplesOfMsec



		public static int SamplesOfMsec ( int msec )
			{
			return ( int ) ( Wvm.SamplesPerSec() * 0.001 * msec );
			} // SamplesOfMsec








		public static int TicksOfMsec ( double msec )
			{
			int ticks = 0;
			int ticks0 = 0;
			// Zero or negative msec, or no sequence, gives 0 ticks. The msec value is truncated to
			// an int before the lookup.
			if (msec > 0 && g.Seq != null)
				{
				if (ErrMgr.MsgIfHresult(g.Seq.TicksOfMillisecs((int)msec, ref ticks0, out ticks)))
					return 0;
				// As in MsecOfTicks, the sequence splits its answer into mapped ticks plus ticks0,
				// and the two are summed here.
				ticks = ticks0 + ticks;
				}
			return ticks;
			} // TicksOfMsec







		public static int TicksOfSamples ( int lSample )
			{
			long ltmp;
			long lSample1 = Wvm.SamplesPerSec();

			// The rate is long, so the product is long too. A zero or negative tempo or rate falls
			// back to 500000 × 44100, which also keeps the division below from being by zero.
			ltmp = m_tempoUsecPerQnote * lSample1;
			// protect against bad tempos
			if ( ltmp <= 0 )
				ltmp = 500000L * 44100;

			if ( m_iTicksPerQNote == 0)
				m_iTicksPerQNote = 960;
			// For example, 22050 samples at 44100 Hz and 500000 usec give 960 × 22050 × 1,000,000
			// / 22,050,000,000 = 960 ticks.
			return ( int )( ( long )m_iTicksPerQNote * ( long )lSample * 1000000 / ltmp );
			} // TicksOfSamples







		// these functions map time based on the mixer sample rate.

		public static int SamplesOfTicksMap ( int ticks )
			{
			double msec = MsecOfTicks( ticks );
			// This goes through the tempo map, unlike SamplesOfTicks, which assumes one constant
			// tempo. The result is rounded to the nearest sample.
			return (int) (Wvm.SamplesPerSec() * msec * 0.001 + 0.5);
			} // SamplesOfTicksMap







		public static int TicksOfSamplesMap ( int lSample )
			{
			if ( Wvm.SamplesPerSec() <= 0)
				Wvm.ChangeSampleRate( 44100 );
			// Samples become whole msec first, so precision finer than 1 ms is lost before the
			// tempo map is applied.
			return TicksOfMsec((int)( ( long )lSample * 1000L / Wvm.SamplesPerSec() ));
			} // TicksOfSamplesMap



		
		// return duration of longest track in ticks
		public static int TicksDuration()
			{
			int durMsec = 0, ticksDur = 0;
			GetDuration( SEQDUR_IncludeMidiTracks | SEQDUR_IncludeAudioTracks |
				SEQDUR_IncludeDisabledTracks | SEQDUR_ReturnTicks,
				ref durMsec, ref ticksDur );
			return  ticksDur;
			} // TicksDuration



		// return duration in ticks
		public static int TicksDuration1( int flags )
			{
			int durMsec = 0, ticksDur = 0;
			GetDuration( flags | SEQDUR_ReturnTicks, ref durMsec, ref ticksDur );
			return  ticksDur;
			} // TicksDuration1



		// return duration of longest track in msec
		public static int MsecDuration()
			{
			int durMsec = 0, ticksDur = 0;
			GetDuration( SEQDUR_IncludeMidiTracks | SEQDUR_IncludeAudioTracks |
				SEQDUR_IncludeDisabledTracks | SEQDUR_ReturnMsec, ref durMsec, ref ticksDur );
			return  durMsec;
			} // MsecDuration



		// return duration in msec
		public static int MsecDuration1( int flags )
			{
			int durMsec = 0, ticksDur = 0;
			GetDuration( flags | SEQDUR_ReturnMsec, ref durMsec, ref ticksDur );
			return  durMsec;
			} // MsecDuration1







		/// <summary>
		/// The result is the longer of the audio and MIDI parts. The Return flags only decide which
		/// of the two outputs is computed for the MIDI part. The audio msec is always filled when
		/// audio is included.
		/// </summary>
		public static void GetDuration( int flags, ref int msecDur, ref int ticksDur )
			{
			msecDur = 0;
			ticksDur = 0;

			// get wave piece
			bool fIncludeDisabledTracks = ( ( flags & SEQDUR_IncludeDisabledTracks ) != 0 );
			if ( (flags & SEQDUR_IncludeAudioTracks ) != 0 )
				{
				int msecDurT = Wvm.MsecDurationWave1( fIncludeDisabledTracks );
				msecDur = msecDurT;
				if ( ( flags & SEQDUR_ReturnTicks ) != 0 )
					ticksDur = TicksOfMsec( msecDurT );
				}

			// get MIDI piece
			if ( ( flags & SEQDUR_IncludeMidiTracks ) != 0 )
				{
				int msecDurT = 0;
				int ticksDur0;
				g.Seq.Duration( fIncludeDisabledTracks ? 1 : 0, out ticksDur0 );
				if ( ( flags & SEQDUR_ReturnMsec ) != 0 )
					{
					msecDurT = ( int )(MsecOfTicks( ticksDur0 ) + 0.5);
					// An unmappable MIDI duration reported as -1 ms is replaced by 5 hours
					// (18,000,000 ms).
					if ( msecDurT == (-1) )
						msecDurT = 5*60*60*1000; // 5 hours is a song maximum
					}
				// Both outputs keep the maximum over audio and MIDI. ticksDur from audio is only
				// set when SEQDUR_ReturnTicks is given.
				if ( msecDur < msecDurT )
					msecDur = msecDurT;
				if ( ticksDur < ticksDur0 )
					ticksDur = ticksDur0;
				}
			} // GetDuration
		





		// the sequence duration in samples is the longer of the audio and the MIDI parts
		public static int SamplesDuration()
			{
			int samplesDurWave = Wvm.SamplesDurationWave();

			int msecDur = 0, ticksDur = 0;
			GetDuration(  SEQDUR_IncludeAudioTracks | SEQDUR_IncludeMidiTracks | 
						   SEQDUR_ReturnTicks,
						   ref msecDur, ref ticksDur );

			double msec = MsecOfTicks( ticksDur );
			// The MIDI-and-audio length is mapped through the tempo map into samples and compared
			// with the raw wave length. The larger one wins.
			int samplesDur = (int)( Wvm.SamplesPerSec() * msec * 0.001 + 0.5);

			if ( samplesDurWave > samplesDur )
				return samplesDurWave;

			return samplesDur;
			} // SamplesDuration






		public static void SetTimeUnits ( int iUnits )
			{
			m_timeunits = iUnits;
			g.Core.UpdateTimeUnits();
			if ( TrkRoll.Active() != null )
				TrkRoll.Active().InvalidateAllViews(true);
			RegUtilAs.SetRegSettingLong( SZ_Time, iUnits );
			} // SetTimeUnits
		
		



		public static string TimeUnitsNameCur ( bool fShortFormat )
			{
			if (m_timeunits == TIMEUNITS_msecHrMinSecFr)
				{
				if ( fShortFormat )
					return "Min:Sec:Frames";
				else
					return "Minutes:Seconds:Frames";
				}
			if (m_timeunits == TIMEUNITS_ticks)
				{
				return "Measures:Beats:Ticks";
				}
			if ( fShortFormat )
				return "Samples";
			else
				return "audio samples";
			} // TimeUnitsNameCur
		
		
		



		public static void SetTimeFps ( int iFps )
			{
			// Frame rates outside 24..72 are replaced by 30 before they are stored and written to
			// the registry.
			if (iFps < 24 || iFps > 72)
				iFps = FPS_Default;
			m_iFpsDisplay = iFps;
			RegUtilAs.SetRegSettingLong( SZ_FPS, iFps );
			} // SetTimeFps







		// fill rgl with hours, minutes, seconds, frames or with measure, beat, tick
		// or with the sample position
		public static void FormatTimeArray (ITrack trk, int iTimeUnits,
			int pos, int[] rgl)
			{
			if ( iTimeUnits == TIMEUNITS_msecHrMinSecFr )
				{
				rgl[RGI_TIME_Second] = pos / 1000;
				int ms = pos - rgl[RGI_TIME_Second] * 1000;
				// Frames come from the leftover milliseconds. For example, 1500 ms at 30 fps gives
				// second 1, a remainder of 500 ms and frame 15.
				rgl[RGI_TIME_Frame] = m_iFpsDisplay * ms / 1000;

				// Seconds are carried into minutes and minutes into hours. For example, 3,725,000
				// ms gives 1:02:05.
				rgl[RGI_TIME_Minute] = rgl[RGI_TIME_Second] / 60;
				rgl[RGI_TIME_Second] = rgl[RGI_TIME_Second] - rgl[RGI_TIME_Minute] * 60;

				rgl[RGI_TIME_Hour] = rgl[RGI_TIME_Minute] / 60;
				rgl[RGI_TIME_Minute] = rgl[RGI_TIME_Minute] - rgl[RGI_TIME_Hour] * 60;
				}
			else if (iTimeUnits == TIMEUNITS_ticks)
				{
				// get measure num and beat num
				if ( trk == null )
					{
					// With no track given, the active track is used. An out-of-range active track
					// falls back to the first visible track. With no tracks at all the result is
					// 0:0:0.
					int iTrack = Core.TrackActive();
					if (iTrack < 1 || iTrack > g.Tracks.Count())
						iTrack = g_fHideTrack1 + 1;
					if ( iTrack <= g.Tracks.Count() )
						trk = g.Tracks[iTrack];
					if ( trk == null )
						{
						rgl[RGI_TIME_Measure] = 0;
						rgl[RGI_TIME_Beat] = 0;
						rgl[RGI_TIME_Tick] = 0;
						return;
						}
					}

				int tsNumerator = 0, tsDenominator = 0, tsClocksPerClick = 0;
				int tsTicksSigStart = 0, tsMeasureNumber = 0;
				bool fCompoundMeter = false;
				TrkUtil.TrackTimeSig1( trk, pos, ref tsNumerator, ref tsDenominator,
					ref tsClocksPerClick, ref tsTicksSigStart, ref tsMeasureNumber, ref fCompoundMeter );
				int elapsedTickInsideMeasure = pos - tsTicksSigStart;

				// A beat is one denominator note: 4 × 960 = 3840 ticks per whole note, divided by
				// 8 gives 480 ticks per beat in x/8 time. A denominator of 0 or 1 leaves the
				// whole-note length, and a result of zero or less falls back to a quarter note.
				int ticksPerBeat = TicksPerQNote() << 2;
				if ( tsDenominator > 1 )
					ticksPerBeat = ticksPerBeat / tsDenominator;
				if ( ticksPerBeat <= 0 )
					ticksPerBeat = TicksPerQNote();

				rgl[RGI_TIME_Measure] = tsMeasureNumber;
				// For example, 2500 ticks past the measure start at 960 ticks per beat gives beat
				// 2 (0-based) and tick 580.
				rgl[RGI_TIME_Beat] = elapsedTickInsideMeasure / ticksPerBeat;
				rgl[RGI_TIME_Tick] = elapsedTickInsideMeasure - rgl[RGI_TIME_Beat] * ticksPerBeat;
				}
			else if (iTimeUnits == TIMEUNITS_samples)
				{
				rgl[RGI_TIME_Sample] = pos;
				}
			else ErrMgr.DebugAssertFalseUlc( 1943 );
			} // FormatTimeArray




		// return the formatted time in the current time units
		public static string FormatTimeOfMsec1 ( int msec, bool fOffset )
			{
			return FormatTimeOfMsec2(msec, fOffset, m_timeunits);
			} // FormatTimeOfMsec1




		// return the formatted time (explicit representation type)
		public static string FormatTimeOfMsec2 ( int msec, bool fOffset, int iTimeUnits )
			{
			string strRet = "", strSep;
			string minus = "";
			if (fOffset && msec < 0)
				{
				minus = "-";
				msec = -msec;
				}

			if ( iTimeUnits == TIMEUNITS_msecHrMinSecFr || iTimeUnits == TIMEUNITS_msecHrMinSec ||
				iTimeUnits == TIMEUNITS_msecHrMin )
				{
				int[] rgl0 = new int [4];
				FormatTimeArray(null, TIMEUNITS_msecHrMinSecFr, msec, rgl0);

				if (iTimeUnits == TIMEUNITS_msecHrMinSecFr)
					{ // min:secs:frames
					string strFrames = Convert.ToString(rgl0[RGI_TIME_Frame]).Trim();
					if (strFrames.Length == 1)
						strFrames = "0" + strFrames;
					string strSec = Convert.ToString(rgl0[RGI_TIME_Second]).Trim();
					if (strSec.Length == 1)
						strSec = "0" + strSec;
					strSep = ":";
					strRet = strSep + strSec + strSep + strFrames;
					}
				else if (iTimeUnits == TIMEUNITS_msecHrMinSec)
					{
					strRet = ":" + FormatDigits(rgl0[RGI_TIME_Second]);
					}

				// The hour field appears only when it is nonzero. Otherwise the string starts with
				// the minutes.
				if (rgl0[RGI_TIME_Hour] > 0 || iTimeUnits == TIMEUNITS_msecHrMinSecRev)
					strRet = Convert.ToString(rgl0[RGI_TIME_Hour]).Trim() +
						":" + Convert.ToString(rgl0[RGI_TIME_Minute]).Trim() + strRet;
				else
					strRet = Convert.ToString(rgl0[RGI_TIME_Minute]).Trim() + strRet;
				}
			else if (iTimeUnits == TIMEUNITS_ticks)
				{
				int x = TicksOfMsec(msec);
				// The tick branch formats with the current m_timeunits, not with iTimeUnits.
				int units0 = m_timeunits;
				strRet = FormatTimeOfTicks(null, x, fOffset, units0);
				}
			else if (iTimeUnits == TIMEUNITS_samples)
				{
				int x = (int)(Wvm.SamplesPerSec() * 0.001 * msec);
				strRet = FormatTimeOfSamples(x);
				}
			else
				ErrMgr.DebugAssertFalseUlc( 1944 );

			return minus + strRet;
			} // FormatTimeOfMsec2






		// return the formatted time:
		public static string FormatTimeOfMsec ( int msec )
			{
			return FormatTimeOfMsec2(msec, false, m_timeunits);
			} // FormatTimeOfMsec







		// return the formatted time (explicit representation type)
		public static string FormatTimeOfTicks ( ITrack trk, int ticks, bool fOffset, int iTimeUnitsDisplay)
			{
			string strRet = "";
			if (iTimeUnitsDisplay == TIMEUNITS_ticks || iTimeUnitsDisplay == TIMEUNITS_ticksHuman)
				{
				int[] rgl0 = new int[4];
				FormatTimeArray( trk, SeqMgr.TIMEUNITS_ticks, ticks, rgl0);

				int measureNum = rgl0[RGI_TIME_Measure];
				int beatNum = rgl0[RGI_TIME_Beat];
				if ( !fOffset )
					{
					// Positions are shown 1-based, so the first beat of the first measure reads
					// 01:01:000. Offsets stay 0-based, because a length of zero beats must read as
					// zero.
					++measureNum;
					++beatNum;
					}
				int tick = rgl0[RGI_TIME_Tick];

				if (iTimeUnitsDisplay == TIMEUNITS_ticks)
					{ // measures:beats:ticks
					string strTick = Convert.ToString(tick).Trim();
					// Ticks are padded to three digits (5 becomes "005"), while beats and measures
					// are padded to two.
					if (strTick.Length == 1)
						strTick = "0" + strTick;
					if (strTick.Length == 2)
						strTick = "0" + strTick;
					string strBeat = Convert.ToString(beatNum).Trim();
					if (strBeat.Length == 1)
						strBeat = "0" + strBeat;
					string strMeasure = Convert.ToString(measureNum).Trim();
					if (strMeasure.Length == 1)
						strMeasure = "0" + strMeasure;
					string strSep = ":";
					strRet = strMeasure + strSep + strBeat + strSep + strTick;
					return strRet;
					}
				else
					{
					// humanized ticks display in terms of note lengths
					string strNotes = StrNotes(tick, 6, "64th", true);
					if (string.IsNullOrEmpty(strNotes))
						{
						strNotes = StrNotes(tick, 5, "32nd", true);
						if (string.IsNullOrEmpty(strNotes))
							{
							strNotes = StrNotes(tick, 4, "16th", true);
							if (string.IsNullOrEmpty(strNotes))
								{
								strNotes = StrNotes(tick, 3, "8th", false);
								}
							}
						}
					strRet = "Measure:" + Convert.ToString(measureNum) + " beat:" + Convert.ToString(beatNum);
					if (!string.IsNullOrEmpty(strNotes))
						strRet = strRet + " + " + strNotes;
					return strRet;
					}
				}
			if (iTimeUnitsDisplay == TIMEUNITS_msecHrMinSecFr || iTimeUnitsDisplay == TIMEUNITS_samples)
				{
				int msec = (int)(MsecOfTicks( ticks ) + 0.5);
				return FormatTimeOfMsec2(msec, fOffset, iTimeUnitsDisplay);
				}
			return "";
			} // FormatTimeOfTicks




		// return the formatted time (explicit representation type)
		public static string FormatTimeOfTicks(int ticks, bool fOffset, int iTimeUnitsDisplay)
			{
			return FormatTimeOfTicks(null, ticks, fOffset, iTimeUnitsDisplay);
			} // FormatTimeOfTicks





		// return the formatted time
		public static string FormatTimeOfTicks(int ticks, bool fOffset)
			{
			int units = m_timeunits;
			return FormatTimeOfTicks(null, ticks, fOffset, units);
			} // FormatTimeOfTicks




		// return the formatted time
		public static string FormatTimeOfTicks(int ticks)
			{
			int units = m_timeunits;
			return FormatTimeOfTicks(null, ticks, false, units);
			} // FormatTimeOfTicks






		// return the formatted time:
		public static string FormatTimeOfSamples ( int samples )
			{
			if (m_timeunits == TIMEUNITS_samples)
				{
				return Convert.ToString(samples); 
				}
			else
				{
				if ( Wvm.SamplesPerSec() <= 0)
					Wvm.ChangeSampleRate( 44100 );
				double msec = (int)(samples * 1000L / Wvm.SamplesPerSec());
				return FormatTimeOfMsec2( (int)msec, false, m_timeunits);
				}
			} // FormatTimeOfSamples






		// Parse time as specified supporting times and samples
		public static int ParseTime ( string strTextParm, int iUnitsResult, bool fReportErrs, bool fOffset )
			{
			return ParseTime1( strTextParm, iUnitsResult, fReportErrs, fOffset, m_timeunits );
			} // ParseTime






		// Parse time as specified supporting times and samples
		public static int ParseTime1 ( string strTextParm, int iUnitsResult,
			bool fReportErrs, bool fOffset, int iUnitsSrc )
			{
			int tmp;
			string strText;
			int sign = 1;

			strText = strTextParm.Trim();
			// A leading minus is honoured only for offsets. Otherwise it stays in the text and
			// makes the parse fail.
			if ( fOffset && StrUtl.Left( strText, 1 ) == "-" )
				{
				strText = strText.Substring(1);
				sign = -1;
				}

			if ( iUnitsSrc == TIMEUNITS_samples )
				{
				// Sample input must lie between 0 and 100,000,000.
				tmp = ( int )UiPrompt.NumberOfString(strText, 0, 100000000, fReportErrs);
				if (tmp >= 0)
					{
					if (iUnitsResult == TIMEUNITS_msecHrMinSecFr)
						return ( int )MsecOfSamples(tmp) * sign;
					else if (iUnitsResult == TIMEUNITS_ticks)
						return (TicksOfSamples(tmp)) * sign;
					else ErrMgr.DebugAssertFalseUlc( 1945 );
					}
				}
			else
				{
				int[] rgl = new int [5];
				// scan up to five groups separated by colons
				int pos = -1;
				double faInt = 0;    // fractional part of the first group
				int i = 0;
				bool fFormatErr = false;
				do
					{
					int index = strText.IndexOf( ':', pos + 1 );
					if ( index < 0 )
						{
						index = strText.Length;
						// Text that ends in a colon, or is empty, leaves an empty last group and
						// is a format error. For example, "1:" fails.
						if ( pos >= index - 1 )
							{
							fFormatErr = true;
							break;
							}
						}
					// Each group is limited to 0..1,000,000. A result below zero, which is what a
					// failed number gives here, stops the parse.
					double width = UiPrompt.NumberOfString(StrUtl.Mid(strText, pos + 1, index - pos - 1),
						0, 1000000, fReportErrs);
					rgl[i] = ( int )width;
					if ( i == 0 )
						faInt = width - rgl[0];
					if ( rgl[i] < 0)
						{
						fFormatErr = true;
						break;
						}
					pos = index;
					if (index >= strText.Length)
						break;
					i = i + 1;
					} while ( i <= 4 );

				if ( !fFormatErr )
					{
					// convert from rgl to final result
					tmp = ParseTimeArray(rgl, ref i, iUnitsSrc, fOffset);
					// ParseTimeArray returns -1 for out-of-range groups. The code then falls
					// through to the warning that names the expected format.
					if ( tmp != -1 )
						{
						if ( iUnitsSrc == TIMEUNITS_ticks)
							{
							if ( iUnitsResult == TIMEUNITS_msecHrMinSecFr)
								{
								if (fOffset)
									return ((int)(MsecOfTicks( tmp ) + 0.5)) * sign;
								return (int)(MsecOfTicks( tmp ) + 0.5);
								}
							else if (iUnitsResult == TIMEUNITS_ticks)
								return tmp * sign;
							else
								ErrMgr.DebugAssertFalseUlc( 1946 );
							}
						else
							{
							if (iUnitsResult == TIMEUNITS_msecHrMinSecFr)
								{
								return ((int)faInt * 1000 + tmp) * sign;
								}
							else if (iUnitsResult == TIMEUNITS_ticks)
								{
								if (fOffset)
									return TicksOfMsec(tmp) * sign;
								return TicksOfMsec(tmp);
								}
							else
								ErrMgr.DebugAssertFalseUlc( 1947 );
							}
						}
					}
				}

			if ( fReportErrs )
				{
				if ( iUnitsSrc == TIMEUNITS_samples )
					strText = "the number of samples";
				else if ( iUnitsSrc == TIMEUNITS_msecHrMinSecFr )
					strText = "Hours:Minutes:Seconds:Frames";
				else if ( iUnitsSrc == TIMEUNITS_msecHrMinSec || 
						iUnitsSrc == TIMEUNITS_msecHrMinSecRev )
					strText = "Hours:Minutes:Seconds";
				else if ( iUnitsSrc == TIMEUNITS_msecHrMin )
					strText = "Hours:Minutes";
				else if ( iUnitsSrc == TIMEUNITS_ticks )
					strText = "Measures:Beats:Ticks";
				else
					{
					ErrMgr.DebugAssertFalseUlc( 1948 );
					strText = "";
					}
				ErrMgr.MsgWarning1( 432, strText );
				}
			// -1 is the failure value for every path, so a valid negative offset of exactly -1
			// cannot be told apart from a failure.
			return -1; // no time value returned
			} // ParseTime1







		// This function returns the time given the rgl integers;
		// ubRgl is the index of the last group
		public static int ParseTimeArray (int[] rgl, ref int ubRgl, int iTimeUnits, bool fOffset)
			{
			int i, x, tmp;

			if ( iTimeUnits == TIMEUNITS_ticks )
				{
				// At most three groups are allowed for ticks. The last group is always the ticks,
				// the one before it the beat, and the one before that the measure.
				int ub = ubRgl;
				if ( ub > 2 )
					return -1;
				int ticks = rgl[ub];
				int beatIndex = 0;
				int measureIndex = 0;
				int ticksMeasure = 0;
				if ( ub > 0 )
					{
					beatIndex = rgl[ub - 1];
					// Typed beat and measure numbers are 1-based unless they describe an offset. A
					// 0 typed in 1-based form becomes -1 and is rejected below.
					if ( !fOffset )
						--beatIndex; // get beat index from beat num
					if ( ub > 1 )
						{
						measureIndex = rgl[ub - 2];
						if ( !fOffset )
							--measureIndex; // get measure index from measure num
						ticksMeasure = TrkUtil.TrackFindTimeAtMeasure(Core.TrackActive(), measureIndex);
						}
					}

				if ( ticks >= 0 && beatIndex >= 0 && measureIndex >= 0)
					{
					ticks = ticksMeasure + ticks;

					// get the time signature to calc the beat length
					int iTrack = Core.TrackActive();
					if (iTrack < 1 || iTrack > g.Tracks.Count())
						iTrack = g_fHideTrack1 + 1;
					int tsNumerator = 0, tsDenominator = 0;
					TrkUtil.TrackTimeSigMin(iTrack, ticksMeasure, ref tsNumerator, ref tsDenominator);

					// calc the duration of one beat
					int duration = TicksPerQNote();
					// The beat length comes from the time signature at the measure start: (960 <<
					// 2) / 8 = 480 ticks per beat in x/8 time.
					if ( tsDenominator > 1 )
						duration = ( duration << 2 ) / tsDenominator;
					// For example, "2:3:10" in 4/4 at 960 ticks per quarter note gives the start
					// of measure index 1, plus 2 × 960, plus 10 ticks.
					return duration * beatIndex + ticks;
					}
				return -1;
				}

			if (iTimeUnits == TIMEUNITS_samples)
				{
				if ( ubRgl > 0)
					return -1;
				return rgl[0];
				}

			if (iTimeUnits != TIMEUNITS_msecHrMinSecFr &&
				iTimeUnits != TIMEUNITS_msecHrMinSec &&
				iTimeUnits != TIMEUNITS_msecHrMin &&
				iTimeUnits != TIMEUNITS_msecHrMinSecRev)
				{
				ErrMgr.DebugAssertFalseUlc( 1949 );
				return -1;
				}

			// The reversed format reads groups from the left as hours, minutes and seconds, with
			// frames always zero. For example, "1:30" is 1 h 30 min and "2" is 2 h.
			if (iTimeUnits == TIMEUNITS_msecHrMinSecRev)
				{
				if (ubRgl > 2)
					return -1;
				ubRgl = 3;
				}

			// The groups are shifted so the last one lands on its named unit. Under HrMinSec,
			// "1:30" becomes min 1 and sec 30, which is 90,000 ms. Under HrMin, "1:30" becomes h 1
			// and min 30.
			if (iTimeUnits == TIMEUNITS_msecHrMin)
				ubRgl = ubRgl + 2;
			else if (iTimeUnits == TIMEUNITS_msecHrMinSec)
				ubRgl = ubRgl + 1;

			i = ubRgl;
			if (i > 3)
				return -1;
			x = rgl[i];
			// The frame must be below the display frame rate. At 30 fps, frame 15 adds 500 ms.
			if (x >= m_iFpsDisplay )
				return -1;
			tmp = x * 1000 / m_iFpsDisplay;
			i = ubRgl;
			if (i > 0)
				{
				x = rgl[i-1];
				// Seconds of 60 or more are rejected only when a minute group exists. A lone
				// seconds value may be larger.
				if (x >= 60 && i > 1)
					return -1;
				tmp = x * 1000 + tmp;
				if (i > 1)
					{
					x = rgl[i-2];
					if (x >= 60)
						return -1;
					tmp = x * 60 * 1000 + tmp;
					if (i > 2)
						{
						if (x >= 300)
							return -1;
						tmp = rgl[i-3] * 60 * 60 * 1000 + tmp;
						}
					}
				}
			return tmp;
			} // ParseTimeArray






		// return frequency of MIDI note number iNote (0 <= iNote <= 127)
		public static double FreqOfNote ( int iNote )
			{
			return m_mpFreqOfNote[iNote];
			} // FreqOfNote






		// return note number for frequency f in hertz

		public static int NoteOfFreq ( double f )
			{
			int iMin, iMid, iMax;
			iMax = 127;
			iMin = 0;

			// binary search for approximate solution
			do
				{
				// The table rises with the note number, so the search keeps m_mpFreqOfNote[iMin]
				// <= f < m_mpFreqOfNote[iMax]. The nearer of the two neighbours is then chosen:
				// 445 Hz gives note 57 (440 Hz) rather than 58 (about 466 Hz).
				iMid = (iMin + iMax)/2;
				if ( m_mpFreqOfNote[iMid] > f )
					iMax = iMid;
				else
					iMin = iMid;
				} while ( (iMax - iMin) > 1 );

			int iRet;
			// pick the closer one
			if ( Math.Abs(m_mpFreqOfNote[iMax] - f) < Math.Abs(m_mpFreqOfNote[iMin] - f) )
				iRet = iMax;
			else 
				iRet = iMin;

			return iRet;
			} // NoteOfFreq






		// called after any change to time signatures in the song
		public static void TimeSigChanged ()
			{
			Profile.FuncEnter( 24 );

			// set TicksPerQNote by the division in the file
			int division = g.Seq.TimeDivision;
			// In a MIDI file header a negative division means SMPTE timing, which this code does
			// not use. It then falls back to 960 ticks per quarter note.
			if ( division >= 0 )
				SeqMgr.m_iTicksPerQNote = division;
			else SeqMgr.m_iTicksPerQNote = 960;

			Quantize.TicksPerQNoteChanged();
			g_iTicksPerMeasure4_4 = TrkUtil.TicksPerMeasureNumDenom( 4, 4 );
			// Forced to at least 1 so that later divisions by the 4/4 measure length never divide
			// by zero.
			if ( g_iTicksPerMeasure4_4 == 0 )
				g_iTicksPerMeasure4_4 = 1;

			if ( TrkRoll.IsEditFormVisible() )
				TrkRoll.Active().InvalidateAllViews(true);
			TrkStaff.InvalidateIfVisible();
			// The playback clock is only reconfigured when nothing is playing or recording.
			if ( !RecPlay.IsPlayingOrRecording() )
				g.HSnd.ClockSetParam( 3, Core.TrackActive() );

			g.Core.TimeSigChanged();

			Profile.FuncExit( 24 );
			} // TimeSigChanged







		public static void TimeSigComboInit (ComboBox Combo)
			{
			Combo.Items.Clear();

			// The item data packs a time signature as numerator × 100 + denominator, so 6/8 is
			// 608. The special entries are -2 common, -3 cut, 0 none and -1 custom.
			// SetTimeSigCombo and UpdateTimeSig decode these same values.
			UiCtrl.CtrlAddItem( Combo, Convert.ToString( 2 ).Trim() + "/" +
			Convert.ToString( 2 ).Trim(), 2 * 100 + 2 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(3 ).Trim() + "/" +
			Convert.ToString( 2 ).Trim(), 3 * 100 + 2 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(4 ).Trim() + "/" +
			Convert.ToString( 2 ).Trim(), 4 * 100 + 2 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(2 ).Trim() + "/" +
			Convert.ToString( 4 ).Trim(), 2 * 100 + 4 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(3 ).Trim() + "/" +
			Convert.ToString( 4 ).Trim(), 3 * 100 + 4 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(4 ).Trim() + "/" +
			Convert.ToString( 4 ).Trim(), 4 * 100 + 4 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(5 ).Trim() + "/" +
			Convert.ToString( 4 ).Trim(), 5 * 100 + 4 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(6 ).Trim() + "/" +
			Convert.ToString( 4 ).Trim(), 6 * 100 + 4 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(7 ).Trim() + "/" +
			Convert.ToString( 4 ).Trim(), 7 * 100 + 4 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(9 ).Trim() + "/" +
			Convert.ToString( 4 ).Trim(), 9 * 100 + 4 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(3 ).Trim() + "/" +
			Convert.ToString( 8 ).Trim(), 3 * 100 + 8 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(5 ).Trim() + "/" +
			Convert.ToString( 8 ).Trim(), 5 * 100 + 8 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(6 ).Trim() + "/" +
			Convert.ToString( 8 ).Trim(), 6 * 100 + 8 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(7 ).Trim() + "/"+
			Convert.ToString( 8 ).Trim(), 7 * 100 + 8 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(9 ).Trim() + "/" +
			Convert.ToString( 8 ).Trim(), 9 * 100 + 8 );
			UiCtrl.CtrlAddItem( Combo, Convert.ToString(12 ).Trim() + "/" +
			Convert.ToString( 8 ).Trim(), 12* 100 + 8 );
			UiCtrl.CtrlAddItem( Combo, "Common Time", -2 );
			UiCtrl.CtrlAddItem( Combo, "Cut Time", -3 );
			UiCtrl.CtrlAddItem( Combo, "<None>", 0 );
			UiCtrl.CtrlAddItem( Combo, "<Custom>", -1 );

			// default is 4/4 time
			if (Combo.Items.Count != 0)
				{
				int indexToSet;
				indexToSet = UiCtrl.IndexOfItemData( Combo, 4 * 100 + 4 );

				// if not in list, better select something!
				if ( indexToSet < 0 )
					indexToSet = Combo.Items.Count - 1;

				UiCtrl.SetCtrlListIndex( Combo, indexToSet );
				}
			} // TimeSigComboInit







		public static void UpdateTimeSig ( ComboBox Combo, int tsNum, int tsDenom )
			{
			if (Combo.Items.Count != 0)
				{
				int idxEntry = tsNum * 100 + tsDenom;
				// The numerators 68 and 66 are the internal codes SetTimeSigCombo stores for
				// common and cut time. They are mapped back to the combo's -2 and -3.
				if ( tsNum == 0 )
					idxEntry = 0;
				else if ( tsNum == 68 ) // common time
					idxEntry = -2;
				else if ( tsNum == 66 ) // cut time
					idxEntry = -3;

				int indexToSet;
				indexToSet = UiCtrl.IndexOfItemData( Combo, idxEntry );

				// if not in list, better select something!
				if ( indexToSet < 0 )
					indexToSet = Combo.Items.Count - 1;

				UiCtrl.SetCtrlListIndex( Combo, indexToSet );
				}
			} // UpdateTimeSig
		
		
		



		// called by the the song metronome parm dialog
		public static void SetTimeSig1 (ITrack trk, int ticksPos, int iNumerator, int iDenominator)
			{
			if ( iNumerator == 0 && TrkRoll.Active() != null )
				{
				// choose a random numerator and denominator from the combo
				do  
					{
					ComboBox combo = TrkRoll.Active().TimeSigCombo;
					int iIndex = g.Rnd.Next( 0, combo.Items.Count );
					int itemData = UiCtrl.ItemDataOfIndex( combo, iIndex );
					int tsNum = itemData / 100;
					iNumerator = tsNum;
					iDenominator = itemData - tsNum * 100;
					} while ( iNumerator == 0 || iDenominator == 0 );
				}

			if ( trk != null )
				{
				TrkUtil.SetTrackTimeSig1( trk, ticksPos, iNumerator, iDenominator );
				int iTrackSave = LoopMgr.ITrackSaveOfTrackEvents(trk);
				// A track backed by a loop also gets the signature written to its saved loop copy,
				// so that rendering the loops does not undo it.
				if ( iTrackSave != -1 )
					LoopMgr.SetTrackTimeSig(iTrackSave, ticksPos, iNumerator, iDenominator);
				}

			// The "None" selection arrives as -1 and is stored globally as 0, the
			// TSNUMERATOR_NoMeasures value.
			if ( iNumerator == -1 )
				iNumerator = 0;
			g_tsNumerator = iNumerator;
			g_tsDenominator = iDenominator;

			TimeSigChanged();
			} // SetTimeSig1



		// set the time signature from the selection in the combo control
		public static void SetTimeSigCombo (ITrack trk, int ticksPos, ComboBox Combo)
			{
			int iTsSelection = UiCtrl.ItemDataOfSelectedIndex(Combo);
			// Item data below -3 marks the void entry, and nothing changes.
			if (iTsSelection < -3)
				return; // the void item was chosen -- do nothing

			int iNumerator = 0, iDenominator = 0;
			if ( iTsSelection == -3 ) // Cut time
				{
				iNumerator = 66;
				iDenominator = 4;
				}
			else if (iTsSelection == -2) // Common time
				{
				iNumerator = 68;
				iDenominator = 4;
				}
			else if (iTsSelection == 0) // None
				{
				iNumerator = -1;
				iDenominator = -1;
				// "None" always applies from the start of the song, whatever position was passed.
				ticksPos = 0;
				}
			else if (iTsSelection == -1) // Custom
				{
				DlgCustTime dlgCustTime = new DlgCustTime();
				if ( !dlgCustTime.ShowDlg( ref iNumerator, ref iDenominator ) )
					return;

				// the user may apply the custom time signature to all MIDI tracks
				if (RegUtilAs.TestRegBit(220))
					{
					// With this option set, the custom signature goes to every MIDI track, the
					// kind 0 tracks, including the hidden one. The method returns without also
					// applying it to trk.
					for (int iTrack = 1; iTrack <= g.Tracks.Count(); ++iTrack)
						{
						if ( TrkUtil.TrackKind( iTrack ) == 0 )
							{
							SetTimeSig1( g.Tracks[iTrack], ticksPos, iNumerator, iDenominator );
							}
						}
					return;
					}
				}
			else
				{
				int tsNum = iTsSelection/100;  // get hundreds digits
				iNumerator = tsNum;
				iDenominator = iTsSelection - tsNum * 100; // get the rest
				}

			SetTimeSig1( trk, ticksPos, iNumerator, iDenominator );
			} // SetTimeSigCombo






		// called before any local operations changes the state of the seq
		public static bool QuerySave()
			{
			return QuerySave0(true);
			} // QuerySave




		// called before any local operations changes the state of the seq
		public static bool QuerySave0(bool fUnload)
			{
			// Before anything is open there is nothing to save. The sequence is still unloaded,
			// and the call succeeds.
			if (g.State() < g.GSTATE_Running) // nothing opened yet no save needed
				{
				if ( g.Seq != null )
					g.Seq.Unload();

				return true;
				}

			DialogResult hr;
			bool fRet = false;

			Profile.FuncEnter( 106 );

			string strPrompt = "the new untitled song"; // default message

			if ( !SeqMgr.IsUntitledFilename( Wvm.WaveFilenameBase() ) ) // use the real file name
				strPrompt = m_songFilename;

			strPrompt = RsrcUtl.StringRsrc1( 276, strPrompt );

			RecPlay.StopPlaying(false);
			MDI.ShowHideAll( 128 );
			CtrlUtl.FlushControllers();
			// Loops are rendered now so that rendering cannot happen in the middle of a save.
			LoopMgr.LoopsRenderToTracks(true); // ensure no render will happen during save
			DXUtil.DxDisconnect();

			bool fCancel = false;
			if ( g.Seq != null )
				{
				DXUtil.SaveUnsavedEffectsProperties(); // ensure soft synth settings are captured
				CtrlUtl.FlushControllers(); // ensure effects params are captured by the controllers
				// The save prompt is skipped for a temporary sequence, an unmodified song, a
				// running playlist and a song that is a .wav file.
				if ( m_seqSave == null && IsSeqModified() &&
					!IsPlaylistActive() && !m_fSaveAsWavFile)
					{
					hr = ErrMgr.AddinMsgBox(strPrompt, MessageBoxButtons.YesNoCancel);
					if ( hr == DialogResult.Cancel )
						{
						fCancel = true;
						}
					else if ( hr == DialogResult.No )
						{
						// throw away the song without saving
						if ( IsUntitledFilename( Wvm.WaveFilenameBase() ) )
							DeleteSongFilesIfUntitled();
						}
					else
						{
						if ( IsUntitledFilename( Wvm.WaveFilenameBase() ))
							{
							// display Save As dialog box
							if ( !FileSaveAsMenu() )
								fCancel = true;
							}
						else if ( !FileSaveMenu( false ) )
							fCancel = true;
						}
					}

				// The song is unloaded only if the user did not cancel and any save succeeded. A
				// failed unload also counts as a cancel.
				if ( !fCancel && fUnload && !UnloadSong() )
					fCancel = true;
				}

			if ( !fCancel )
				fRet = true;

			Profile.FuncExit( 106 );

			return fRet;
			} // QuerySave0






		public static void PrepareToSave()
			{
			RecPlay.StopPlaying(false);
			MDI.ShowHideAll( 128 );
			CtrlUtl.FlushControllers();
			LoopMgr.LoopsRenderToTracks(true);
			DXUtil.DxDisconnect();
			} // PrepareToSave






		public static bool UnloadSong()
			{
			bool fRet = false;
			Profile.FuncEnter( 107 );

			Rtas.Freeze();

			if ( g.Seq != null && g.Tracks != null && g.Core != null )
				{
				if ( m_seqSave == null && AddinMgr.g_handlerPmix != null)
					{
					// inform the mixer we want to free the tracks
					AddinMgr.g_handlerPmix.UnloadingSong();
					// Tracks are removed from the highest index down, so the indexes still to be
					// removed stay valid.
					for (int i = g.Tracks.Count() ; i >= 1; i--)
						{
						AddinMgr.g_handlerPmix.RemoveTrack(i);
						}
					}
				// A temporary sequence skips unloading the effects. Otherwise the effects must
				// unload first, or the song stays loaded and the method returns false.
				if ( m_seqSave != null || DXUtil.EffUnload() )
					{
					CtrlUtl.InvalidateNextCtrlParm();
					g.Seq.Unload();
					// At state 3 or higher the sequence is unloaded but the position, loops, audio
					// and mixer are not reset, and the method returns false.
					if ( g.State() < g.GSTATE_Terminating )
						{
						PosMgr.SetPosTicks0();
						LoopMgr.LoopsFlush();
						Wvm.InvalidateWaveMix();
						Wvm.UnloadTrack( -1 );
						int msecDur = 0, ticksDur = 0;
						GetDuration( SEQDUR_IncludeMidiTracks | SEQDUR_IncludeAudioTracks |
							SEQDUR_IncludeDisabledTracks | SEQDUR_ReturnTicks, ref msecDur, ref ticksDur );
						g.Core.SetTrackActive( -1 );
						SynthMgr.InitChanMap();
						m_iEchoTime = 3;
						m_iEchoRepeatCount = 3;
						m_iVolMix = 0;
						if ( g.State() <= g.GSTATE_Running )
							g.Core.FileChanged();
						// The cleared song counts as unmodified, so an immediate QuerySave does
						// not prompt.
						g.Seq.Modified = ( SByte ) 0;
						if ( m_seqSave == null && AddinMgr.g_handlerPmix != null )
							AddinMgr.g_handlerPmix.NewFile();
						DXUtil.SyncPortsAndSynthsWithVstis();
						fRet = true;
						}
					}
				}
			else
				ErrMgr.DebugAssertFalseUlc( 9825 );

			Rtas.Thaw();
			Profile.FuncExit( 107 );
			return fRet;
			} // UnloadSong







		// If user has expressed preference for new song file location, return it.
		// Otherwise if the loaded song's folder is writable, return it.
		// Otherwise return the My Music Folder for user's login account.
		// The returned path ends with "\" unless it is the empty string
		public static string GetDefaultSongFolder()
			{
			string strFolder;

			// if the user has expressed a preference for a fixed songs folder, honor it
			bool fUseFolderForNewSongs = RegUtilAs.TestRegBit( 178 );
			if ( fUseFolderForNewSongs )
				strFolder = RegUtilAs.GetRegSetting(SZ_FolderForNewSongs);
			else // if the song dir is writable, use it
				{
				strFolder = m_songDir;

				// if the last song is in a folder we can't write to, use the saved one
				if (!(FileWritable(strFolder)))
					strFolder = RegUtilAs.GetRegSetting(SZ_songDir);
				}

			// if all else fails, use "My Music" folder of login profile
			if ( !FileWritable(strFolder) )
				{
				strFolder = ShellUtil.GetMyMusicPath();
				if (fUseFolderForNewSongs)
					RegUtilAs.SetRegSetting( SZ_FolderForNewSongs, strFolder );
				}

			// The result always ends in a backslash unless it is empty, so callers may append a
			// file name directly.
			if ( !string.IsNullOrEmpty( strFolder ) && StrUtl.Right(strFolder,1) != "\\")
				strFolder = strFolder + "\\";
			return strFolder;
			} // GetDefaultSongFolder







		public static bool FileWritable( string strPath )
			{
 			if (!string.IsNullOrEmpty(strPath) && BaseFileUtil.FileExists(strPath))
				{
				FileAttributes attributes = File.GetAttributes(strPath);
				if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
					{
					try
						{
						// Folder attributes do not show whether writing is allowed, so a scratch
						// file is created and deleted on close as a probe. Any exception means the
						// folder is not writable.
						File.Create(
						   Path.Combine(strPath , "AnvilStudio.txt"), 1,
								FileOptions.DeleteOnClose).Close();
						return true;
						}
					catch (Exception ex)
						{
						LogUtil.LogExceptionUlc(14319, ex);
						return false;
						}
					}
				else
					return ((attributes & (FileAttributes.ReadOnly | FileAttributes.Offline))) == 0;
				}
			return false;
			} // FileWritable

		

		// Creates a unique "UntitledN" path in the default song folder.
		public static string CreateUntitledFile( string strExt )
			{
			// create the default folder the first time user creates a new song
			m_songDir = GetDefaultSongFolder();

			return CreateUntitledFileInFolder(m_songDir, strExt);
			} // CreateUntitledFile






		public static string CreateUntitledFileInFolder( string strFolder, string strExt )
			{
			string strPath;
			int n;

			// The search has no upper bound and takes the first free name: Untitled1, then
			// Untitled2, and so on.
			for (n = 1;; ++n)
				{
				strPath = BaseFileUtil.MakeFullPath( SZ_Untitled + Convert.ToString(n) + "." + strExt,
					strFolder);
				// if untitled file isn't taken then use it
				if ( !BaseFileUtil.FileExists( strPath ) &&
					// for a song also confirm that its associated info file doesn't exist
					// to make sure that the user's work is never overwritten.
					( strExt != PageMgr.SZ_mid ||
					!BaseFileUtil.FileExists( BaseFileUtil.MakeFullPath(
						SZ_Untitled + Convert.ToString(n) + ".mfx",
							strFolder) ) ) )
					break;
				}

			return strPath;
			} // CreateUntitledFileInFolder







		/* This function returns true if the the given path is a path to an untitled filename
		or is empty.  This case occurs when the current sequence has never been saved. */
		public static bool IsUntitledPath(string strPath)
			{
			if ( string.IsNullOrEmpty( strPath ) )
				return true;
			string strFolder = null, strFilename = null, strExt = null;
			BaseFileUtil.SplitPath( strPath, ref strFolder, ref strFilename, ref strExt );
			return IsUntitledFilename( strFilename );
			} // IsUntitledPath

		// Returns true if filename is "Untitled" followed by digits, or is empty
		public static bool IsUntitledFilename(string strFilename)
			{
			if ( string.IsNullOrEmpty(strFilename) )
				return true; // untitled

			// "Untitled" is 8 characters, so the rest must be digits only. "Untitled12" and
			// "Untitled" match, while "UntitledA" and "untitled1" do not, because the comparison
			// is case-sensitive.
			if (strFilename.Length >= 8 && strFilename.Substring(0,8) == SZ_Untitled)
				{
				for (int i = 8; i < strFilename.Length; ++i)
					{
					char ch = (char)StrUtl.IffIn(strFilename, i);
					if (!( ch >= '0' && ch <= '9'))
						return false;
					}
				return true;
				}
			return false;
			} // IsUntitledFilename





		/* Returns true iff the current file name is untitled. */
		public static bool IsUntitledSong()
			{
			return IsUntitledFilename( Wvm.WaveFilenameBase() );
			} // IsUntitledSong






		/* Returns true iff the current filename is untitled. */
		public static bool IsUntitledSong1()
			{
			return IsUntitledFilename( Wvm.WaveFilenameBase() );
			} // IsUntitledSong1






		public static void NewSong()
			{
			Profile.FuncEnter( 19 );

			g_tsNumerator = 4;
			g_tsDenominator = 4;
			
			// New songs start at 120 BPM, with both sequence flag bits set.
			m_tempoUsecPerQnote = 500000;  // 120 BPM
			m_flagsSong = 3;
			g.Seq.SetSongFlags( m_flagsSong );

			ErrMgr.ClearFileFormatErr();

			m_fSaveAsWavFile = false;
			m_fLoadSongOnStack = false;
			m_strVerSongLoaded = "";
			Wvm.InvalidateWaveMix();

			Met.Stop();

			RegUtilAs1.GetRegFontAttrs( 3, ref m_faLyrics, 1.0f );

			// Clean out the undo stack
			Undo.UndoClear();

			// Unload any samples still in memory
			SampleMgr.UnloadSamples();

			DXUtil.EffDisconnect(); // call even if not connected
			RecPlay.StartEndReset();
			US428.US428NewSong();

			TrkUtil.NewSong();

			MidiRoute.NewSong();
			// TimeSigChanged runs twice. Here it uses the fresh sequence's division, and again
			// below after a temporary session may have copied the saved sequence's division.
			TimeSigChanged();
			PosMgr.FileContentChanged();

			SynthMgr.SetMidiStatusAtMost( 0 ); // turn off MIDI if not already

			TrkWave.NewSong();

			TrkStaff.NewSong();
			TrkCompose.NewSong();
			DlgTrackPanVol.NewSong(); // clean per track UI
			if (Autom.Active() != null)
				Autom.Active().ShowHide( 96 );

			// copy the time division from the saved sequence
			if ( m_seqSave != null )
				g.Seq.TimeDivision = GetSavedSequenceIfTempActive().TimeDivision;

			TimeSigChanged();

			// Setup above may mark the song modified. A new song must start clean.
			g.Seq.Modified = ( SByte )0;
			LoopMgr.ValidateTracks();

			RewireUtil.UpdateTrackProps();
			Profile.FuncExit( 19 );
			} // NewSong






		public static void FileNewMenu()
			{
			RestoreOriginalSequence();
			Core.UpdatesFreeze();
			MDI.FreezeForms();
			bool songLoaded = FileNew();
			MDI.ThawForms();
			// && binds tighter than ||, so an active copy page always shows the mixer, even when
			// no song was loaded.
			if (songLoaded && g.State() >= g.GSTATE_Running && !TrkStaff.IsEditFormVisible() ||
				CopyMePage.IsActive())
				Core.ShowMixer();
			Core.UpdatesThaw();
			if (TrkStaff.Active() != null && PageMgr.PageActive() == 0)
				TrkStaff.Active().ShowHide( 64 );
			} // FileNewMenu




		// set m_song(Dir,Filename,Ext) from fullpath
		public static void SetSongFilePath(string fullpath)
			{
			m_songFullpath = fullpath;
			BaseFileUtil.SplitPath(fullpath, ref m_songDir, ref m_songFilename, ref m_songExt);
			} // SetSongFilePath






		// Open a new song file into this window
		public static void FileOpenMenu ()
			{
			string fullpath = null;
			if ( Script.IsActive() )
				fullpath = Script.GetNextStrArg();
			else if ( !PageMgr.PromptPathSong( ref fullpath, 257 ) )
				return; // user cancelled out of open file dialog

			// give the user a chance to save the current song
			if (QuerySave0(true))
				FileOpenSong( fullpath );
			} // FileOpenMenu






		public static void FileOpenSong ( string fullpath )
			{
			// While the staff or form 23 is visible and no temporary sequence is active, the
			// current view is kept. Otherwise any temporary sequence is restored and unloaded, and
			// the mixer is shown first.
			bool fEditing = ( TrkStaff.IsEditFormVisible() || PageMgr.IsFormVisible( 23 ) ) &&
				m_seqSave == null;
			if ( !fEditing )
				{
				if (m_seqSave != null)
					{
					RestoreOriginalSequence();
					UnloadSong();
					}

				PageMgr.ShowMixer();
				}
			Core.UpdatesFreeze();
			MDI.FreezeForms();

			// Do the open
			LoadSong1( fullpath );
			// Files opened as .wav songs are not added to the recent list.
			if ( !m_fSaveAsWavFile )
				MDI.RecentFileListAdd( fullpath );
			MDI.ThawForms();
			Core.UpdatesThaw();
			} // FileOpenSong






		public static unsafe bool FileSaveSong( string fullpath, int* flagsSaveInOut )
			{
			bool fRet;
			Profile.FuncEnter( 65 );

			// remember the path the song was loaded from
			m_songDirLoaded = m_songDir;
			m_songFilenameLoaded = m_songFilename;
			m_songExtLoaded = m_songExt;

			g.Seq.Path = fullpath;
			m_songFullpath = fullpath;
			BaseFileUtil.SplitPath( fullpath, ref m_songDir, ref m_songFilename, ref m_songExt );
			fRet = FileSave( flagsSaveInOut );
			m_songDirLoaded = "";
			m_songFilenameLoaded = "";
			m_songExtLoaded = "";

			if (RegUtilAs.TestRegBit( 186 ))
				{
				string strPath = RegUtilAs.GetRegSetting(SeqMgr.SZ_TemplatePath);
				// When the template path is reused, saving over the template clears the song path.
				// The next save then goes through Save As, as for a new song.
				if (g.Seq.Path == strPath)
					g.Seq.Path = ""; // make like new song again
				}
			g.Core.FileChanged();
			Profile.FuncExit( 65 );
			return fRet;
			} // FileSaveSong






		public static unsafe bool FileSave(int* flagsSaveInOut)
			{
			bool fRet = false;
			Profile.FuncEnter( 66 );

			// An empty path turns Save into Save As.
			if (string.IsNullOrEmpty(g.Seq.Path)) // file save w/o filename == FileSaveAs
				{
				fRet = FileSaveAsMenu();
				}
			else if ( m_fSaveAsWavFile )
				{
				// if we are saving a .wav, the song is not modified
				g.Seq.Modified = ( SByte )0;
				fRet = true;
				}
			else
				{
				// flagsSaveInOut collects the facts about this save that SampleMgr and
				// PromptShouldWeCopyOrRenameWavFiles read later. The order of the steps below
				// depends on it.
				if ( IsUntitledFilename( m_songFilenameLoaded ) )
					*flagsSaveInOut = *flagsSaveInOut | FILE_SAVE_SavingUntitled;

				// detect choices that require special copy semantics
				if ( IsSavingToDifferentFileOrFolder() )
					*flagsSaveInOut = *flagsSaveInOut | FILE_SAVE_ToDifferentFileOrFolder;

				Core.UpdatesFreeze();
				PageMgr.HourGlass(true);

				// The sample position is restored after the save, because the saving steps can
				// move it.
				int sposSampleLast = PosMgr.GetPosSample();
				bool fOk = true;

				if ( g.Tracks.Count() > 0)
					{
					PrepareToSave();

					// Time signature conflicts are resolved first. A cancel there stops the save
					// before anything is written.
					fOk = SyncTrackTimeSigsBeforeSave();
					if ( fOk )
						{
						SynthMgr.SaveChanMap();

						// The move-or-copy prompt is requested unless the caller asked to copy
						// even untitled songs.
						if ( ( *flagsSaveInOut & FLAGS_SAVE_CopyEvenIfUntitled ) == 0 )
							*flagsSaveInOut = *flagsSaveInOut | FILE_SAVE_PromptMoveOrCopy;

						SampleMgr.SaveSongSamples( flagsSaveInOut );

						SaveSongProps();

						DXUtil.SaveUnsavedEffectsProperties();
						DXUtil.SaveSongEffs();

						SaveWaveFiles( flagsSaveInOut );

						// End-of-track events are added only for writing the file and are stripped
						// again after a successful save.
						TrkUtil.SetEndOfTracks(g.Seq);
						SaveTrackSynths();
						TrkUtil.SaveTrackProps();
						TrkUtil.SaveVersion(m_flagsSong);
						if ( SPMidi.FindSpMidiMipEvent() != null )
							TrkUtil.CompressAllTracks();
						}
					}

				// save it to disk
				if ( fOk )
					fOk = SaveMidFile();

				if ( fOk )
					{
					// An untitled song stays modified after saving, so closing it still prompts
					// for a real name.
					if ( IsUntitledFilename( Wvm.WaveFilenameBase() ) )
						{
						// keep the document dirty while it is untitled
						g.Seq.Modified = ( SByte )1;
						}
					else if ( IsUntitledFilename( m_songFilenameLoaded ) &&
						!string.IsNullOrEmpty( m_songFilenameLoaded ) &&
						!PageMgr.KillIfFileExists1( BaseFileUtil.MakePath( m_songDirLoaded,
							m_songFilenameLoaded, m_songExtLoaded ) ) )
						{
						// the untitled file could not be deleted
						fOk = false;
						}
					}

				if ( !fOk )
					{
					PageMgr.HourGlass(false);
					Core.UpdatesThaw();
					}
				else
					{
					TrkUtil.StripEndOfTracks();

					g.Core.FileContentChanged();
					PosMgr.SetPosSample( sposSampleLast, false );

					PageMgr.HourGlass(false);
					Core.UpdatesThaw();

					// This one-time message is shown after the first successful save only.
					if ( !RegUtilAs.TestRegBit( 6 ) )
						{
						ErrMgr.MsgAlert( 320 );
						RegUtilAs.SetRegBit( 6 );
						}

					// if new songs go into a fixed folder and the song was saved elsewhere
					// then ask whether new songs should be created in this folder
					if ( RegUtilAs.TestRegBit( 178 ) &&
						!RegUtilAs.TestRegBit( 92 ) &&
						String.Compare( m_songDir, m_songDirLoaded, true) != 0 &&
						String.Compare( m_songDir, GetDefaultSongFolder(), true) != 0)
						{
						DlgMsg dlgMsg = new DlgMsg( 130 );
						dlgMsg.AddLine("The song was successfully saved.");
						dlgMsg.AddLine(""); // blank line
						dlgMsg.AddLine("You saved the song in the folder:");
						dlgMsg.AddLine("     " + ShellUtil.FriendlyFolderName(m_songDir));
						dlgMsg.AddLine(""); // blank line
						dlgMsg.AddLine("The View / Options menu indicates that new songs should be created in folder:");
						dlgMsg.AddLine("     " + ShellUtil.FriendlyFolderName(GetDefaultSongFolder()));
						dlgMsg.AddLine(""); // blank line
						dlgMsg.AddLine("Press Yes if you want to change the folder where new song files get created to:" );
						dlgMsg.AddLine("     " + ShellUtil.FriendlyFolderName(m_songDir));


						if (dlgMsg.ShowFormCentered() == DialogResult.Yes)
							RegUtilAs.SetRegSetting( SZ_FolderForNewSongs, m_songDir );
						if ( dlgMsg.DontShowAgainPressed() )
							RegUtilAs.SetRegBit( 92 );
						}

					fRet = true;
					}
				}

			Profile.FuncExit( 66 );
			return fRet;
			} // FileSave






		// This function is called by FileOpen(Menu,Startup)
		// Loads a song, a .wav file or a playlist from fullpath.
		public static bool LoadSong1 (string fullpath)
			{
			Wave wave = null;
			int iTrack;
			bool fSuccess = false;
			Wvm.WaveDescRec waveDesc;

			try
				{
				int hrTmp = 0;

				wave = Wvm.g_rgWave[Wvm.g_iwaveTmp0];
				SetSongFilePath(fullpath);

				// The extension picks the loader, compared without regard to case. Playlists
				// (.ply) start playing, .prg files are refused, .wav files become a one-track song
				// and anything else is read as MIDI.
				if ( String.Compare( m_songExt, PageMgr.SZ_ply, true ) == 0)
					{
					m_plistLevelCur = 0;
					m_plistFullpath = fullpath;
					PlaylistOpen();
					return true;
					}
				if ( String.Compare( m_songExt, PageMgr.SZ_prg, true ) == 0)
					{
					ErrMgr.MsgWarning0("This file can be loaded after selecting View / Performer");
					m_plistFullpath = fullpath;
					return false;
					}
				if ( String.Compare( m_songExt, PageMgr.SZ_wav, true ) == 0)
					{
					waveDesc = new Wvm.WaveDescRec();
					waveDesc.filename = m_songFilename + "." + m_songExt;
					waveDesc.bitsPerSample = 0;
					waveDesc.channels = 0;
					waveDesc.cbData = 0;

					// first, create a new song then load in our track
					FileNew();
					// FileNew runs between the two calls, so the path is set again afterwards. The
					// song then carries the .wav file's name.
					SetSongFilePath(fullpath);

					iTrack = g_fHideTrack1 + 1;
					TrkUtil.SetTrackKind( iTrack, 2 ); // audio track

					m_fSaveAsWavFile = true;
					bool fTooLarge = false;
					if ( Wvm.LoadWaveFromDesc( wave, waveDesc, true ) == 0 )
						{
						long cbMax = Wvm.CbMaxAudioTrack( wave );
						// A wave larger than one audio track may hold is refused. A fresh empty
						// song replaces the one created for it, unmodified so that no save prompt
						// appears.
						if ( wave.CbData > cbMax )
							{
							if ( AddinMgr.g_handlerMAudio1 == null )
								{
								ErrMgr.MsgWarning( 331 );
								}
							else
								{
								ErrMgr.MsgWarning2( 332,
									Convert.ToString(Wvm.SecsMaxAudioRecordTime( wave ) / 60),
									Convert.ToString(Math.Floor(Wvm.SecDurAudioTrack(wave) * ( 100.0 / 60 )) * 0.01));
								}
							SetSeqModifiedTo( false );
							// throw away the song created for the load
							FileNew();
							fTooLarge = true;
							}
						else
							{
							Wvm.ChangeSampleRate( wave.SamplesPerSecond );

							if ( wave.Channels == 2 )
								TrkUtil.SetTrackWaveChan(iTrack, 1); // stereo
							else
								TrkUtil.SetTrackWaveChan(iTrack, 0); // mono

							Wvm.StoreLinkToWaveCtl( iTrack, wave );
							}
						}
					if ( !fTooLarge && wave.Channels == 2)
						Wvm.SetWaveOutChannels(2);
					// The temporary wave object is unloaded whether or not it was accepted. The
					// track keeps its own link to the wave.
					Wvm.WaveUnload( wave );
					g.Core.FileChanged();
					}
				else // open Midi file
					{
					g.Seq.Path = fullpath;
					hrTmp = LoadSong();
					g.Core.FileChanged();
					// A nonzero result from LoadSong is a failure, and the method returns false
					// after the file-changed notice.
					if (hrTmp != 0)
						return false;
					}
				fSuccess = true;
				}
			catch (System.Exception ex)
				{
				ErrMgr.MsgWarningEx(ex, fullpath);
				}
			return fSuccess;
			} // LoadSong1






		// Inserts an audio track, stereo if the user prefers it
		public static bool InsertAudioTrack()
			{
			if ( InsertTrack1( 2, 0, -1 ) )
				{
				if (RegUtilAs.TestRegBit( 110 ))
					TrkUtil.SetTrackWaveChan(g.Tracks.Count(), 1);
				else if (!RegUtilAs.TestRegBit( 183 ))
					Wvm.SetWaveOutChannels(2);
				return true;
				}
			return false;
			} // InsertAudioTrack






		public static bool InsertTrack(int iKind)
			{
			return InsertTrack1(iKind, 0, -1); // normal track insert
			} // InsertTrack






		public static bool InsertTrack1 (int iKind, int flagsIn, int iTrackNew)
			{
			int keyParm = 0;
			int tsNumerator = 0;
			int tsDenominator = 0;

			int iTrackSel = Core.TrackActive();
			int iTrackSelSave = iTrackSel;

			// get key and time signature defaults from currently selected track
			if ( iTrackSel != -1 && TrkUtil.IsTrkKindMidi( iKind ) )
				{
				if ( TrkUtil.TrackKind( iTrackSel ) == 0 )
					keyParm = TrkUtil.TrackKey(iTrackSel, 0);

				if ( TrkUtil.TrackKind( iTrackSel ) != 2 )
					TrkUtil.TrackTimeSigMin(iTrackSel, 0, ref tsNumerator, ref tsDenominator);
				}

			int flags = 0;
			// Flag 1 is set for the very first track of a hidden-track song, for kinds 1 to 3 and
			// for blank inserts. Flag 4 marks blank or hidden-track creation, and flag 2 marks a
			// track that is not MIDI.
			if ( ( g.Tracks.Count() == 0 && g_fHideTrack1 != 0 ) ||
					iKind == 1 || iKind == 2 || iKind == 3 ||
					( flagsIn & 1 ) != 0 )
				{
				flags = 1;
				}
			int iBlank = flagsIn & 1;
			if ( iBlank != 0 || ( g_fHideTrack1 == 1 && g.Tracks.Count() == 0 ) )
				flags |= 4;
			if ( !TrkUtil.IsTrkKindMidi( iKind ) )
				flags |= 2;

			int iTrackNew2 = TrkUtil.TrackCreate( flags, iTrackNew );
			if ( iTrackNew2 == -1 )
				return false;

			g.Core.FileTrackListChanged( iTrackNew2 );

			// If the kind cannot be set, the track is removed again and the previous active track
			// is restored, so a failed insert leaves no trace.
			if ( iBlank == 0 && !TrkUtil.SetTrackKind( iTrackNew2, iKind ) )
				{
				TrkUtil.RemoveTrack( iTrackNew2 );
				g.Core.SetTrackActive( iTrackSelSave );
				return false;
				}

			// set the new track to the default key and time signature
			if ( iBlank == 0 && TrkUtil.IsTrkKindMidi(iKind))
				{
				TrkUtil.SetTrackKey( iTrackNew2, 0, keyParm);
				if ( tsNumerator != 0 && tsDenominator != 0)
					TrkUtil.SetTrackTimeSig(iTrackNew2, 0, tsNumerator, tsDenominator);

				// If any track swings, the new MIDI track swings too.
				for (int i = 1; i <= g.Tracks.Count(); ++i)
					{
					if ( TrkUtil.DoesTrackSwing( i ) )
						{
						TrkUtil.SetTrackSwing(iTrackNew2, true);
						break;
						}
					}
				}

			// The hidden track is never made active.
			if (iTrackNew2 != g_fHideTrack1)
				g.Core.SetTrackActive( iTrackNew2 );

			// The first track holds the song tempo, so it is written as soon as track 1 exists.
			if (iTrackNew2 == 1)
				g.Core.SetTempo( m_tempoUsecPerQnote, false );

			if (!Core.AreUnitTestsActive() && !WaveConv.IsRecSndCardMixActive() &&
				!Latency.IsAnalyzeActive() && !Script.IsActive() &&
				m_seqSave == null && g.Tracks.Count() - g_fHideTrack1 == 2)
				{
				ErrMgr.MsgOneTimeWarning( 0, 229 );
				}

			// set default track flags on MIDI tracks
			if ( iKind == 0 )
				{
				if (RegUtilAs.TestRegBit( 181 ))
					TrkUtil.SetTrackFlag( iTrackNew2, 512, true );
				if (RegUtilAs.TestRegBit( 182 ))
					TrkUtil.SetTrackFlag( iTrackNew2, 1024, true );
				if (RegUtilAs.TestRegBit( 209 ))
					TrkUtil.SetTrackFlag( iTrackNew2, 2048, true );
				}

			g.Core.FileTrackListChanged(iTrackNew2);
			// re-layout the pages, if necessary
			if (PageMgr.PageActive() == 1)
				{
				if ( PageMgr.IsMviewScrollMode() && Autom.Active() != null )
					PageMgr.DelayReshowCurPage();
				else
					MDI.LayoutForms();
				}

			SynthMgr.SyncPortChanProgs();
			return true;
			} // InsertTrack1






		// split the currently selected track across all channels
		public static void TrackSplitMenu()
			{
			TrackSplit(Core.TrackActive(), 0);
			} // TrackSplitMenu





		public static int FirstTrackWithMidiData()
			{
			int tr = 1;
			if ( g_fHideTrack1 != 0 && ( TrkUtil.TrkSummary( 1 ) & 16 ) == 0 &&
				g.Tracks.Count() >= 2 )
				tr = 2;
			return tr;
			}





		// when iTrackParm is -1, act on all tracks.
		public static bool TrackSplit(int iTrackParm, int flags)
			{
			MidiEvent ev = null;
			int tr1 = iTrackParm;
			int tr2 = iTrackParm;
			int iKind;

			// count tracks before the split
			int cTracks = g.Tracks.Count();

			// get the range.
			if ( iTrackParm == -1 )
				{
				tr1 = 1;
				tr2 = cTracks;
				}
			else if ( iTrackParm < g_fHideTrack1 + 1 || iTrackParm > cTracks )
				return false;

			// split each track into its constituent channels
			for ( int i2 = tr1; i2 <= tr2; ++i2 )
				{
				// Audio tracks (kind 2) are not split. The first split that fails stops the whole
				// operation.
				if ( TrkUtil.TrackKind( i2 ) != 2 &&
					ErrMgr.MsgIfHresult( g.Tracks[i2].SplitTrack( g.Tracks ) ) )
					{
					return false;
					}
				}

			// set up the tracks created by the split
			for ( int i2 = cTracks + 1; i2 <= g.Tracks.Count(); ++i2 )
				{
				TrkUtil.EnsureTrackHasSynth( i2 );
				TrkUtil.EnsureTrackHasChan( i2, -1 );
				TrkUtil.EnsureTrackHasBankProg( i2 );
				TrkUtil.EnsureTrackHasName( i2 );
				}

			// copy time and key signatures to the new tracks
			for ( int i2 = tr1; i2 <= tr2; ++i2 )
				{
				ev = TrkUtil.TrackFirstEvent( i2, false );
				while ( ev != null )
					{
					int evkind = ev.GetKind( out iKind );
					if ( evkind == 0xFFFF ) // end of track
						break;
					int ticks = ev.GetTicks( out iKind );
					if ( evkind == 0xFF58 || evkind == 0xFF59 ) // time or key signature
						{
						string strParm = TrkUtil.EvStringParm( ev );
						for ( int i3 = cTracks + 1; i3 <= g.Tracks.Count(); ++i3 )
							{
							if ( i3 == i2 )
								continue;
							if ( evkind == 0xFF58 )
								{
								if ( ( flags & FLAG_SPLIT_DontDuplicateTimeSig ) == 0 )
									TrkUtil.SetTrackTimeSig( i3, ticks, StrUtl.IffIn( strParm, 0 ),
										1 << StrUtl.IffIn( strParm, 1 ) );
								}
							else
								{
								int keySig = TrkUtil.KeyOfKeySigEvent( ev );
								TrkUtil.SetTrackKey( i3, ticks, keySig );
								}
							}
						}
					else if ( TrkUtil.IsSeqSpecificEvent( ev, 22 ) )
						{
						string strParm = TrkUtil.EvStringParm( ev );
						// Sequencer-specific events of type 22 are copied from track 1 only. Each
						// copy goes only to tracks long enough to contain its time.
						if ( i2 == 1 )
							{
							for ( int i3 = 2; i3 <= g.Tracks.Count(); ++i3 )
								{
								if ( ticks <= TrkUtil.TrackDur( i3 ) )
									TrkUtil.InsertSeqSpecificEvent( i3, ticks, strParm );
								}
							}
						}
					TrkUtil.EvAdvanceToNextEvent( ref ev );
					}
				}


			// Ensure all tracks start at the same point
			if ( ( flags & FLAG_SPLIT_DontDuplicateTimeSig ) == 0 )
				{
				for ( int l = 1; l <= g.Tracks.Count(); ++l )
					TrkUtil.TrackAlignMeasures(l);
				}
			
			Core.FileTrackListChanged();
			return true;
			} // TrackSplit






		// tests whether the track holds only what the hidden first track may hold
		public static bool IsTrackInvisibleFirstTrack(ITrack trk)
			{
			// Only track 1 can be the hidden track. Any notes, controllers, program changes or
			// type 3 sequencer events rule it out.
			if (trk.Index != 1)
				return false;
			MidiEvent evp = TrkUtil.FirstSeqSpecificEvent1(trk, 3);
			if (evp != null)
				return false;
			evp = TrkUtil.TrackFirstEventOf1(trk, 0x9000, 0); // note on
			if (evp != null)
				return false;
			evp = TrkUtil.TrackFirstEventOf1(trk, 0xF000, 0); // system exclusive

			if (evp != null)
				{
				// only some system exclusive events are valid on the hidden track
				int v;
				// Each system exclusive event up to end of track must be one allowed on the hidden
				// track.
				while (evp.GetKind(out v) != 0xFFFF)
					{
					if (!Sysex.IsEventValidOnInvisibleFirstTrack(evp))
						return false;
					TrkUtil.EvAdvanceToNext(ref evp, 0xF000);
					}
				}
			evp = TrkUtil.TrackFirstEventOf1(trk, 0xB000, 0x40000000); // controller
			if (evp != null)
				return false;
			evp = TrkUtil.TrackFirstEventOf1(trk, 0xC000, 0); // program change
			return (evp == null);
			} // IsTrackInvisibleFirstTrack






		public static void UpdateSongFlags ( bool fForceRescan )
			{
			// A forced rescan clears the sequence flags first, so GetSongFlags recomputes them.
			if ( fForceRescan )
				g.Seq.SetSongFlags( 0 );
			m_flagsSong = m_flagsSong & ~3;
			m_flagsSong = g.Seq.GetSongFlags() | m_flagsSong;
			} // UpdateSongFlags






		public static void SaveTrackSynths()
			{
			int i;
			MidiEvent ev = null;

			Profile.FuncEnter( 62 );

			// for every track, delete & optionally create the synth label.
			for ( i = 1; i <= g.Tracks.Count(); ++i )
				{
				ev = null;
				TrkUtil.NextSeqSpecificEvent(i, ref ev, 6);
				int sIndex = TrkUtil.TrackSynth(i);
				// Audio tracks, VSTi effect synths and tracks routed to a ReWire device keep no
				// synth label, so any existing one is removed.
				if ( TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(i)) == false ||
					DXUtil.SynthIsVstiFX( sIndex ) ||
					RewireUtil.GetTrackRewireDevMidiChan( i ) != -1 )
					{
					if ( ev != null)
						TrkUtil.EventDelete(ev);
					}
				else
					{
					if (ev != null)
						{
						// The text after the 3-byte prefix holds the synth name. A label that no
						// longer matches the track's synth is deleted and written again.
						if ( sIndex == -1 ||
							StrUtl.Mid(TrkUtil.EvStringParm( ev ), 3, 255) != SynthMgr.GetSynthName(sIndex))
							{
							TrkUtil.EventDelete(ev);
							ev = null;
							}
						}

					// The hidden track never gets a synth label.
					if ( i > g_fHideTrack1 && ev == null)
						{
						// insert the new one
						string szTrackSynth = TrkUtil.SeqSpecific( 6 ) +
							SynthMgr.GetSynthName( sIndex );
						TrkUtil.InsertSeqSpecificEventStartOfTrack(i, szTrackSynth);
						}

					// mark tracks that use the default synth
					TrkUtil.SetTrackFlag( i, 64, sIndex == SynthMgr.GetDefaultSynth() );
					}
				}  // for

			Profile.FuncExit( 62 );
			} // SaveTrackSynths






		public static void OpenPlayListMenu()
			{
			string fullpath = null;
			if (QuerySave0(true))
				{
				FileNew();
				MDI.UpdateAllInvalidRegions();
				// prompt for the name of the file only after closing song down
				if ( PageMgr.PromptPathSong( ref fullpath, 262 ) )
					{
					m_plistFullpath = fullpath;
					m_plistLevelCur = 0;
					string strPath = fullpath;
					m_songFullpath = fullpath;
					BaseFileUtil.SplitPath(strPath, ref m_songDir, ref m_songFilename, ref m_songExt);
					PlaylistOpen();
					}
				}
			} // OpenPlayListMenu






		public static bool IsPlaylistActive()
			{
			return ( !string.IsNullOrEmpty( m_plistFullpath ) );
			} // IsPlaylistActive






		public static void PlaylistStartNextSong()
			{
			string strLine = "";
			string strPath;
			char ch;
			string strDir = null, strFilename = null, strExt = null;
			bool fError = false;

			if ( m_plistLevelCur <= 0)
				{
				ErrMgr.DebugAssertFalseUlc( 1454 );
				return;
				}

			// read the next line that is not blank or a comment
			while (true)
				{
				bool fEnd = false;
				try
					{
					if ( m_stmPlayList.EndOfStream )
						fEnd = true;
					else
						{
						strLine = m_stmPlayList.ReadLine();
						++m_plistLinesRead;
						}
					}
				catch (System.Exception ex)
					{
					ErrMgr.MsgWarningEx(ex);
					fError = true;
					break;
					}

				// An empty final line at end of stream counts as the end of the playlist.
				if ( !fEnd && m_stmPlayList.EndOfStream && string.IsNullOrEmpty(strLine) )
					fEnd = true;

				if ( fEnd )
					{
					PlaylistEnd();
					// Ending a nested playlist reopens its parent at the saved position, and
					// reading goes on there.
					if ( m_plistLevelCur > 0 )
						{
						// go on with the enclosing playlist
						strLine = "";
						continue;
						}
					Core.ClearTimerHook( 512 );
					g.Core.ShowTapeButtons();
					g.Core.HideStatus();
					return;
					}

				if (!string.IsNullOrEmpty(strLine))
					{
					ch = (char)StrUtl.IffIn(strLine, 0);
					// Lines starting with '#' or an apostrophe are comments and are skipped, like
					// blank lines.
					if (ch != '#' && ch != '\'')
						break;
					}
				} // while(true)

			if ( !fError )
				{
				// Lines that are not a command are file paths, relative to the folder of the
				// current playlist.
				if ( !ParsePlaylistCommandLine( strLine ) )
					{
					// file names are relative to the playlist folder
					strPath = BaseFileUtil.MakeFullPath( strLine, m_plistDir );

					QuerySave0( true );
					// A line that names the current playlist file reopens it from the start.
					if ( String.Compare(m_plistFullpath, strPath, true ) == 0)
						{
						try
							{
							m_stmPlayList.Close();
							PageMgr.Dispose(m_stmPlayList);
							m_stmPlayList = null;
							m_stmPlayList = new StreamReader(strPath);
							m_plistLinesRead = 0;
							}
						catch (System.Exception ex1)
							{
							ErrMgr.MsgWarningEx(ex1, strPath);
							}
						}
					BaseFileUtil.SplitPath(strPath, ref strDir, ref strFilename, ref strExt );

					// A nested .ply line pushes a new level. Anything else is loaded as a song and
					// played at once.
					if (String.Compare(strExt, PageMgr.SZ_ply, true) == 0)
						{
						m_plistFullpath = strPath;
						PlaylistOpen( );
						}
					else
						{
						m_songFilename = strFilename;
						g.Seq.Path = strPath;
						if ( LoadSong() != 0 )
							fError = true;
						else
							{
							g.Core.FileChanged();
							RecPlay.StartPlaying();
							}
						}
					}

				if ( !fError )
					{
					g.Core.ShowStatus( PlaylistStatus(), Color.Yellow, true );
					return;
					}
				}

			// End playlist early
			Core.ClearTimerHook( 512 );
			// Any error sets the level to 1, so one PlaylistEnd closes every level.
			m_plistLevelCur = 1;  // back to the first level file
			PlaylistEnd();
			g.Core.ShowTapeButtons();
			g.Core.HideStatus();
			} // PlaylistStartNextSong






		public static void PlaylistOpen()
			{
			int posSeek;
			string strName = null, strExt = null;

			// Nesting is limited to PLIST_LEVELS (10) levels, matching the size of the level
			// arrays.
			if ( m_plistLevelCur > PLIST_LEVELS )
				{
				ErrMgr.MsgWarning( 421 );
				PlaylistEnd();
				return;
				}

			try
				{
				// save the position in the enclosing playlist
				if (m_plistLevelCur > 0)
					{
					// The count of lines read from the parent is saved under its level before
					// the child is opened. PlaylistEnd skips that many lines to get back there.
					posSeek = m_plistLinesRead;
					m_rgPlistSeek[m_plistLevelCur] = posSeek;
					m_stmPlayList.Close();
					PageMgr.Dispose(m_stmPlayList);
					m_stmPlayList = null;
					}

				m_plistLevelCur = m_plistLevelCur + 1;
				m_rgPlistFullpath[m_plistLevelCur] = m_plistFullpath;
				BaseFileUtil.SplitPath(m_plistFullpath, ref m_plistDir, ref strName, ref strExt);
				m_stmPlayList = new StreamReader(m_plistFullpath);
				m_plistLinesRead = 0;

				PlaylistStartNextSong();
				}
			catch (System.Exception ex)
				{
				ErrMgr.MsgWarningEx(ex, m_plistFullpath);
				PlaylistEndAll();
				}

			g.Core.ShowTapeButtons();
			} // PlaylistOpen






		public static void PlaylistOpen (string filename)
			{
			m_plistFullpath = filename;
			m_plistLevelCur = 0;
			PlaylistOpen();
			} // PlaylistOpen







		public static void PlaylistEndAll()
			{
			Core.ClearTimerHook( 512 );

			m_plistLevelCur = 1;
			PlaylistEnd();
			g.Core.ShowTapeButtons();
			g.Core.HideStatus();
			} // PlaylistEndAll






		public static string PlaylistStatus()
			{
			string s1, s2;
			System.DateTime pPlistResumeTime;
			string strStatus = "";

			if ( !string.IsNullOrEmpty( m_plistFullpath ) )
				{
				strStatus = "Playlist is ";
				if ( RecPlay.IsPlaying() )
					{
					s1 = "playing " + m_songFilename;
					strStatus = strStatus + s1;
					}
				else
					{
					s1 = "paused until ";
					s2 = "you press Play";
					if (m_msecResumePlaylist == 0)
						{
						strStatus = strStatus + s1 + s2;
						}
					else
						{
						// The resume tick count is turned into a wall clock time for display.
						int msecDif = m_msecResumePlaylist - System.Environment.TickCount;
						pPlistResumeTime = System.DateTime.Now.AddMilliseconds(msecDif);
						strStatus = strStatus + s1 + pPlistResumeTime.ToShortTimeString();
						}
					}
				}
			return strStatus;
			} // PlaylistStatus







		// Set the font params used for the song lyrics
		public static bool SetSongLyricsFont( IAddins.IFontAttrs fa, bool fWarnUser)
			{
			// A clone is stored, so later changes to the caller's object do not reach the song
			// font.
			m_faLyrics = fa.Clone();
			string szFontLink = m_faLyrics.GetLink();
			LogUtil1.LogEntryCoded( 209, 1, szFontLink, fa.Size );
			// Only a real change of the font link marks the song modified.
			if (m_strLyricsFontLink != szFontLink)
				{
				m_strLyricsFontLink = szFontLink;
				g.Seq.Modified = ( SByte ) 1;
				}
			m_fontCharSetLyrics = fa.CharSet;

			if ( TrkStaff.IsEditFormVisible() )
				TrkStaff.Active().UpdateFonts();
			return true;
			} // SetSongLyricsFont






		public static IAddins.IFontAttrs GetSongLyricsFont()
			{
			// Callers get a clone, so they cannot change the stored font.
			return m_faLyrics.Clone();
			} // GetSongLyricsFont






		// save the font link as a sequencer specific event in the first track
		public static void SaveLyricsFont()
			{
			if (string.IsNullOrEmpty( m_strLyricsFontLink ) )
				{
				m_strLyricsFontLink = m_faLyrics.GetLink();
				LogUtil1.LogEntryCoded( 209, 2, m_strLyricsFontLink, m_faLyrics.Size );
				}
			TrkUtil.Save1stTrackSeqSpecificEvent( 45, m_strLyricsFontLink);
			} // SaveLyricsFont






		// load the font link from the sequencer specific event in the first track
		public static bool LoadLyricsFont()
			{
			MidiEvent evp = null;
			TrkUtil.NextSeqSpecificEvent(1, ref evp, 45);
			if ( evp != null )
				{
				// The 3-byte sequencer-specific prefix is skipped to get the font link.
				string strLink = TrkUtil.EvStringParm(evp).Substring(3);
				IAddins.IFontAttrs fa = AsBase.FontAttrs.FromLink(strLink);
				// older songs stored the font size scaled by 100
				if ( fa.Size > 500 )
					{
					fa.Size = fa.Size * 0.01f;
					LogUtil1.LogEntryCoded( 209, 3, strLink );
					}
				SetSongLyricsFont( fa, false );
				return true;
				}

			return false;
			} // LoadLyricsFont






		// returns true upon success
		// It is called before a song is saved.
		public static unsafe bool SaveWaveFiles(int* flagsSaveInOut)
		{
			int iTrack;
			bool fSuccess = true;

			// copy and update the file names of all audio tracks
			for (iTrack = 1; iTrack <= g.Tracks.Count(); ++iTrack)
				{
				if (TrkUtil.TrackKind(iTrack ) == 2 &&
					!CopyTrackWaveToNewPath( iTrack, flagsSaveInOut ) )
					fSuccess = false;
				}
			if ( fSuccess && AddinMgr.g_handlerPmix != null)
				{
				int moveFilesOnly = -1;
				int flagsSave = *flagsSaveInOut;
				// -2 asks the mixer to copy its files when saving to a new path without a move. -1
				// is for every other case.
				if ((flagsSave & SeqMgr.FILE_SAVE_MoveDontCopy) == 0 &&
					(flagsSave & SeqMgr.FILE_SAVE_ToDifferentFileOrFolder) != 0)
					moveFilesOnly = -2;

				// tell mixer to save its state to the path
				if ((flagsSave & SeqMgr.FILE_SAVE_ToDifferentFileOrFolder) != 0)
					AddinMgr.g_handlerPmix.SetModified();
				String actualPath = BaseFileUtil.MakePath( m_songDir, m_songFilename, m_songExt );
				if (!AddinMgr.g_handlerPmix.SaveFx(moveFilesOnly, actualPath))
					fSuccess = false;
				}

			return fSuccess;
			} // SaveWaveFiles






		public static bool SaveMidFile()
			{
			return (!ErrMgr.MsgIfHresult1(g.Seq.Save(), g.Seq.Path));
			} // SaveMidFile




		// This tests whether the song is being saved to a different path than it was loaded from.
		public static bool IsSavingToDifferentFileOrFolder()
			{
			if (!string.IsNullOrEmpty(m_songDirLoaded))
				{
				string szPath = BaseFileUtil.MakePath(m_songDirLoaded, m_songFilenameLoaded, m_songExtLoaded);
				int hr = ( String.Compare(BaseFileUtil.MakePath(m_songDir, m_songFilename, m_songExt),
					szPath, true ) != 0) ? 1 : 0;
				return ( hr != 0 );
				}
			return false;
			} // IsSavingToDifferentFileOrFolder






		// return true if audio files must go to a new path; the flags say whether to move them
		public static unsafe bool PromptShouldWeCopyOrRenameWavFiles(int* flagsSaveInOut)
			{
			int flagsSave = *flagsSaveInOut;
			if ((flagsSave & FILE_SAVE_ToDifferentFileOrFolder) == 0)
				return false;

			// an untitled song moves its audio files without prompting
			if ( ( flagsSave & FLAGS_SAVE_CopyEvenIfUntitled ) == 0 &&
				( flagsSave & FILE_SAVE_SavingUntitled ) != 0 )
				*flagsSaveInOut = flagsSave & ~FILE_SAVE_PromptMoveOrCopy | FILE_SAVE_MoveDontCopy;
			
			// in case call is from song script
			if (Script.IsActive())
				{
				*flagsSaveInOut = *flagsSaveInOut & ~( FILE_SAVE_PromptMoveOrCopy | FILE_SAVE_MoveDontCopy );
				}
				
			if ( ( *flagsSaveInOut & FILE_SAVE_PromptMoveOrCopy) != 0 )
				{
				DlgMsg dlgMsg;
					dlgMsg = new DlgMsg();
					dlgMsg.AddText( "You are saving an existing song to a new file.\r\n" +
					 "Do you want to save copies of all audio tracks and audio samples with the old file?" + 
					 "\r\n\r\n" +
					 "The top option takes longer and uses more disk space.\r\n\r\n" +
					 "The bottom option means the audio tracks will no longer exist in the old file,\r\n" +
					 "though they will exist in the newly saved file no matter how you respond.");
					dlgMsg.AddButton( "Save copies of audio tracks in both new and old song files" );
					dlgMsg.AddButton( "Save audio tracks in new song file and remove them from old song file" );
					// The first added button returns 10, and any other response means move.
					if (dlgMsg.ShowFormCentered() == (DialogResult)10) // first button
						*flagsSaveInOut = *flagsSaveInOut & ~SeqMgr.FILE_SAVE_MoveDontCopy;
					else
						*flagsSaveInOut = *flagsSaveInOut | FILE_SAVE_MoveDontCopy;
					*flagsSaveInOut = *flagsSaveInOut & ~SeqMgr.FILE_SAVE_PromptMoveOrCopy;
				}
			return true;
			} // PromptShouldWeCopyOrRenameWavFiles






		// move or copy the audio file of a track to the new song path
		public static unsafe bool CopyTrackWaveToNewPath(int iTrack, int* flagsSaveInOut)
			{
			Profile.FuncEnter(61, iTrack);
			string strName;
			string strPath;
			bool fRet = true;
			bool fKeepAllocated = false;

			if (TrkUtil.TrackKind(iTrack) == 2)
				{
				strName = Wvm.WaveFilenameOfTrack(iTrack);
				if (!string.IsNullOrEmpty(strName))
					{
					// convert relative path to an absolute one
					if (string.IsNullOrEmpty(m_songDirLoaded))
						strPath = m_songDir + strName;
					else
						strPath = m_songDirLoaded + strName;

					if (PromptShouldWeCopyOrRenameWavFiles(flagsSaveInOut))
						{
						// The file is copied when a copy is wanted or when the rename fails. Only
						// a failed copy fails the save.
						if ((*flagsSaveInOut & FILE_SAVE_MoveDontCopy) == 0 ||
								!Wvm.RenameWavFile(iTrack, strPath))
							{
							if ( !WaveConv.WaveImportNewPathToTrack(iTrack, strPath, true,
								false, ref fKeepAllocated))
								fRet = false;
							}
						}
					}
				}

			Profile.FuncExit(61);
			return fRet;
			} // CopyTrackWaveToNewPath







		public static string CodepageGetString( byte[] rgb )
			{
			string strRet = null;
			if (rgb != null)
				{
				// Lyrics bytes are decoded with the code page of the lyrics font character set.
				// Without one, a plain byte-to-character conversion is used.
				AsBase.CodepageEncoding ecs = UnicodeUtl.GetCodepageEncoding(m_fontCharSetLyrics);
				if (ecs != null)
					strRet = ecs.m_encoding.GetString( rgb );
				else
					strRet = StrUtl.StrOfRgb( rgb );
				}
			if ( strRet == null)
				strRet = "";
			return strRet;
			} // CodepageGetString




		public static byte[] CodepageGetBytes( string str )
			{
			AsBase.CodepageEncoding ecs = UnicodeUtl.GetCodepageEncoding(m_fontCharSetLyrics);
			if (ecs != null)
				return ecs.m_encoding.GetBytes( str );
			else
				return StrUtl.RgbOfStr( str );
			} // CodepageGetBytes




		// called by Core on an interval
		public static void TimerHook ()
			{
			if ( string.IsNullOrEmpty( m_plistFullpath ) )
				{
				Core.ClearTimerHook( 512 );
				m_msecResumePlaylist = 0;
				return;
				}
			// Environment.TickCount wraps after about 24.9 days. Comparing the wrapped difference
			// with zero, rather than comparing the two counts directly, still fires correctly when
			// the resume time lies across the wrap.
			if ( System.Environment.TickCount - m_msecResumePlaylist >= 0 )
				{
				PlaylistStartNextSong();
				Core.ClearTimerHook( 512 );
				m_msecResumePlaylist = 0;
				}
			} // TimerHook






		// This function converts a MIDI 0 song into a MIDI 1 equivalent containing a
		// hidden track.  It splits a multi-channel track into single channel ones.
		static bool ConvertMidi0ToMidi1(int iTrackMultChan)
			{
			bool fRet = false;

			try
				{
				Color colorStatus;

				MDI.SetSplashCaption( "Converting song", null, Color.Cyan );
				colorStatus = Color.Yellow;
				g.Core.ShowStatus( "Converting to single-channel tracks",
					colorStatus, true );
				if ( g.Core != null && g.Core.Visible )
					g.Core.Refresh();

				// A track index of 0 skips the split. The hidden track is added only if the song
				// has none yet.
				if ( iTrackMultChan == 0 || TrackSplit( iTrackMultChan, 1 ) )
					{
					fRet = true;

					// Create the hidden first track
					if ( g_fHideTrack1 == 0 && !CreateInvisibleFirstTrack() )
						fRet = false;
					}
				}
			catch (System.Exception ex)
				{
				ErrMgr.MsgWarningEx(ex, m_plistFullpath);
				}

			g.Core.HideStatus();
			return fRet;
			} // ConvertMidi0ToMidi1






		static bool CreateInvisibleFirstTrack()
			{
			int iTrackOld = Core.TrackActive();
			int ret = 0;
			int hr;

			// The new empty track is inserted at index 1, and every existing track moves up by
			// one.
			g.Tracks.AddAt((short)1, out hr);
			if ( ErrMgr.MsgIfHresult(hr) )
				return false;

			// update the engine state and track window contents
			TrkUtil.NotifyTrackIndexChange(2, 1, -1);
			// Event kinds selected by 0x8010 move from the old first track into the new hidden
			// track. The bits of ret report what was found, for example General MIDI use.
			TrkUtil.MergeTrack1( g.Tracks[2], g.Tracks[1], 0, Int32.MaxValue,
				0, 0, 127, 0, 0x8010, ref ret );

			g.Seq.Format = ( short )1;
			g_fHideTrack1 = 1;

			// if this is a GM track, reset the instruments.
			if ( ( ret & 3 ) != 0 )
				{
				TrkUtil.InsertMetaEventRgb1( g.Tracks[1], 2,
					0, 0xF000, Sysex.RgbGmReset( ret ) );
				}

			// if the first tempo is not at the start, set base tempo to 120
			int ticksTempo;
			MidiEvent evp = TrkUtil.TrackFirstEventOf(1, 0xFF51, 0 );
			// A first tempo that is not at tick 0 gets a 120 BPM tempo at tick 0, so the start of
			// the song has a defined speed.
			if (evp != null && evp.GetTicks(out ticksTempo) != 0)
				SetTempoAt( 0, 500000 );
			g.Seq.Modified = ( SByte ) 1;

			if (iTrackOld != -1)
				{
				// The active track index moves up by one along with the inserted track.
				iTrackOld = g_fHideTrack1 + iTrackOld;
				g.Core.SetTrackActive( iTrackOld );
				}
			return true;
			} // CreateInvisibleFirstTrack





		// convert x to a string of at least two digits

		static string FormatDigits(int x)
			{
			string s = Convert.ToString(x).Trim();
			if ( s.Length == 1 )
				s = "0" + s;
			return s;
			} // FormatDigits






		private static void TimeSigAddItem (ComboBox Combo, int iNumerator, int iDenominator)
			{
			UiCtrl.CtrlAddItem( Combo, Convert.ToString( iNumerator ).Trim() + "/" +
				Convert.ToString( iDenominator ).Trim(),
				iNumerator * 100 + iDenominator );
			} // TimeSigAddItem






		static void SaveSongProps()
			{
			bool fModified;

			if ( g.Seq != null )
				fModified = ( g.Seq.Modified != 0 );
			else
				fModified = false;

			// Old echo records are deleted first, so track 1 holds exactly one.
			TrkUtil.DeleteAllSeqSpecificEvents(1, 18);

			// insert new one at head of track 1 for echo params and minimum note length
			string szEcho = TrkUtil.SeqSpecific( 18 ) +
				StrUtl.Str( m_iEchoTime, m_iEchoRepeatCount, 127,
				127, m_iVolMix, -1 );

			string szQuant = StrUtl.Str( 1, Quantize.GetRegNlenMinNote() );

			// The record holds echo time, repeat count, 127, 127, volume mix and -1, followed by 1
			// and the minimum note length. LoadSongProps reads offsets 3, 4, 7 and 10 of it.
			TrkUtil.InsertSeqSpecificEventStartOfTrack(1, szEcho + szQuant );

			// Writing the properties must not mark the song modified, so the earlier flag is
			// restored. The other load and copy helpers here follow the same rule.
			g.Seq.Modified = ( SByte )( fModified ? 1 : 0 );
			} // SaveSongProps






		static void LoadSongProps()
			{
			string strTmp;
			MidiEvent evp = null;
			bool fModified;

			if ( g.Seq != null )
				fModified = ( g.Seq.Modified != 0 );
			else
				fModified = false;

			// reset echo params to default
			m_iEchoTime = 3;
			m_iEchoRepeatCount = 3;
			m_iVolMix = 0;

			// Look for echo params in song initial msg; if not found, assume defaults
			evp = null;
			TrkUtil.NextSeqSpecificEvent(1, ref evp, 18 );
			if ( evp != null)
				{
				strTmp = TrkUtil.EvStringParm( evp );
				int cb = strTmp.Length;

				m_iEchoTime = StrUtl.IffIn(strTmp, 3);
				m_iEchoRepeatCount = StrUtl.IffIn(strTmp, 4);
				if (cb >= 6)
					{
					if ( cb >= 7 && cb >= 8)
						{
						m_iVolMix = StrUtl.IffIn(strTmp, 7);
						// A volume mix outside 0..100 falls back to 0.
						if (m_iVolMix < 0 || m_iVolMix > 100)
							m_iVolMix = 0; // default
						if ( cb >= 9 && cb >= 10 && cb >= 11 )
							{
							Quantize.SetRegNlenMinNote( StrUtl.IffIn(strTmp, 10));
							}
						}
					}
				else ErrMgr.DebugAssertFalseUlc( 1449 );
				}

			int iParms;
			// Flag 32 on track 1 selects stereo output, and it is mono when clear.
			if (!TrkUtil.TrackFlag( 1, 32 ) )
				iParms = 1; // mono
			else
				iParms = 2; // stereo

			Wvm.SetWaveOutChannels(iParms);

			g.Seq.Modified = ( SByte )( fModified ? 1 : 0 );
			} // LoadSongProps






		static void LoadTimeSig()
			{
			g_tsNumerator = 4;
			g_tsDenominator = 4;

			TrkUtil.TrackTimeSigMin(1, 0, ref g_tsNumerator, ref g_tsDenominator);
			TimeSigChanged();
			} // LoadTimeSig






		static void LoadTempo()
			{
			// if there's a tempo at the start, use it
			int ticks = 0;
			// The tempo and flags are taken only when a tempo exists at tick 0. Otherwise the
			// previous tempo stays.
			if ( g.Seq.FindTempoAt( 0, ref m_tempoUsecPerQnote, ref ticks) == 0 )
				{
				m_flagsSong = m_flagsSong & ~3;
				m_flagsSong = g.Seq.GetSongFlags() | m_flagsSong;
				}
			} // LoadTempo






		// Load track synths
		static void LoadTrackSynths()
			{
			int iTrack;
			bool fModified;
			bool fAborted = false;

			MidiEvent evp = null;
			string szSynthName;
			int sIndex;

			if (g.Seq != null)
				fModified = ( g.Seq.Modified != 0 );
			else
				fModified = false;

			// determine default synth for all tracks to use
			sIndex = SynthMgr.GetDefaultSynth();
			
			for ( iTrack = 1; iTrack <= g.Tracks.Count(); ++iTrack )
				{
				int sIndexTrack = -1;
				if (TrkUtil.IsTrackMidi(iTrack))
					{
					// With option 72 set and a default synth present, every MIDI track uses the
					// default synth and the stored labels are ignored.
					if ( RegUtilAs.TestRegBit( 72 ) && sIndex != -1 )
						{
						sIndexTrack = sIndex;
						}
					else
						{
						evp = null;
						TrkUtil.NextSeqSpecificEvent(iTrack, ref evp, 6 );
						// A load error while reading labels stops the loop. The mixer picture is
						// then not refreshed.
						if (ErrMgr.ReportErrOccurred())
							{
							fAborted = true;
							break;
							}

						if (evp != null)
							{
							szSynthName = StrUtl.Mid(TrkUtil.EvStringParm( evp ), 3, 255);
							sIndexTrack = SynthMgr.SynthOfName(szSynthName);
							// a track that used the default General MIDI synth keeps using the default one
							if ( TrkUtil.TrackFlag(iTrack, 64) &&
								StrUtl.Left( szSynthName, 12 ) == AsK.STR_GENMIDI_FRIENDLY_CLASSNAME &&
								sIndex != -1 &&
								StrUtl.Left( SynthMgr.GetSynthName(sIndex), 12 ) == AsK.STR_GENMIDI_FRIENDLY_CLASSNAME
								)
								{
								sIndexTrack = sIndex; 
								}
							}
						}
					}

				if ( sIndexTrack != -1 )
					TrkUtil.SetTrackSynthNoUpdate( iTrack, sIndexTrack );
				else if ( iTrack > g_fHideTrack1 )
					TrkUtil.EnsureTrackHasSynthFast( iTrack );

				if ( iTrack > g_fHideTrack1 )
					TrkUtil.EnsureTrackHasBankProg( iTrack );
				}

			if ( !fAborted )
				{
				Core.InvalidateMixrPict();
				SynthMgr.UpdateDefaultMidiHandler();
				}

			g.Seq.Modified = ( SByte )( fModified ? 1 : 0 );
			} // LoadTrackSynths






		static void LoadTrackDisabled()
			{
			bool fModified;

			if (g.Seq != null)
				fModified = ( g.Seq.Modified != 0 );
			else
				fModified = false;

			for ( int iTrack = 1; iTrack <= g.Tracks.Count(); ++iTrack )
				{
				// Without the g_handlerMAudio2 add-in, flag 8 is cleared on every track.
				if ( AddinMgr.g_handlerMAudio2 == null )
					TrkUtil.SetTrackFlag( iTrack, 8, false );
				}
			TrkUtil.UpdateMidiTrackEnabled();

			g.Seq.Modified = ( SByte )( fModified ? 1 : 0 );
			} // LoadTrackDisabled






		static void AlignMeasuresInAllTracks()
			{
			for ( int iTrack = 1; iTrack <= g.Tracks.Count(); ++iTrack )
				TrkUtil.TrackAlignMeasures( iTrack );
			} // AlignMeasuresInAllTracks






		static byte CharSetLyrics()
			{
			return m_fontCharSetLyrics;
			} // CharSetLyrics






		// close the current playlist and go back to the enclosing one, if any
		static void PlaylistEnd()
			{
			if ( m_plistLevelCur <= 0 )
				{
				ErrMgr.DebugAssertFalseUlc( 1450 );
				return;
				}

			try
				{
				if ( m_stmPlayList != null )
					{
					m_stmPlayList.Close();
					PageMgr.Dispose( m_stmPlayList );
					m_stmPlayList = null;
					}
				FileNewMenu();
				m_plistFullpath = "";
				// Playlist levels form a stack. Closing one reopens the parent, if there is one,
				// just after the lines it had already read.
				m_plistLevelCur = m_plistLevelCur - 1;
				if ( m_plistLevelCur > 0 )
					{
					string strName = null, strExt = null;
					m_plistFullpath = m_rgPlistFullpath[m_plistLevelCur];
					BaseFileUtil.SplitPath( m_plistFullpath, ref m_plistDir, ref strName, ref strExt );
					m_stmPlayList = new StreamReader( m_plistFullpath );
					m_plistLinesRead = 0;
					while ( m_plistLinesRead < m_rgPlistSeek[m_plistLevelCur] &&
						m_stmPlayList.ReadLine() != null )
						++m_plistLinesRead;
					}
				}
			catch ( System.Exception ex )
				{
				ErrMgr.MsgWarningEx( ex, m_plistFullpath );
				}
			} // PlaylistEnd






		// handles "PAUSE", "PAUSE UNTIL time" and "PAUSE FOR duration" lines in a playlist
		// returns true if the line was a command
		static bool ParsePlaylistCommandLine( string strLine )
			{
			string strArg = null;
			string strArg2 = null;

			// Commands are case-insensitive. Text is split into the command and up to two
			// arguments at spaces.
			strLine = strLine.Trim().ToUpper();
			string strCmd = strLine;
			int i = strLine.IndexOf( ' ' );
			if ( i > 0 )
				{
				strCmd = strLine.Substring( 0, i );
				strArg = strLine.Substring( i ).Trim();
				int i2 = strArg.IndexOf( ' ' );
				if ( i2 > 0 )
					{
					strArg2 = strArg.Substring( i2 ).Trim();
					strArg = strArg.Substring( 0, i2 ).Trim();
					}
				}

			if ( strCmd != "PAUSE" )
				return false;

			// A bare PAUSE waits for the user to press Play. UNTIL waits for a clock time, and FOR
			// waits for a duration.
			m_msecResumePlaylist = 0;
			if ( string.IsNullOrEmpty( strArg ) )
				return true; // pause until the user presses Play

			if ( !string.IsNullOrEmpty( strArg2 ) )
				{
				int msecPause = 0;
				if ( strArg == "UNTIL" )
					{
					DateTime today = DateTime.Today;
					// DateTime ticks are 100 ns, so dividing by 10,000 gives the msec since
					// midnight.
					int msecNow = ( int )( ( DateTime.Now - today ).Ticks / 10000 );
					msecPause = ParseTime1( strArg2, TIMEUNITS_msecHrMinSecFr, false, false,
						TIMEUNITS_msecHrMinSecRev ) - msecNow;
					if ( msecPause <= 0 )
						msecPause = msecPause + 24 * 60 * 60 * 1000; // that time tomorrow
					}
				else if ( strArg == "FOR" )
					{
					msecPause = ParseTime1( strArg2, TIMEUNITS_msecHrMinSecFr, false, true,
						TIMEUNITS_msecHrMinSec );
					}

				if ( msecPause > 0 )
					{
					// The timer hook polls this tick count and starts the next song once it is
					// reached.
					m_msecResumePlaylist = System.Environment.TickCount + msecPause;
					Core.SetTimerHook( 512 );
					return true;
					}
				}

			// A PAUSE with bad arguments beeps and returns false. The caller then treats the line
			// as a file name.
			PageMgr.ErrSound();
			return false;
			} // ParsePlaylistCommandLine






		/* Deletes the files that belong to an untitled song:
		- the audio files of the audio tracks
		- the untitled samples
		- the song file and its effects file */
		static void DeleteSongFilesIfUntitled()
			{
			int i;
			for (i = 1; i <= g.Tracks.Count(); ++i)
				{
				if ( TrkUtil.TrackKind( i ) == 2 )
					{
					Wvm.DeleteWavePathOfTrack(i);
					}
				// Effects are unloaded for every track, not only for audio tracks.
				DXUtil.EffUnloadTrack(i);
				}
			string strFilename = g.Seq.Path;

			SampleMgr.DeleteUntitledSamples();
			PageMgr.KillIfFileExists1(strFilename);

			if ( AddinMgr.g_handlerPmix != null && !string.IsNullOrEmpty(strFilename) &&
				strFilename.Length > 4 )
				{
				// clear mixer state and delete its file
				AddinMgr.g_handlerPmix.NewFile();
				// The last two characters are replaced by "fx", so "song.mid" becomes "song.mfx".
				PageMgr.KillIfFileExists1(strFilename.Substring(0, strFilename.Length - 2) + "fx");
				}
			g.Seq.Path = "";
			} // DeleteSongFilesIfUntitled






		// detect differing time signatures in the MIDI tracks before saving and let the
		// user decide how to resolve them
		static bool SyncTrackTimeSigsBeforeSave()
			{
			int tr1 = -1;

			while ( true )
				{
				int i1;
				int ticks = 0;
				int timeSig1 = 0;
				int timeSig2 = 0;

				// search for a difference between two tracks
				for (i1 = g_fHideTrack1 + 1; i1 <= g.Tracks.Count(); ++i1)
					{
					if (TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(i1)))
						{ 
						if (tr1 < 0)
							tr1 = i1;
						else if (i1 != tr1)
							{
							g.Tracks[tr1].CompareTimeSig(g.Tracks[i1],
								out ticks, out timeSig1, out timeSig2);
							// A ticks value of -2 makes track i1 the new reference. A value of 0
							// or more is the tick of the first difference, which stops the search.
							if (ticks == -2) 
								tr1 = i1;
							else if (ticks >= 0)
								break;
							}
						}
					}

				// With no differences, the reference track's signatures are copied into the hidden
				// track 1.
				if ( i1 > g.Tracks.Count () )
					{
					// no difference; copy the time signatures to the hidden track
					if ( tr1 > 0 )
						CopyTimeSigs( tr1, 1, false );
					return true;
					}

				// the user chose not to be warned
				if ( RegUtilAs.TestRegBit( 207 ) )
					return true;

				// The packed signature holds the numerator in bits 8..13 and the denominator's
				// power of two in the low byte, so 3 means 8. A zero exponent shows as no
				// signature.
				int numerator1 = timeSig1 >> 8 & 0x3f;
				int numerator2 = timeSig2 >> 8 & 0x3f;

				int j = timeSig1 & 0xff;
				int denominator1;
				if ( j == 0 )
					denominator1 = 0;
				else
					denominator1 = 1 << j;

				j = timeSig2 & 0xff;
				int denominator2;
				if ( j == 0 )
					denominator2 = 0;
				else
					denominator2 = 1 << j;

				string strTrack = TrkUtil.TrackNameNoTrackPrefix(tr1);
				string strTrack1 = TrkUtil.TrackNameNoTrackPrefix(i1);
				string info, info1;
				if (numerator1 == 0)
					info = PageMgr.g_szNone;
				else
					info = numerator1 + "/" + denominator1;

				if (numerator2 == 0)
					info1 = PageMgr.g_szNone;
				else
					info1 = numerator2 + "/" + denominator2;

				DlgMsg dlgTroubleOnLoad = new DlgMsg( 2 );
				string strIs = "'s time signature is ";
				string strMsg = "Warning: at time " + 
					SeqMgr.FormatTimeOfTicks(null, ticks, false, SeqMgr.m_timeunits) +
				"\r\nTrack " + strTrack + strIs + info +
					", and\r\n track " + strTrack1 + strIs + info1;
				dlgTroubleOnLoad.AddText(strMsg);

				dlgTroubleOnLoad.AddButton("Save song even though time signatures differ");
				dlgTroubleOnLoad.AddButton("Change track " + strTrack + "'s time signature to match");
				dlgTroubleOnLoad.AddButton("Change track " + strTrack1 + "'s time signature to match");
				dlgTroubleOnLoad.AddButton("Cancel Save");
				int hr1 = (int)dlgTroubleOnLoad.ShowFormCentered();

				RegUtilAs.SetRegBitTo( 207, dlgTroubleOnLoad.DontShowAgainPressed() );

				// The dialog returns 10 to 13 in button order. After 11 or 12 one track's
				// signatures are copied, and the loop checks again for the next difference.
				if ( hr1 == 10 ) // save anyway
					return true;
				if ( hr1 == 13 ) // cancel save
					return false;

				int iTrackFrom = i1;
				int iTrackTo = tr1;
				if ( hr1 == 12 )
					{
					iTrackFrom = tr1;
					iTrackTo = i1;
					}

				Undo.CaptureUndoTrack( iTrackTo, "Copy Time Signatures" );
				CopyTimeSigs( iTrackFrom, iTrackTo, true );
				TrkStaff.InvalidateIfVisible();
				} // while ( true )
			} // SyncTrackTimeSigsBeforeSave






		static void SyncTrackTimeSigsAfterLoad()
			{
			CopyTimeSigs( 1, -1, true );
			} // SyncTrackTimeSigsAfterLoad






		// iTrackCopyFrom is the source
		// iTrackCopyTo is the destination, -1 for all tracks after the first
		// fOnlyUpToDstTrackDur indicates if the copy should be bounded by the destination track dur
		static void CopyTimeSigs(int iTrackCopyFrom, int iTrackCopyTo, bool fOnlyUpToDstTrackDur)
			{
			int i, l;
			int nEvTimeTr1;
			MidiEvent ev = null;
			string szEv = null;
			int tr2;
			int trLim;
			long tabTrCopy0 = 0;
			bool modified;

			int timeEv;
			if (g.Seq != null)
				modified = ( g.Seq.Modified != 0 );
			else
				modified = false;

			trLim = 2;
			tr2 = g.Tracks.Count();
			if ( iTrackCopyTo != -1 )
				{
				trLim = iTrackCopyTo;
				tr2 = iTrackCopyTo;
				}

			// the table of target tracks holds at most 64 tracks
			if ( tr2 > 63)
				tr2 = 63;

			// build a table of target tracks to be copied
			for ( i = trLim; i <= tr2; i++ )
				{
				if ( !TrkUtil.IsTrkKindMidi( TrkUtil.TrackKind( i ) ) )
					continue;
				if ( iTrackCopyTo != -1 )
					{
					int ticks;
					int timeSig1;
					int timeSig2;

					g.Tracks[iTrackCopyFrom].CompareTimeSig(g.Tracks[i],
						out ticks, out timeSig1, out timeSig2);
					bool fCopy = true;
					if (ticks == -2)
						{
						if (fOnlyUpToDstTrackDur)
							fCopy = false;
						}
					else if (ticks < 0)
						fCopy = false;

					if ( fCopy )
						{
						// The destination is reset to 4/4 at tick 0 before the copy. That event is
						// then replaced by the copied ones.
						TrkUtil.SetTrackTimeSig(iTrackCopyTo, 0, 4, 4);
						tabTrCopy0 |= 1L << i;
						continue;
						}
					if ( i != 1 )
						continue;
					}
				// For all tracks, or the hidden one, a track is only filled when it has no time
				// signature of its own.
				if ( TrkUtil.TrackFirstEventOf( i, 0xFF58, 0 ) == null )
					tabTrCopy0 |= 1L << i;
				}

			// copy time signature changes to the target tracks
			if ( tabTrCopy0 != 0 )
				{
				bool fEvTimeSig = false;
				bool fStop = false;
				int r = 0;
				ev = TrkUtil.TrackFirstEventOf(iTrackCopyFrom, 0xFF58, 0);
				do
					{
					nEvTimeTr1 = 0;
					if (ev != null)
						{
						nEvTimeTr1 = ev.GetTicks(out timeEv);
						szEv = TrkUtil.EvStringParm(ev);
						}

					for ( i = trLim; i <= tr2 && !fStop; i++ )
						{
						if ((tabTrCopy0 & (1L << i)) == 0)
							continue;
						// With fOnlyUpToDstTrackDur set, events beyond a track's length are
						// skipped. With a single destination the copy stops at the first such
						// event.
						if (fOnlyUpToDstTrackDur && nEvTimeTr1 != 0 &&
							nEvTimeTr1 >= TrkUtil.TrackDur(i))
							{
							if (iTrackCopyTo != -1)
								fStop = true;
							}
						else
							{
							// A source with no time signature gives the targets 4/4.
							if (ev == null)
								TrkUtil.SetTrackTimeSig(i, 0, 4, 4);
							else
								TrkUtil.InsertMetaEvent(i, nEvTimeTr1, 0xFF58, szEv);
							fEvTimeSig = true;
							}
						}
					if ( fStop || ev == null )
						break;

					r = TrkUtil.HrEvAdvanceToNext( ref ev, 0xFF58 );
					} while ( r == 0 );

				if ( fEvTimeSig )
					{
					if (iTrackCopyTo == -1)
						for (l = 1; l <= g.Tracks.Count(); ++l)
							TrkUtil.TrackAlignMeasures( l );
					else
						TrkUtil.TrackAlignMeasures( iTrackCopyTo );
					}
				}		
			g.Seq.Modified = ( SByte )( modified ? 1 : 0 );
			} // CopyTimeSigs






		// describe ticks as a count of notes of length nlen, e.g. "three 16th"
		static string StrNotes(int ticks, int nlen, string strNoteLabel, bool fNullIfEven)
			{

			if ( m_iTicksPerQNote == 0)
				m_iTicksPerQNote = 960;

			int iResult;
			int i = nlen - 2;
			// nlen 6 is a 64th note: i = 4 and 960 >> 4 = 60 ticks. The name is used only when the
			// division splits evenly into that note, so 180 ticks reads as "three 64th".
			int i1 = m_iTicksPerQNote >> i;
			if (i1 > 0 && (((1 << i )- 1) & m_iTicksPerQNote) == 0)
				{
				iResult = ticks/i1;
				// A count of zero gives "". With fNullIfEven set, an even count also gives "", so
				// a coarser note name is tried.
				if ( iResult > 0 && (!fNullIfEven || (iResult & 1) != 0) )
					{
					if ( iResult == 1 )
						return "one " + strNoteLabel;
					else if ( iResult == 2 )
						return "two " + strNoteLabel;
					else if ( iResult == 3 )
						return "three " + strNoteLabel;
					else
						return Convert.ToString( iResult ) + " " + strNoteLabel;
					}
				}
			return "";
			} // StrNotes

		}
	} // end of astudio namespace
