using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using AsBase;
using AsNative;

namespace astudio
{
	
	public sealed partial class LoopMgr
	{

		/// <summary>
		/// Sentinel for "no loop". It is also written into iTrackLoop and iTrackSave when a track
		/// is deleted, so -1 there means a free entry.
		/// </summary>
		public static int NULL_LOOP = -1;
        /// <summary>
        /// Passed to CreateNewLoop to ask for a fresh tag from CreateUniqueTag.
        /// </summary>
        public static int NULL_TagPersist = -1;

		// ...Loop... methods are supported through iInst (Instrument) values:
		//		0-127 are MIDI note instruments
		//		128-255 are sample instruments
		//		256-511 are loop refs

		public static int CLASS_NONE = -1;
		/// <summary>
		/// Class codes returned by ClassOfIInst. Each one matches an IINST_BASE_ range below.
		/// </summary>
		public static int CLASS_MidiNote = 0;
		public static int CLASS_SampleRef = 1;
		public static int CLASS_LoopRef = 2;
		public static int CLASS_RiffRef = 3;

		/// <summary>
		/// Inclusive lower bounds of the iInst ranges. ClassOfIInst relies on them staying in
		/// ascending order.
		/// </summary>
		public static int IINST_BASE_MIDI = 0;
		public static int IINST_BASE_SAMPLE = 128;
		public static int IINST_BASE_LOOP = 256;
		public static int IINST_BASE_RIFF = 512;

        // keyboard to sound mapping state
        public static string G_STR_K2SND = "K2SND";
        /// <summary>
        /// Upper bound of m_rgK2Snd, not a count. -1 means no mappings, so loops over it use &lt;=.
        /// </summary>
        public static int m_ubK2Snd = 0;
        public static K2SndType[] m_rgK2Snd;

		//--------------------------------------------------------------
		// LoopMgr state

		public static int 
			FILLLOOPNAMES_CheckViews = 1,
			FILLLOOPNAMES_IncludeTracks = 2,
			FILLLOOPNAMES_IncludeNewTrack = 4
			;

		public static int 
			NULL_RollView = -1;

		/// <summary>
		/// Separate sequence that holds the loop tracks. It is created lazily by CreateTmpLoopTrack
		/// and dropped when DeleteLoop finds no loop track left.
		/// </summary>
		public static MidiSequence m_seqLoops = null;
		public static Tracks m_tracksLoops = null;
		/// <summary>
		/// Indexed by loop id. Entries are never removed, only freed by setting iTrackSave to -1,
		/// so existing loop ids stay stable.
		/// </summary>
		public static LoopInfo [] m_rgLoop;
		public static int m_cLoops = 0;

		/// <summary>
		/// The dirty masks use bit n for track n (1..30). Bit 0 collects out-of-range tracks.
		/// </summary>
		public static int
			m_iTrackPlaying,
			m_iLoopPlaying,
			m_maskTracksDirtyPlay,
			m_maskTracksDirtySave;

		/// <summary>
		/// m_fRendering guards against reentrant rendering and makes track index notifications be
		/// ignored while tracks are rewritten.
		/// </summary>
		public static bool
			m_fRendering = false,
			m_fMovingLoop,
			m_fSaveSolo,
			m_fShowStaffEditHint = false;

	
		
		//--------------------------------------------------------------
		// LoopMgr interface	

		public static int LoopCount() {return m_cLoops;}

		/// <summary>
		/// Marshalled as a one-byte bool for native callers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsRenderingToTracks()	{return m_fRendering;}

		public static int ILoopPlaying()		{return (m_iLoopPlaying);}

		/// <summary>
		/// Encodes a loop id into the negative "track or loop" space: loop 0 -&gt; -2, loop 3 -&gt;
		/// -5. The mapping is its own inverse, so ILoopOfITrackOrLoop uses the same formula.
		/// </summary>
		public static int ITrackOrLoopOfLoop(int iLoop)
			{return -2-iLoop;}
		
		public static int ILoopOfITrackOrLoop(int iTrackOrLoop)
			{return -2-iTrackOrLoop;}

		public static int ITrackSaveOfITrackOrLoop(int iTrackOrLoop)
		{
			// accomodate track or loop specified by ITrackOrLoop

			int iTrackSave;
			// Values of -1 and above are taken as plain track indexes. Only -2 and below name a
			// loop.
			if(iTrackOrLoop >= -1) {
				iTrackSave = iTrackOrLoop;
			}
			else {
				iTrackSave = ITrackSaveOfLoop(-2-iTrackOrLoop);
			}
			return iTrackSave;
		}

		public static int ITrackOfLoop(int iLoop)
		{
			// Out-of-range ids return -1 without asserting, unlike ITrackSaveOfLoop.
			if(iLoop >= 0 && iLoop < m_cLoops) {	
				return m_rgLoop[iLoop].iTrackLoop;
			}
			return -1;
		}

