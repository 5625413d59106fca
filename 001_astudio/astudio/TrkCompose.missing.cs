using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class TrkCompose
	{
		// the key signature from the start of the measure at the song position on
		public unsafe void CmdKeySig_Click(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(CmdKeySig);
			if (m_trk == null || m_pformTrkStaff == null)
				return;
			int ticksMeasureStart = TrkUtil.TrackMeasureStart1(m_trk, PosMgr.GetPosTicks());
			int iKeyOld = TrkUtil.TrackKey1(m_trk, ticksMeasureStart);
			int iKey = iKeyOld;
			ChordUtil.ShowKeySigDialog(&iKey, CmdKeySig.PointToScreen(new Point(0, CmdKeySig.Height)), 0);
			if (iKey != iKeyOld)
			{
				m_pformTrkStaff.UpdateKey(iKey, ticksMeasureStart);
				g.Core.FileContentChanged();
			}
			UpdateControls();
		}

		// the time signature from the start of the measure at the song position on
		public void ComboTimeSig_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(ComboTimeSig);
			if (m_fIgnoreEvents || m_trk == null)
				return;
			int ticksMeasureStart = TrkUtil.TrackMeasureStart1(m_trk, PosMgr.GetPosTicks());
			SeqMgr.SetTimeSigCombo(m_trk, ticksMeasureStart, ComboTimeSig);
			PageMgr.InvalidateWinIfVisible1(m_pformTrkStaff);
			UpdateControls();
		}
		public void HandleNoteOffWithPitchBend(int p0, ref int p1) { throw new NotImplementedException(); }
		public static void InsertDecoration(AsBase.MenuBarId p0, int p1) { throw new NotImplementedException(); }
		public void InsertNoteOrChord(int p0, int p1, int p2) { throw new NotImplementedException(); }
		// the volume typed for the next note inserted; text that is no volume puts the old one back
		public void TextVol_LostFocus(object sender, System.EventArgs e)
		{
			int iVol;
			if (m_fIgnoreEvents)
				return;
			if (int.TryParse(TextVol.Text.Trim(), out iVol))
				SetNoteVolume(PageMgr.Vol127OfVolUser(Math.Max(SliderVolume.Minimum, Math.Min(SliderVolume.Maximum, iVol))));
			else
				SetNoteVolume(m_iVolNote127);
		}
	}
}
