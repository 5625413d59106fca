using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class LoopMgr
	{
		// Moves the events of iLoop in [ticksStart, ticksEnd) into a new loop named strName and puts a
		// loop-back to it at ticksStart (repeat, msec between starts: the DlgLoopRefProps values).
		// Returns the new loop, or -1.
		public static int DoEditReplaceWithLoop(int iLoop, int ticksStart, int ticksEnd, int repeat, int msecBetweenStarts, string strName)
		{
			int iTrackSave = ITrackSaveOfLoop(iLoop);
			if(iTrackSave == -1) {
				return -1;
			}
			int iLoopNew = CreateNewLoop(iTrackSave, true, NULL_TagPersist, false, true, true);
			if(iLoopNew == -1) {
				return -1;
			}
			ITrack trkSrc = null, trkLoop = null;
			MidiSequence seqDummy = null;
			GetTrkSeq(iLoop, ref seqDummy, ref trkSrc);	// the main may have just got its loop track
			GetTrkSeq(iLoopNew, ref seqDummy, ref trkLoop);
			TrkUtil.SetTrackAttr1(trkLoop, 0, strName);

			// move all but tempo/meta events
			int cMoved = 0;
			TrkUtil.MergeTrack1(trkSrc, trkLoop, ticksStart, ticksEnd, 0, 0, 127, 0,
				TrkUtil.MERGETRACK_CopyAll & ~TrkUtil.MT_Meta | TrkUtil.MT_Move, ref cMoved);
			if(ticksEnd != int.MaxValue) {
				TrkUtil.SetEndOfRest1(trkLoop, ticksEnd - ticksStart, true);
			}
			TrkUtil.InsertMetaEvent1(trkSrc, ticksStart, (int) MetaKind.META_TrackerKind,
				TrkUtil.SeqSpecific((int) TRKMETASTATE.PMSG_TrackLoop)
				+ StrUtl.Str3fff(ILoopSave(iLoopNew))
				+ StrUtl.Str3fff(repeat)
				+ StrUtl.StrOfLong(msecBetweenStarts));
			InvalidateLoop(iLoop, false);
			if(TrkRoll.Active() != null) {
				TrkRoll.Active().LoopIndexChange(iLoop, iLoop);
				TrkRoll.Active().InvalidateAllViews(true);
			}
			return iLoopNew;
		}

		// Loads the loops saved in the track (PMSG_TrackLoopBack objects, see LoopsRenderToTracks) and
		// gives the track its main entry; iLoop gets the main entry. False for no such track.
		public static unsafe bool LoadLoopsFromTrack(int iTrackSave, ref int iLoop)
		{
			iLoop = -1;
			if(iTrackSave <= SeqMgr.g_fHideTrack1 || iTrackSave > g.Tracks.Count()) {
				return false;
			}
			MidiEvent ev = null;
			TrkUtil.NextSeqSpecificEvent(iTrackSave, ref ev, (int) TRKMETASTATE.PMSG_TrackLoopBack);
			while(ev != null) {
				byte [] rgb = null;
				int cbHeader, cb, iTagPersist;
				string strLoopName;
				bool fIsLoop;
				TrkUtil.LoadRgbObjFromTrack(ev, (int) TRKMETASTATE.PMSG_TrackLoopBack, ref rgb, false);
				if(rgb != null && DecodeLoopInfo(rgb, &cbHeader, &cb, &strLoopName, &fIsLoop, &iTagPersist)
				  && ILoopLoadITrackSave(iTrackSave, iTagPersist) == -1) {
					int iLoopNew = CreateNewLoop(iTrackSave, fIsLoop, iTagPersist, false, true, false);
					if(iLoopNew != -1) {
						LoadLoopFromRgb(iLoopNew, rgb, cb, cbHeader, fIsLoop, strLoopName);
					}
				}
				TrkUtil.NextSeqSpecificEvent(iTrackSave, ref ev, (int) TRKMETASTATE.PMSG_TrackLoopBack);
			}
			iLoop = ILoopMain1(iTrackSave, false);
			if(iLoop == -1) {
				// no loops saved: the main entry shows the track itself
				iLoop = CreateNewLoop(iTrackSave, false, NULL_TagPersist, false, false, false);
			}
			return iLoop != -1;
		}
		// A loop's view zoom; the most is the roll's largest rhythm zoom (TrkRoll.PIXELS_RHYTHM_ZOOM_MAX).
		public enum zoomLevel { zoom_Max = 16 }
	}
}
