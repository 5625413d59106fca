/*
 * Draws staff graphics in view units, mapped to pixels by m_zoomX/m_zoomY and offset by m_rcView.
 * It handles arcs between two notes, arpeggio lines built from a repeated image, widened lines and
 * note images. Arpeggios take three steps on a shared ChordState: scan the chord's notes, reserve
 * horizontal space, then draw. MyImageDrawZoomed either records each image in m_rgImgSave while
 * m_cImgSave is non-negative or draws it at once. MyImageDraw1 opens a temporary canvas when none
 * exists and releases it afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsNative;
using AsBase;
using asUiCtrls;

namespace astudio
{
	public partial class ViewStaff : IAddins.IViewStaffPrint
    {
		#region Arcs
		/// <summary>
		/// Draws an arc between notes inaLeft and inaRight, which are indices into m_rgNoteAttr. A
		/// negative index leaves that end open: at x 30 on the left or m_xvWidth on the right.
		/// dirArc 0 takes the side from the note, 1 forces the arc above, and any other value puts
		/// it below.
		/// </summary>
		private void ArcWide(int inaLeft, int inaRight, int dirArc)
		{
			if ((Module1.rpm & 1u) == 0u)
			{
				Module1.rpm = Module1.rpm | 1u;
				Module1.rpl = 9;
			}
			if (inaLeft >= 0 || inaRight >= 0)
			{
				float xjLeft;
				float xjRight;
				float yjLeft = 0;
				float yjRight;
				int flags;
				int inaNlen = -1;
				bool fFlip;

				flags = 0;
				// Flags passed to ArcWide1: bit 2 marks an open left end, bit 1 an open right end,
				// and bit 4 an arc drawn above.
				if (inaLeft < 0)
				{
					xjLeft = (float)(30.0);
					flags = 2; //LineArcWide.ELineWide.LEFT_INFINTIE;
				}
				else
				{
					inaNlen = inaLeft;
					xjLeft = (float)(this.m_rgNoteAttr[inaLeft].xvNotehead);
					yjLeft = (float)((double)this.m_rgNoteAttr[inaLeft].yvNotehead + 9.0);
					// Keeps the left end from starting left of m_xvJustifyLeft.
					if (xjLeft < this.m_xvJustifyLeft)
					{
						xjLeft = this.m_xvJustifyLeft;
					}
				}
				if (inaRight < 0)
				{
					xjRight = (float)(this.m_xvWidth);
					flags |= 1; //LineArcWide.ELineWide.INFINITE;
				}
				else
				{
					// inaNlen chooses the note that decides the arc's side. It is the left note,
					// unless the right note has nlen > 0 or there is no left note.
					if (inaNlen != -1)
					{
						if (this.m_rgNoteAttr[inaRight].nlen > 0)
						{
							inaNlen = inaRight;
						}
					}
					else
					{
						inaNlen = inaRight;
					}
					xjRight = (float)(this.m_rgNoteAttr[inaRight].xvNotehead);
					yjLeft = (float)((double)this.m_rgNoteAttr[inaRight].yvNotehead + 9.0);
				}
				// yjRight lies 7 units above yjLeft (−9 + 2). A notehead at y 40 gives yjLeft 49
				// and yjRight 42.
				yjRight = yjLeft - (float)(9.0) + (float)(2.0);
				// With an open left end, if x 30 falls right of the right note, the arc starts 10
				// units before that note so it keeps some length.
				if ((flags & 2) != 0 && xjLeft > xjRight)
				{
					xjLeft = xjRight - (float)(10.0);
				}
				// Attached ends are inset: 2 units right of the left notehead and 3 units left of
				// the right one.
				if (inaLeft >= 0)
				{
					xjLeft += (float)(2.0);
				}
				if (inaRight >= 0)
				{
					xjRight -= (float)(3.0);
				}
				if (dirArc == 0)
				{
					// When nlen is nonzero, the arc flips if bit 8 of flagsAttr is clear.
					// Otherwise IsStemDown on the note's shifted staff position decides.
					if (this.m_rgNoteAttr[inaNlen].nlen != 0)
					{
						fFlip = (((~this.m_rgNoteAttr[inaNlen].flagsAttr) & 8) >> 3) != 0;
					}
					else
					{
						fFlip = IsStemDown(this.m_rgNoteAttr[inaNlen].iStaffOShifted);
					}
				}
				else
				{
					fFlip = (dirArc == 1);
				}
				if (fFlip)
				{
					// Arcs drawn above are raised 12 units at both ends.
					flags |= 4; //ELineWide.Above
					yjLeft = yjLeft - (float)(12.0);
					yjRight = yjRight - (float)(12.0);
				}

				ArcWide1(xjLeft, yjRight, xjRight, yjLeft, flags, 0);
			}
		}
		#endregion Arcs

		#region Arpeggio
		/// <summary>
		/// Step one of an arpeggio. Scans notes ina1st..inaLast for flagsEv bit 512, storing the
		/// first hit as inaArpegBottom and the last as inaArpegTop. It resets xvArpeg to −1 so step
		/// two can assign it.
		/// </summary>
		private void DrawArpegChord1(ref ChordState cs)
		{
			int ina;

			cs.xvArpeg = -1;
			cs.inaArpegBottom = -1;

			ina = cs.ina1st;
			if (ina <= cs.inaLast)
			{
				do
				{
					if ((((this.m_rgNoteAttr[ina].flagsEv) & 512) != 0))
					{
						if (cs.inaArpegBottom == -1)
						{
							cs.inaArpegBottom = ina;
						}
						cs.inaArpegTop = ina;
					}
					ina = ina + 1;
				} while (ina <= cs.inaLast);
			}
		}
		/// <summary>
		/// Step two. Runs only when two different notes are flagged. It takes the next free x from
		/// XVNoteNextStaff and moves both treble and bass next-note x 16 units right, so later
		/// noteheads sit after the arpeggio.
		/// </summary>
		private void DrawArpegChord2(ref ChordState cs)
		{
			float xv;
			float xvMax;
			int ina;
			ChordState csLocal = cs;

			if (csLocal.xvArpeg == -1)
			{
				ina = csLocal.inaArpegBottom;
				// A single flagged note gives bottom == top, so no arpeggio is drawn.
				if (ina != -1 && ina != csLocal.inaArpegTop)
				{
					xv = XVNoteNextStaff();
					cs.xvArpeg = xv;
					xvMax = xv + (float)(16.0);
					this.m_Treb.xvNoteNext = xvMax;
					this.m_Bass.xvNoteNext = xvMax;
				}
			}
		}
		/// <summary>
		/// Step three. Draws from 8 above the top notehead to 8 below the bottom one, one image per
		/// 8 units. Noteheads at 20 and 52 give 12..60, which is 6 images. It then resets xvArpeg
		/// so the chord is not drawn twice.
		/// </summary>
		private void DrawArpegChord3(ref ChordState cs)
		{
			float yvTop;
			float yvBottom;
			ChordState csLocal = cs;

			if (csLocal.xvArpeg != -1)
			{
				yvTop = (float)((double)this.m_rgNoteAttr[csLocal.inaArpegTop].yvNotehead - 8.0);
				yvBottom = (float)((double)this.m_rgNoteAttr[csLocal.inaArpegBottom].yvNotehead + 8.0);
				DrawArpegio(csLocal.xvArpeg, yvTop, (int)((int)((yvBottom - yvTop)) / 8));
				cs.xvArpeg = -1;
			}
		}
		/// <summary>
		/// Stacks count copies of the arpeggio image 8 units apart, starting at yv. A count of 0 or
		/// less draws nothing.
		/// </summary>
		private void DrawArpegio(float xv, float yv, int count)
		{
			count = count - 1;
			if (count >= 0)
			{
				do
				{
					int img;
					img = IMGF.Arpeg;
					MyImageDrawZoomed(img, xv, yv, (float)1.0);
					yv = yv + (float)8.0;
					count = count - 1;
				} while (count >= 0);
			}
		}
		#endregion

		#region Line draw
		/// <summary>
		/// Draws a line between two view points with a width in view units. The low two flag bits
		/// mark vertical (2) or horizontal (1); bit 4 changes the pen in the 1:1 path, and bit 8
		/// flips the direction in which strokes are stacked.
		/// </summary>
		private void LineDrawWide(float xj1, float yv1, float xj2, float yv2, float width, int flags)
		{
			float x1;
			float x2;
			float y1;
			float y2;
			float widthPen;
			int l;
			int iL;
			int iR;
			int iWidth;
			Pen penTmp;
			// Fast path at one point per pixel and width 1: draws one line through UiDraw.DrawLine
			// at rounded pixel positions.
			if (this.m_pointsPerPixelX == 1.0f && width == 1.0f)
			{
				int iHV;
				int iNoHV;
				bool fNoSmoothing;
				iHV = flags & 3;
				// Smoothing is switched off only for lines flagged horizontal or vertical that
				// really are, with equal y or equal x. m_smoothingMode is restored afterwards.
				if (iHV == 2 && xj1 == xj2 || iHV == 1 && yv1 == yv2)
				{
					iNoHV = 1;
				}
				else
				{
					iNoHV = 0;
				}
				fNoSmoothing = (int)(((byte)iNoHV)) != 0;
				if (fNoSmoothing)
				{
					m_canvas.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				}
				// Bit 4 passes null to UiDraw.DrawLine in place of Pens.Black.
				if ((flags & 4) == 0)  //Above
				{
					penTmp = Pens.Black;
				}
				else
				{
					penTmp = null;
				}
				x1 = (float)((double)this.m_rcView.Left + m_zoomX * xj1);
				y1 = (float)((double)this.m_rcView.Top + m_zoomY * yv1);
				x2 = (float)((double)this.m_rcView.Left + m_zoomX * xj2);
				y2 = (float)((double)this.m_rcView.Top + m_zoomY * yv2);
				UiDraw.DrawLine(m_canvas, penTmp, (int)(Math.Round((double)x1)), (int)(Math.Round((double)y1)), (int)(Math.Round((double)x2)), (int)(Math.Round((double)y2)));
				if (fNoSmoothing)
				{
					m_canvas.SmoothingMode = m_smoothingMode;
				}
			}
			else
			{
				x1 = (float)((double)this.m_rcView.Left + m_zoomX * xj1);
				x2 = (float)((double)this.m_rcView.Left + m_zoomX * xj2);
				y1 = (float)((double)this.m_rcView.Top + m_zoomY * yv1);
				y2 = (float)((double)this.m_rcView.Top + m_zoomY * yv2);
				// A vertical line is drawn with one pen whose width is scaled by m_zoomX; the pen
				// is disposed after use.
				if ((flags & 3) == 2)
				{
					//Vertical line
					widthPen = (float)(m_zoomX * width);
					var pen = new Pen(Color.Black, widthPen);
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
					m_canvas.DrawLine(pen, x1, y1, x2, y2);
					if (pen != null) { pen.Dispose(); }
				}
				else
				{
					// Other lines are drawn as iWidth one-pixel strokes. With zoom 1.5 and width
					// 2, that is 3 strokes. Bit 2 shifts each stroke 1 pixel right, and bit 1
					// shifts it 1 pixel down, or up when bit 8 is set. With both bits set, the
					// extra strokes fill the diagonal gaps.
					iWidth = (int)(Math.Round((double)(m_zoomX * width)));
					if (0 < iWidth)
					{
						iR = flags & 1;
						iL = flags & 2;
						l = iWidth;
						do
						{
							m_canvas.DrawLine(Pens.Black, x1, y1, x2, y2);
							if (iL != 0)  //vertical?
							{
								if (iR != 0)
								{
									m_canvas.DrawLine(Pens.Black, x1, y1 + (float)(1.0), x2, y2 + (float)(1.0));
								}
								x1 = x1 + (float)(1.0);
								x2 = x2 + (float)(1.0);
							}
							if (iR != 0)
							{
								if (iL != 0)  //vertical?
								{
									m_canvas.DrawLine(Pens.Black, x1, y1, x2, y2);
								}
								if ((flags & 8) != 0)
								{
									y1 = y1 - (float)(1.0);
									y2 = y2 - (float)(1.0);
								}
								else
								{
									y1 = y1 + (float)(1.0);
									y2 = y2 + (float)(1.0);
								}
							}
							l = l - 1;
						} while ((uint)l > 0);
					}
				}
			}
		}
		#endregion Line draw

		#region MyImageDraw
		private void MyImageDraw(int img, float xj, float yv)
		{
			MyImageDrawZoomed(img, xj, yv, (float)1.0);
		}
		/// <summary>
		/// While m_cImgSave is non-negative, calls are only recorded in m_rgImgSave. A negative
		/// count means draw immediately.
		/// </summary>
		private void MyImageDrawZoomed(int img, float xj, float yv, float zoomImg)
		{
			if (m_cImgSave >= 0)
			{
				// When the buffer is full it grows to 20 beyond the count. Count 10 with
				// m_ubImgSave 10 gives m_ubImgSave 30 and an array of length 31.
				if ((m_cImgSave >= m_ubImgSave))
				{
					int i;
					i = (int)((m_cImgSave + 20));
					m_ubImgSave = i;
					Array.Resize(ref m_rgImgSave, i + 1);
				}
				IMG_SAVE[] rgImgSave;
				rgImgSave = m_rgImgSave;
				rgImgSave[m_cImgSave].xj = xj;
				rgImgSave[m_cImgSave].yv = yv;
				rgImgSave[m_cImgSave].img = (short)img;
				m_rgImgSave[m_cImgSave].zoomImg = zoomImg;
				m_cImgSave = m_cImgSave + 1;
			}
			else
			{
				float xjRight;
				// With m_fToHidden set, drawing is skipped but the right-margin check below still
				// runs.
				if (!this.m_fToHidden)
				{
					float yj;
					yj = (float)(this.m_rcView.Top + m_zoomY * yv);
					MyImageDraw1(img, (float)(this.m_rcView.Left + m_zoomX * xj), yj, zoomImg, false);
				}

				// The right edge uses the image's unscaled width plus xj, times m_zoomX; zoomImg
				// is not applied here.
				xjRight = (float)((double)this.m_rcView.Left + m_zoomX * (ImgUtil.ImageWidth(img) + xj));
				if (xjRight > this.m_rcView.Right)
				{
					this.m_fDrewBeyondRightMargin = true;
				}
			}
		}
		/// <summary>
		/// Draws an image at pixel position xz,yz. With fCaptureScreen it uses ImageDrawRestore and
		/// returns the ImgRestore; otherwise it returns null. It also returns null without drawing
		/// when there is no canvas and no m_pformTrkStaff.
		/// </summary>
		private ImgRestore MyImageDraw1(int iImg, float xz, float yz, float zoomImg, bool fCaptureScreen)
		{
			bool fLock = false;
			ImgRestore imgres = null;
			// When no canvas is open, one is created by MyCreateGraphics and disposed at the end,
			// so m_canvas is null again on return.
			fLock = (int)(((byte)((this.m_canvas == null) ? 1 : 0))) != 0;
			if (fLock)
			{
				if (this.m_pformTrkStaff == null)
				{
					return ((ImgRestore)null);
				}
				MyCreateGraphics();
			}
			if ((fCaptureScreen))
			{
				imgres = ImgUtil.ImageDrawRestore(this.m_canvas, iImg, (int)(Math.Round((double)xz)), (int)(Math.Round((double)yz)), this.m_zoomX, this.m_pformTrkStaff);
			}
			else
			{
				ImgUtil.ImageDraw(this.m_canvas, iImg, (int)(Math.Round((double)xz)), (int)(Math.Round((double)yz)), this.m_zoomX * zoomImg);
			}
			if (fLock)
			{
				PageMgr.Dispose(this.m_canvas);
				this.m_canvas = null;
			}
			return (imgres);
		}
		#endregion MyImageDraw
	}
}
