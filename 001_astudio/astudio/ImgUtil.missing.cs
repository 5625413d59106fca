using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ImgUtil
	{
		/// <summary>
		/// Draws image or glyph iImg with its offset at (x, y), scaled by scaleFont. With a form, what lay
		/// under it is captured first and returned, so the caller can put it back; without one, null.
		/// </summary>
		public static astudio.ImgRestore ImageDrawRestore(System.Drawing.Graphics canvas, int iImg, int x, int y, float scaleFont, IAddins.IAsEditForm pform)
		{
			ImgRestore imgres = null;
			ImageType img;
			Rectangle rcDest;

			if (iImg < 0 || canvas == null)
			{
				return null;
			}
			img = m_rgImg[iImg];
			rcDest = new Rectangle(x + (int)(img.xOffset * scaleFont), y + (int)(img.yOffset * scaleFont), (int)Math.Ceiling(img.width * scaleFont), (int)Math.Ceiling(img.height * scaleFont));
			if (rcDest.Width <= 0 || rcDest.Height <= 0)
			{
				return null;
			}
			if (pform != null)
			{
				imgres = new ImgRestore(canvas, rcDest.Location, pform.RectangleToScreen(rcDest));
			}
			if (iImg <= IMG.MAX)
			{
				Image image = ImageRsrc(iImg);
				if (image != null)
				{
					canvas.DrawImage(image, rcDest);
				}
				return imgres;
			}

			// A glyph: take it from the installed strip whose scale is nearest the wanted one
			int iFontBest = -1;
			for (int iFont = 0; iFont < MAX_FONTIMG; iFont++)
			{
				if (m_rgFontimg[iFont] == null)
				{
					continue;
				}
				if (iFontBest < 0 || Math.Abs(((ImageFontType)m_rgFontimg[iFont]).scale - scaleFont) < Math.Abs(((ImageFontType)m_rgFontimg[iFontBest]).scale - scaleFont))
				{
					iFontBest = iFont;
				}
			}
			if (iFontBest < 0)
			{
				return imgres;
			}
			ImageFontType fontimg = (ImageFontType)m_rgFontimg[iFontBest];
			if (fontimg.pImage != null)
			{
				float scale = fontimg.scale;
				RectangleF rcSrc = new RectangleF(img.xOffsetFont * scale, img.yOffsetFont * scale, img.width * scale, img.height * scale);
				canvas.DrawImage(fontimg.pImage, rcDest, rcSrc, GraphicsUnit.Pixel);
			}
			fontimg.msecLastRef = Environment.TickCount;
			m_rgFontimg[iFontBest] = fontimg;
			m_pFontimgPrev = fontimg;
			return imgres;
		}

		/// <summary>
		/// Installs a glyph strip drawn at the given scale; the glyphs sit in it where Init places them
		/// (xOffsetFont, yOffsetFont, times the scale). A strip of a scale already installed replaces it.
		/// </summary>
		public static void ImageInstallFont(System.Drawing.Image pImage, int scale, int cFontImg)
		{
			ImageFontType fontimg;
			int iFontFree = -1;

			for (int iFont = 0; iFont < MAX_FONTIMG; iFont++)
			{
				if (m_rgFontimg[iFont] == null || ((ImageFontType)m_rgFontimg[iFont]).scale == scale)
				{
					iFontFree = iFont;
					break;
				}
			}
			if (iFontFree < 0)
			{
				return;
			}
			fontimg.pImage = pImage;
			fontimg.scale = scale;
			fontimg.cImagesInFont = cFontImg;
			fontimg.msecLastRef = MSEC_INSTALLED_FONT;
			m_rgFontimg[iFontFree] = fontimg;
		}
	}
}