        public static int TagPersistOfLoop(int iLoop)
        {
            if (iLoop >= 0 && iLoop < m_cLoops)
                return m_rgLoop[iLoop].iTagPersist;
            return -1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IgnoreNotifyTrackIndexChange() {
			// While a loop is playing its track is being rewritten, so index change notifications
			// from that activity must be ignored.
			return m_fRendering || m_iTrackPlaying > 0;
		}

		public static void Init()
		{
			m_iLoopPlaying = -1;
		}

		public static void Term()
		{
			// Flushing first lets the open views release the loop tracks before the sequence
			// references are dropped.
			LoopsFlush();
			m_seqLoops = null;
			m_tracksLoops = null;
		}


		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsLoop(int iLoop) {
			if(iLoop >= 0 && iLoop < m_cLoops) {
				return m_rgLoop[iLoop].fIsLoop;
			} else {
                ErrMgr.DebugAssertFalseUlc(1321);	// Error: program error
				return false;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsFreeLoopEntry(int iLoop) {
			if(iLoop >= 0 && iLoop < m_cLoops) {
				// A free entry is one whose iTrackSave is -1. DeleteLoop and track deletion both
				// leave entries in this state.
				return (m_rgLoop[iLoop].iTrackSave == -1);
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsTrackLoadedByLoopMgr(int iTrack)
		{
			// Passes false so the query never loads loops from the track as a side effect.
			return ILoopMain1(iTrack, false) != -1;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool WasLoopVisible(int iLoop) {
			string strViewInfo = GetLoopViewInfo(iLoop);
			// View info keeps the visibility flag at character index 1. Shorter strings count as
			// not visible.
			if(string.IsNullOrEmpty(strViewInfo) == false && strViewInfo.Length >= 3) {
				return StrUtl.IffIn(strViewInfo, 1) != 0;
			}
			return false;
		}

		// returns count of indexed loops in use
		public static int InUseLoopCount() {
			int cInUse = 0;
			for(int i = 0; i < m_cLoops; i++) {
				if(IsFreeLoopEntry(i) == false) {
					cInUse++;
				}
			}
	
			return cInUse;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DoesTrackHaveLoops(int iTrackSave) {
			int i;

			// Only visible tracks qualify: when track 1 is hidden, the range starts at 2.
			if(iTrackSave >= (SeqMgr.g_fHideTrack1 + 1) && iTrackSave <= g.Tracks.Count()) {
				// A saved loop-back object in the track counts even if no loops are loaded yet.
				if(TrkUtil.FirstSeqSpecificEvent1(g.Tracks[iTrackSave], (int) TRKMETASTATE.PMSG_TrackLoopBack) != null) {
					return true;
				}
				i = 0;
				if(i < m_cLoops) {
					do{
						// Main entries without a loop track have a negative iTrackLoop, so they do
						// not count as loops here.
						if(iTrackSave == m_rgLoop[i].iTrackSave 
						  && m_rgLoop[i].iTrackLoop >= 0) {
							return true;
						}
						i++;
					} while(i < m_cLoops);
				}
			}
			return false;
		}

		public static int ITrackSaveOfLoop(int iLoop) {
			if(iLoop >= 0 && iLoop < m_cLoops) {
				return m_rgLoop[iLoop].iTrackSave;
			}
			ErrMgr.DebugAssertFalseUlc(1322);	// Unable to locate specified loop
			return -1;
		}

		// accomodate main and loop specifying source track
		public static int ITrackSaveOfTrackEvents(ITrack trkSrc) {
			// Returns -1 for a null track. A track not owned by any loop is assumed to be a
			// main-sequence track and its own index is returned.
			int iTrackRet = -1;
			if(trkSrc != null) {
				int iLoop = ILoopOfTrack(trkSrc);
				if(iLoop >= 0) {
					iTrackRet = ITrackSaveOfLoop(iLoop);
				}
				else {
					iTrackRet = trkSrc.Index;
				}
			}
			return iTrackRet;
		}

		// accomodate main and loop specifying source track
		public static int ITrackSaveOfTrackEvents1(MidiSequence seqSrc, ITrack trkSrc)
		{
			int iTrackRet = -1;
			// The sequence decides how the track is read. Loop tracks map to their owning main
			// track; main tracks are returned unchanged.
			if(seqSrc == m_seqLoops) {
				int iLoop = ILoopOfTrack(trkSrc);
				if(iLoop >= 0) {
					iTrackRet = ITrackSaveOfLoop(iLoop);
				}
				else {
					ErrMgr.DebugAssertFalseUlc(1323);  // Could not find specified track
				}
			}
			else if(seqSrc == g.Seq) {
				iTrackRet = trkSrc.Index;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1324);  // Invalid sequence for main and loop
			}
			return iTrackRet;
		}

		// accomodate main and loop specifying source track
		public static int ITrackSaveOfTrackEvents1(MidiSequence seqSrc, int iTrack)
		{
			int iTrackRet = -1;
			if(seqSrc == m_seqLoops) {
				// Loop tracks are 1-based, so Count() itself is a valid index.
				if(iTrack >= 0 && iTrack <= m_tracksLoops.Count()) {
					int iLoop = ILoopOfTrack(m_tracksLoops[iTrack]);
					if(iLoop >= 0) {
						iTrackRet = ITrackSaveOfLoop(iLoop);
					}
					else {
						ErrMgr.DebugAssertFalseUlc(13231);  // Couldn't find loop track
					}
				}
				else {
					ErrMgr.DebugAssertFalseUlc(13232);	// bad track id originating in notify props events
				}
			}
			else if(seqSrc == g.Seq) {
				iTrackRet = iTrack;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1324);  // Invalid sequence for main and loop
			}
			return iTrackRet;
		}

		/// <summary>
		/// Returns the loop's persistent tag, which is the id written into loop-back events and
		/// saved view info, not its array index.
		/// </summary>
		public static int ILoopSave(int iLoop) {
			if(iLoop >= 0 && iLoop < m_cLoops) {
				return m_rgLoop[iLoop].iTagPersist;
			}
			ErrMgr.DebugAssertFalseUlc(1325);  // Could not locate loop
			return -1;
		}


		/// <summary>
		/// Tags are only unique within one main track. The container loop supplies that track
		/// before the tag is looked up.
		/// </summary>
		public static int ILoopLoad(int iLoopContainer, int iTagPersist) {
			int iTrackSave;
			if(iLoopContainer >= 0 && iLoopContainer < m_cLoops) {	
				iTrackSave = m_rgLoop[iLoopContainer].iTrackSave;;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1322);	// Unable to locate specified loop
				iTrackSave = -1;
			}
			return ILoopLoadITrackSave(iTrackSave, iTagPersist);
		}

		public static int ILoopLoadITrackSave(int iTrackSave, int iTagPersist) {

			// find loop whose paranent is iTrackSave with iSaveId iTagPersist
			if(iTrackSave != -1) {
				for(int i = 0; i < m_cLoops; i++) {
					// The first match wins, so a duplicate tag on one track would hide the later
					// entry.
					if(m_rgLoop[i].iTrackSave == iTrackSave
					  && m_rgLoop[i].iTagPersist == iTagPersist) {
						return i;
					}
				}
			}
			return -1;
		}

		// invalid if not valid arg to GetTrkSeq()
		public static ITrack TrackOfLoop(int iLoop) {
			ITrack trk = null;
			MidiSequence seq = null;
			GetTrkSeq(iLoop, ref seq, ref trk);
			return trk;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetTrkSeq(int iLoop, ref MidiSequence seqSrc, ref ITrack trkSrc)
			// attempts to return a valid source seq and track
			// iLoop can be a loop index or a track given as -1-iTrack
			//		-2 -> track 1
			// if an error occurs, returns false and sets seqSrc to null
		{
			seqSrc = null;
			trkSrc = null;
			int iLoopTrk, iTrack;

			if(iLoop >= 0) {
				if(iLoop < m_cLoops) {
					iLoopTrk = m_rgLoop[iLoop].iTrackLoop;
					// A loop that owns a loop track reads from it. Otherwise a main entry falls
					// back to the main-sequence track it shadows.
					if(iLoopTrk >= 1) {
						if(iLoopTrk <= m_tracksLoops.Count()) {
							trkSrc = m_tracksLoops[iLoopTrk];
							seqSrc = m_seqLoops;
						}
						else {
							ErrMgr.DebugAssertFalseUlc(1327);	// Couldn't find specified track
						}
					}
					else if(m_rgLoop[iLoop].iTrackSave != -1) {
						iTrack = m_rgLoop[iLoop].iTrackSave;
						if(iTrack > 0 && iTrack <= g.Tracks.Count()) {
							trkSrc = g.Tracks[iTrack];
							seqSrc = g.Seq;
						}
						else {
							ErrMgr.DebugAssertFalseUlc(1328);  // Unable to find specified track
						}
					}
				}
				else {
					ErrMgr.DebugAssertFalseUlc(1329);  // Program error
				}
			}
			else if(iLoop != -1) {
				iTrack = -1-iLoop;
				// Hidden track 1 is refused here.
				if(iTrack > SeqMgr.g_fHideTrack1 && iTrack <= g.Tracks.Count()) {
					trkSrc = g.Tracks[iTrack];
					seqSrc = g.Seq;
				}
				else {
					ErrMgr.DebugAssertFalseUlc(1330);	// Unable to locate specified source track
				}
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1331);  // Error: Unresolved source event track
			}
		
			if(seqSrc != null) {
				return true;
			} else {
				return false;
			}
		}

		public static string LoopName(int iLoop) {
			string str;
			ITrack trkSrc = null;
			MidiSequence seqSrc = null;
			GetTrkSeq(iLoop, ref seqSrc, ref trkSrc);
			if(trkSrc != null) {
				str = TrkUtil.GetTrackAttr1(trkSrc, 0);
				// Main entries display the main track's current name, except on the compose page,
				// which shows the loop track's own name.
				if(IsLoop(iLoop) == false 
				  && PageMgr.PageActive() != (int) MainPages.PAGE_COMPOSETHEME) {
					str = TrkUtil.TrackName(m_rgLoop[iLoop].iTrackSave);
				}
				return str;
			} else {
				ErrMgr.DebugAssertFalseUlc(1332);	// File a bug report: LoopName encountered a program error
			}
            return "";
		}

		public static string LoopNameNoTrackPrefix(int iLoop) {
			string str = LoopName(iLoop);
			// Strips only an exact, case-sensitive "Loop " prefix, so "Loop 3" becomes "3".
			if(StrUtl.Left(str, 5) == "Loop ") {
				str = StrUtl.Skip(str, 5);
			}
			return str;
		}


//------------------------------------------------------------------------------

		public static void ReplaceLoop(int iLoopOld, int iLoopNew) {
			// Used for compositions - clears the contents of the Left
			// hand loop and assigns the left hand loop to be the right hand loop
			// Used for left and right hand rendering to track
			int iTrackNewStart, iTrackOldStart;
			if (iLoopOld >= 0 && iLoopOld < m_cLoops) { 
				iTrackOldStart = m_rgLoop[iLoopOld].iTrackLoop;
			}
			else {
				iTrackOldStart = -1;
			}
			if (iLoopNew >= 0 && iLoopNew < m_cLoops) { 
				iTrackNewStart = m_rgLoop[iLoopNew].iTrackLoop;
			}
			else {
				iTrackNewStart = -1;
			}
			// Both loops need a loop track. The old entry takes over the new loop's track, its own
			// track is erased, and the new entry is freed.
			if (iTrackOldStart >= 0 && iTrackNewStart >= 0) {
				m_rgLoop[iLoopOld].iTrackLoop = (short)iTrackNewStart;
				m_tracksLoops[iTrackOldStart].EraseTrack();
				m_rgLoop[iLoopNew].iTrackSave = -1;
				m_rgLoop[iLoopNew].iTrackLoop = -1;
				int iTrackSave = ITrackSaveOfLoop(iLoopOld);
				TrkUtil.NotifyTrackIndexChange(3, iTrackSave, iTrackSave);
			}	
		}

		public static int CreateNewLoop(int iTrackSave, [MarshalAs(UnmanagedType.U1)] bool fIsLoop, int iTagPersist, [MarshalAs(UnmanagedType.U1)] bool fAssignName, [MarshalAs(UnmanagedType.U1)] bool fCreateLoopTrack, [MarshalAs(UnmanagedType.U1)] bool fCreateMainTrackLoopIfNecessary)
		{
			// A modal roll view limits the table to 16 entries, counting free ones.
			if(TrkRoll.ActiveModal() != null && m_cLoops >= 16) {
				return -1;
			}

			if(iTagPersist == NULL_TagPersist) {
				iTagPersist = CreateUniqueTag(iTrackSave);
			}
			// Tags are saved as a single 7-bit byte in the loop header and view info, so anything
			// above 127 cannot be persisted.
			if(iTagPersist > 127) {
				return -1;
			}

			int i, iIndex;
			string strLoopName;

			// create a copy of main if necessary
			if(fIsLoop) {
				i = 0;
				while(i < m_cLoops) {
					// Looks for this track's main entry (fIsLoop false). Every loop on a track
					// needs one.
					if(iTrackSave == m_rgLoop[i].iTrackSave && m_rgLoop[i].fIsLoop == false) {
						break;
					}
					i++;
				}
				if(fCreateMainTrackLoopIfNecessary) {

					bool fNotDone = false;
					bool fCopyMain = true;
					// No main entry yet. The recursive call creates it with a loop track, and the
					// code below copies the main track into it.
					if(i >= m_cLoops) {
						// this is the first loop for this track
						// create a copy of the main track
						i = CreateNewLoop(iTrackSave, false, NULL_TagPersist, false, true, true);
						fNotDone = true;
					}  
					else {
						// A negative iTrackLoop means the main entry points at the live track. It
						// gets a fresh loop track and a new copy.
						if(m_rgLoop[i].iTrackLoop < 0) {
							// main track was modified since last loop becoming visible
							short iTrackLoop = (short)CreateTmpLoopTrack();
							m_rgLoop[i].iTrackLoop = iTrackLoop;
						}
						else {
							fCopyMain = false;
						}
					}

					// at this point i is the main loop

					if(fCopyMain) {
						ITrack trkSave = g.Tracks[iTrackSave];
						ITrack trackLoop = m_tracksLoops[(int)m_rgLoop[i].iTrackLoop];
						CopyLoopEvents(trkSave, trackLoop);
					
						if(fNotDone) {
							// new main loop from existing track -> update views
							int iTrackNew = -1-iTrackSave;
							if(TrkRoll.Active() != null) {
								TrkRoll.Active().LoopIndexChange(iTrackNew, i);
							}
							if(TrkRoll.ActiveModal() != null) {
								TrkRoll.ActiveModal().LoopIndexChange(iTrackNew, i);
							}
						}
						else if(TrkRoll.Active() != null) {
							// force copy into roll since original changed since first rendering
							TrkRoll.Active().LoopIndexChange(i,i);
						}
					}
				}
			}
			// Reuses the first free entry. If none is free, iLoopNew ends at m_cLoops and the
			// table grows by one.
			int iLoopNew;

			// find free entry in loop index
			
			for(iLoopNew = 0; iLoopNew < m_cLoops && IsFreeLoopEntry(iLoopNew) == false; iLoopNew++)
				;  // no body

			// keep loop sequence time division in step with main sequence
			if(m_seqLoops != null) {
				if(m_seqLoops != g.Seq) {
					// Loop tracks are merged into main tracks tick for tick, so both sequences
					// must share the same time division.
					if(m_seqLoops.TimeDivision != g.Seq.TimeDivision) {
						m_seqLoops.TimeDivision = g.Seq.TimeDivision;
					}
				}
			}
			
			if(iLoopNew >= m_cLoops) {
				do {
					m_cLoops++; 
					Array.Resize(ref m_rgLoop, m_cLoops);
					m_rgLoop[m_cLoops-1] = new LoopInfo();
				} while(iLoopNew >= m_cLoops);
			}

			m_rgLoop[iLoopNew].iTrackSave = iTrackSave;
			m_rgLoop[iLoopNew].fIsLoop = fIsLoop;
			m_rgLoop[iLoopNew].iTagPersist = (short)iTagPersist;

			if(fCreateLoopTrack) {
				m_rgLoop[iLoopNew].iTrackLoop = (short)CreateTmpLoopTrack();
				ITrack track = m_tracksLoops[(int)m_rgLoop[iLoopNew].iTrackLoop];
				if(fAssignName) {
					// attr1 of loop track = either Loop n or name of main
					if(fIsLoop) {
						strLoopName = UniqueLoopName();
					}
					else {
						strLoopName = TrkUtil.GetTrackAttr(iTrackSave, 0);
					}
					TrkUtil.SetTrackAttr1(track, 0, strLoopName);
				}
			}
			else {
				// Without its own loop track, the entry points back at the main track, encoded as
				// -1-iTrackSave (track 3 -> -4).
				m_rgLoop[iLoopNew].iTrackLoop = (short)(-1-iTrackSave);
			}
			
             

            return iLoopNew;
		}

		public static void DeleteLoop(int iLoop, [MarshalAs(UnmanagedType.U1)] bool fTrackDeleted)
		{
			if(iLoop < 0 || iLoop >= m_cLoops) {
				ErrMgr.DebugAssertFalseUlc(1333);  // Unable to locate specified loop
				return;
			}
			// Main entries are refused. ExplodeAndFlattenTrack flips fIsLoop first to get past
			// this check.
			if(m_rgLoop[iLoop].fIsLoop == false) {
				ErrMgr.DebugAssertFalseUlc(1334);  // Unable to delete main loops, they are always valid
				return;
			}

			int iTrackSave = m_rgLoop[iLoop].iTrackSave;

			// free space
			int iTrackLoop =  m_rgLoop[iLoop].iTrackLoop;
			if(iTrackLoop > 0) {
				m_tracksLoops[iTrackLoop].EraseTrack();
			}
			int iLoopMain = -1;		// just determining if this is the last loop
			bool fMultipleLoops = false;
			int i;
			// Finds the main entry and checks whether any other loop on the same track still owns
			// a loop track.
			for(i = 0; i < m_cLoops; i++) {
				if(m_rgLoop[i].iTrackSave == iTrackSave && i != iLoop) {
					if(m_rgLoop[i].fIsLoop == true) {
						if(m_rgLoop[i].iTrackLoop != -1) {
							fMultipleLoops = true;
						}
					}
					else {
						iLoopMain = i;
					}
				}
			}

			// update view to note invalid track index
			LoopIndexDeleted(iTrackSave, iLoop);
			if(TrkRoll.Active() != null) {
				TrkRoll.Active().LoopIndexChange(iLoop, NULL_LOOP);
			}
			if(TrkRoll.ActiveModal() != null) {
				TrkRoll.ActiveModal().LoopIndexChange(iLoop, NULL_LOOP);
			}

			// erase upper and lower view state for this object
			string str = "";
			m_rgLoop[iLoop].strViewInfo = str;

			// notify main track of copy if no others exist
			if(fMultipleLoops == false && iLoopMain != -1) {

				// children are necessary for main rendering (barlines)
				if(fTrackDeleted == false) {
					LoopsRenderToTrack(iTrackSave);
				}

				m_rgLoop[iLoopMain].iTrackLoop = (short)(-1-iTrackSave);
			}

			m_rgLoop[iLoop].iTrackSave = -1;
			m_rgLoop[iLoop].iTrackLoop = -1;


			// free the loop sequence if no loop tracks remain
			i = 0;
			if(i < m_cLoops) {
				while(m_rgLoop[i].iTrackLoop < 0) {
					i++;
					if(i >= m_cLoops) {
						break;
					}
				}
			}
			if(i >= m_cLoops) {
				// free all loop tracks by dereferencing
				m_seqLoops = null;
				m_tracksLoops = null;
			}

			// note track invalidity
			int iTrackMask;
			// Example: track 3 -> mask 8. Tracks above 30 fall back to bit 0.
			if(iTrackSave >= 1 && iTrackSave <= 30) {
				iTrackMask = 1 << iTrackSave;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1343);  // Invalid track index specified
				iTrackMask = 1;
			}
			m_maskTracksDirtyPlay |= iTrackMask;
			SeqMgr.SetSeqModified();
			m_maskTracksDirtySave |= iTrackMask;
		}

		// Call for Tracks/Loops and Notes... commands
		// This is like notify transpose except it operates on all tracks and loops
		public static void Transpose(int iTrackSave, int iAddToNotes) {
			for(int i = 0; i < m_cLoops; i++) {
				if(m_rgLoop[i].iTrackSave == iTrackSave) {
					int iTrackLoop = m_rgLoop[i].iTrackLoop;
					// Only entries with their own loop track are transposed. Main entries without
					// one share the live main track.
					if(iTrackLoop >= 1) {
						((ITrack)m_tracksLoops[iTrackLoop]).Transpose((short)iAddToNotes);
					}
				}
			}
		}

        public static void SampleDeleted(int iSample)
		{
            ITrack trk = null;
            MidiSequence seq = null;

            // update all loop references
            for (int i = 0; i < m_cLoops; i++) {
                // Free entries are skipped, since they have no track to resolve. Entries without
                // their own loop track share the main track, which is updated below.
                if (m_rgLoop[i].iTrackSave != -1 && m_rgLoop[i].iTrackLoop >= 1) {
                    GetTrkSeq(i, ref seq, ref trk);
                    SampleDeletedInTrack(trk, iSample);
                }
            }

            // update all other track references
            for (int i = 1; i <= g.Tracks.Count(); i++) {
                SampleDeletedInTrack(g.Tracks[i], iSample);
            }

            if (TrkRoll.Active() != null) {
                TrkRoll.Active().SampleDeleted(iSample);
            }
        }

        public static void SampleDeletedInTrack(ITrack trk, int iSampleDeleted)
		{
			MidiEvent ev = null;
			TrkUtil.NextSeqSpecificEvent1(trk, ref ev, (int) TRKMETASTATE.PMSG_SampleRef);
			if(ev != null) {
				do{
					int iEvZeroBased, ticksEv, ticksDur, iEvZeroBasedDel; 
                    string strEv;
					iEvZeroBased = ev.GetIndex(out iEvZeroBasedDel);
					strEv = TrkUtil.EvStringParm(ev);
					int iItemRef = StrUtl.I3fffIn(strEv, 3);
					// References above the deleted sample are shifted down by one, so sample 5
					// becomes 4 after sample 3 is deleted. Exact matches are removed.
					if(iItemRef >= iSampleDeleted) {
						if(iItemRef == iSampleDeleted) {

							TrkUtil.EventDelete(ev);
							// After deleting the first event there is no predecessor to resume
							// from, so the scan ends.
							if(iEvZeroBased <= 0) {
								// track collapesd; no events left
								ev = null;
							}  
							else {
								if(ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(trk, iEvZeroBased-1, 0, ref ev))) {
									break;
								}
							}
						}
						else {
							// Timing is read before the delete because the event is gone
							// afterwards.
							ticksEv = ev.GetTicksBefore(out iEvZeroBasedDel);
							ticksDur = ev.GetTicks(out iEvZeroBasedDel);
							TrkUtil.EventDelete(ev);
							string strEvNew =
								(string)TrkUtil.SeqSpecific((int) TRKMETASTATE.PMSG_SampleRef)
                                + StrUtl.Str3fff(iItemRef-1);
							ev = null;
							// With no predecessor the event is inserted at the track start with a
							// negative duration. A zero duration is raised to 1 tick so the event
							// still has a length.
							if(iEvZeroBased == 0) {
								if(ticksDur == 0) {
									ticksDur = 1;
								}

								// insert and mark as selected
								TrkUtil.InsertMetaEvent1(
                                    trk
                                    , -ticksDur
                                    , (int) MetaKind.META_TrackerKind
								    , strEvNew);
							}  
							else {
								if(ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(trk, iEvZeroBased-1, ref ev))) {
									break;
								}
								TrkUtil.InsertMetaEventAfter(ev, 
									ticksEv, (int) MetaKind.META_TrackerKind, strEvNew);
							}
							// Resumes the scan from the replacement event, so the next search
							// starts after it.
							if(ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(trk, iEvZeroBased, 0, ref ev))) {
								break;
							}
						}
					}
					

                    TrkUtil.NextSeqSpecificEvent1(trk, ref ev
						, (int) TRKMETASTATE.PMSG_SampleRef);
				} while(ev != null);
			}
		}

