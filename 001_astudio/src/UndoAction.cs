/*
 * Records snapshots of the raw bytes of a track or a loop, so that an edit can be undone by
 * writing the bytes back. Each action links to the one before it through m_actionPrev, forming a
 * chain. NewRedoAction builds a fresh action of the same kind that holds the current content, so
 * it must be called before Dispatch overwrites that content. After restoring bytes, Dispatch
 * invalidates the affected views and the wave mix and marks the file changed. UndoTrack also
 * follows track renumbering through NotifyTrackIndexChange and restores the staff selection
 * captured with the snapshot.
 */
namespace astudio
{
	using System;
	using System.Windows.Forms;
	using AsBase;
	using AsNative;

	//
	// undo actions
	//
	public abstract class UndoAction
	{
		public bool m_fEndOfBlockUndo;
		public UndoAction m_actionPrev;
		public string m_strUndoTip;

		//ÊÊ=======================================================================================
		//  UndoAction::Dispatch
		//
		public abstract void Dispatch();

		//ÊÊ=======================================================================================
		//  UndoAction::NotifyTrackIndexChange
		//
		public abstract void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew);

		//ÊÊ=======================================================================================
		//  UndoAction::NewRedoAction
		//
		public abstract UndoAction NewRedoAction();

		//ÊÊ=======================================================================================
		//  UndoAction::SetPreviousAction
		//
		public void SetPreviousAction(UndoAction action)
		{
			m_actionPrev = action;
		}

