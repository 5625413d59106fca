using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Kybd
	{
		// Kind of a dragged note (first field of the drag text), as TrkCompose's note palette sends 1.
		public enum enum_szDD { StaffNote = 1 }
		static Font s_fontKeyName;
		// With note names on (reg bit 33), the key's name as the track's key spells it, at the foot
		// of a black key or just below the black keys on a white one.
		public static unsafe void ShowKeyName(System.Drawing.Graphics canvas, int iNote)
		{
			if (!RegUtilAs.TestRegBit(33) || iNote < m_iNoteKybdMin || iNote > m_iNoteKybdMax)
				return;
			int iKey = TrkUtil.ValidTrack(m_iTrack) ? TrkUtil.TrackKey(m_iTrack, 0) : 0;
			string sz = ChordUtil.NameOfNote1(iNote, iKey, null, ChordUtil.NAMEFLAG_English);
			if (s_fontKeyName == null)
				s_fontKeyName = new Font(FontFamily.GenericSansSerif, 6f);
			RectangleF rc;
			Brush br;
			if (ChordUtil.IsBlackKey(iNote)) {
				rc = new RectangleF(m_xBk[iNote + 1] - m_widthBlackKey - m_xOffset - 2, YBottomBlackKey() - 16, m_widthBlackKey + 4, 12);
				br = Brushes.White;
			} else {
				rc = new RectangleF(m_xWk[iNote] - m_xOffset, YBottomBlackKey() + 1, m_xWk[iNote + 1] - m_xWk[iNote], 12);
				br = Brushes.Black;
			}
			using (StringFormat sf = new StringFormat()) {
				sf.Alignment = StringAlignment.Center;
				canvas.DrawString(sz, s_fontKeyName, br, rc, sf);
			}
		}
	}
}