		/// <summary>
		/// Views are detached first so they do not hold tracks that are about to be removed.
		/// </summary>
		public static void LoopsFlush() {
			// notify display objects to release items
			if(TrkRoll.Active() != null) {
				TrkRoll.Active().SetTrackOrLoop(-1);
			}
			if(TrkCompose.Active() != null) {
				TrkCompose.Active().SetTrackOrLoop(-1);
			}
			if(TrkStaff.Active() != null) {
				TrkStaff.Active().SetTrackOrLoop(-1);
			}

			if(m_tracksLoops != null && m_tracksLoops.Count() > 0) {
				do{
					// Removes from the end. Tracks are 1-based, so Count() is the last one.
					m_tracksLoops.Remove((int)m_tracksLoops.Count());
				} while(m_tracksLoops.Count() > 0);
			}
			m_cLoops = 0;
		}

		public static void LoopsRenderToTracks([MarshalAs(UnmanagedType.U1)] bool fForFileSave)
		{
			// handle reentrancy from load
			if(m_fRendering) {
				return;
			}

			// calls not needed: play calls with play set, file save call with set
			if(fForFileSave == false && m_maskTracksDirtyPlay == 0) {
				return;
			}

			// render only if there is work to do
			if(m_maskTracksDirtySave == 0) {
				return;
			}

			// Rendering rewrites tracks, so the play position is saved and restored around it.
			int msecPos = PosMgr.GetPosMsecInt();
			PosMgr.DelayUpdatePos1();

			if(fForFileSave) {
				m_fRendering = true;
				SeqMgr.PrepareToSave();
				m_fRendering = false;
			}
			for(int iTrack = SeqMgr.g_fHideTrack1+1; iTrack <= g.Tracks.Count(); iTrack++) {
				if(AreLoopsInTrackUpToDate(iTrack, fForFileSave) == false) {
					LoopsRenderToTrack(iTrack);
					
					// on save, store a loop's width and height in the track in which it was backed
					// this happens throughout the main track following the main track start event
					// not all loops exist in the main track -- the reader must be careful
					if(fForFileSave) {
						// The loop objects are added after the render, because the render erases
						// the track.
						for(int i = m_cLoops-1; i >= 0; i--) {
							if(iTrack == m_rgLoop[i].iTrackSave 
							  && m_rgLoop[i].iTrackLoop > 0) {
								byte [] rgbObj = SaveLoopAsVRgb(i);
								if(rgbObj != null) {
									TrkUtil.InsertRgbObjInTrk(g.Tracks[iTrack], (int) TRKMETASTATE.PMSG_TrackLoopBack, rgbObj);
								}
							}
						}
					}
				}
			}

			// on the save it is no longer necessary to rerender
			if(fForFileSave) {
				// Only the save mask is cleared here. The play mask is cleared for both paths at
				// the end.
				m_maskTracksDirtySave = 0;
			}

			// update midi track enabled state
			TrkUtil.UpdateMidiTrackEnabled();
			PosMgr.ResumeUpdatePos1();
			PosMgr.SetPosMsec(msecPos, false);
			m_maskTracksDirtyPlay = 0;
		}

		public static void ExplodeAndFlattenTrack(int iTrackSave) 
		{
			// replace track with contents of all loops		

			// render track backs into the main track; wait till loops are cleared to do so
			// to avoid invalidating bars for rendering
			LoopsRenderToTrack(iTrackSave);

			// demote and delete all loops except the main
			for(int iLoop = 0; iLoop < m_cLoops; ) {
				// DeleteLoop never shrinks m_cLoops, so the count check below always advances, and
				// each entry is visited once.
				if(m_rgLoop[iLoop].iTrackSave == iTrackSave) {

					// delete the loop itself
					m_rgLoop[iLoop].fIsLoop = true;  // "main loop" test will fail
					int cLoopOld = m_cLoops;
					DeleteLoop(iLoop, false);

					// recheck this it ref element if a loop ws deleted
					if(cLoopOld == m_cLoops) {
						iLoop++;
					}

				}
				else {
					iLoop++;
				}
			}

			// finally erase the track loop back pointers
			MidiEvent evStartOfTrack = TrkUtil.FirstSeqSpecificEvent(
				iTrackSave, (int) TRKMETASTATE.PMSG_TrackLoop);
			if(evStartOfTrack != null) {
				do{
					TrkUtil.EventDeleteKeepPtr(ref evStartOfTrack, false);
					// Searches again from the start each time, because deleting an event
					// invalidates the traversal.
					evStartOfTrack = TrkUtil.FirstSeqSpecificEvent(
						iTrackSave, (int) TRKMETASTATE.PMSG_TrackLoop);
				} while(evStartOfTrack != null);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool CopyLoopsBetweenTracks(int iTrackSaveSrc, int iTrackSaveDst)
			// returns true if tracks were modified, false if no change (nothing to copy)
		{
			// Returns false when neither track has loops, so plain tracks are left untouched.
			if(DoesTrackHaveLoops(iTrackSaveSrc) == false && DoesTrackHaveLoops(iTrackSaveDst) == false) {
				return false;	// does not have loops
			}

			int iLoopMainSrc = ILoopMain1(iTrackSaveSrc, true);
			int iLoopMainDst = ILoopMain1(iTrackSaveDst, true);
			if(iLoopMainSrc < 0 || iLoopMainDst < 0) {
				return false;
			}

			// if src main loop has no loop track -> nothing to copy
			if(m_rgLoop[iLoopMainSrc].iTrackLoop <= 0) { 
				return false;
			}			

			// find the track that the first copied loop will live in
			int iLoopContainerFirst = -1;

			// create new iloops
			int iLoopSrcToDst;
			int[] mpLoopSrcToDst = null;
			int ubLoopSrcToDst = -1;
			for(int iLoopSrc = 0; iLoopSrc < m_cLoops; iLoopSrc++) {
				// Every source loop gets a new loop in the destination, and its bytes are copied
				// raw.
				if(m_rgLoop[iLoopSrc].iTrackSave == iTrackSaveSrc && m_rgLoop[iLoopSrc].fIsLoop) {
					int iLoopContainerNew = CreateNewLoop(iTrackSaveDst, true, NULL_TagPersist, false, true, true);
					if(iLoopContainerFirst < 0) {
						iLoopContainerFirst = iLoopContainerNew;
					}

					// construct an old to new map for convert loopbacks phase
					iLoopSrcToDst = ILoopSave(iLoopSrc);
					if(iLoopSrcToDst > ubLoopSrcToDst) {
						ubLoopSrcToDst = iLoopSrcToDst;
						Array.Resize(ref mpLoopSrcToDst, iLoopSrcToDst+1);
					}
					mpLoopSrcToDst[iLoopSrcToDst] = ILoopSave(iLoopContainerNew);
				
					// copy src loop into dest loop
					int iTrackLoopSrc = m_rgLoop[iLoopSrc].iTrackLoop;
					int iTrackLoopDst = m_rgLoop[iLoopContainerNew].iTrackLoop;
					int iLenSrc = m_tracksLoops[iTrackLoopSrc].ByteCount;
					m_tracksLoops[iTrackLoopDst].ByteCount = iLenSrc;
					int iTrackLoopDstPrev;
					nint hgmem;
					// GetBytes returns a native handle, which is freed right after PutBytes copies
					// from it.
					hgmem = (System.IntPtr) m_tracksLoops[iTrackLoopSrc].GetBytes(0, iLenSrc, out iTrackLoopDstPrev);
					m_tracksLoops[iTrackLoopDst].PutBytes1((int)((System.IntPtr)hgmem), 0, 0, iLenSrc);
					InteropUtil.FreeHandleOfRgb(hgmem);
				}
			}

			// merge the source main loop into the destination main loop
			int iLoopContainerSrc = m_rgLoop[iLoopMainSrc].iTrackLoop;
			int iLoopContainerDst = m_rgLoop[iLoopMainDst].iTrackLoop;
			int flags, cNoteMergeConflict;
			cNoteMergeConflict = 0;
			// Merge flags are combined bit masks passed to MergeTrack1.
			flags = TrkUtil.MERGETRACK_CopyAll & ~0x10 | 0xc20;
			TrkUtil.MergeTrack1(m_tracksLoops[iLoopContainerSrc],
				m_tracksLoops[iLoopContainerDst],
				0,
				int.MaxValue,
				0,
				0,
				127,
				0,
				flags,
				ref cNoteMergeConflict);
			
			// convert all loopbacks in dest loop that refer to src loops to point to new loops
			for(int i = 0; i < m_cLoops; i++) {
				// Only destination loop tracks are rewritten, since only they contain copied
				// loop-backs with source tags.
				if(m_rgLoop[i].iTrackSave == iTrackSaveDst) {    // only look in dest track(s)
					ConvertLoopbacks(i, mpLoopSrcToDst, ubLoopSrcToDst);
				}
			}

			// invalidate main track
			flags = 1;
			if(iTrackSaveDst >= 1 && iTrackSaveDst <= 30) {
				flags <<= iTrackSaveDst;
			} else {
				ErrMgr.DebugAssertFalseUlc(1343);  // Bad track index
				flags = 1;
			}
			m_maskTracksDirtyPlay |= flags;
			SeqMgr.SetSeqModified();
			m_maskTracksDirtySave |= flags;
			return true;
		}

		public static void LoopsRenderToTrack(int iTrackSave)
		{
			int msecPos = PosMgr.GetPosMsecInt();

            if (m_fRendering)
            {
                ErrMgr.DebugAssertFalseUlc(1342);  // Rendering loops twice at the same time
            }
            else
            {
                m_fRendering = true;
                PosMgr.DelayUpdatePos1();

                int iLoopMain = ILoopMain1(iTrackSave, false);   // iTrackSave valid check OK
                if (iLoopMain != -1)
                {
                    if (m_rgLoop[iLoopMain].iTrackLoop < 0)
                    {
                        EraseSavedViewInfo(iTrackSave);
                    }
                    else
                    {
                        TrkUtil.EraseTrack(iTrackSave, 2);
                        RenderLoopToTrack(iLoopMain, 0, 0, 0);

                        // if main loop is shorter than loop refs, erasetrack above will
                        // not fill the track with the rest

                        int ticksMainDur = TicksDurOfLoop(iLoopMain);
                        TrkUtil.SetEndOfRest1(g.Tracks[iTrackSave], ticksMainDur, false);
                    }
                    SaveViews(iTrackSave);
                }
                PosMgr.ResumeUpdatePos1();
                PosMgr.SetPosMsec(msecPos, false);
                m_fRendering = false;
            }
        }


		public static int RenderLoopToTrack(int iLoop, int ticksOffset, int cRepeat, int msecBetweenStarts)
		{
			ITrack track;
			int iTrackSave;

			// get track being rendered to
			if(iLoop >= 0 && iLoop < m_cLoops) {	
				iTrackSave = m_rgLoop[iLoop].iTrackSave;;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1322);	// Unable to locate specified loop
				iTrackSave = -1;
			}
			// An invalid loop leaves iTrackSave at -1, and that value is still used as a track
			// index.
			track = g.Tracks[iTrackSave];

			// compute repeat offset
			int ticksRepeatOffset;
			if(msecBetweenStarts > 0) {
				ticksRepeatOffset = SeqMgr.TicksOfMsec(msecBetweenStarts);
			}
			else {
				ticksRepeatOffset = 0;
			}

			// Runs cRepeat+1 times. Example: a 480-tick loop with cRepeat 2 is written at 0, 480
			// and 960, and 1440 is returned.
			do {
				int mergeFlags = TrkUtil.MERGETRACK_CopyAll & ~0x18 | 0x2820;
				// Only non-main loops carry loop-back events into the main track.
				if(ILoopMain1(iTrackSave, true) != iLoop) { 
					// for loops other than the main loop copy loop back events
					mergeFlags |= 0x408;
				}

				int mapArgs = 0;

				// render the source event into the destination event
				ITrack trkSrc = null;
				MidiSequence seqSrc = null;
				GetTrkSeq(iLoop, ref seqSrc, ref trkSrc);
				TrkUtil.MergeTrack1(
					trkSrc, track 
					, 0, int.MaxValue
					, ticksOffset
					, 0
					, 127
					, 0
					, mergeFlags
					, ref mapArgs);

				// add the duration of what was just copied
				if(ticksRepeatOffset > 0) {
					// A fixed spacing between starts replaces the loop's own duration.
					ticksOffset = ticksRepeatOffset + ticksOffset;
				}
				else {
					ticksOffset = TicksDurOfLoop(iLoop) + ticksOffset;
				}

				cRepeat--;
			} while(cRepeat >= 0);
			return ticksOffset;  // offset where the next loop will be rendered
		}

		public static void InvalidateLoop(int iLoop, [MarshalAs(UnmanagedType.U1)] bool fForSaveOnly)
		{
			int iTrackSave;
			if(iLoop >= 0 && iLoop < m_cLoops) {	
				iTrackSave = m_rgLoop[iLoop].iTrackSave;;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1322);	// Unable to locate specified loop
				iTrackSave = -1;
			}
			InvalidateTrack(iTrackSave, fForSaveOnly);
		}

