using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewStaff
	{
		public int DecorDraw(AsNative.MidiEvent p0, int p1) { throw new NotImplementedException(); }
		public void DispatchEdit(System.Windows.Forms.ToolStripItem p0) { throw new NotImplementedException(); }
		public void DoNoteAttrMenu(int p0, int p1) { throw new NotImplementedException(); }
		public void IterateOverRange(int p0, int p1, int p2, int p3, int p4, bool p5) { throw new NotImplementedException(); }
		public void ShowNoteProperties(int p0) { throw new NotImplementedException(); }
		// the staff lines (both staves with two clefs) across the view, then the clef and the signatures
		public void StaffDraw()
		{
			float yv2 = (m_cClefs == 2 ? m_yv3StaffAdj : m_yv1StaffAdj) + 32f;
			if (!m_fToHidden)
			{
				StaffLines(0f, m_yv1StaffAdj, m_xvWidth, yv2);
			}
			DrawStaffStyle();
			DrawSignatures();
		}
		public void UpdateChangedNoteProps(astudio.NoteProps p0, int p1) { throw new NotImplementedException(); }
		// the time signature at m_xvTimeSig when it differs from the one last drawn: the common-time
		// glyph, or the numerator over the denominator on each staff
		public void DrawTimeSig()
		{
			if (m_tsNumerator == 0 || (m_tsNumerator == m_tsNumeratorLastDrawn && m_tsDenominator == m_tsDenominatorLastDrawn
				&& m_fCommonOrCutTime == m_fCommonOrCutTimeLastDrawn))
			{
				return;
			}
			float xv = m_xvTimeSig + m_pixelsAfterSig;
			float width;
			if (m_fCommonOrCutTime)
			{
				MyImageDrawZoomed(IMGF.n1Common, XJustify(xv), m_yv1StaffAdj + 7f, 1f);
				if (m_cClefs == 2)
				{
					MyImageDrawZoomed(IMGF.n1Common, XJustify(xv), m_yv3StaffAdj + 7f, 1f);
				}
				width = ImgUtil.ImageWidth(IMGF.n1Common);
			}
			else
			{
				width = Math.Max(TimeSigNumDraw(m_tsNumerator, xv, 0f), TimeSigNumDraw(m_tsDenominator, xv, 16f));
			}
			m_tsNumeratorLastDrawn = m_tsNumerator;
			m_tsDenominatorLastDrawn = m_tsDenominator;
			m_fCommonOrCutTimeLastDrawn = m_fCommonOrCutTime;
			m_Treb.xvNoteNext = xv + width;
			m_Bass.xvNoteNext = xv + width;
		}

		// one number of the time signature, yvOffset below each staff's top line; there are glyphs for
		// 1 to 9 and 12 (after 9). Returns its width.
		float TimeSigNumDraw(int num, float xv, float yvOffset)
		{
			string strNum = num.ToString();
			float xvDigit = xv;
			for (int ich = 0; ich < strNum.Length; ich++)
			{
				int img = (num == 12) ? m_imgFontNum1 + 9 : m_imgFontNum1 + (strNum[ich] - '1');
				if (strNum[ich] != '0')
				{
					MyImageDrawZoomed(img, XJustify(xvDigit), m_yv1StaffAdj + yvOffset, 1f);
					if (m_cClefs == 2)
					{
						MyImageDrawZoomed(img, XJustify(xvDigit), m_yv3StaffAdj + yvOffset, 1f);
					}
					xvDigit += ImgUtil.ImageWidth(img);
				}
				if (num == 12)
				{
					break;
				}
			}
			return xvDigit - xv;
		}
	}
}
