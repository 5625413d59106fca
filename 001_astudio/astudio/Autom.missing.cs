/*
 * Edits which sound control an automation row drives. The handler reads the row's track or loop,
 * effect, parameter and MIDI automation setting, and lets the user change them in a dialog. It
 * then writes the result back to the row view, reports the change, stores the MIDI automation
 * choice and redraws the rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Autom
	{
		// The row's button: choose the sound control the row edits (DlgSelControl, which nothing
		// else opens); "<All Tracks>" writes that control to every track.
		public void CtrlBtn_Click(object sender, System.EventArgs e)
		{
			int iCtrl = (int) ((Control) sender).Tag;
			ViewAutom view = m_rgCtrl[iCtrl];
			if (view == null)
				return;
			int iTrackOrLoop = view.GetTrackOrLoop();
			int iTrack = view.FWriteToAllTracks() ? GLOBALS.TRACKALL : view.GetTrackSave();
			int iEffp = view.GetEffp(), iParam = view.GetParam();
			// With mixer automation each row keeps its own saved entry; otherwise the entry is
			// shared by track kind, at index track kind + 8.
			int iCtrlSave = m_fMixerAutomation ? iCtrl : TrkUtil.TrackKind(view.GetTrackSave()) + 8;
			int iMidiAutomation = m_rgCtrlSave[iCtrlSave].iMidiAutomation;
			DlgSelControl dlg = new DlgSelControl();
			MDI.SetTopLeftWithinMDI(dlg, (Control) sender);
			// A row showing a loop (a value below -1) passes that loop's index to the dialog;
			// otherwise -1.
			dlg.ShowDlg(ref iTrack, iTrackOrLoop < -1 ? LoopMgr.ILoopOfITrackOrLoop(iTrackOrLoop) : -1, ref iEffp, ref iParam, ref iMidiAutomation);
			bool fAllTracks = (iTrack == GLOBALS.TRACKALL);
			// Picking a track other than the saved one retargets the row; picking All Tracks keeps
			// the row's own track or loop.
			if (!fAllTracks && iTrack != view.GetTrackSave())
				iTrackOrLoop = iTrack;
			view.SetTrackOrLoop(iTrackOrLoop, iEffp, iParam, iMidiAutomation, fAllTracks);
			NotifyCtrlChange(iCtrl, view.GetTrackSave(), iEffp, iParam);
			m_rgCtrlSave[iCtrlSave].iMidiAutomation = iMidiAutomation;
			RefreshCtrls(true);
		}
		public static int iCtrlIdxCrossProduct { get; set; }
	}
}