		public static void InvalidateTrack(int iTrack, [MarshalAs(UnmanagedType.U1)] bool fForSaveOnly) 
		{
			int iTrackMask;
			if(iTrack >= 1 && iTrack <= 30) {
				iTrackMask = 1 << iTrack;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1343);  // Invalid track index specified
				iTrackMask = 1;
			}
			
			// A save-only change marks the song dirty but leaves playback alone.
			if(fForSaveOnly == false) {
				m_maskTracksDirtyPlay |= iTrackMask;
			}
			SeqMgr.SetSeqModified();
			m_maskTracksDirtySave |= iTrackMask;

		}

		public static void ValidateTrack(int iTrack, [MarshalAs(UnmanagedType.U1)] bool fForSaveOnly, [MarshalAs(UnmanagedType.U1)] bool fValid) 
		{
			int iTrackMask;
			if(iTrack >= 1 && iTrack <= 30) {
				iTrackMask = 1 << iTrack;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1343);  // Invalid track index specified
				iTrackMask = 1;
			}
			
			if(fForSaveOnly == false) {
				if(fValid) {
					// Clears or sets the track's bit. Example: track 2, valid -> mask &= ~4.
					m_maskTracksDirtyPlay &= ~iTrackMask;
				}
				else {
					m_maskTracksDirtyPlay |= iTrackMask;
				}
			}