		//ÊÊ=======================================================================================
		//  UndoAction::PreviousAction
		//
		public UndoAction PreviousAction()
		{
			return m_actionPrev;
		}
	}


	//
	// addins change loops instead of tracks
	//
	partial class UndoLoop : UndoAction
	{
		/// <summary>
		/// Copy of the loop track's bytes; it stays null when the track had no bytes at capture.
		/// </summary>
		byte[] m_rgbTrack;
		int m_iLoop;


		//ÊÊ=======================================================================================
		//  UndoLoop::Dispatch
		//
		public override void Dispatch()
		{
			// A null snapshot gives 0, so the track is emptied by setting ByteCount to 0 and no
			// bytes are written.
			int cb = (m_rgbTrack != null) ? m_rgbTrack.GetUpperBound(0) + 1 : 0;
			ITrack trk = LoopMgr.TrackOfLoop(m_iLoop);

			// If the loop no longer has a track, nothing is restored or invalidated.
			if (trk != null)
			{
				// The byte count is set before PutBytes1 copies the snapshot in at offset 0.
				trk.ByteCount = cb;
				
				if (cb > 0)
				{
					IntPtr pv = InteropUtil.HandleOfRgb(m_rgbTrack, cb);
					ErrMgr.MsgIfHresult(trk.PutBytes1((int)pv, 0, 0, cb));
					InteropUtil.FreeHandleOfRgb(pv);
				}

				// The wave mix is invalidated only when samples exist.
				if (SampleMgr.SampleCount() > 0)
					Wvm.InvalidateWaveMix();
				LoopMgr.InvalidateLoop(m_iLoop, false);
				g.Core.FileContentChanged();
			}
		}


		//ÊÊ=======================================================================================
		//  UndoLoop::NotifyTrackIndexChange
		//
		public override void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
		{
		}


		//ÊÊ=======================================================================================
		//  UndoLoop::NewRedoAction
		//
		public override UndoAction NewRedoAction()
		{
			// The redo snapshot holds the loop's current content under the same tip; it is null if
			// the loop has no track.
			UndoLoop actionUndo = new UndoLoop(m_strUndoTip);

			if (!actionUndo.CaptureLoopBeforeEdit(m_iLoop))
			{
				actionUndo = null;
			}
			return actionUndo;
		}


		//ÊÊ=======================================================================================
		//  UndoLoop::CaptureLoopBeforeEdit
		//
		public bool CaptureLoopBeforeEdit(int iLoop)
		{
			int cb;
			IntPtr pv;

			// m_iLoop is kept even when false is returned.
			m_iLoop = iLoop;
			ITrack trk = LoopMgr.TrackOfLoop(iLoop);
			if (trk == null)
				return false;

			if (0 < (cb = trk.ByteCount))
			{
				// GetBytes overwrites cb with the count it reports, and that count sizes the
				// copied array.
				pv = (IntPtr)trk.GetBytes(0, cb, out cb);
				m_rgbTrack = InteropUtil.RgbOfHandle(pv, cb);
			}
			return true;
		}
	}


	//
	// undo track record
	//
	partial class UndoTrack : UndoAction
	{
		byte[] m_rgbTrack;						// external format track data
		int[] m_rglSelState;					// staff select state for neumes/notes
		/// <summary>
		/// Valid values run 1..Count, matching the range checks in Dispatch and
		/// CaptureTrackBeforeEdit.
		/// </summary>
		int m_iTrack;							// the track number
		bool m_fTrkStaffVisible;				// staff edit form visible


		//ÊÊ=======================================================================================
		//  UndoTrack::Dispatch
		//
		public override void Dispatch()
		{
			int cb = (m_rgbTrack != null) ? m_rgbTrack.GetUpperBound(0) + 1 : 0;
			IntPtr pv;

			// An index outside 1..Count, including -1 after the track was removed, skips the byte
			// restore, but the refresh steps below still run.
			if (m_iTrack >= 1 && m_iTrack <= ((ITracks)g.Tracks).Count())
			{
				((ITrack)((ITracks)g.Tracks)[m_iTrack]).ByteCount = cb;
				
				if (cb > 0) 
				{
					pv = InteropUtil.HandleOfRgb(m_rgbTrack, cb);
					ErrMgr.MsgIfHresult(((ITrack)((ITracks)g.Tracks)[m_iTrack]).PutBytes1((int)pv, 0, 0, cb));
					InteropUtil.FreeHandleOfRgb(pv);
				}
			}

			// The selection is restored only if the staff edit form was visible when the snapshot
			// was taken and a staff view is active now.
			if (m_fTrkStaffVisible && TrkStaff.Active() != null)
				TrkStaff.Active().RestoreSelectionState(m_rglSelState);

			if (TrkRoll.Active() != null)
				TrkRoll.Active().Refresh();

			int iTrkKind = TrkUtil.TrackKind(m_iTrack);
			// Kind 2 always invalidates the wave mix; kind 1 does so only when samples exist.
			if (iTrkKind == 2)
				Wvm.InvalidateWaveMix();
			else if (iTrkKind == 1 && SampleMgr.SampleCount() > 0)
				Wvm.InvalidateWaveMix();
			g.Core.FileContentChanged();

			// Restoring track 1 also updates the song flags and the position.
			if (m_iTrack == 1)
			{
					SeqMgr.UpdateSongFlags(true);
					PosMgr.UpdatePosition(false);
			}
		}


		//ÊÊ=======================================================================================
		//  UndoTrack::NotifyTrackIndexChange
		//
		public override void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
		{
			// TrkUtil.TrackIndexUpdate rewrites m_iTrack in place; a result of -1 drops the
			// snapshot.
			TrkUtil.TrackIndexUpdate(flags, iTrack, iTrackNew, ref m_iTrack);
			if (m_iTrack == -1)
				m_rgbTrack = null;
		}


		//ÊÊ=======================================================================================
		//  UndoTrack::NewRedoAction
		//
		public override UndoAction NewRedoAction()
		{
			// The redo action captures the track's current content, so it must be created before
			// Dispatch runs.
			UndoTrack actionUndo = new UndoTrack(m_strUndoTip);
			actionUndo.CaptureTrackBeforeEdit(m_iTrack);
			return actionUndo;
		}


		//ÊÊ=======================================================================================
		//  UndoTrack::CaptureTrackBeforeEdit
		//
		public void CaptureTrackBeforeEdit(int iTrack)
		{
			int cb;
			int cbRead;
			IntPtr pv;
			bool f;

			// An out-of-range index returns without touching m_iTrack or the snapshot.
			if (iTrack < 1 || iTrack > ((ITracks)g.Tracks).Count())
				return;

			m_iTrack = iTrack;

			if (0 != (cb = ((ITrack)((ITracks)g.Tracks)[iTrack]).ByteCount))
			{
				pv = (IntPtr)((ITrack)((ITracks)g.Tracks)[iTrack]).GetBytes(0, cb, out cbRead);
				m_rgbTrack = InteropUtil.RgbOfHandle(pv, cb);
			}
			else
			{
				// An empty track still leaves a non-null snapshot.
				if (m_rgbTrack == null)
					m_rgbTrack = new byte[0];
				else
					Array.Clear(m_rgbTrack, 1, 0);
			}

			// The visibility is stored so that Dispatch restores the selection only for a snapshot
			// taken while the staff form was open.
			f = TrkStaff.IsEditFormVisible();
			m_fTrkStaffVisible = f;
			if (f && TrkStaff.Active() != null)
				TrkStaff.Active().CaptureSelectionState(m_rglSelState);
		}
	}
}
