using System;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
{
	partial class DlgRampProps
	{
		private void GraphPict_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A drag draws; the value under the mouse is shown until it leaves the graph for the form.
			if (this.m_graphCtrl.Mouse(1, e)) {
				this.m_fModifiedData = true;
			}
			CurValue.Text = System.Convert.ToString(this.m_graphCtrl.GetDisplayValue(e.Y));
			CurValue.Visible = true;
		}

		/// <summary>
		/// Shows the MIDI effects of one note: a graph of the chosen controller over the note's
		/// time (ticksStart to ticksEnd), and for pitch bend the bend range of the track.
		/// </summary>
		public unsafe void ShowDlg(AsNative.ITrack trkEvents, int iTrack, int iKey, int iNote, int ticksStart, int ticksEnd)
		{
			bool fDefaulted;
			m_trkEvents = trkEvents;
			m_iTrack = iTrack;
			m_iKey = iKey;
			m_iNote = iNote;
			m_ticksEnd = ticksEnd;
			m_fCancel = false;
			m_fModifiedData = false;
			m_graphCtrl = new GraphCtrl();
			m_cPixelsXGraph = AsBase.UiCtrl.ClientWidth(GraphPict);

			// Controls are set with events ignored; CheckCtrls then fills the graph once.
			m_fIgnoreEvents = true;
			m_lPitchSensitivity = CtrlUtl.GetTrackRPN1(trkEvents, 128, false, &fDefaulted);
			TextRange.Text = System.Convert.ToString(m_lPitchSensitivity >> 7);
			// CheckCtrls divides by 33 minus the zoom, so the zoom runs 0..32; 32 shows the whole bend.
			ScrollZoom.Maximum = 32;
			ScrollZoom.Value = 32;
			AsBase.UiCtrl.SetCheckBox(CheckZeroPitchBend, !m_fDontRezeroPitchBend);
			AsBase.UiCtrl.SetCheckBox(CheckFullList, RegUtilAs.TestRegBit(109));
			FillCtrlList(RegUtilAs.GetRegSettingLong(CtrlUtl.SZ_RCD, -3));
			m_fIgnoreEvents = false;
			CheckCtrls();

			MDI.CenterWindowInMDI(this);
			ShowDialog();
		}
	}
}