			if(fValid) {
				m_maskTracksDirtySave &= ~iTrackMask;
			}
			else {
				SeqMgr.SetSeqModified();
				m_maskTracksDirtySave |= iTrackMask;
			}
		}

		public static void ValidateTracks()
		{
			m_maskTracksDirtyPlay = 0;
			m_maskTracksDirtySave = 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool AreLoopsInTrackUpToDate(int iTrack, [MarshalAs(UnmanagedType.U1)] bool fForFileSave)
		{
			int iTrackMask;
			// Same mapping as InvalidateTrack, without the assert.
			if(iTrack >= 1 && iTrack <= 30) {
				iTrackMask = 1 << iTrack;
			}
			else {
				iTrackMask = 1;
			}
			// 0 -> tracks are up to date
			if(fForFileSave) {
				return (m_maskTracksDirtySave & iTrackMask) == 0;
			}
			return (m_maskTracksDirtyPlay & iTrackMask) == 0;
		}

		public static byte [] SaveLoopAsVRgb(int iLoop) {
			if(iLoop >= 0 && iLoop < m_cLoops) {
				LoopInfo loopinfo = m_rgLoop[iLoop];
				if(loopinfo == null) {
                    ErrMgr.DebugAssertFalseUlc(13414);  // Int Err: LoopInfo is null
					return null;
				}
				if(m_tracksLoops == null) {
                    ErrMgr.DebugAssertFalseUlc(13415);  // Int Err: m_tracksLoops is null
					return null;
				}

				// write out loop inst track
				ITrack trkSrc;
				int iTrackLoop = loopinfo.iTrackLoop;
				if(iTrackLoop <= 0) {
					ErrMgr.DebugAssertFalseUlc(1345);  // Could not find specified loop
					return null;  // invalid loop
				}
				trkSrc = m_tracksLoops[iTrackLoop];
				if(trkSrc == null) {
					ErrMgr.DebugAssertFalseUlc(13416);  // Int error: loopinfo.iTrackloop does not index into m_tracksLoops
					return null;
				}
				

				// manifest compressed loop format as rgrbObj
				int iFirstCopied = TrkUtil.OTrkNonStartOfTrackEvent(trkSrc);
				int cbCopied = trkSrc.ByteCount - iFirstCopied;

				byte [] rgLoopInst = null;
				if(cbCopied > 0) {
					int cbCopied1;
					// The event bytes start after the start-of-track events. Those are rebuilt on
					// load.
					rgLoopInst = InteropUtil.RgbOfHandle((System.IntPtr) trkSrc.GetBytes(iFirstCopied, cbCopied, out cbCopied1), cbCopied);
				}

				// header info
				string strTrackName = TrkUtil.GetTrackAttr1(trkSrc, (int)TRKATTR.AS1_NAME);
				// Header layout: 0, size high 7 bits, size low 7 bits, loop flag, tag, name
				// length, then the name. Names are limited to 127 characters. Example: a
				// 10-character name gives header size 16, stored as bytes 0 and 16.
				int cbHeader = Math.Min(strTrackName.Length, 127) + 6;
				byte [] rgRet = new byte[cbCopied + cbHeader-1 + 1];

				// header: 0, header size high, header size low, loop flag, tag, counted name
				rgRet[0] = 0;
				rgRet[1] = (byte) (cbHeader >> 7);
				rgRet[2] = (byte) (cbHeader & 0x7f);
                rgRet[3] = (byte)(loopinfo.fIsLoop ? 1 : 0);
                rgRet[4] = (byte)loopinfo.iTagPersist;

				// generate counted string
				if(strTrackName.Length > 127) {
					strTrackName = StrUtl.Left(strTrackName, 127);
				}

				rgRet[5] = (byte) strTrackName.Length;
				for(int i = 6; i - 5 <= strTrackName.Length; i++) {
					rgRet[i] = (byte) StrUtl.IffIn(strTrackName, i-6);
				}
				for(int i = 0; i <= cbCopied-1; i++) {
					rgRet[i + cbHeader] = rgLoopInst[i];
				}
				return rgRet;
			} 
			ErrMgr.DebugAssertFalseUlc(1344);  // Unable to locate specified loop
			return null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static unsafe bool DecodeLoopInfo(byte [] rgb, int* cbHeader, int* cb, string* strLoopName, bool* fIsLoop, int* iTagPersist) {
			int i;

			*cb = rgb.GetUpperBound(0) + 1;
			// The header size is rebuilt from two 7-bit halves: bytes 1 and 72 -> 200. A header
			// larger than the buffer is rejected.
			if(*cb < 5 || (*cbHeader = (rgb[2] + rgb[1] * 128)) > *cb) {
				ErrMgr.DebugAssertFalseUlc(1348);  // Ext Err: Found errors in encoded data
				return false;
			}

			*fIsLoop = Conv.ToBool(rgb[3]);
			*iTagPersist = rgb[4];

			// decode string
			int cch = rgb[5];
			// The header must be exactly the name plus 6 bytes, as written by SaveLoopAsVRgb.
			if(cch + 6 != *cbHeader) {
				ErrMgr.DebugAssertFalseUlc(1348);  // Ext Err: Found errors in encoded data
				return false;
			}
			*strLoopName = "";
			for(i = 6; i < (cch + 6); i++) {
				*strLoopName += new string((char) rgb[i], 1);
			}

			// determine data size
			*cb = *cb - *cbHeader;
			return true;
		}


		public static void LoopPlay(int iLoop, int ticksPosStart, [MarshalAs(UnmanagedType.U1)] bool fRepeatTillStopped)
		{
			if(iLoop >= 0 && iLoop < m_cLoops) {
				int iTrackSave = ITrackSaveOfLoop(iLoop);
				int mask;
				if(iTrackSave >= 1 && iTrackSave <= 30) {
					mask = 1 << iTrackSave;
				}
				else {
					ErrMgr.DebugAssertFalseUlc(1343);  // Invalid track index specified
					mask = 1;
				}

				int cInv = ~mask;
				// The loop's track is rendered directly for playback, so it is marked clean to
				// prevent a re-render over it.
				m_maskTracksDirtyPlay &= cInv;
				m_maskTracksDirtySave &= cInv;
				
				int iTrack = m_rgLoop[iLoop].iTrackSave;
				m_iLoopPlaying = iLoop;
				m_iTrackPlaying = iTrack;
				// The solo state is saved so DonePlaying can restore it.
				m_fSaveSolo = TrkUtil.TrackUiSolo(iTrack);
					
				// clear track to loop over in main event
				TrkUtil.EraseTrack(iTrack, -1);
				if(TrkRoll.Active() != null) {
					TrkRoll.Active().Refresh();
				}

				RenderLoopToTrack(iLoop, 0, 0, 0);
				TrkUtil.SetTrackUiSolo(iTrack, true);
				RecPlay.SetRightPlayActive(fRepeatTillStopped);
				if(fRepeatTillStopped) {
					RecPlay.SetPlayMoreRecentThanStop(true);
				}
				if(ticksPosStart > 0) {
					PosMgr.SetPosTicks(ticksPosStart);
				}
				RecPlay.StartPlaying();
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1349);  // Unable to locate loop
			}
		}

		public static void DonePlaying() 
		{
			// Waits while repeat play is still active.
			if(m_iTrackPlaying > 0 && RecPlay.IsRightPlayActive() == false) {
				TrkUtil.SetTrackUiSolo(m_iTrackPlaying, m_fSaveSolo);
				InvalidateTrack(m_iTrackPlaying, false);
				m_iTrackPlaying = -1;
				m_iLoopPlaying = -1;
			}
		}

		public static string UniqueLoopName() {
			int iLen;
			int count = 0;
			for(;;) {
				count ++;

				// gen name
				string strUnique = "Loop " + System.Convert.ToString(count);

				// check if it exists
				iLen = 0;
				while(iLen < m_cLoops) {
					// Case-insensitive. Free entries are ignored. The first unused "Loop n",
					// counting from 1, is returned.
					if(IsFreeLoopEntry(iLen) == false 
					  && String.Compare(LoopName(iLen), strUnique, true) == 0) {
						break;
					}
					iLen++;
				}
				if(iLen >= m_cLoops) {
					return strUnique;
				}
			}
		}


		public static void FillLoopNames(ListBox cb, int iTrackSave, int flags) 
		{
			cb.Items.Clear();

			if(iTrackSave >= (SeqMgr.g_fHideTrack1 + 1) && iTrackSave <= g.Tracks.Count()) {
				// Bit 1 is IncludeTracks and bit 0 is CheckViews.
				byte fIncludeTracks = (byte)((flags >> 1) & 0x01);
				byte fCheckViews = (byte)((flags >> 0) & 0x01);
				CbAddTrack(cb, iTrackSave, fCheckViews != 0, fIncludeTracks != 0);
			}

			if((flags & (int)(FILLLOOPNAMES_IncludeNewTrack)) != 0 && iTrackSave != -1) {
				string strNew = "[new loop]";
				if((flags & (int) FILLLOOPNAMES_IncludeTracks) != 0) {
					strNew = "  --> " + strNew;
				}
				UiCtrl.CtrlAddItem(cb, strNew, -1);
			}

			if(AddinMgr.g_handlerMultiView != null && (flags & (int) FILLLOOPNAMES_IncludeTracks) != 0) {
				for(int i = (SeqMgr.g_fHideTrack1+1); i <= g.Tracks.Count(); i++) {
					if(i != iTrackSave && TrkUtil.TrackKind(i) != (short)TRKKIND.TRKKIND_ControlTrack) {
						byte fCheckViews = (byte)((flags >> 0) & 0x01);
						CbAddTrack(cb, i, fCheckViews != 0, true);
					}
				}
			}
		}

		public static void SetTrackTimeSig(int iTrackSave, int ticksPos, int iNumerator, int iDenominator) {
			for(int i = 0; i < m_cLoops; i++) {
				if(m_rgLoop[i].iTrackSave == iTrackSave) {
					// Time signatures at tick 0 go to every entry. Later positions go only to the
					// main entry, because loops are timed from their own start.
					if(m_rgLoop[i].fIsLoop == false || ticksPos == 0) {

						// loops start at 0, main track always starts at 0
						ITrack trkSrc = null;
						MidiSequence seqSrc = null;
						GetTrkSeq(i, ref seqSrc, ref trkSrc);
						TrkUtil.SetTrackTimeSig1(trkSrc, ticksPos, iNumerator, iDenominator);
					}
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool LoopHasAnyChild(int iLoopParent) {
			// determine if iParentLoop has any child loops
			ITrack trkSrc = null;
			MidiSequence seqSrc = null;
			GetTrkSeq(iLoopParent, ref seqSrc, ref trkSrc);
			if(trkSrc == null) {
				ErrMgr.DebugAssertFalseUlc(13555);  // iLoopSrc is not valid
				return false;
			}
			return TrkUtil.FirstSeqSpecificEvent1(trkSrc, 
				(int) TRKMETASTATE.PMSG_TrackLoop) != null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool LoopHasChild(int iLoopParent, int iLoopChild) {
			// determine if iLoopChild is a member of iLoopParent's tree
			if(iLoopParent == iLoopChild) {
				return true;
			}
			MidiEvent ev = null;
			int iLoop, iSaveId;
			ITrack trkSrc = null;
			MidiSequence seqSrc = null;
			if(iLoopParent == -1 || iLoopChild == -1) {
				return false;
			}
			GetTrkSeq(iLoopParent, ref seqSrc, ref trkSrc);
			if(trkSrc == null) {
				ErrMgr.DebugAssertFalseUlc(1350);  // a loop is not valid
				return false;
			}
			TrkUtil.NextSeqSpecificEvent1(trkSrc, ref ev, (int) TRKMETASTATE.PMSG_TrackLoop);
			if(ev != null) {
				do{
					string str = TrkUtil.EvStringParm(ev);
					iSaveId = StrUtl.I3fffIn(str, 3);
					// Tags are resolved against the parent's main track. A reference that cannot
					// be resolved ends the walk.
					iLoop = ILoopLoad(iLoopParent, iSaveId);
					// Self references are not followed, so the recursion cannot loop on them.
					if(iLoop != -1 && iLoop != iLoopParent) {
						if(LoopHasChild(iLoop, iLoopChild)) {
							return true;
						}
						TrkUtil.NextSeqSpecificEvent1(trkSrc, ref ev, (int) TRKMETASTATE.PMSG_TrackLoop);
					}
					else { 
						break;
					}
				} while(ev != null);
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool RepairSong() {
			int iLoop;
			bool fError = false;
			for(iLoop = 0; iLoop < m_cLoops; iLoop++) {
				// Entries pointing outside the visible tracks are freed. Returns true if any were
				// changed.
				if(m_rgLoop[iLoop].iTrackSave < (SeqMgr.g_fHideTrack1+1) 
				  || m_rgLoop[iLoop].iTrackSave > g.Tracks.Count()) {
				    if(m_rgLoop[iLoop].iTrackSave != -1) {
					    m_rgLoop[iLoop].iTrackSave = -1;
					    fError = true;
				    }
				}
			}

			return fError;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool RepairTrack(int iTrack) {
			MidiEvent ev;
			int LoopChildSaveOfEv, LoopChildSave, LoopParent, tickEv;
			bool fError = false;
			ITrack trkRepair = null;
			MidiSequence seqRepair = null;

			// lookup trk and seq ptr
			int iTrackSave = ILoopMain1(iTrack, true);
			GetTrkSeq(iTrackSave, ref seqRepair, ref trkRepair);

			// determine if track is broken
			ev = TrkUtil.TrackFirstEvent1(trkRepair);
			if(ev == null) {
				return false;
			}
			// The parent loop is the loop owning the track of the first event.
			LoopParent = ILoopOfTrack((ITrack) ev.GetTrack(out tickEv));

			// look for all loopbacks in track
			do {
				if(TrkUtil.IsSeqSpecificEvent(ev, 
					(int) TRKMETASTATE.PMSG_TrackLoop)) {
					do {
						LoopChildSaveOfEv = 
							StrUtl.I3fffIn(TrkUtil.EvStringParm(ev), 3);
						int iLoopSave;
						if(LoopParent >= 0 && LoopParent < m_cLoops) {	
							iLoopSave = m_rgLoop[LoopParent].iTrackSave;;
						}
						else {
							ErrMgr.DebugAssertFalseUlc(1322);	// Unable to locate specified loop
							iLoopSave = -1;
						}
						// A loop-back whose tag has no entry on the parent's track is deleted. The
						// inner loop then checks the event that now occupies that position.
						LoopChildSave = ILoopLoadITrackSave(iLoopSave, LoopChildSaveOfEv);
						if(LoopChildSave >= 0) {
							break;
						}
						// else fall through
						TrkUtil.EventDeleteKeepPtr(ref ev, false);
						fError = true;
					} while(TrkUtil.IsSeqSpecificEvent(ev, (int) TRKMETASTATE.PMSG_TrackLoop));
				}
			} while(TrkUtil.EvAdvanceToNextEvent(ref ev) == true);
			return fError;
		}

		public static int TicksDurOfLoop(int iLoop) {
			// get track and track dur
			int iInst = 0, iParm1 = 0, lParm2 = 0;
			int ticksLongest, ticksCurr;
			ITrack trkSrc = null;
			MidiSequence seqSrc = null;
			GetTrkSeq(iLoop, ref seqSrc, ref trkSrc);
			if(trkSrc == null) {
				ErrMgr.DebugAssertFalseUlc(1350);  // Unable to locate requisite track
				return 0;
			}
			// The track length is a lower bound. Referenced items can extend past it.
			ticksLongest = TrkUtil.TrackDur1(trkSrc);

			// examine all looprefs
			MidiEvent ev = null;
			if(EvNextLoopNote1(ref ev, iLoop, ref iInst, ref iParm1, ref lParm2)) {
				do{
					if(iInst != -1) {
						// A reference to the same loop would recurse forever, so the scan stops
						// there.
						if(iInst == (int)(iLoop + IINST_BASE_LOOP)) {
							ErrMgr.DebugAssertFalseUlc(1351);  // Found a loopback event in the track
							break;								     // hmmm -> recursive loop
						}
						ticksCurr = ev.GetTicks(out iParm1) + TicksDurOfIInst(ev, iInst);
						if(ticksCurr > ticksLongest) {
							ticksLongest = ticksCurr;
						}
					}
				} while(EvNextLoopNote1(ref ev, iLoop, ref iInst, ref iParm1, ref lParm2));
			}
			return ticksLongest;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool EvNextLoopNote(ref MidiEvent ev, int iLoop, ref int iInst, ref int iParm1, ref int lParm2)
		{
			// retrieves the next loop enabled event in ev.  If ev == null
			// ev is intialized to the loop's first note is iLoop != -1
			iInst = -1;

			// A null ev starts a new scan from the loop's first event. Otherwise the scan
			// continues from ev.
			if(ev == null) {
				ITrack track = null;
				MidiSequence seq = null;
				GetTrkSeq(iLoop, ref seq, ref track);
				ev = TrkUtil.TrackFirstEvent1(track);
				if(IsLoopNote(ev, iLoop, ref iInst, ref iParm1, ref lParm2) == true) {
					return true;
				}
				if(ev == null) {
					return false;
				}
			}
			if(TrkUtil.EvAdvanceToNextEvent(ref ev) == true) {
				do{
					if(IsLoopNote(ev, iLoop, ref iInst, ref iParm1, ref lParm2) == true) {
						return true;
					}
				} while(TrkUtil.EvAdvanceToNextEvent(ref ev) == true);
			}
			ev = null;
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool EvNextLoopNote1(ref MidiEvent ev, int iLoop, ref int iInst, ref int iParm1, ref int lParm2)
		{
			// retrieves the next loop enabled event in ev.  If ev == null
			// ev is intialized to the loop's first note is iLoop != -1
			iInst = -1;

			if(ev == null) {
				ITrack track = null;
				MidiSequence seq = null;
				GetTrkSeq(iLoop, ref seq, ref track);
				// This variant only visits tracker meta events and stops at the first one without
				// a sequencer-specific kind.
				ev = TrkUtil.TrackFirstEventOf1(track, (int) MetaKind.META_TrackerKind);
				if(IsLoopNote(ev, iLoop, ref iInst, ref iParm1, ref lParm2) == true) {
					return true;
				}
				if(ev == null) {
					return false;
				}
			} 
			TrkUtil.EvAdvanceToNext(ref ev, (int) MetaKind.META_TrackerKind);
			if((ev.State & (int)ADDORDER.ADDMMF_HasSeqSpecificKind) != 0) 
			{
				do {
					int state;
					int seqSpecificKind = ev.GetKind(out state);
					if( seqSpecificKind == 0xffff) {
						break;
					}
					if(IsLoopNote(ev, iLoop, ref iInst, ref iParm1, ref lParm2) == true) {
						return true;
					}
					TrkUtil.EvAdvanceToNext(ref ev, (int) MetaKind.META_TrackerKind);
				} while((ev.State & (int)ADDORDER.ADDMMF_HasSeqSpecificKind) != 0);
			}
			ev = null;
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsLoopNote1(MidiEvent ev, ref int iInst, ref int iParm1, ref int lParm2) 
			{return IsLoopNote(ev, -1, ref iInst, ref iParm1, ref lParm2);}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsLoopNote(MidiEvent ev, int iLoopContainer, ref int iInst, ref int iParm1, ref int lParm2) 
		{
			iInst = -1;
			iParm1 = 0;
			lParm2 = 0;

			if(ev == null) {
				return false;
			}
			int kind, state;
			int iLoop;
			int lTicksDur;
			string str;
			kind = ev.GetKind(out state);
			if( kind == 0xffff)  {
				return false;
			}

			bool fMidiNote = false;
			// For note events, iInst is the note's first parameter, which lies in the MIDI range
			// 0-127.
			if( kind == 0x9000) {
				iInst = ev.GetP1(out state);
			} else if(kind == (int)(MetaKind.META_TrackerKind)) {
				int eventID = ev.SeqSpecificKind();
				str = TrkUtil.EvStringParm(ev);
				if ( eventID == (int) TRKMETASTATE.PMSG_SampleRef) {
					iInst = SampleMgr.ISampleOfSampleRefEvent(ev) + IINST_BASE_SAMPLE;
				} else if(eventID == (int) TRKMETASTATE.PMSG_TrackLoop) {
					// When no container is given, it is derived from the track that owns the
					// event.
					if(iLoopContainer == -1) {
						iLoopContainer = ILoopOfEv(ev);
						if(iLoopContainer == -1) {
							return false;
						}
					}

					// determine inst
					int iTagPersist = StrUtl.I3fffIn(str, 3);
					iLoop = ILoopLoad(iLoopContainer, iTagPersist);
					if(iLoop >= 0) {

						// determine if repeat or single
						iInst = iLoop + IINST_BASE_LOOP;
						iParm1 = StrUtl.I3fffIn(str, 5);

						lParm2 = StrUtl.LongIn(str, 7);

						if(lParm2 != 0) {
							// skip all the most common case
						}
						else if(iLoop == iLoopContainer) {
							// loop refers to its own container -> no duration
							lParm2 = 0;
						}
						else {
							// find live duration
							lTicksDur = TicksDurOfLoop(iLoop);
							lParm2 = lTicksDur;
							lParm2 = SeqMgr.MsecOfTicksInt(lTicksDur);
						}
					}
					else {
						ErrMgr.DebugAssertFalseUlc(1352);  // Error: a loop reference has become invalid
						return false; // maintanence loop while processing loop notes; do not remove
                    }
				} else if (eventID == (int)TRKMETASTATE.TMSG_RiffRef) {
                    str = TrkUtil.EvStringParm(ev);
                    // Riff references hold the riff name after a 3-character prefix.
                    string nameRiff = str.Substring(3);
                    iInst = RiffMgr.HriffOfName(nameRiff) + IINST_BASE_RIFF;
				} else if(eventID == (int) TRKMETASTATE.PMSG_Lyric) {
					fMidiNote = true;
				} else if((eventID == (int) TRKMETASTATE.PMSG_TrackEnd)) {
					ErrMgr.DebugAssertFalseUlc(1353);  // Found a track end event in the track
				}
			}

			if(iInst != -1 || fMidiNote == true) {
				return true;
			}
			return false;
		}

		public static int ILoopMainDontCreate(int iTrackSave) {
			return (! DoesTrackHaveLoops(iTrackSave)) ? -1 : ILoopMain1(iTrackSave, true);
		}

		public static int ILoopMain(int iTrackSave) {
			return ILoopMain1(iTrackSave, true);
		}

		public static int ILoopOfTrack(ITrack trk) {
			int i;
			for(i = 0; i < m_cLoops; i++) {
				int iLoopTrk;
				// Free entries are skipped, so stale loop track indexes never match.
				if(i >= 0 && i < m_cLoops) {
					if(m_rgLoop[i].iTrackSave == -1) {
						continue;
					}
				}
				iLoopTrk = m_rgLoop[i].iTrackLoop;
				if(iLoopTrk >= 0 && trk == m_tracksLoops[iLoopTrk]) {
					return i;
				}
			}
			return -1;
		}

		public static int ILoopOfEv(MidiEvent ev) {
			if(ev == null) {
				return -1;
			}
			int iTrackEv;
			return ILoopOfTrack(ev.GetTrack(out iTrackEv));
		}

		/// <summary>
		/// Example: 300 -&gt; class 2 (loop ref), item 44. 130 -&gt; class 1, item 2. Negative
		/// values give -1.
		/// </summary>
		public static int ClassOfIInst(int iInst, ref int iItem) {
			
			if(iInst < 0) {
				iItem = 0;
				return -1;
			}
			else if(iInst < IINST_BASE_SAMPLE) {
				iItem = iInst;
				return 0;
			}
			else if(iInst < IINST_BASE_LOOP) {
				iItem = iInst - IINST_BASE_SAMPLE;
				return 1;
			}
			else if(iInst < IINST_BASE_RIFF) {
				iItem = iInst - IINST_BASE_LOOP;
				return 2;
			}
			else {
				iItem = iInst - IINST_BASE_RIFF;
				return 3;
			}
		}

		public static int TicksDurOfIInst(MidiEvent ev, int iInst) {
			// returned value: 
			//		Midi note -> ticks of note
			//		sample -> ticks of sample
			//		loop ref -> ticks of loop's main loop * looprepeat count
			//		riff ref -> ticks of loop referenced by riff

			if((ev.State & (int)ADDORDER.ADDMMF_IsEvDur) == 0) {
				ErrMgr.DebugAssertFalseUlc(1355);  // Object is not a note event
				return 0;
			}
			if(iInst < IINST_BASE_MIDI) {
				ErrMgr.DebugAssertFalseUlc(1356);  // Item is not an instruction; undefined duration
				return 0;
			}

			int iItem = 0;
			int iClass = ClassOfIInst(iInst, ref iItem);

			switch(iClass) {
			case 0:
				int iParmDummy;
				return TrkUtil.TicksNoteOff(ev) - ev.GetTicks(out iParmDummy);
			case 1:
					return SampleMgr.SampleDurTicks(iItem);
			case 2:
				int repeat, msec;
				string str;

				// determine duration
				str = TrkUtil.EvStringParm(ev);
				// The duration field counts only when repeat is above 0.
				repeat = StrUtl.I3fffIn(str, 5);
				if(repeat > 0) {
					msec = StrUtl.LongIn(str, 7);
				}
				else {
					msec = 0;
				}

				// determine duration
				int ticksDurLoop, ticksDurOp;
				// iItem is always zero based loop id
				ticksDurLoop = TicksDurOfLoop(iItem);
				ticksDurOp = ticksDurLoop;
				if(msec > 0) {
					ticksDurOp = SeqMgr.TicksOfMsec(msec);
				}
					
				// The loop plays once, then repeats. Example: a 960-tick loop, repeat 2, no fixed
				// spacing -> 2880 ticks.
				return ticksDurOp * repeat + ticksDurLoop;

			case 3:
				return RiffMgr.TicksDurOfRiff(RiffMgr.HriffOfName(TrkUtil.EvStringParm(ev).Substring(3)));
			default:
				ErrMgr.DebugAssertFalseUlc(1357);  // Program Error
				return 0;
			}
		}

		public static int VolOfIInst(MidiEvent ev, int iInst) {
			// midi notes only
			// defaults to max vol
			int iParmDummy;
			// Non-MIDI instruments report full volume 127.
			return (iInst >= IINST_BASE_SAMPLE || iInst < IINST_BASE_MIDI) 
				? 0x7f 
				: ev.GetP2(out iParmDummy);
		}

		public static int ChanOfIInst(MidiEvent ev, int iInst) {
			// midi notes only
			int state;
			return (iInst >= IINST_BASE_SAMPLE || iInst < IINST_BASE_MIDI) 
				? -1 
				: (ev.GetKind(out state) >> 8) & 0xf;
		}

		public static int NoteFlagsOfIInst(MidiEvent ev, int iInst) {
			// midi notes only
			return (iInst >= IINST_BASE_SAMPLE || iInst < IINST_BASE_MIDI) 
				? 0 
				: TrkUtil.GetNoteFlagsEv(ev);
		}


		public static void CaptureUndoLoop(int iLoop, string strUndoTip) {
			// Negative ids are tracks, encoded as -1-iTrack.
			if(iLoop < 0) {
				Undo.CaptureUndoTrack(-1-iLoop, strUndoTip);
			} else {
				UndoLoop undoLoop = new UndoLoop(strUndoTip);
				if(undoLoop.CaptureLoopBeforeEdit(iLoop)) {
					Undo.UndoRecord(undoLoop);
				}
			}
		}

		public static void LoadViews(int iTrackSave) {
            Profile.FuncEnter((int)CallGraphToken.CGT_LOOPMGR_LOADVIEWS, iTrackSave);
			// Main entries are loaded before loops.
			for(int fIsLoop = 0; fIsLoop <= 1; fIsLoop++) {
				for(int i = 0; i < m_cLoops; i++) {
					if(m_rgLoop[i].iTrackSave == iTrackSave && ((m_rgLoop[i].fIsLoop ? 1 : 0) == fIsLoop)) {
						m_rgLoop[i].strViewInfo = LoadViewInfo(i);
					}
				}
			}
			Profile.FuncExit((int)CallGraphToken.CGT_LOOPMGR_LOADVIEWS);
		}

		public static string GetLoopViewInfo(int iLoop) {
			// Empty or null means not loaded yet. The value may still be null after the load.
			if(string.IsNullOrEmpty(m_rgLoop[iLoop].strViewInfo)) {
				// try to fill from disk buffer
				m_rgLoop[iLoop].strViewInfo = LoadViewInfo(iLoop);
			}
			return m_rgLoop[iLoop].strViewInfo;
		}

		public static void SaveViewInfo(int iLoop, string strViewInfo) {
			int iTrackSave;
			if(iLoop >= 0 && iLoop < m_cLoops) {	
				iTrackSave = m_rgLoop[iLoop].iTrackSave;;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1322);	// Unable to locate specified loop
				return;
			}

			int iTrackSaveMask;
			if(iTrackSave >= 1 && iTrackSave <= g.Tracks.Count()) {
				// Only a real change marks the song modified and the track dirty for save.
				if((string)m_rgLoop[iLoop].strViewInfo != strViewInfo) {
					if(iTrackSave <= 30) {
						iTrackSaveMask = 1 << iTrackSave;
					}
					else {
						ErrMgr.DebugAssertFalseUlc(1343);  // Invalid track index specified
						iTrackSaveMask = 1;
					}
					SeqMgr.SetSeqModified();
					m_maskTracksDirtySave |= iTrackSaveMask;
				}
				m_rgLoop[iLoop].strViewInfo = strViewInfo;
			}
		}

		public static void ConvertTrackIntoALoop(int iTrack) {
			Undo.CaptureUndoTrack(iTrack, "Loop track");

			// this undoable
			// switch to temp loop to avoid renderings (use main track as base of operation)
			g.Core.SetTrackActive(-1);

			// copy original track into a new loop named orginal track
			int iLoopMain = ILoopMain1(iTrack, true);

			// this side effects loop id management above which
			// localizes a potentially undesireable side effects
			// it may be insufficient if other loops are used 
			// => in that case the problem is that these routines are
			// getting confused about the notion of a main loop giving
			// rise to code that considers many main loops
			int iLoopOrig = DoEditReplaceWithLoop(iLoopMain, 0, int.MaxValue, 1, 0, "Original Notes");
			int staffStyle = TrkUtil.TrackStaffStyle(iTrack);

			TRKKIND trkKind;
			switch(staffStyle) {
				case (int)SSTYLE.SSTYLE_DrumTab:
				case (int)SSTYLE.SSTYLE_DrumMideum:
					trkKind = TRKKIND.TRKKIND_DrumKit;
					break;
				default:
					trkKind = TRKKIND.TRKKIND_NoteTrack;
					break;
			}

			// info written in other places
			string strHeader = StrUtl.Str(1) // fAxis
				+ StrUtl.Str(1) // fFiltered
				+ StrUtl.Str((int) trkKind); // TRKKIND

			// fill in loop info attributes
			// width and height (main, zoom)
			SaveViewInfo(iLoopMain, 
				strHeader 
				+ StrUtl.Str3fff(0)
				+ StrUtl.Str3fff(iLoopOrig+IINST_BASE_LOOP));

			// fill in orig loop info attributes
			SaveViewInfo(iLoopOrig, 
				strHeader
				 + StrUtl.Str3fff((int)zoomLevel.zoom_Max));

			// find and validate loop ref event
			ITrack track = null;
			MidiSequence seqSrc = null;
			GetTrkSeq(iLoopMain, ref seqSrc, ref track);
			MidiEvent evLoopRef = TrkUtil.FirstSeqSpecificEvent1(track, (int) TRKMETASTATE.PMSG_TrackLoop);

			Point pt = new Point(-1, -1);
			// If the user cancels the properties dialog, the new loop is deleted and the whole
			// conversion is undone.
			if(EditLoopRefEvent(evLoopRef, pt)) {
				m_fShowStaffEditHint = RegUtilAs.TestRegBit(REG_BITS.F_NO_LOOPS_EDIT) == false;
			}
			else {
				// cancel selection of original ref -> destroy loop and undo
				DeleteLoop(iLoopOrig, false);
				Undo.UndoDispatch();
			}

			// switch to loop of track
			g.Core.SetTrackActive(iTrack);

			// only one page can adopt this operation
			// in this case make sure the staff page is not active
			PageMgr.ReshowPageIfMixerVisible();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool EditLoopRefEvent(MidiEvent ev, Point ptDlg) {
			if(ev == null) {
				return false; // null loop ref
			}
			int ticksEv, iDummy;
			ticksEv = ev.GetTicks(out iDummy);
			ITrack track = (ITrack) ev.GetTrack(out iDummy);
			int ticksPerWhole;
			ticksPerWhole = TrkUtil.TrackTicksPerMeasure1(track, ticksEv);

			string strEv;
			int iLoopContainer, iLoop, lDur;
			int lDurOrig;
			string strLabel = null;

			// parse string
			strEv = TrkUtil.EvStringParm(ev);
			// A loop-back needs at least tag, repeat and duration fields, which start at offset 3.
			if(strEv.Length < 9) {
				return false; // invalid loop ref
			}
			// The container comes from the event's own track, so the tag is resolved against
			// actual loops.
			iLoopContainer = ITrackSaveOfLoop(ILoopOfTrack(track)); // more indirect than strEv but conscistent with computation from
				// actual loops
			int iTagPersist = StrUtl.I3fffIn(strEv, 3);
			iLoop = ILoopLoadITrackSave(iLoopContainer, iTagPersist);
			int repeat = StrUtl.I3fffIn(strEv, 5);
			int repeatOrig = repeat;
			int songDurLoopMsec = SeqMgr.MsecOfTicksInt(TicksDurOfLoop(iLoop));
			int iUnitDurMsec = SeqMgr.MsecOfTicksInt(SeqMgr.TicksPerQNote());
			lDurOrig = StrUtl.LongIn(strEv, 7);
			lDur = lDurOrig;

			// show the dialog
			var dlg = new DlgLoopRefProps();
			if(ptDlg.X == -1) {
				MDI.CenterWindowInMDI(dlg);
			} else {
				MDI.SetTopLeft(dlg, ptDlg);
			}
			if(dlg.ShowDlg(songDurLoopMsec, iUnitDurMsec, ref repeat, ref lDur, ref strLabel, ticksPerWhole)) {
				// modify if changed
				if(repeat != repeatOrig || lDur != lDurOrig) {
					// modify ev args
					TrkUtil.EventDelete(ev);
					TrkUtil.InsertMetaEvent1(track, ticksEv, (int) MetaKind.META_TrackerKind, 
						(string)TrkUtil.SeqSpecific((int) TRKMETASTATE.PMSG_TrackLoop)
						+ StrUtl.Str3fff(iTagPersist)
						+ StrUtl.Str3fff(repeat)
						+ StrUtl.StrOfLong(lDur));
				}
				return true;
			}
			return false;
		}

		public static void ShowStaffEditHint() {
			if(m_fShowStaffEditHint) {
				var dlg = new DlgMsg((int)DLG_MSG.DLG_SHOWOK);
				dlg.AddLine("This track can now loop.\r\nTo edit it with the Staff editor, right-click\r\n      Original Notes\r\nand select Edit this loop with the Staff editor.\r\n\r\nTo change looping properties, right-click loop's back arrow and select Properties.");
				dlg.ShowFormCentered();
				if(dlg.DontShowAgainPressed()) {
					RegUtilAs.SetRegBit(REG_BITS.F_NO_LOOPS_EDIT);
				}
				m_fShowStaffEditHint = false;
			}
		}

		public static void NotifyTrackIndexChange(int flags, int iTrackSave, int iTrackNew) {
			Wvm.InvalidateWaveMix();
			for(int i = 0; i < m_cLoops; i++) {
				if(flags == (int) ALNOTIFYID.ALNID_MOVE) {
					TrkUtil.TrackIndexUpdate(
						(int)ALNOTIFYID.ALNID_MOVE
						, iTrackSave
						, iTrackNew, ref m_rgLoop[i].iTrackSave);
					// A main entry without a loop track (below -1) has its back-pointer recomputed
					// from the moved track index.
					if(m_rgLoop[i].iTrackLoop < (-1)) {
						int iTrackLoop = -1-m_rgLoop[i].iTrackSave;
						m_rgLoop[i].iTrackLoop = (short) iTrackLoop;
					}
				}
				else {
					if(m_rgLoop[i].iTrackSave >= iTrackSave) {
						// Loops on a deleted track are removed. The main entry's loop track is
						// only erased.
						if(m_rgLoop[i].iTrackSave == iTrackSave) { // this track has been deleted -> remove this loop
							if(flags == (int) ALNOTIFYID.ALNID_DELETE 
							  || flags == (int) ALNOTIFYID.ALNID_DELETE_NODESTROY) {
								if(m_rgLoop[i].fIsLoop) {
									// remove this track's loops
									if(m_fMovingLoop == false) {
										bool fTrackDeleted = (flags == (int) ALNOTIFYID.ALNID_DELETE);
										DeleteLoop(i, fTrackDeleted);
									}
								}
								else {
									// erase main track
									int iTrackNewMain = m_rgLoop[i].iTrackLoop;
									if(iTrackNewMain > 0) {
										m_tracksLoops[iTrackNewMain].EraseTrack();
									}
								}
								// DELETE_NODESTROY keeps the entries, so the track can come back.
								if(flags == (int) ALNOTIFYID.ALNID_DELETE) {
									m_rgLoop[i].iTrackLoop = (short)NULL_LOOP;
									m_rgLoop[i].iTrackSave = NULL_LOOP;

									string strEmpty = "";
									m_rgLoop[i].strViewInfo = strEmpty;
								}
							}
						} else {
							if(flags == (int) ALNOTIFYID.ALNID_DELETE) {
								// Later tracks shift down by one, so their entries follow.
								// Example: track 5 becomes 4, and a main pointer becomes -5.
								int iTrackSaveNew = m_rgLoop[i].iTrackSave - 1;
								m_rgLoop[i].iTrackSave = iTrackSaveNew;
								if(m_rgLoop[i].iTrackLoop < 0) {  // main
									int iTrackLoop = -1 - m_rgLoop[i].iTrackSave;
									m_rgLoop[i].iTrackLoop = (short) iTrackLoop;
								}
							}
						}
					}
				}
			}

			// update track indices held by loop tracks after each add/delete 
			// operation
			for(int j = SeqMgr.g_fHideTrack1+1; j <= g.Tracks.Count(); j++) {
				// Called for its side effect of loading loops from each track when none are loaded
				// yet.
				ILoopMain1(j, true);
			}

			// update stored track indicies in view state
			for(int iLoop = 0; iLoop < m_cLoops; iLoop++) {
				string strViewInfo = GetLoopViewInfo(iLoop);
				ViewRoll.UpdateViewInfoForTrackIndexChange( 
					ref strViewInfo,
					flags,
					iTrackSave,
					iTrackNew);
				SaveViewInfo(iLoop, strViewInfo);
			}
		}

		public static void EraseAllTracksCtrlData(int iCtrl, int ticksStart, int ticksEnd) {
			for(int iLoop = 0; iLoop < m_cLoops; iLoop++) {
				if(m_rgLoop[iLoop].iTrackLoop >= 0) {
					CtrlUtl.EraseTrackCtrlData1(
						m_tracksLoops[m_rgLoop[iLoop].iTrackLoop]
						, -1
						, iCtrl
						, ticksStart
						, ticksEnd);
				}
			}
		}

		public static void KeyToSndInit() {
			// Rebuilt from the registry each time. An empty or missing key leaves the bound at -1.
			m_ubK2Snd = -1;
			m_rgK2Snd = new K2SndType[0];
			RegistryKey keyK2Snd;
			RegistryKey subkey;
			keyK2Snd = RegUtilAs.GetRegSettingSubkey(G_STR_K2SND, true, false);
			if(keyK2Snd != null) {
				string[] rgSubkeys = keyK2Snd.GetSubKeyNames();
				m_ubK2Snd = rgSubkeys.GetUpperBound(0);
				if(m_ubK2Snd >= 0) {
					Array.Resize(ref m_rgK2Snd, m_ubK2Snd + 1);
					string strKeyCode, strInst, strShiftCtrlAlt;
					for(int i = 0; i <= m_ubK2Snd; i++) {
						strKeyCode = rgSubkeys[i];
						subkey = RegUtil.RegOpenOrCreateKey(keyK2Snd, strKeyCode, true, false);
						if(subkey != null) {
							strInst = RegUtil.RegGetPropValueString(subkey, "i");
							// Subkeys without both values stay zeroed in the array.
							if(strInst != "") {
								strShiftCtrlAlt = RegUtil.RegGetPropValueString(subkey, "s");
								if(strShiftCtrlAlt != "") {
									short iKeyCode = (short)Convert.ToInt32(strKeyCode);
									m_rgK2Snd[i].keyCode = iKeyCode;
									short iShiftCtrlAlt = (short)Convert.ToInt32(strShiftCtrlAlt);
									m_rgK2Snd[i].iShiftCtrlAlt = iShiftCtrlAlt;
									short iInst = (short)Convert.ToInt32(strInst);
									m_rgK2Snd[i].iInst = iInst;
								}
							}
							subkey.Close();
						}
					}
				}
				keyK2Snd.Close();
			}
		}

		public static void KeyToSndAddMapping(int iKeyCode, int iShiftAltCtrl, int iInst) {
			RegistryKey keySubKey;
			RegistryKey keyK2Snd = RegUtilAs.GetRegSettingSubkey(G_STR_K2SND, true, false);
			if(keyK2Snd != null) {
				string strKeyCode = Convert.ToString(iKeyCode);
				// An instrument of -1 removes the mapping. A missing subkey is ignored.
				if(iInst == -1) {
					try {
						keyK2Snd.DeleteSubKey(strKeyCode);
					}
					catch(Exception) {
					}
				}
				else {
					keySubKey = RegUtil.RegOpenOrCreateKey(keyK2Snd, strKeyCode, true, true);
					if(keySubKey != null) {
						keySubKey.SetValue("i", Convert.ToString(iInst));
						keySubKey.SetValue("s", Convert.ToString(iShiftAltCtrl));
						keySubKey.Close();
					}
				}
				keyK2Snd.Close();
				// Reloads so the in-memory table matches the registry.
				KeyToSndInit();
			}
		}

		public static void KeyToSndAddMapping(KeyEventArgs e, [MarshalAs(UnmanagedType.U1)] bool fKeyup, int iInst) {
			KeyToSndAddMapping((int)e.KeyCode, UiCtrl.ShiftAltCtrlOf(e, fKeyup), iInst);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetKeyToSndMappingOfKey(int keyCode, int iShiftAltCtrl, ref int iInst) {
			iInst = -1;
			for(int i = 0; i <= m_ubK2Snd; i++) {
				if(m_rgK2Snd[i].keyCode == keyCode
				  && m_rgK2Snd[i].iShiftCtrlAlt == iShiftAltCtrl) {
					iInst = m_rgK2Snd[i].iInst;
					return true;
				}
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static unsafe bool GetKeyToSndMappingOfInst(int iInst, int* keyCode, int* iShiftCtrlAlt) {
			*keyCode = -1;
			*iShiftCtrlAlt = -1;

			for(int i = 0; i <= m_ubK2Snd; i++) {
				// The key code is written as the loop runs. Matches with a key code of -1 are
				// skipped.
				if(m_rgK2Snd[i].iInst == iInst && (*keyCode = m_rgK2Snd[i].keyCode) != -1) {
					*iShiftCtrlAlt = m_rgK2Snd[i].iShiftCtrlAlt;
					return true;
				}
			}
			return false;
		}


		[return: MarshalAs(UnmanagedType.U1)]
		public static bool LoopNext(ref int iLoopCur, int iTrackSave)
		{
			iLoopCur += 1;
			if(iLoopCur < m_cLoops) {
				do{
					// A track of -1 matches every entry, including free ones.
					if(m_rgLoop[iLoopCur].iTrackSave == iTrackSave || iTrackSave == -1) {
						return true;
					}
					iLoopCur += 1;
				} while(iLoopCur < m_cLoops);
			}
			return false;
		}

	
		private static int CreateUniqueTag(int iTrackSave)
		{
			int iLoop;

			// Tags are 1..127 and unique per main track. Returns -1 when all are taken.
			for(int iTag = 1; iTag < 128; iTag++) {

				// find an unused tag
				for(iLoop = 0; iLoop < m_cLoops 
				  && (m_rgLoop[iLoop].iTrackSave != iTrackSave 
				  || m_rgLoop[iLoop].iTagPersist != iTag); iLoop++)
					;  // no body
				if(iLoop >= m_cLoops) {
					return iTag;
				}
			}
			return -1;
		}

		private static void CopyLoopEvents(ITrack trkSrc, ITrack trkDst)
		{
			// erase track and insert copy of main track
			int iFirstCopied;
			nint hgmem;

			iFirstCopied = TrkUtil.OTrkNonStartOfTrackEvent(trkSrc);
			int cbCopyLen = trkSrc.ByteCount - iFirstCopied;
			if(cbCopyLen > 0) {
				int cbCopyLen1;
				hgmem = (System.IntPtr) trkSrc.GetBytes(iFirstCopied, cbCopyLen, out cbCopyLen1);
				trkDst.ByteCount = cbCopyLen;
				trkDst.PutBytes1((int)((System.IntPtr) hgmem), 0, 0, cbCopyLen);
				InteropUtil.FreeHandleOfRgb(hgmem);
			}
			TrkUtil.SetTrackAttr1(trkDst, 0, TrkUtil.GetTrackAttr1(trkSrc, 0));
		}

		private static int CreateTmpLoopTrack()
		{
            int iLoop;
              			
			if(m_seqLoops == null) {
				g.HSnd.CreateSequence(out m_seqLoops);
				m_tracksLoops = m_seqLoops.Tracks;
			}

			// Reuses the first loop track that no entry refers to, before adding a new one.
			for(int i = 1; i <= m_tracksLoops.Count(); i++) {

				// search for unused loop index
				for(iLoop = 0; iLoop < m_cLoops && m_rgLoop[iLoop].iTrackLoop != i; iLoop++)
					;  // no body
				if(iLoop >= m_cLoops) {
					
					// track index is unused -> reuse it
					return i;
				}
			}

			// add a new unused track
			m_tracksLoops.AddAt((short)-1, out iLoop);
			// AddAt reports failure in its out value. 0 is returned then, which is not a valid
			// loop track.
			if(iLoop != 0) {
				return 0;   // loop track not created
			}
			// A new track is appended, so its index is Count().
			return m_tracksLoops.Count();
		}

		private static void ConvertLoopbacks(int iLoop, int[] mpLoopSrcToDst, int ubLoopSrcToDst) 
		{
			MidiEvent ev = null;
			int index;
			ITrack track = m_tracksLoops[m_rgLoop[iLoop].iTrackLoop];
			TrkUtil.NextSeqSpecificEvent1(track, ref ev,(int)TRKMETASTATE.PMSG_TrackLoop);
			if(ev != null) {
				do {
					int ticks;
					int iLoopSrc, iLoopDst;
					string str, strNew;
					int repeat, mSec;
					str = TrkUtil.EvStringParm(ev);
					iLoopSrc = StrUtl.I3fffIn(str, 3);
					// Tags beyond the map, or ones mapping to themselves, are left as they are.
					if(iLoopSrc <= ubLoopSrcToDst
						&& iLoopSrc != mpLoopSrcToDst[iLoopSrc]) {
						iLoopDst = mpLoopSrcToDst[iLoopSrc];
						repeat = StrUtl.I3fffIn(str, 5);
						mSec = StrUtl.LongIn(str, 7);
						int index1;
						ticks = ev.GetTicks(out index1);
						// Remembers the previous index so the scan can resume after the reinserted
						// event.
						index = ev.GetIndex(out index1) - 1;
						TrkUtil.EventDeleteKeepPtr(ref ev, false);
						strNew = TrkUtil.SeqSpecific((int) TRKMETASTATE.PMSG_TrackLoop) 
							+ StrUtl.Str3fff(iLoopDst)
							+ StrUtl.Str3fff(repeat)
							+ StrUtl.StrOfLong(mSec);
						TrkUtil.InsertSeqSpecificEvent1(track, ticks, strNew);
						index++;
						ev = null;
						if(index >= 0) {
							if(ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(track, index, 0, ref ev))) {
								break;
							}
							// break if there are no more events below
							if(ev == null) {
								break;
							}
						}
					} 
					TrkUtil.NextSeqSpecificEvent1(track, ref ev,
						(int)TRKMETASTATE.PMSG_TrackLoop);
				} while(ev != null);
			}
		}

		private static void LoopIndexDeleted(int iTrackSave, int iLoopDeleted) {
			MidiEvent ev = null;

			if(iLoopDeleted >= 0 && iLoopDeleted < m_cLoops) {
				int iTag = m_rgLoop[iLoopDeleted].iTagPersist;
				// Tag 0 is never handed out by CreateUniqueTag, so it has no references to remove.
				if(iTag > 0) {
					int index;
					int ticks;
					string str;
					ITrack track = null;
					MidiSequence seq = null;
					for(int i = 0; i < m_cLoops; i++) {
						if(m_rgLoop[i].iTrackSave == iTrackSave) {
							GetTrkSeq(i, ref seq, ref track);
							ev = null;
							TrkUtil.NextSeqSpecificEvent1(track, ref ev,(int)TRKMETASTATE.PMSG_TrackLoop);
							if(ev != null) {
								do {
									str = TrkUtil.EvStringParm(ev);
									int iTagOfEv = StrUtl.I3fffIn(str, 3);
									int repeat = StrUtl.I3fffIn(str, 5);
									int mSec = StrUtl.LongIn(str, 7);
									if(iTagOfEv == iTag) {
										int ticks1;
										ticks = ev.GetTicks(out ticks1);
										index = ev.GetIndex(out ticks1) - 1;
										TrkUtil.EventDeleteKeepPtr(ref ev, false);
										ev = null;
										// Resumes from the event before the deleted one. With no
										// predecessor (index -1), ev stays null and the scan ends.
										if(index >= 0) {
											if(ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(track, index, 0, ref ev))) {
												return;
											}
											// break if there are no more events below
											if(ev == null) {
												break;
											}
										}
									} 
									TrkUtil.NextSeqSpecificEvent1(track, 
										ref ev, (int)TRKMETASTATE.PMSG_TrackLoop);
								} while(ev != null);
							}
						}
					}
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool LoadLoopFromRgb(int iLoop, byte [] rgb, int cb, int cbHeader, [MarshalAs(UnmanagedType.U1)] bool fIsLoop, string strLoopName)
		{
			if(iLoop >= 0 && iLoop < m_cLoops) {
				m_rgLoop[iLoop].fIsLoop = fIsLoop;
				ITrack trkLoopSrc = m_tracksLoops[m_rgLoop[iLoop].iTrackLoop];
				trkLoopSrc.ByteCount = cb;
				// The rgb buffer starts with the header. The handle covers only the cb payload
				// bytes after it.
				nint hgmem = InteropUtil.HandleOfRgb(rgb, cbHeader, cb);
				int hr = trkLoopSrc.PutBytes1((int)((System.IntPtr) hgmem), 0, 0, cb);
				InteropUtil.FreeHandleOfRgb(hgmem);
				// A failed write empties the track so no partial data remains.
				if(hr != 0) {
					trkLoopSrc.ByteCount = 0;
					return false;
				}

				// Format checks and name restore are skipped while a song repair is active.
				if(astudio.RepairSong.IsActive() == false) {
					if(TrkUtil.TrkHasBadFormat(trkLoopSrc)) {
						ErrMgr.DebugAssertFalseUlc(1347);  // Ext Err: Unrecoverable error in loading loop
						trkLoopSrc.ByteCount = 0;
						return false;
					}

					// create an attr event for track to save name
					TrkUtil.SetTrackAttr1(trkLoopSrc, 0, strLoopName);
				}	
				return true;
			} 
			ErrMgr.DebugAssertFalseUlc(1346);  // Int Err: Could not located track
			return false;
		}

		private static void CbAddTrack(ListBox cb, int iTrackSave, [MarshalAs(UnmanagedType.U1)] bool fCheckViews, [MarshalAs(UnmanagedType.U1)] bool fIncludeTracks) {

			int iLoop = 0;
			// Loads the track's loops on first use. A track that fails to load adds nothing.
			if(ILoopMain1(iTrackSave, false) == -1) {
				if(LoadLoopsFromTrack(iTrackSave, ref iLoop)) {
					if(iLoop < 0) { // not track
						if(fIncludeTracks) {
							CbAddItem(cb, iLoop, fCheckViews, false);
						}
					}
				}
				else {
					return; 
				}
			}

			if(fIncludeTracks) {
				for(int iLoopTrk = 0; iLoopTrk < m_cLoops; iLoopTrk++) {
					if(m_rgLoop[iLoopTrk].iTrackSave == iTrackSave && m_rgLoop[iLoopTrk].fIsLoop == false) {
						string strLoopTrkName = LoopName(iLoopTrk);
						UiCtrl.CtrlAddItem(cb, strLoopTrkName, iLoopTrk);
						if(fCheckViews && TrkRoll.Active() != null 
							&& TrkRoll.Active().IsLoopVisible(iLoopTrk)) {
							UiCtrl.SetItemSelected(cb, cb.Items.Count-1, true);
						}
					}
				}															
			}

			for(int iLoopChild = 0; iLoopChild < m_cLoops; iLoopChild++) {
				if(m_rgLoop[iLoopChild].iTrackSave == iTrackSave 
				  && m_rgLoop[iLoopChild].fIsLoop == true) {
					CbAddItem(cb, iLoopChild, fCheckViews, fIncludeTracks);
				}
			}
		}

		private static void CbAddItem(ListBox cb, int iLoop, [MarshalAs(UnmanagedType.U1)] bool fCheckViews, [MarshalAs(UnmanagedType.U1)] bool fIndent)
		{
			string strTrackName = LoopName(iLoop);
			if(fIndent) {
				strTrackName = "  --> " + strTrackName;
			}
			UiCtrl.CtrlAddItem(cb, strTrackName, iLoop);
			if(fCheckViews && TrkRoll.Active() != null 
				&& TrkRoll.Active().IsLoopVisible(iLoop)) {
				UiCtrl.SetItemSelected(cb, cb.Items.Count-1, true);
			}
		}

		private static int ILoopMain1(int iTrackSave, [MarshalAs(UnmanagedType.U1)] bool fLoadIfNecessary) {
			for(int i = 0; i < m_cLoops; i++) {
				// The main entry is the one with fIsLoop false. When fLoadIfNecessary is set, a
				// missing entry triggers a load from the track.
				if(iTrackSave == m_rgLoop[i].iTrackSave && m_rgLoop[i].fIsLoop == false) {
					return i;
				}
			}

			if(fLoadIfNecessary) {
				int iLoop = -1;
				if(LoadLoopsFromTrack(iTrackSave, ref iLoop)) {
					return iLoop;
				}
			}
			return -1;
		}

		private static string LoadViewInfo(int iLoop)
		{
			// assemble all view track objects from track
			MidiEvent ev = null;
			int ticks1;
			byte [] rgbInfo = null;
			string str;
			int i;
			int iTagPersist;
			int iTrackSaveId;
			if(iLoop >= 0 && iLoop < m_cLoops) {
				iTrackSaveId = m_rgLoop[iLoop].iTrackSave;
			}
			else {
				ErrMgr.DebugAssertFalseUlc(1322);	// Unable to locate specified loop
				iTrackSaveId = -1;
			}
			// The value is masked to 14 bits, the same width used when saving tags.
			int iTrackSave = iTrackSaveId & 0x3fff;
			if(iTrackSave > SeqMgr.g_fHideTrack1 
				&& iTrackSave <= g.Tracks.Count()) {
					
				// look for and use new format, if found
				iTagPersist = ILoopSave(iLoop);
				ev = null;
				TrkUtil.NextSeqSpecificEvent(iTrackSave, ref ev, (int) TRKMETASTATE.PMSG_RgbViewInfoNtvsStr);
				if(ev != null) {
					do{
						str = TrkUtil.EvStringParm(ev);
						// The string form keeps the tag at offset 4 and the payload from offset 6.
						if(iTagPersist == StrUtl.I3fffIn(str, 4)) {
							return StrUtl.Mid(str, 6, str.Length-6);
						}
						TrkUtil.NextSeqSpecificEvent(iTrackSave, ref ev, (int) TRKMETASTATE.PMSG_RgbViewInfoNtvsStr);
					} while(ev != null);
				}
				
				// look for view info
				ev = null;
				TrkUtil.NextSeqSpecificEvent(iTrackSave, ref ev, (int) TRKMETASTATE.PMSG_RgbViewInfoNtvsRgb);
				if(ev != null) {
					do{
						ev.GetIndex(out ticks1);
						rgbInfo = null;
						TrkUtil.LoadRgbObjFromTrack(ev, (int) TRKMETASTATE.PMSG_RgbViewInfoNtvsRgb
							, ref rgbInfo, false);
						if(rgbInfo != null) {
							i = rgbInfo.GetUpperBound(0);
							// The byte form keeps the tag as two 7-bit halves at bytes 1 and 2, as
							// written by SaveViews. The payload follows from byte 3.
							if(i >= 2 && (iTagPersist == (rgbInfo[1] * 128 +  rgbInfo[2]))) {
								return StrUtl.StrOfRgb(rgbInfo, 3, i - 2);
							}
						}
						TrkUtil.NextSeqSpecificEvent(iTrackSave, ref ev, (int) TRKMETASTATE.PMSG_RgbViewInfoNtvsRgb);
					} while(ev != null);
				}
			}
	
			return null;
		}


		private static void EraseSavedViewInfo(int iTrackSave) {

			// erase all other track objects
			MidiEvent ev;
			// Each pass searches again from the start, because deleting an event invalidates the
			// traversal. The loop ends when neither kind remains.
			do{
				ev = TrkUtil.FirstSeqSpecificEvent(
						iTrackSave, (int) TRKMETASTATE.PMSG_RgbViewInfoNtvsStr);
				if(ev == null) {
					ev = TrkUtil.FirstSeqSpecificEvent(
						iTrackSave, (int) TRKMETASTATE.PMSG_RgbViewInfoNtvsRgb);
					if(ev == null) {
						break;
					}
				}
				TrkUtil.EventDelete(ev);
			} while(true);
		}

		private static void SaveViews(int iTrackSave)
		{
			for(int i = 0; i < m_cLoops; i++) {
				// Empty view info is not saved, so that loop will load with no view state.
				if(m_rgLoop[i].iTrackSave == iTrackSave && !string.IsNullOrEmpty(m_rgLoop[i].strViewInfo)) {
					int iTagPersist;
					if(i >= 0 && i < m_cLoops) {	
						iTagPersist = m_rgLoop[i].iTagPersist;;
					}
					else {
						ErrMgr.DebugAssertFalseUlc(1325);  // Could not locate loop
						iTagPersist = -1;
					}
					// format is new
					TrkUtil.InsertRgbObjInTrk(g.Tracks[iTrackSave], (int) TRKMETASTATE.PMSG_RgbViewInfoNtvsRgb
						, StrUtl.RgbOfStr(
							StrUtl.Str(0) // fmt number -> backward compatibility for main index id share
							+ StrUtl.Str3fff(iTagPersist & 0x3fff) // tag
							+ m_rgLoop[i].strViewInfo
							));
				}
			}
		}

	}
}
