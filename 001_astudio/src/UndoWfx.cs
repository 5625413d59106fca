/*
 * Undo record for one automation parameter, identified by m_iTrack, m_iEffp and m_iParam.
 * CaptureBeforeEdit stores the parameter's compressed data, if any. Dispatch writes that data back
 * or resets the parameter to its default constant. NewRedoAction captures the current state the
 * same way for redo.
 */
using System;
using System.Windows.Forms;
using AsNative;
using AsBase;
using addUtil;

namespace astudio
{
#pragma warning disable 414 // unreferenced private field

internal partial class UndoWfx : UndoAction
{
	int[] m_rglAutomationStream;
	int m_iTrack; // track index
	int m_iEffp;
	int m_iParam;

	public override void Dispatch ()
	{
		// The stream is null when no data existed at capture time or when the track was removed;
		// the parameter then returns to its default value.
		if (m_rglAutomationStream != null)
		{
			AddinMgr.g_handlerPmix.WriteCompressedWfxData (m_iTrack,
					m_iEffp, m_iParam, 0, m_rglAutomationStream);
		}
		else
		{
			AddinMgr.g_handlerPmix.SetToConstant (m_iTrack,
					m_iEffp, m_iParam,
					AutomationUtil.GetDefaultWfxValue (m_iTrack, m_iEffp,
					m_iParam));
		}

		g.Core.FileContentChanged ();

		if (Autom.Active () != null)
			Autom.Active ().CopyDataFromTrack ();
	} // Dispatch

	public override void NotifyTrackIndexChange (int flags, int iTrack, int iTrackNew)
	{
		TrkUtil.TrackIndexUpdate (flags, iTrack, iTrackNew, ref m_iTrack);
		// A value of -1 marks the track as gone, so its captured data is dropped.
		if (m_iTrack == -1)
			m_rglAutomationStream = null;
	} // NotifyTrackIndexChange


	public override UndoAction NewRedoAction ()
	{
		UndoWfx undoWfx = new UndoWfx (m_strUndoTip);
		undoWfx.CaptureBeforeEdit (m_iTrack, m_iEffp, m_iParam);
		return undoWfx;
	} // NewRedoAction

	public bool CaptureBeforeEdit (int iTrack, int iEffp, int iParam
		)
	{
		// Tracks are numbered from 1; outside that range nothing is captured and the method
		// returns false.
		if (iTrack >= 1 && iTrack <= ((ITracks) g.Tracks).Count ())
		{
			m_iTrack = iTrack;
			m_iEffp = iEffp;
			m_iParam = iParam;
			if (AddinMgr.g_handlerPmix.DoesWfxDataExist
					(iTrack, iEffp, iParam))
			{
				m_rglAutomationStream = AddinMgr.g_handlerPmix.
						ReadCompressedWfxData (iTrack, iEffp, iParam);
			}
			return true;
		}
		return false;
	} // CaptureBeforeEdit
} // class UndoWfx

} // namespace astudio
